// Stand-in for the MAUI platform host: installs the dispatcher, MainThread and the Essentials answers a device would give.
using System.Collections;
using System.Reflection;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Dispatching;

namespace MauiHost;

public static partial class HostStandIn
{
    internal static readonly object Gate = new();
    internal static readonly List<Uri> LaunchedList = [];
    internal static readonly List<ShareRequestBase> SharedList = [];
    internal static readonly List<string> DialledList = [];
    internal static readonly List<string> SpokenList = [];
    internal static readonly Queue<string> Picks = new();

    public static IReadOnlyList<Uri> Launched => LaunchedList.AsReadOnly();
    public static IReadOnlyList<ShareRequestBase> Shared => SharedList.AsReadOnly();
    public static IReadOnlyList<string> Dialled => DialledList.AsReadOnly();
    public static IReadOnlyList<string> Spoken => SpokenList.AsReadOnly();

    public static void QueuePick(string path)
    {
        lock (Gate)
            Picks.Enqueue(path);
    }

    // May be called again: every service is re-pointed at the new folder; the records, picks and answers are cleared.
    public static void Start(string folder)
    {
        folder = Directory.CreateDirectory(folder).FullName;
        lock (Gate)
        {
            foreach (IList list in new IList[] { LaunchedList, SharedList, DialledList, SpokenList, AlertList })
                list.Clear();
            Picks.Clear();
            Answers.Clear();
        }

        DispatcherProvider.SetCurrent(StandInDispatcher.Instance);
        Install(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => true), (Action<Action>)(a => a()));
        Install(typeof(Preferences), "SetDefault", new StandInPreferences(folder));
        Install(typeof(SecureStorage), "SetDefault", new StandInSecureStorage(folder));
        Install(typeof(FileSystem), "SetCurrent", new StandInFileSystem(folder));
        Install(typeof(FilePicker), "SetDefault", new StandInFilePicker());
        Install(typeof(AppInfo), "SetCurrent", new StandInAppInfo());
        Install(typeof(DeviceDisplay), "SetCurrent", new StandInDeviceDisplay());
        Install(typeof(DeviceInfo), "SetCurrent", new StandInDeviceInfo());
        Install(typeof(Launcher), "SetDefault", new StandInLauncher());
        Install(typeof(Share), "SetDefault", new StandInShare());
        Install(typeof(PhoneDialer), "SetDefault", new StandInPhoneDialer());
        Install(typeof(TextToSpeech), "SetDefault", new StandInTextToSpeech());
    }

    internal static void Record<T>(List<T> list, T item)
    {
        lock (Gate)
            list.Add(item);
    }

    internal static string Line(string? text) => new string((text ?? "").ReplaceLineEndings(" ").Take(60).ToArray());

    // The setters are internal in Essentials, so they are reached by reflection.
    static void Install(Type owner, string setter, params object[] args) =>
        (owner.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static)
            ?? throw new MissingMethodException(owner.FullName, setter)).Invoke(null, args);
}
