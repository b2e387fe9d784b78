using CyroLia.Controls;
using CyroLia.Services;
using CyroLia.ViewModels;
#if ANDROID
using Android.Content;
#endif
#if IOS || MACCATALYST
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
#endif
#if WINDOWS
using Windows.Graphics;
using WinRT.Interop;
#endif

namespace CyroLia.Views;

[QueryProperty(nameof(HymnId), "id")]
public partial class HymnDetailPage : WorshipPage
{
    public HymnDetailPage()
    {
        InitializeComponent();
    }
}
