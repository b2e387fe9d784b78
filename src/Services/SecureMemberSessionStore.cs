/*
 * Keeps one member session token in the platform's secure storage under a single fixed key, which
 * read, write and remove all use.
 */
using Microsoft.Maui.Storage;

namespace CyroLia.Services;

/// <summary>Stores the member token in MAUI's encrypted per-app storage.</summary>
internal sealed class SecureMemberSessionStore : IMemberSessionStore
{
    private const string Key = "zalrevik_member_session_v1";

    public Task<string?> ReadAsync() => SecureStorage.Default.GetAsync(Key);
    public Task WriteAsync(string value) => SecureStorage.Default.SetAsync(Key, value);
    public Task RemoveAsync()
    {
        // Remove is synchronous here, so a completed task is returned.
        SecureStorage.Default.Remove(Key);
        return Task.CompletedTask;
    }
}
