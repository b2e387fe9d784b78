namespace CyroLia.Community;

public sealed record RegisterMember(string Email, string Password, string DisplayName);

public sealed record LoginMember(string Email, string Password);

/// <summary>
/// Role is "AppManager" for the members who approve and edit hymns, "Member" for the others.
/// </summary>
public sealed record MemberProfile(string Email, string DisplayName, string Role)
{
    public const string AppManagerRole = "AppManager";

    public bool IsAppManager => Role == AppManagerRole;
}

public sealed record MemberServiceStatus(bool Available, string Message);
