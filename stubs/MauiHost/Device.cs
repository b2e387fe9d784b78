// Stand-in for the MAUI platform host's device answers: AppInfo, DeviceDisplay and DeviceInfo of a headless desktop.
using System.Globalization;
using System.Reflection;

namespace MauiHost;

sealed class StandInAppInfo : IAppInfo
{
    static readonly Version AppVersion = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0);

    public string PackageName => "com.cyrolia.app";
    public string Name => "CyroLia";
    public Version Version => AppVersion;
    public string VersionString => AppVersion.ToString(3);
    public string BuildString => Math.Max(AppVersion.Revision, 0).ToString(CultureInfo.InvariantCulture);
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    public void ShowSettingsUI() => throw new NotSupportedException("No settings UI on the headless host.");
}

sealed class StandInDeviceDisplay : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo { get; } =
        new(1920, 1080, 1.5, DisplayOrientation.Landscape, DisplayRotation.Rotation0, 60f);

    // Never raised: the display does not change.
    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

sealed class StandInDeviceInfo : IDeviceInfo
{
    static readonly DevicePlatform Headless = DevicePlatform.Create("Headless");

    public string Model => "Headless";
    public string Manufacturer => "CyroLia";
    public string Name => "headless";
    public string VersionString => Version.ToString();
    public Version Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => Headless;
    public DeviceIdiom Idiom => DeviceIdiom.Desktop;
    public DeviceType DeviceType => DeviceType.Virtual;
}
