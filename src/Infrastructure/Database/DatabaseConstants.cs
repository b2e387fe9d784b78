/*
 * Builds the SQLite database file path inside the app's data directory.
 */
namespace CyroLia.Infrastructure.Database;

public static class DatabaseConstants
{
    public const string DatabaseFilename = "zalrevik.db3";

    public static string DatabasePath =>
        Path.Combine(FileSystem.AppDataDirectory, DatabaseFilename);
}
