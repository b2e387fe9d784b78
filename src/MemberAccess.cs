using CyroLia.Services;

namespace CyroLia;

/// <summary>The app's one CommunityClient, for pages built without constructor injection.</summary>
public static class MemberAccess
{
    public static CommunityClient Client =>
        MauiProgram.Services?.GetRequiredService<CommunityClient>()
        ?? throw new InvalidOperationException("The app has not started.");
}
