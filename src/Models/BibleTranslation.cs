namespace CyroLia.Models;

/// <summary>
/// One Bible edition the app can read and search. HelloAO and GetBible editions are read from
/// those services; the others come from the Open Bible files and bible-api.com.
/// </summary>
public sealed class BibleTranslation
{
    private readonly BibleEditionSource _source;

    private BibleTranslation(string id, BibleEditionSource source, bool usesHelloAo = false, bool usesGetBible = false)
    {
        Id = id;
        _source = source;
        UsesHelloAo = usesHelloAo;
        UsesGetBible = usesGetBible;
        Books = BibleCatalog.Books
            .Where((book, index) => source.Chapters[index] > 0 || source.ChapterNumbers.ContainsKey(BibleCatalog.BookIds[index]))
            .ToArray();
    }

    public string Id { get; }
    public string Name => _source.Name;
    public string Language => _source.Language;
    public string Attribution => _source.Attribution;
    public string SourceUrl => _source.SourceUrl;
    public bool UsesHelloAo { get; }
    public bool UsesGetBible { get; }
    public BibleBook[] Books { get; }

    /// <summary>
    /// The edition's own chapter list for a book where it has one (keyed by USFM id), else 1 to
    /// the book's chapter count; empty for a book the edition does not hold.
    /// </summary>
    public int[] ChapterNumbers(BibleBook book)
    {
        var index = BookNumber(book) - 1;
        if (index < 0)
            return [];
        return _source.ChapterNumbers.TryGetValue(BibleCatalog.BookIds[index], out var numbers)
            ? numbers
            : Enumerable.Range(1, _source.Chapters[index]).ToArray();
    }

    /// <summary>1-based position of the book in the catalogue, matched by name; 0 when unknown.</summary>
    public static int BookNumber(BibleBook book) =>
        Array.FindIndex(BibleCatalog.Books, b => b.Name == book.Name) + 1;

    public override string ToString() => $"{Name} ({Language})";

    private static BibleTranslation OpenBible(string id, string name, string language, string attribution) =>
        new(id, new BibleEditionSource(name, language, BibleCatalog.ChapterCounts, [], attribution, ""));

    public static readonly IReadOnlyList<BibleTranslation> Available =
    [
        OpenBible("web", "World English Bible", "English", "World English Bible: public domain."),
        OpenBible("webbe", "World English Bible, British Edition", "English", "World English Bible, British Edition: public domain."),
        OpenBible("kjv", "King James Version", "English", "King James Version (1611, 1769 text): public domain outside the United Kingdom; Crown rights apply within it."),
        OpenBible("asv", "American Standard Version", "English", "American Standard Version (1901): public domain."),
        OpenBible("bbe", "Bible in Basic English", "English", "Bible in Basic English (1949, 1964): public domain."),
        OpenBible("darby", "Darby Translation", "English", "Darby Translation (1890): public domain."),
        OpenBible("almeida", "João Ferreira de Almeida", "Portuguese", "João Ferreira de Almeida translation: public domain."),
        OpenBible("rccv", "Romanian Corrected Cornilescu Version", "Romanian", "Romanian Corrected Cornilescu Version: public domain."),
        OpenBible("clementine", "Clementine Latin Vulgate", "Latin", "Clementine Vulgate (1592): public domain."),
        OpenBible("cuv", "Chinese Union Version", "Chinese", "Chinese Union Version (1919): public domain."),
        new("BSB", new BibleEditionSource("Berean Standard Bible", "English", BibleCatalog.ChapterCounts, [],
            "Berean Standard Bible: dedicated to the public domain in 2023. Text and notes from the Free Use Bible API (HelloAO).",
            "https://bible.helloao.org/"), usesHelloAo: true),
        new("ylt", new BibleEditionSource("Young's Literal Translation", "English", BibleCatalog.ChapterCounts, [],
            "Young's Literal Translation (1898): public domain. Text from GetBible.", ""), usesGetBible: true)
    ];
}
