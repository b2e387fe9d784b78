// Stand-in for the WinUI types of the Windows host that WelcomePage names: a window's content
// element, which keeps the key handlers added to it, and a key press that raises them.
namespace Microsoft.UI.Xaml
{
    public sealed class RoutedEvent
    {
    }

    public class UIElement
    {
        private readonly List<(RoutedEvent Event, Delegate Handler)> _handlers = [];

        public static RoutedEvent KeyDownEvent { get; } = new();

        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo) =>
            _handlers.Add((routedEvent, handler));

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler) =>
            _handlers.Remove((routedEvent, handler));

        /// <summary>A key pressed while this element has the keyboard: the KeyDown handlers run.</summary>
        public void PressKey()
        {
            var args = new Input.KeyRoutedEventArgs();
            foreach (var (routedEvent, handler) in _handlers.ToList())
                if (routedEvent == KeyDownEvent)
                    ((Input.KeyEventHandler)handler)(this, args);
        }
    }

    public class Window
    {
        public UIElement? Content { get; set; }
    }
}

namespace Microsoft.UI.Xaml.Input
{
    public sealed class KeyRoutedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyRoutedEventArgs e);
}
