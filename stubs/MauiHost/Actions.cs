// Stand-in for the MAUI platform host's outward actions: Launcher, Share, PhoneDialer and TextToSpeech print and record.
using System.Reflection;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace MauiHost;

sealed class StandInLauncher : ILauncher
{
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(uri.IsAbsoluteUri);
    public Task<bool> OpenAsync(Uri uri) => Open(uri);
    public Task<bool> TryOpenAsync(Uri uri) => Open(uri);

    // A file is recorded as its file: Uri.
    public Task<bool> OpenAsync(OpenFileRequest request) =>
        Open(new Uri(Path.GetFullPath(request.File?.FullPath ?? throw new ArgumentException("No file to open."))));

    static Task<bool> Open(Uri uri)
    {
        Console.WriteLine($"Launcher: {uri}");
        HostStandIn.Record(HostStandIn.LaunchedList, uri);
        return Task.FromResult(true);
    }
}

sealed class StandInShare : IShare
{
    public Task RequestAsync(ShareTextRequest request) => Record(request, $"text {HostStandIn.Line(request.Text ?? request.Uri)}");
    public Task RequestAsync(ShareFileRequest request) => Record(request, $"file {request.File?.FullPath}");
    public Task RequestAsync(ShareMultipleFilesRequest request) => Record(request, $"{request.Files?.Count ?? 0} files");

    static Task Record(ShareRequestBase request, string summary)
    {
        Console.WriteLine($"Share: {summary}");
        HostStandIn.Record(HostStandIn.SharedList, request);
        return Task.CompletedTask;
    }
}

sealed class StandInPhoneDialer : IPhoneDialer
{
    public bool IsSupported => true;

    public void Open(string number)
    {
        Console.WriteLine($"PhoneDialer: {number}");
        HostStandIn.Record(HostStandIn.DialledList, number);
    }
}

// Speech takes about 20 ms a word; cancelling ends it early and quietly, as the platform does.
sealed class StandInTextToSpeech : ITextToSpeech
{
    static readonly Locale[] Locales = CreateLocales();

    public Task<IEnumerable<Locale>> GetLocalesAsync() => Task.FromResult<IEnumerable<Locale>>(Locales);

    public async Task SpeakAsync(string text, SpeechOptions? options = null, CancellationToken cancelToken = default)
    {
        Console.WriteLine($"Speaking: {HostStandIn.Line(text)}");
        HostStandIn.Record(HostStandIn.SpokenList, text);
        var words = text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Length;
        await Task.Delay(TimeSpan.FromMilliseconds(20 * words), cancelToken)
            .ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
    }

    // Locale has only an internal constructor (language, country, name, id).
    static Locale[] CreateLocales()
    {
        try
        {
            return [(Locale)Activator.CreateInstance(typeof(Locale), BindingFlags.NonPublic | BindingFlags.Instance,
                null, ["en", "US", "English (United States)", "en-US"], null)!];
        }
        catch (MissingMethodException)
        {
            return [];
        }
    }
}
