using Microsoft.Maui.Handlers;

namespace CyroLia.Controls;

/// <summary>The look every Picker shares, applied through the handler mapper.</summary>
public static class PickerChrome
{
    public static void Configure() =>
        PickerHandler.Mapper.AppendToMapping(nameof(PickerChrome), (_, picker) =>
        {
            if (picker is Picker view)
            {
                view.MinimumHeightRequest = 48;
                view.TitleColor = Colors.Gray;
            }
        });
}

/// <summary>The hymn library's search field; its look comes through the handler mapper.</summary>
public sealed class HymnSearchBar : SearchBar
{
    public static void Configure() =>
        SearchBarHandler.Mapper.AppendToMapping(nameof(HymnSearchBar), (_, searchBar) =>
        {
            if (searchBar is HymnSearchBar view)
            {
                view.MinimumHeightRequest = 48;
                view.CancelButtonColor = Colors.Gray;
            }
        });
}
