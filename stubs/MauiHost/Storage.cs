// Stand-in for the MAUI platform host's storage: Preferences, SecureStorage, FileSystem and FilePicker under one folder.
using System.Globalization;
using System.Text.Json;

namespace MauiHost;

// Each sharedName gets its own file: preferences.json, or preferences.<sharedName>.json.
sealed class StandInPreferences(string folder) : IPreferences
{
    static readonly Type[] Supported = [typeof(string), typeof(bool), typeof(int), typeof(long),
        typeof(double), typeof(float), typeof(DateTime), typeof(DateTimeOffset)];
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public bool ContainsKey(string key, string? sharedName = null) => JsonFile.Read(FileFor(sharedName)).ContainsKey(key);
    public void Remove(string key, string? sharedName = null) => JsonFile.Change(FileFor(sharedName), v => v.Remove(key));
    public void Clear(string? sharedName = null) => JsonFile.Change(FileFor(sharedName), v => v.Clear());

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        Check<T>();
        // A null string removes the key, as on the platforms.
        var text = value switch
        {
            null => null,
            DateTime d => d.ToBinary().ToString(Inv),
            DateTimeOffset o => o.ToString("O", Inv),
            _ => Convert.ToString(value, Inv),
        };
        JsonFile.Change(FileFor(sharedName), v => { if (text is null) v.Remove(key); else v[key] = text; });
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        Check<T>();
        if (!JsonFile.Read(FileFor(sharedName)).TryGetValue(key, out var text))
            return defaultValue;
        try
        {
            return (T)(typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, Inv))
                : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, Inv, DateTimeStyles.RoundtripKind)
                : Convert.ChangeType(text, typeof(T), Inv));
        }
        catch (FormatException)
        {
            return defaultValue;
        }
    }

    static void Check<T>()
    {
        if (!Supported.Contains(typeof(T)))
            throw new NotSupportedException($"Preferences does not store {typeof(T)}.");
    }

    string FileFor(string? sharedName) => Path.Combine(folder, string.IsNullOrEmpty(sharedName) ? "preferences.json"
        : $"preferences.{string.Join("_", sharedName.Split(Path.GetInvalidFileNameChars()))}.json");
}

// No encryption: the values sit in plain text in secure-storage.json.
sealed class StandInSecureStorage(string folder) : ISecureStorage
{
    readonly string file = Path.Combine(folder, "secure-storage.json");

    public Task<string?> GetAsync(string key) => Task.FromResult(JsonFile.Read(file).GetValueOrDefault(key));
    public void RemoveAll() => JsonFile.Change(file, v => v.Clear());

    public Task SetAsync(string key, string value)
    {
        ArgumentNullException.ThrowIfNull(value);
        JsonFile.Change(file, v => v[key] = value);
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        var removed = false;
        JsonFile.Change(file, v => removed = v.Remove(key));
        return removed;
    }
}

// A JSON object of strings, read and rewritten whole under one lock.
static class JsonFile
{
    static readonly object Gate = new();

    public static Dictionary<string, string> Read(string path)
    {
        lock (Gate)
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? [] : [];
    }

    public static void Change(string path, Action<Dictionary<string, string>> change)
    {
        lock (Gate)
        {
            var values = Read(path);
            change(values);
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }
}

// Package files are the files copied beside the app's own assembly.
sealed class StandInFileSystem(string folder) : IFileSystem
{
    public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(folder, "data")).FullName;
    public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(folder, "cache")).FullName;

    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(PackagePath(filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(PackagePath(filename)));

    static string PackagePath(string name) => Path.Combine(AppContext.BaseDirectory, name.Replace('\\', '/'));
}

sealed class StandInFilePicker : IFilePicker
{
    public Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        lock (HostStandIn.Gate)
            return Task.FromResult(HostStandIn.Picks.TryDequeue(out var path) ? new FileResult(path) : null);
    }

    public Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null)
    {
        lock (HostStandIn.Gate)
        {
            var picked = HostStandIn.Picks.Select(path => new FileResult(path)).ToList();
            HostStandIn.Picks.Clear();
            return Task.FromResult<IEnumerable<FileResult>?>(picked);
        }
    }
}
