/*
 * Immutable record holding an access token, its type, lifetime and refresh token.
 */
namespace CyroLia.Community;

/// <summary>
/// Being a positional record, two tokens with identical fields compare equal.
/// </summary>
public sealed record MemberToken(string TokenType, string AccessToken, int ExpiresIn, string RefreshToken);
