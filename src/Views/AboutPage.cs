/*
 * Builds an about-and-contact screen entirely in code as one scrolling stack: a logo, title lines,
 * the app version, a contact card, one card per listed app or website, and a button that opens
 * another page. Link buttons hand their address to the system launcher and show it in an alert if
 * it can't be opened. The phone button uses the dialler where supported and otherwise shows the
 * number. All views are created once in the constructor; the static helpers only style new views.
 */
using CyroLia.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
namespace CyroLia.Views;
/// <summary>
/// The width cap of 800 keeps text lines readable on wide screens. `e` is the same stack as `s`, so
/// later additions go into the scroll content.
/// </summary>
public sealed class AboutPage : WorshipPage { public AboutPage() { Title = "About & Contact"; var s = new VerticalStackLayout { Padding = 16, Spacing = 12, MaximumWidthRequest = 800, HorizontalOptions = LayoutOptions.Fill }; var e = s;
// The semantic description gives screen readers a name for the logo image.
var g = new Image { Source = "alrara_engineering.png", HeightRequest = 74, MaximumWidthRequest = 300, Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center }; SemanticProperties.SetDescription(g, "Northwind Works Limited");
// The version label reads AppInfo when the page is built, so it shows the installed version.
e.Add(new Border { Content = g, Padding = 16, BackgroundColor = Colors.White, StrokeThickness = 0, StrokeShape = new RoundRectangle { CornerRadius = 16 } }); e.Add(new Label { Text = "Northwind Worship App", FontSize = 30, FontFamily = "BookSerifSemibold", LineBreakMode = LineBreakMode.WordWrap }); e.Add(new Label { Text = "Your inter-denominational hymnal and Bible companion", FontSize = 16, LineBreakMode = LineBreakMode.WordWrap }); e.Add(new Label { Text = "A simple space for hymns, Bible reading and shared worship across church traditions. Created and maintained by Northwind Works Limited.", LineHeight = 1.35 }); e.Add(new Label { Text = $"Version {AppInfo.Current.VersionString}", FontSize = 12 });
var h = new VerticalStackLayout { Spacing = 10 }; h.Add(Heading("Contact Northwind Works")); h.Add(Link("www.northwind-works.example", "https://www.northwind-works.example/")); var i = new Button { Text = "+1 555 010 0199 · Open dialler", MinimumHeightRequest = 48, FontSize = 14 }; i.Clicked += Call; h.Add(i); h.Add(Link("info@northwind-works.example", "mailto:info@northwind-works.example")); e.Add(Card(h)); e.Add(Heading("Our apps & websites"));
// Each tuple becomes one card with a heading, text and link. Several entries share one address, so
// they open the same page.
foreach (var (title, body, url) in new[] { ("Northwind Marketplace", "Discover products and promote your business online.", "https://www.northwind-market.example/"), ("Northwind Store", "Inventory, sales and store-management software.", "https://www.northwind-works.example/#products"), ("CivilSolutions", "Civil engineering design and drawing workflows.", "https://www.northwind-works.example/#products"), ("CivilStruct", "Structural engineering software.", "https://www.northwind-works.example/#products"), ("Civil Service Management", "Personnel records and public-sector administration workflows.", "https://www.northwind-works.example/#products"), ("Engineering resource library", "Engineering drawings, templates and reusable code.", "https://www.northwind-works.example/SolutionsPortal/resources"), ("Solutions Portal", "Northwind application downloads and account resources. Website sign-in may be required.", "https://www.northwind-works.example/SolutionsPortal/dashboard") }) { var c = new VerticalStackLayout { Spacing = 8 }; c.Add(Heading(title)); c.Add(new Label { Text = body, LineBreakMode = LineBreakMode.WordWrap }); c.Add(Link("Explore website ↗", url)); e.Add(Card(c)); } var k = new Button { Text = "Global reference", MinimumHeightRequest = 48 }; k.Clicked += Global; e.Add(k); Content = new ScrollView { Content = e }; }
static Label Heading(string title) => new Label { Text = title, FontSize = 20, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.WordWrap };
static Border Card(View content) => new Border { Content = content, Padding = 12, StrokeShape = new RoundRectangle { CornerRadius = 16 } };
/// <summary>
/// A false result from TryOpenAsync shows only the address. A throw, including from new Uri on a
/// malformed string, is caught and shows the address with instructions.
/// </summary>
Button Link(string text, string url) { var b = new Button { Text = text, MinimumHeightRequest = 48, FontSize = 14 }; b.Clicked += async (_, _) => { try { if (!await Launcher.Default.TryOpenAsync(new Uri(url))) await DisplayAlertAsync("Open link", url, "Close"); } catch { await DisplayAlertAsync("Open link", $"Please open this address in your browser or email app:\n{url}", "Close"); } }; return b; }
/// <summary>
/// Returning after Open skips the alert. A throw from the dialler is swallowed, so control falls
/// through to the alert.
/// </summary>
async void Call(object? b, EventArgs c) { try { if (PhoneDialer.Default.IsSupported) { PhoneDialer.Default.Open("+15550100199"); return; } } catch { } await DisplayAlertAsync("Contact phone", "+1 555 010 0199", "Close"); }
/// <summary>
/// PushAsync stacks the new page, so back navigation returns here.
/// </summary>
async void Global(object? b, EventArgs c) => await Navigation.PushAsync(new GlobalReferencePage());
}
