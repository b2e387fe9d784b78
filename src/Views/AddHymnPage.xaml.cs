/*
 * Copies navigation query values into the view model, then loads it with the parsed hymn id each
 * time the page appears, so query attributes must arrive before appearing for the id to count.
 */
using System;
using System.Collections.Generic;
using CyroLia.Controls;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;
using CyroLia.ViewModels;
using Microsoft.Maui.Controls;

namespace CyroLia.Views;

public partial class AddHymnPage : WorshipPage, IQueryAttributable
{
    private readonly AddHymnViewModel _viewModel;
    private int? _hymnId;

    public string HymnId
    {
        // A non-numeric value clears any earlier id to null: "12" gives 12, "abc" gives null.
        set => _hymnId = int.TryParse(value, out var id) ? id : null;
    }

    public AddHymnPage(AddHymnViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = _viewModel = viewModel;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("id", out var idValue))
            HymnId = idValue.ToString();

        if (query.TryGetValue("denomination", out var denominationValue))
            _viewModel.Denomination = HymnCollections.Normalize(denominationValue.ToString());

        if (query.TryGetValue("collection", out var colValue))
            _viewModel.CollectionTitle = colValue.ToString() ?? "";

        // An unparseable language leaves the view model's current language unchanged.
        if (query.TryGetValue("language", out var langValue) && Enum.TryParse<HymnLanguages>(langValue.ToString(), out var lang))
            _viewModel.Language = lang;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, so returning to the page reloads with the same id.
        await _viewModel.LoadAsync(_hymnId);
    }
}
