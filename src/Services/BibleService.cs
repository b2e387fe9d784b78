/*
 * Finds a chapter in three stages: a file already saved under the app data folder, then an
 * embedded resource with the same name, then a download whose URL and JSON shape depend on the
 * translation's source. Only downloaded chapters are written to disk. Network and parsing failures
 * become an InvalidOperationException with a message for the reader, while a cancelled token lets
 * its exception pass unchanged. SavedChaptersAsync reads each saved file back, sorted by path.
 */
using System.Text.Json;
using CyroLia.Models;

namespace CyroLia.Services;

/// <summary>
/// Reads Bible chapters: a chapter opened once is saved under the app data folder and read from
/// there afterwards, so it stays available offline in that version. WEB Psalm 23 ships with the app.
/// </summary>
public sealed class BibleService(HttpClient http)
{
    private static string Folder => Path.Combine(FileSystem.AppDataDirectory, "bible-chapters");

    public async Task<BiblePassage> ReadChapterAsync(BibleTranslation translation, BibleBook book, int chapter, CancellationToken token = default)
    {
        // Zero-based catalogue index, used in the cache name and to pick the USFM id; for example,
        // WEB Psalm 23 gives index 18 and the name web-18-23.json.
        var bookIndex = BibleTranslation.BookNumber(book) - 1;
        // The name ReferenceCatalog.BibleNotes parses: "{translationId}-{bookIndex}-{chapter}".
        var name = $"{translation.Id}-{bookIndex}-{chapter}.json";
        var file = Path.Combine(Folder, name);
        if (File.Exists(file))
        {
            await using var saved = File.OpenRead(file);
            return (await JsonSerializer.DeserializeAsync<BiblePassage>(saved, JsonSerializerOptions.Web, token))!;
        }
        // Checked only when no saved file exists; a bundled chapter is returned without being
        // copied into the folder.
        await using var bundled = typeof(BibleService).Assembly.GetManifestResourceStream("CyroLia.BibleChapters." + name);
        if (bundled is not null)
            return (await JsonSerializer.DeserializeAsync<BiblePassage>(bundled, JsonSerializerOptions.Web, token))!;

        var reference = $"{book.Name} {chapter}";
        BiblePassage passage;
        try
        {
            var id = BibleCatalog.BookIds[bookIndex];
            // HelloAO and bible-api.com take the USFM id, and GetBible takes the 1-based book
            // number; for example, Young's Literal John 3 requests ylt/43/3 from GetBible.
            var url = translation.UsesHelloAo ? $"https://bible.helloao.org/api/{translation.Id}/{id}/{chapter}.json"
                : translation.UsesGetBible ? $"https://api.getbible.net/v2/{translation.Id}/{bookIndex + 1}/{chapter}.json"
                : $"https://bible-api.com/data/{translation.Id}/{id}/{chapter}";
            using var document = JsonDocument.Parse(await http.GetStringAsync(url, token));
            var root = document.RootElement;
            // HelloAO chapters mix verses with other content items, so only items typed "verse"
            // are kept, and their footnote texts are joined with newlines into SourceNotes. The
            // other sources give a flat verses array and no notes.
            var verses = translation.UsesHelloAo
                ? root.GetProperty("chapter").GetProperty("content").EnumerateArray()
                    .Where(item => item.GetProperty("type").GetString() == "verse")
                    .Select(item => new BibleVerse(item.GetProperty("number").GetInt32(), item.GetProperty("text").GetString()!.Trim(),
                        item.TryGetProperty("footnotes", out var notes)
                            ? string.Join("\n", notes.EnumerateArray().Select(n => n.GetProperty("text").GetString())) : ""))
                : root.GetProperty("verses").EnumerateArray()
                    .Select(item => new BibleVerse(item.GetProperty("verse").GetInt32(), item.GetProperty("text").GetString()!.Trim()));
            passage = new BiblePassage(reference, verses.ToList());
        }
        catch (Exception exception) when (!token.IsCancellationRequested
            && exception is HttpRequestException or TaskCanceledException or JsonException or KeyNotFoundException or InvalidOperationException)
        {
            // A missing JSON property raises KeyNotFoundException, and a value of the wrong kind
            // raises InvalidOperationException. The filter above turns these and the network
            // errors into this message, but only while the token is not cancelled.
            throw new InvalidOperationException(
                $"{reference} ({translation.Name}) is not saved on this device and could not be downloaded. " +
                "Check your internet connection and try again, or open a chapter you have read before.", exception);
        }

        // The folder is first created on a successful download. The file name matches the lookup
        // above, so later reads of this chapter come from disk.
        Directory.CreateDirectory(Folder);
        await File.WriteAllTextAsync(file, JsonSerializer.Serialize(passage, JsonSerializerOptions.Web), token);
        return passage;
    }

    /// <summary>The chapters saved on this device, with their cache file names, for the Bible notes.</summary>
    public async Task<IReadOnlyList<(string File, BiblePassage Passage)>> SavedChaptersAsync()
    {
        // No folder means nothing has been downloaded yet, so the list is empty rather than an
        // error.
        if (!Directory.Exists(Folder))
            return [];
        var chapters = new List<(string, BiblePassage)>();
        // Sorted as strings, not by chapter number: web-18-10 comes before web-18-2.
        foreach (var file in Directory.GetFiles(Folder, "*.json").Order())
        {
            await using var stream = File.OpenRead(file);
            chapters.Add((file, (await JsonSerializer.DeserializeAsync<BiblePassage>(stream, JsonSerializerOptions.Web))!));
        }
        return chapters;
    }
}
