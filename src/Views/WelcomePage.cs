/*
 * Builds the welcome screen in code, lays it out in one of two arrangements depending on page
 * width, and rotates three badges around a centre circle. The constructor creates every view once;
 * ArrangeWelcome then only moves them between grid cells and resizes them, while PositionLogos
 * places the badges from a shared angle and radius. OnAppearing starts the endless rotation and
 * attaches a window-wide key listener, and Continue, Stop and OnDisappearing tear both down. The
 * button, a tap anywhere on the scroll view, or any key press ends in Continue, which calls the
 * supplied home callback at most once.
 */
using Microsoft.Maui.Graphics;
using Shapes = Microsoft.Maui.Controls.Shapes;

namespace CyroLia.Views;

// A bespoke, non-XAML welcome screen. Three denomination emblems circle a "One faith" centrepiece
// with a slow, gentle rotation; the hero sits in a ScrollView so it can scroll
// instead of clipping on a shortened desktop window.
public sealed class WelcomePage : ContentPage
{
    /// <summary>
    /// Invoked once by Continue to leave this page; the page never navigates by itself.
    /// </summary>
    private readonly Action _openHome;
    /// <summary>
    /// Badges in creation order; the index decides each badge's 120° slot in PositionLogos.
    /// </summary>
    private readonly List<View> _logos = new();
    private readonly Button _continue;
    private readonly Grid _hero, _orbit;
    private readonly VerticalStackLayout _intro, _actions, _visual;
    private readonly Label _title, _tagline, _eyebrow, _hint;
    private readonly Shapes.Ellipse _innerRing, _outerRing;
    private readonly ScrollView _scroll;
    /// <summary>
    /// Null until the first ArrangeWelcome, so that first call always builds the grid, even though
    /// it is still narrow.
    /// </summary>
    private bool? _wideLayout;
    /// <summary>
    /// _orbitDegrees keeps the last drawn angle so a layout switch redraws the badges where they
    /// were, not at the start angle.
    /// </summary>
    private double _orbitRadius = 96, _orbitDegrees;
    /// <summary>
    /// _finished makes Continue one-shot; _started with _stopped lets OnAppearing restart motion
    /// after the page disappears, but not start a second copy while it runs.
    /// </summary>
    private bool _started, _finished, _stopped;
    /// <summary>
    /// Kept so Stop can remove the same delegate from the same element it was added to.
    /// </summary>
    private Microsoft.UI.Xaml.UIElement? _keyboardRoot;
    private Microsoft.UI.Xaml.Input.KeyEventHandler? _keyHandler;

