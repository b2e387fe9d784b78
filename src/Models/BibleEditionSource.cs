/*
 * Groups an edition's name, language, chapter data, attribution and source URL in one record.
 */
using System.Collections.Generic;

namespace CyroLia.Models;

/// <summary>
/// Generated equality compares the array and dictionary by reference, not by their contents.
/// </summary>
internal sealed record BibleEditionSource(
    string Name,
    string Language,
    int[] Chapters,
    Dictionary<string, int[]> ChapterNumbers,
    string Attribution,
    string SourceUrl);
