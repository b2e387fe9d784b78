namespace CyroLia.Models;

/// <summary>
/// The church collections a hymn can belong to, as the pickers show them.
/// </summary>
public static class HymnCollections
{
    public const string Shared = "Shared / interdenominational";

    public static readonly string[] Denominations =
    [
        Shared,
        "RCCG — Redeemed Christian Church of God",
        "MFM — Mountain of Fire and Miracles Ministries",
        "GOFAMINT — Gospel Faith Mission International",
        "CAC — Christ Apostolic Church",
        "Deeper Life Bible Church"
    ];

    /// <summary>
    /// Blank values give the shared label; a listed name or its short form before " — " gives the
    /// listed name, ignoring case; any other value is kept, trimmed.
    /// </summary>
    public static string Normalize(string? denomination)
    {
        var value = (denomination ?? "").Trim();
        if (value.Length == 0)
            return Shared;
        return Denominations.FirstOrDefault(d =>
                d.Equals(value, StringComparison.OrdinalIgnoreCase)
                || d.Split(" — ")[0].Equals(value, StringComparison.OrdinalIgnoreCase))
            ?? value;
    }
}
