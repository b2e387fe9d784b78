/*
 * Binds the page to its view model and checks manager access each time the page appears.
 */
using CyroLia.Controls;
using CyroLia.ViewModels;

namespace CyroLia.Views;

public partial class EditHymnPage : WorshipPage
{
    public EditHymnPage(EditHymnViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        try { await MemberAccess.Client.RequireManagerAsync(); }
        catch (Exception exception)
        {
            // Any exception from the access check shows its message first, then Shell navigates
            // back one level.
            await DisplayAlertAsync("AppManager access", exception.Message, "OK");
            await Shell.Current.GoToAsync("..");
        }
    }
}
