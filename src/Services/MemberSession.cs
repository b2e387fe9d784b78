using CyroLia.Community;

namespace CyroLia.Services;

/// <summary>The signed-in member: the token the service issued, when it expires, and the profile.</summary>
public sealed record MemberSession(MemberToken Token, DateTime ExpiresUtc, MemberProfile Profile);

/// <summary>Keeps the serialized session between app runs.</summary>
public interface IMemberSessionStore
{
    Task<string?> ReadAsync();
    Task WriteAsync(string value);
    Task RemoveAsync();
}
