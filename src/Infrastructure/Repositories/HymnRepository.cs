/*
 * Stores and reads hymns through the connection owned by ZalreVikDatabase. Every method first
 * awaits EnsureInitializedAsync, so the table exists before any query runs. Search results pass
 * through HymnIsolation.Visible. Bulk and bundled imports each run in a single transaction.
 * Bundled imports write a receipt per source key to HymnImportReceipts, so each key is inserted at
 * most once, even across app runs.
 */
using CyroLia.Infrastructure.Database;
using CyroLia.Infrastructure.Database.Entities;
using SQLite;
using CyroLia.Models;

namespace CyroLia.Infrastructure.Repositories;

public class HymnRepository : IHymnRepository
{
    private readonly ZalreVikDatabase _database;
    private readonly SQLiteAsyncConnection _connection;

    public HymnRepository(ZalreVikDatabase database)
    {
        _database = database;
        _connection = database.Connection;
    }

    public async Task<IReadOnlyList<HymnEntity>> GetAllAsync()
    {
        await _database.EnsureInitializedAsync();
        // HymnNumber is a string, so the order is textual: "10" sorts before "2".
        return await _connection.Table<HymnEntity>().OrderBy(h => h.HymnNumber).ToListAsync();
    }

    public async Task<HymnEntity?> GetByIdAsync(int id)
    {
        await _database.EnsureInitializedAsync();
        // Yields null when no row has that id.
        return await _connection.Table<HymnEntity>().Where(h => h.Id == id).FirstOrDefaultAsync();
    }

    public async Task<IReadOnlyList<HymnEntity>> SearchAsync(string? searchText)
    {
        await _database.EnsureInitializedAsync();

        // Null or blank text lists every visible hymn instead of running a LIKE query.
        if (string.IsNullOrWhiteSpace(searchText))
        {
            return HymnIsolation.Visible(await GetAllAsync()).ToArray();
        }

        // The trimmed text is wrapped in wildcards, so " grace " becomes "%grace%" and matches
        // anywhere in any of the four columns. SQLite's LIKE ignores ASCII case by default.
        var query = $"%{searchText.Trim()}%";

        return HymnIsolation.Visible(await _connection.QueryAsync<HymnEntity>(
            @"SELECT *
FROM Hymns
WHERE Title LIKE ?
   OR AlternateTitle LIKE ?
   OR Lyrics LIKE ?
   OR ScriptureReference LIKE ?
ORDER BY HymnNumber",
            [query, query, query, query])).ToArray();
    }

    public async Task AddAsync(HymnEntity hymn)
    {
        await _database.EnsureInitializedAsync();
        await _connection.InsertAsync(hymn);
    }

    public async Task UpdateAsync(HymnEntity hymn)
    {
        await _database.EnsureInitializedAsync();
        await _connection.UpdateAsync(hymn);
    }

    public async Task DeleteAsync(int id)
    {
        await _database.EnsureInitializedAsync();
        await _connection.DeleteAsync<HymnEntity>(id);
    }

    public async Task AddManyAsync(IEnumerable<HymnEntity> hymns)
    {
        await _database.EnsureInitializedAsync();
        // The inserts commit together. If one throws, the transaction rolls back and none of the
        // batch stays.
        await _connection.RunInTransactionAsync(tran =>
        {
            foreach (var hymn in hymns)
            {
                tran.Insert(hymn);
            }
        });
    }