    public WelcomePage(Action openHome)
    {
        _openHome = openHome;
        Title = "Elohim Worship App";
        Background = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0), EndPoint = new Point(1, 1),
            GradientStops = { new GradientStop(Color.FromArgb("#0B1B29"), 0), new GradientStop(Color.FromArgb("#183E4B"), 1) }
        };

        _eyebrow = Caption("WORSHIP · SCRIPTURE · COMMUNITY", 10, "#E0C38B");
        _eyebrow.CharacterSpacing = 2;
        _title = new Label { Text = "Elohim Worship App".Replace(" Worship", "\nWorship"), FontSize = 36, FontFamily = "BookSerifSemibold", TextColor = Color.FromArgb("#FBF7EC"), HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.WordWrap, LineHeight = 1.08 };
        _tagline = Caption("Your inter-denominational hymnal and Bible companion", 15, "#C5D6DE");
        _tagline.LineHeight = 1.45; _tagline.MaximumWidthRequest = 400;
        _intro = new VerticalStackLayout { Spacing = 16, VerticalOptions = LayoutOptions.End };
        _intro.Add(_eyebrow); _intro.Add(_title); _intro.Add(_tagline);

        _orbit = new Grid { WidthRequest = 268, HeightRequest = 268, HorizontalOptions = LayoutOptions.Center, InputTransparent = true };
        _outerRing = new Shapes.Ellipse { WidthRequest = 252, HeightRequest = 252, Stroke = Color.FromArgb("#365967"), StrokeThickness = 1, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        _innerRing = new Shapes.Ellipse { WidthRequest = 192, HeightRequest = 192, Stroke = Color.FromArgb("#6B8792"), StrokeThickness = 1, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        _orbit.Add(_outerRing); _orbit.Add(_innerRing);
        var centre = new VerticalStackLayout { Spacing = 6, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        centre.Add(new BoxView { Color = Color.FromArgb("#E0C38B"), WidthRequest = 24, HeightRequest = 2, HorizontalOptions = LayoutOptions.Center });
        var faith = Caption("One faith", 20, "#F2DCB0"); faith.FontFamily = "BookSerif";
        centre.Add(faith);
        _orbit.Add(centre);
        foreach (var item in new (string File, string Name)[] { ("church_rccg.png", "RCCG"), ("church_mfm.png", "MFM"), ("church_gofamint.png", "GOFAMINT") })
        {
            var image = new Image { Source = item.File, HeightRequest = 42, WidthRequest = 46, Aspect = Aspect.AspectFit };
            SemanticProperties.SetDescription(image, $"{item.Name} logo");
            var stack = new VerticalStackLayout { Spacing = 3 };
            stack.Add(image); stack.Add(new Label { Text = item.Name, FontSize = 9, TextColor = Color.FromArgb("#132F43"), HorizontalTextAlignment = TextAlignment.Center });
            var badge = new Border { Content = stack, WidthRequest = 72, HeightRequest = 74, Padding = 8, StrokeThickness = 0, StrokeShape = new Shapes.RoundRectangle { CornerRadius = 17 }, BackgroundColor = Color.FromArgb("#FBF7EC"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            _logos.Add(badge); _orbit.Add(badge);
        }
        // Places the badges at angle 0 before the first layout, so they are not stacked in the
        // centre when the page first shows.
        PositionLogos(0);
        var motto = Caption("Growing together in Christ.", 20, "#FBF7EC"); motto.FontFamily = "BookSerif";
        _visual = new VerticalStackLayout { Spacing = 10, VerticalOptions = LayoutOptions.Center };
        _visual.Add(_orbit); _visual.Add(motto); _visual.Add(Caption("Inspired by Ephesians 4:13", 11, "#ACC3CF"));

        _continue = new Button { Text = "Enter the app  →", AutomationId = "WelcomeContinue", BackgroundColor = Color.FromArgb("#E6CB94"), TextColor = Color.FromArgb("#102B3B"), MinimumHeightRequest = 54, FontSize = 15, CornerRadius = 12, HorizontalOptions = LayoutOptions.Fill };
        SemanticProperties.SetDescription(_continue, "Open Elohim Worship App");
        _continue.Clicked += (_, _) => Continue();
        _hint = Caption(DeviceInfo.Idiom == DeviceIdiom.Desktop ? "Or tap anywhere / press any key" : "Or tap anywhere to begin", 11, "#ACC3CF");
        _actions = new VerticalStackLayout { Spacing = 12, MaximumWidthRequest = 360, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start };
        _actions.Add(_continue); _actions.Add(_hint);
        _hero = new Grid { RowSpacing = 24, ColumnSpacing = 56, MaximumWidthRequest = 1040, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Center };
        _hero.Add(_intro); _hero.Add(_visual); _hero.Add(_actions);
        _scroll = new ScrollView { Content = _hero, Padding = new Thickness(24, 32) };
        // The tap recogniser sits on the scroll view, so a tap anywhere on the page's content
        // continues.
        var tap = new TapGestureRecognizer(); tap.Tapped += (_, _) => Continue();
        _scroll.GestureRecognizers.Add(tap);
        Content = _scroll;
        // SizeChanged fires often while a window is resized, but ArrangeWelcome returns early
        // unless the layout crosses the 800 width line.
        SizeChanged += (_, _) => ArrangeWelcome();
        ArrangeWelcome();
        // The keyboard is attached here and again in OnAppearing, because the native window may
        // not exist yet on the first attempt.
        Loaded += (_, _) => { _ = _continue.Focus(); AttachKeyboard(); };
    }

    static Label Caption(string text, double size, string color) => new()
    {
        Text = text, FontSize = size, TextColor = Color.FromArgb(color),
        HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.WordWrap
    };

    void ArrangeWelcome()
    {
        // Before the first measure Width is -1, so the constructor call always picks the narrow
        // layout.
        var wide = Width >= 800;
        if (_wideLayout == wide) return;
        _wideLayout = wide;
        // Rows and columns are rebuilt from nothing so leftover definitions from the other layout
        // cannot remain.
        _hero.ColumnDefinitions.Clear(); _hero.RowDefinitions.Clear();
        _hero.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        _hero.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        _hero.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        Grid.SetRow(_intro, 0); Grid.SetColumn(_intro, 0);
        // Wide: intro in (0,0), actions in (1,0), visual in column 1 spanning both rows; narrow:
        // one column with intro, visual and actions in rows 0 to 2.
        Grid.SetRowSpan(_visual, wide ? 2 : 1);
        if (wide)
        {
            _hero.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            Grid.SetRow(_visual, 0); Grid.SetColumn(_visual, 1);
            Grid.SetRow(_actions, 1); Grid.SetColumn(_actions, 0);
        }
        else
        {
            _hero.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            Grid.SetRow(_visual, 1); Grid.SetColumn(_visual, 0);
            Grid.SetRow(_actions, 2); Grid.SetColumn(_actions, 0);
        }
        _scroll.Padding = wide ? new Thickness(56, 48) : new Thickness(24, 32);
        _intro.Spacing = wide ? 22 : 12;
        _title.FontSize = wide ? 52 : 36;
        _eyebrow.HorizontalTextAlignment = _hint.HorizontalTextAlignment = _title.HorizontalTextAlignment = _tagline.HorizontalTextAlignment = wide ? TextAlignment.Start : TextAlignment.Center;
        _tagline.HorizontalOptions = wide ? LayoutOptions.Start : LayoutOptions.Center;
        _actions.HorizontalOptions = wide ? LayoutOptions.Start : LayoutOptions.Fill;
        // -1 clears the fixed width so the actions fill the column up to their 360 maximum.
        _actions.WidthRequest = wide ? 280 : -1;
        _orbit.WidthRequest = _orbit.HeightRequest = wide ? 324 : 268;
        _outerRing.WidthRequest = _outerRing.HeightRequest = wide ? 304 : 252;
        _innerRing.WidthRequest = _innerRing.HeightRequest = wide ? 232 : 192;
        // The radius grows with the rings: 116 sits between the wide inner ring's radius of 116
        // and the outer ring's of 152, and 96 is the narrow inner ring's radius.
        _orbitRadius = wide ? 116 : 96;
        PositionLogos(_orbitDegrees);
    }

    private void PositionLogos(double degrees)
    {
        _orbitDegrees = degrees;
        for (var i = 0; i < _logos.Count; i++)
        {
            // The -90 puts badge 0 at the top and i * 120 spaces the three evenly; at 0° with
            // radius 96, badge 0 is at (0, -96), badge 1 at (83.1, 48) and badge 2 at (-83.1, 48).
            var angle = (degrees - 90 + i * 120) * Math.PI / 180;
            _logos[i].TranslationX = _orbitRadius * Math.Cos(angle);
            _logos[i].TranslationY = _orbitRadius * Math.Sin(angle);
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Returns if Continue already ran, or if the rotation is running and was never stopped.
        if (_finished || (_started && !_stopped)) return;
        _started = true; _stopped = false;
        AttachKeyboard();
        // The "welcome_motion" preference defaults to true; when false the badges stay at their
        // last angle and only the keyboard listener is set up.
        if (Preferences.Default.Get("welcome_motion", true))
            new Animation(PositionLogos, 0, 360).Commit(this, "ChurchOrbit", 16, 9000, Easing.Linear, null, () => !_stopped && !_finished);
    }

    public void Continue()
    {
        // Key and tap events may arrive off the UI thread, so the call is re-posted there before
        // any state changes.
        if (!MainThread.IsMainThread) { MainThread.BeginInvokeOnMainThread(Continue); return; }
        if (_finished) return;
        // Set before Stop and the callback, so a second key press or tap that arrives during
        // navigation does nothing.
        _finished = true;
        Stop();
        _openHome();
    }

    private void AttachKeyboard()
    {
        if (_keyboardRoot is not null) return;
        // Works only when the handler's platform view is a WinUI window with content; elsewhere it
        // returns quietly and no key listener is added.
        if (Window?.Handler?.PlatformView is not Microsoft.UI.Xaml.Window native || native.Content is not { } root) return;
        _keyboardRoot = root;
        _keyHandler = (_, args) => { args.Handled = true; Continue(); };
        // Passing true also receives key presses already handled by the focused button or other
        // child controls.
        root.AddHandler(Microsoft.UI.Xaml.UIElement.KeyDownEvent, _keyHandler, true);
    }

    private void Stop()
    {
        _stopped = true;
        this.AbortAnimation("ChurchOrbit");
        if (_keyboardRoot is not null && _keyHandler is not null)
            _keyboardRoot.RemoveHandler(Microsoft.UI.Xaml.UIElement.KeyDownEvent, _keyHandler);
        // Clearing both fields lets AttachKeyboard add a fresh handler if the page appears again.
        _keyboardRoot = null; _keyHandler = null;
    }

    protected override void OnDisappearing()
    {
        // Stopping here lets a later OnAppearing restart the rotation, because Continue has not
        // set _finished.
        Stop();
        base.OnDisappearing();
    }
}
