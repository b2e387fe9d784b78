/*
 * Wraps one async SQLite connection and prepares its schema lazily. Callers await
 * EnsureInitializedAsync before each query. A semaphore lets only one caller run the setup at a
 * time, so the Hymns table, the denomination backfill and the two indexes run once per instance.
 * Later calls return after the flag check.
 */
using CyroLia.Infrastructure.Database.Entities;
using SQLite;
using System.Text.Json;
using CyroLia.Models;

namespace CyroLia.Infrastructure.Database;

public class ZalreVikDatabase
{
    private readonly SQLiteAsyncConnection _connection;
    private bool _initialized;
    private readonly SemaphoreSlim _initializationLock = new(1, 1);

    public ZalreVikDatabase(string databasePath)
    {
        _connection = new SQLiteAsyncConnection(databasePath, storeDateTimeAsTicks: true);
    }

    public SQLiteAsyncConnection Connection => _connection;

    public async Task EnsureInitializedAsync()
    {
        await _initializationLock.WaitAsync();

        try
        {
            if (_initialized)
            {
                return;
            }

            await _connection.CreateTableAsync<HymnEntity>();
            // Rows with a null, empty or all-space denomination get the shared label before any
            // read can see them.
            await _connection.ExecuteAsync(
                "UPDATE Hymns SET Denomination = ? WHERE Denomination IS NULL OR TRIM(Denomination) = ''",
                "Shared / interdenominational");

            await _connection.ExecuteAsync(
                "CREATE INDEX IF NOT EXISTS idx_hymns_title ON Hymns(Title);");

            await _connection.ExecuteAsync(
                "CREATE INDEX IF NOT EXISTS idx_hymns_category ON Hymns(Category);");

            // The flag is set only after every step succeeds. If a step throws, it stays false and
            // the next call reruns all of them, which is harmless because each step can be
            // repeated.
            _initialized = true;
        }
        finally
        {
            _initializationLock.Release();
        }
    }
}
