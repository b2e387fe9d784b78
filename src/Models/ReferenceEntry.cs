namespace CyroLia.Models;

/// <summary>
/// Lightweight projection shared by the reference index views.
/// </summary>
public sealed record ReferenceEntry(string Category, string Title, string Subtitle, string Details, string Url = "", string Asset = "");
