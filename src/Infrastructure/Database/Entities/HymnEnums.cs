/*
 * Enum values stored on hymns. In each enum that has Unknown, Unknown is the zero default; in the
 * languages enum, English is the zero value.
 */
namespace CyroLia.Infrastructure.Database.Entities;

public enum HymnCategories
{
    Unknown,
    Hymn,
    Liturgy,
    Worship,
    Adoration,
    Doxology
}

public enum HymnThemes
{
    Unknown,
    Grace,
    Trinity,
    Praise
}

public enum HymnMeters
{
    Unknown
}

public enum HymnKeySignatures
{
    Unknown
}

public enum HymnLanguages
{
    English
}

public enum CopyrightStatuses
{
    Unknown,
    PublicDomain
}
