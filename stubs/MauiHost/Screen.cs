// Stand-in for the MAUI platform host's screen: what a person would read on it, and waiting for it to change.
namespace MauiHost;

public static partial class HostStandIn
{
    // Polls every 10 ms; app code often loads its data in async void OnAppearing. With no UI thread the app may
    // change a screen while it is read: such a reading is discarded.
    public static async Task WaitUntil(Func<bool> condition, int timeoutMs = 5000)
    {
        var deadline = Environment.TickCount64 + timeoutMs;
        bool Holds()
        {
            try { return condition(); }
            catch (InvalidOperationException) { return false; }
        }
        while (!Holds())
        {
            if (Environment.TickCount64 > deadline)
                throw new TimeoutException($"The condition did not hold within {timeoutMs} ms.");
            await Task.Delay(10);
        }
    }

    // The texts shown under root, depth first in visual-tree order; hidden elements and their children are skipped.
    // A window shows its top modal page or its page, a Shell (or any page container) its current page.
    public static IReadOnlyList<string> Describe(Element root)
    {
        var texts = new List<string>();
        Describe(root, texts);
        return texts;
    }

    // The first element of type T under root, depth first, that matches.
    public static T Find<T>(Element root, Func<T, bool> match) where T : Element =>
        Under(root).OfType<T>().FirstOrDefault(match) ?? throw new InvalidOperationException($"No {typeof(T).Name} matches.");

    static IEnumerable<Element> Under(Element element) => element is Window window
        ? Under(window.Navigation.ModalStack.LastOrDefault() ?? window.Page!)
        : ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Under).Prepend(element);

    static void Describe(Element? element, List<string> texts)
    {
        switch (element)
        {
            case null or VisualElement { IsVisible: false }:
                return;
            case Window window:
                Describe(window.Navigation.ModalStack.LastOrDefault() ?? window.Page, texts);
                return;
            case IPageContainer<Page> container:
                Describe(container.CurrentPage, texts);
                return;
        }
        texts.AddRange(TextsOf(element).Where(t => !string.IsNullOrEmpty(t))!);
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren())
            Describe(child as Element, texts);
    }

    static IEnumerable<string?> TextsOf(Element element) => element switch
    {
        Label label => [label.FormattedText?.ToString() ?? label.Text],
        Button button => [button.Text],
        InputView input => [string.IsNullOrEmpty(input.Text) ? input.Placeholder : input.Text],
        Picker picker => [picker.Title, picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count
            ? picker.Items[picker.SelectedIndex] : null],
        Switch toggle => [toggle.IsToggled ? "On" : "Off"],
        _ => [],
    };
}
