using CyroLia.Controls;

namespace CyroLia.Views;

public sealed class SettingsPage : WorshipPage
{
    public SettingsPage()
    {
        Title = "Settings";
    }
}