    /// <summary>Seeds each stable source once. Later app updates may fill newly added metadata or revise unchanged bundled wording.</summary>
    public async Task ImportBundledAsync(IEnumerable<HymnEntity> hymns)
    {
        await _database.EnsureInitializedAsync();
        await _connection.RunInTransactionAsync(tran =>
        {
            // The receipt table is created inside the transaction, so the first bundled import
            // makes it on demand.
            tran.CreateTable<HymnImportReceipt>();
            // HashSet.Add returns false for a key already received. A key repeated later in the
            // same batch is therefore treated as imported and not inserted twice.
            var imported = tran.Table<HymnImportReceipt>().Select(r => r.SourceKey).ToHashSet(StringComparer.Ordinal);
            // Only rows with a non-empty SourceKey are indexed. ToDictionary throws if two stored
            // rows share one key.
            var existing = tran.Table<HymnEntity>().Where(h => h.SourceKey != "")
                .ToDictionary(h => h.SourceKey, StringComparer.Ordinal);
            foreach (var hymn in hymns)
            {
                // A blank key throws and rolls back the whole batch, including hymns inserted
                // earlier in it.
                if (string.IsNullOrWhiteSpace(hymn.SourceKey))
                    throw new InvalidDataException("A bundled hymn needs a stable source identity.");
                if (!imported.Add(hymn.SourceKey))
                {
                    // An imported key is revisited only when its row still exists and its
                    // PublicationRevision is zero or less. Otherwise it is skipped.
                    if (existing.TryGetValue(hymn.SourceKey, out var current)
                        && current.PublicationRevision <= 0)
                    {
                        var metadataChanged = false;
                        if (current.EventYear == 0 && hymn.HasEventYear)
                        {
                            current.EventYear = hymn.EventYear;
                            metadataChanged = true;
                        }
                        // The month is filled only when the years agree. For example, stored 0/0
                        // with bundled 1998/5 becomes 1998/5, but stored 2001/0 keeps month 0.
                        if (current.EventMonth == 0 && hymn.HasEventMonth && current.EventYear == hymn.EventYear)
                        {
                            current.EventMonth = hymn.EventMonth;
                            metadataChanged = true;
                        }
                        if (string.IsNullOrWhiteSpace(current.ServiceEvent) && !string.IsNullOrWhiteSpace(hymn.ServiceEvent))
                        {
                            current.ServiceEvent = hymn.ServiceEvent;
                            metadataChanged = true;
                        }
                        if (metadataChanged)
                            tran.Update(current);

                        // Lyrics are replaced only when the stored hash is set, differs from the
                        // bundled one, and still equals the uppercase SHA-256 hex of the stored
                        // lyrics, meaning the stored wording is unchanged since it was hashed.
                        if (current.SourceTextHash != hymn.SourceTextHash
                            && !string.IsNullOrEmpty(current.SourceTextHash)
                            && Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(
                                System.Text.Encoding.UTF8.GetBytes(current.Lyrics)))
                            .Equals(current.SourceTextHash, StringComparison.OrdinalIgnoreCase))
                        {
                            current.Lyrics = hymn.Lyrics;
                            current.SourceTextHash = hymn.SourceTextHash;
                            current.SourceUrl = hymn.SourceUrl;
                            current.SourceCredit = hymn.SourceCredit;
                            // This can be a second Update of the same row when its metadata also
                            // changed.
                            tran.Update(current);
                        }
                    }
                    continue;
                }
                // The hymn and its receipt are inserted together. DeleteAsync leaves the receipt
                // behind, so a deleted bundled hymn is not inserted again.
                tran.Insert(hymn);
                tran.Insert(new HymnImportReceipt { SourceKey = hymn.SourceKey });
            }
        });
    }

    public async Task<bool> AnyAsync()
    {
        await _database.EnsureInitializedAsync();
        return await _connection.Table<HymnEntity>().CountAsync() > 0;
    }

    public async Task<int> CountAsync()
    {
        await _database.EnsureInitializedAsync();
        return await _connection.Table<HymnEntity>().CountAsync();
    }
}

/// <summary>
/// One row per imported source key. SourceKey is the primary key, so inserting a receipt for a key
/// already present fails.
/// </summary>
[Table("HymnImportReceipts")]
public sealed class HymnImportReceipt
{
    public int LastPublicationRevision { get; set; }

    [PrimaryKey]
    public string SourceKey { get; set; } = "";
}
