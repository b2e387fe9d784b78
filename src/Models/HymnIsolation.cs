using CyroLia.Infrastructure.Database.Entities;

namespace CyroLia.Models;

/// <summary>
/// A member's contribution ("community:" source key) stays on this device, held for Admin review,
/// until an AppManager's save publishes it (PublicationRevision above zero).
/// </summary>
public static class HymnIsolation
{
    public const string CommunityPrefix = "community:";

    public static bool IsIsolated(HymnEntity hymn) =>
        hymn.SourceKey.StartsWith(CommunityPrefix, StringComparison.Ordinal) && hymn.PublicationRevision <= 0;

    public static IEnumerable<HymnEntity> Visible(IEnumerable<HymnEntity> hymns) =>
        hymns.Where(hymn => !IsIsolated(hymn));
}
