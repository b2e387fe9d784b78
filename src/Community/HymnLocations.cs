namespace CyroLia.Community;

public static class HymnLocations
{
    /// <summary>
    /// A stanza is a block separated by a blank line. Line endings are normalised first so
    /// "\r\n\r\n" also splits, and blank blocks, spaces alone included, are dropped, so three blank
    /// lines still divide only two stanzas.
    /// </summary>
    public static string[] Stanzas(string lyrics) => lyrics.ReplaceLineEndings("\n").Split("\n\n", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    /// <summary>
    /// Lines are not trimmed or filtered, so a stanza that contains a whitespace-only line still
    /// counts that line.
    /// </summary>
    public static string[] Lines(string stanza) => stanza.ReplaceLineEndings("\n").Split('\n');
    /// <summary>
    /// Both numbers are 1-based. A line with no stanza is invalid, and a null line accepts any
    /// existing stanza. Lyrics with no text give zero stanzas, so every stanza number fails.
    /// </summary>
    public static bool Valid(string lyrics, int? stanza, int? line) => stanza is null ? line is null : stanza >= 1 && stanza <= Stanzas(lyrics).Length && (line is null ? true : line >= 1 && line <= Lines(Stanzas(lyrics)[stanza.Value - 1]).Length);
}
