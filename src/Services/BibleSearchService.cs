using System.Text.Json;
using CyroLia.Models;

namespace CyroLia.Services;

/// <summary>
/// Searches words across whole translations. Each translation's complete text is downloaded once,
/// saved in the service's folder, and read back (and validated) on later searches.
/// </summary>
public sealed class BibleSearchService(BibleTextClient client, string folder)
{
    /// <summary>Hits kept for display; TotalMatches still counts every match.</summary>
    public const int MaxHits = 500;

    public async Task<BibleSearchReport> SearchAsync(string words, IReadOnlyList<BibleTranslation> translations,
        IProgress<BibleSearchProgress>? progress = null, CancellationToken token = default)
    {
        var query = BibleTextMatch.Normalize(words);
        var hits = new List<BibleSearchHit>();
        var unavailable = new List<string>();
        var searched = 0;
        for (var i = 0; i < translations.Count; i++)
        {
            token.ThrowIfCancellationRequested();
            var translation = translations[i];
            progress?.Report(new BibleSearchProgress($"Searching {translation.Name}…", i, translations.Count));
            BibleTextResource resource;
            try
            {
                resource = await LoadAsync(translation, token);
            }
            catch (Exception) when (!token.IsCancellationRequested)
            {
                unavailable.Add(translation.Name);
                continue;
            }
            searched++;
            hits.AddRange(resource.Verses.Where(v => BibleTextMatch.Contains(v.Text, query))
                .Select(v => new BibleSearchHit(translation, v)));
        }
        progress?.Report(new BibleSearchProgress("Search complete.", translations.Count, translations.Count));
        // Biblical order; the same verse in several translations keeps the order they were asked in.
        var ordered = hits.OrderBy(h => h.Verse.Book).ThenBy(h => h.Verse.Chapter).ThenBy(h => h.Verse.Verse).ToList();
        return new BibleSearchReport(ordered.Take(MaxHits).ToList(), ordered.Count, searched, unavailable);
    }

    private async Task<BibleTextResource> LoadAsync(BibleTranslation translation, CancellationToken token)
    {
        var file = Path.Combine(folder, translation.Id + ".json");
        if (File.Exists(file))
        {
            try
            {
                await using var saved = File.OpenRead(file);
                var resource = (await JsonSerializer.DeserializeAsync<BibleTextResource>(saved, JsonSerializerOptions.Web, token))!;
                BibleTextClient.Validate(resource, translation);
                return resource;
            }
            catch (Exception) when (!token.IsCancellationRequested)
            {
                // A damaged or incomplete saved text is downloaded again.
            }
        }
        var downloaded = await client.DownloadAsync(translation, token);
        Directory.CreateDirectory(folder);
        await using (var output = File.Create(file))
            await JsonSerializer.SerializeAsync(output, downloaded, JsonSerializerOptions.Web, token);
        return downloaded;
    }
}
