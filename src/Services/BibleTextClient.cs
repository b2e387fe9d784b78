/*
 * Downloads one supported Bible translation and turns it into an ordered, validated list of
 * verses. DownloadAsync buffers the whole response in memory and hands it to ParseAsync.
 * ParseAsync reads one of two JSON layouts, or streams an XML layout, depending on the
 * translation's flags. The parsed verses are then filtered to the translation's own books and
 * chapters, sorted, and passed through Validate, which throws InvalidDataException on gaps,
 * duplicates or out-of-order entries. Before parsing, the "bbe" XML goes through PrepareBbeAsync,
 * which can append missing closing tags.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Xml;
using CyroLia.Models;

namespace CyroLia.Services;

/// <summary>Downloads and parses Bible texts from HelloAO, GetBible, and Open Bible.</summary>
public sealed class BibleTextClient(HttpClient http)
{
    /// <summary>
    /// The two JSON flags are checked in order, so the first flag wins when both are set. Any other
    /// id must be a key in OpenBibleFiles, or the lookup throws KeyNotFoundException.
    /// </summary>
    public static string SourceUrl(BibleTranslation translation) =>
        translation.UsesHelloAo ? $"https://bible.helloao.org/api/{translation.Id}/complete.simple.json" :
        translation.UsesGetBible ? $"https://api.getbible.net/v3/{translation.Id}.json" :
        $"https://raw.githubusercontent.com/seven1m/open-bibles/master/{OpenBibleFiles[translation.Id]}";

    public async Task<BibleTextResource> DownloadAsync(BibleTranslation translation, CancellationToken token)
    {
        // Only translations listed in BibleTranslation.Available are fetched, and anything else
        // fails before a request is sent.
        if (!BibleTranslation.Available.Contains(translation)) throw new ArgumentException("Unsupported Bible resource.");
        // The linked source adds a three-minute limit on top of the caller's token. Reassigning
        // token makes every later await stop on either cancellation.
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
        timeout.CancelAfter(TimeSpan.FromMinutes(3));
        token = timeout.Token;
        // ResponseHeadersRead returns once the headers arrive, so the body download below still
        // runs under the same timeout.
        using var response = await http.GetAsync(SourceUrl(translation), HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        await using var stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false);
        using var buffer = new MemoryStream();
        await stream.CopyToAsync(buffer, token).ConfigureAwait(false);
        // Rewinding is required because ParseAsync reads from the current position and would
        // otherwise see an empty stream.
        buffer.Position = 0;
        return await ParseAsync(buffer, translation, token).ConfigureAwait(false);
    }

    public static async Task<BibleTextResource> ParseAsync(Stream stream, BibleTranslation translation, CancellationToken token)
    {
        var verses = new List<BibleTextVerse>();

        if (translation.UsesHelloAo || translation.UsesGetBible)
        {
            using var document = await JsonDocument.ParseAsync(stream, cancellationToken: token).ConfigureAwait(false);
            var root = document.RootElement;
            // The response must name the requested translation, or a mismatched file is rejected
            // before any verse is read.
            string? responseTranslation = translation.UsesHelloAo
                ? root.GetProperty("translation").GetProperty("id").GetString()
                : root.GetProperty("abbreviation").GetString();
            if (responseTranslation != translation.Id)
                throw new InvalidDataException("Bible resource identity mismatch.");

            foreach (var bookElement in root.GetProperty("books").EnumerateArray())
            {
                // For the first layout, the book id's position in BibleCatalog.BookIds plus one
                // gives the book number, e.g. index 0 gives book 1. An unknown id gives -1 + 1 =
                // 0, which the range check below skips.
                int book = translation.UsesHelloAo
                    ? Array.IndexOf(BibleCatalog.BookIds, bookElement.GetProperty("id").GetString()) + 1
                    : bookElement.GetProperty("nr").GetInt32();
                // Books outside 1..66 are skipped silently, not rejected.
                if (book < 1 || book > 66) continue;
                if (translation.UsesHelloAo && bookElement.TryGetProperty("translationId", out var passageTranslation) &&
                    passageTranslation.GetString() != translation.Id) throw new InvalidDataException("Book identity mismatch.");

                foreach (var chapterElement in bookElement.GetProperty("chapters").EnumerateArray())
                {
                    token.ThrowIfCancellationRequested();
                    // In the first layout the chapter object sits under a "chapter" property; in
                    // the second the array element is the chapter itself.
                    var chapter = translation.UsesHelloAo ? chapterElement.GetProperty("chapter") : chapterElement;
                    int chapterNumber = chapter.GetProperty(translation.UsesHelloAo ? "number" : "chapter").GetInt32();
                    foreach (var element in chapter.GetProperty(translation.UsesHelloAo ? "content" : "verses").EnumerateArray())
                    {
                        // Only "verse" entries become verses, so any other content type in a
                        // chapter is ignored.
                        if (translation.UsesHelloAo && element.GetProperty("type").GetString() != "verse") continue;
                        // The second layout repeats the chapter number on each verse, and a
                        // disagreement with the enclosing chapter throws.
                        if (!translation.UsesHelloAo && element.GetProperty("chapter").GetInt32() != chapterNumber)
                            throw new InvalidDataException("Verse chapter mismatch.");
                        // Footnote texts are joined with newlines. Verses from the second layout
                        // and from XML get an empty notes string.
                        var notes = translation.UsesHelloAo && element.TryGetProperty("footnotes", out var footnotes)
                            ? string.Join("\n", footnotes.EnumerateArray().Select(n => n.GetProperty("text").GetString())) : "";
                        verses.Add(new(book, chapterNumber, element.GetProperty(translation.UsesHelloAo ? "number" : "verse").GetInt32(),
                            element.GetProperty("text").GetString() ?? "", notes));
                    }
                }
            }
        }
        else
        {
            // Only "bbe" is read fully into memory and possibly repaired; other XML files are read
            // directly from the stream.
            MemoryStream? repaired = translation.Id == "bbe" ? await PrepareBbeAsync(stream, token).ConfigureAwait(false) : null;
            try
            {
                // DTDs are prohibited and no resolver is set, so no external entities are loaded.
                using var xml = XmlReader.Create(repaired ?? stream, new XmlReaderSettings { Async = true, DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                // book, chapter and verse hold the current position. active marks that text is
                // being collected for a verse. noteDepth is the depth of an open note element, or
                // -1 when none is open.
                int book = 0, chapter = 0, verse = 0, noteDepth = -1; bool active = false; var text = new StringBuilder();
                while (await xml.ReadAsync().ConfigureAwait(false))
                {
                    // A cancelled request must stop text extraction while the
                    // enormous Open Bible XML is still being read.
                    token.ThrowIfCancellationRequested();
                    // Inside a note, every node is skipped until the end element at the recorded
                    // depth, so deeper nested elements do not end the skip.
                    if (noteDepth >= 0)
                    {
                        if (xml.NodeType == XmlNodeType.EndElement && xml.Depth == noteDepth) noteDepth = -1;
                        continue;
                    }
                    string name = xml.LocalName;
                    // Every book, chapter or verse start flushes the pending verse first, so text
                    // never spills into the next one. Numbers come from the first non-null of id,
                    // cnumber, the last dot segment of osisID, or n. For example, osisID "Gen.1.3"
                    // gives verse 3. An empty note element records no depth, because no end
                    // element would ever clear it. A verse only becomes active when its number
                    // parses.
                    if (xml.NodeType == XmlNodeType.Element)
                    {
                        if (name is "f" or "x" or "note") { if (!xml.IsEmptyElement) noteDepth = xml.Depth; }
                        else if (name == "book") { FlushVerse(verses, book, chapter, verse, text, ref active); book = Array.IndexOf(BibleCatalog.BookIds, xml.GetAttribute("id")) + 1; }
                        else if (name == "BIBLEBOOK") { FlushVerse(verses, book, chapter, verse, text, ref active); book = int.Parse(xml.GetAttribute("bnumber")!); }
                        else if (name == "div" && xml.GetAttribute("type") == "book") { FlushVerse(verses, book, chapter, verse, text, ref active); book = Array.IndexOf(OsisBooks, xml.GetAttribute("osisID")) + 1; }
                        else if (name is "c" or "CHAPTER" or "chapter") { FlushVerse(verses, book, chapter, verse, text, ref active); if (int.TryParse(xml.GetAttribute("id") ?? xml.GetAttribute("cnumber") ?? xml.GetAttribute("osisID")?.Split('.').Last() ?? xml.GetAttribute("n"), out int c)) chapter = c; }
                        else if (name is "v" or "VERS" or "verse") { FlushVerse(verses, book, chapter, verse, text, ref active); active = int.TryParse(xml.GetAttribute("id") ?? xml.GetAttribute("vnumber") ?? xml.GetAttribute("osisID")?.Split('.').Last() ?? xml.GetAttribute("n"), out verse); }
                        else if (name == "ve") FlushVerse(verses, book, chapter, verse, text, ref active);
                    }
                    else if ((xml.NodeType == XmlNodeType.EndElement && name is "verse" or "VERS" or "book" or "BIBLEBOOK")) FlushVerse(verses, book, chapter, verse, text, ref active);
                    else if (active && xml.NodeType is XmlNodeType.Text or XmlNodeType.Whitespace or XmlNodeType.SignificantWhitespace or XmlNodeType.CDATA) text.Append(xml.Value);
                }
                // This final flush keeps the last verse when the document ends without a closing
                // verse or book tag.
                FlushVerse(verses, book, chapter, verse, text, ref active);
            }
            finally { repaired?.Dispose(); }
        }

        // Keep only the translation's chapters and restore the biblical order.
        var allowed = translation.Books.ToDictionary(BibleTranslation.BookNumber,
            b => translation.ChapterNumbers(b).ToHashSet());
        // A verse whose chapter is not in ChapterNumbers for its book is dropped. The sort
        // restores book, chapter, verse order, which Validate requires.
        verses = verses.Where(v => allowed.TryGetValue(v.Book, out var chapters) && chapters.Contains(v.Chapter))
            .OrderBy(v => v.Book).ThenBy(v => v.Chapter).ThenBy(v => v.Verse).ToList();

        var resulting = new BibleTextResource(translation.Id, verses);
        Validate(resulting, translation);
        return resulting;
    }

    private static async Task<MemoryStream?> PrepareBbeAsync(Stream source, CancellationToken token)
    {
        // leaveOpen leaves disposal of the source stream to the caller. The encoding is detected
        // from a byte order mark, with UTF-8 as the fallback.
        using var reader = new StreamReader(source, Encoding.UTF8, true, -1, leaveOpen: true);
        var text = await reader.ReadToEndAsync(token).ConfigureAwait(false);
        // Only a file with neither closing tag is treated as truncated. It is repaired only if it
        // has exactly 66 book openings, includes REV, and ends with the expected final verse;
        // otherwise it throws.
        if (!text.Contains("</book>") && !text.Contains("</usfx>"))
        {
            int books = Regex.Matches(text, "<book id=").Count;
            if (books != 66 || !text.Contains("<book id=\"REV\">") ||
                    !text.TrimEnd().EndsWith("The grace of the Lord Jesus be with the saints. So be it.<ve/>", StringComparison.Ordinal))
                throw new InvalidDataException("Incomplete BBE source.");
            // Each open book is closed, then the root, e.g. 66 "</book>" tags followed by
            // "</usfx>".
            text += string.Concat(Enumerable.Repeat("</book>", books)) + "</usfx>";
        }
        // ParseAsync owns the returned stream and disposes it in its finally block.
        return new MemoryStream(Encoding.UTF8.GetBytes(text));
    }

    public static void Validate(BibleTextResource resource, BibleTranslation translation)
    {
        if (resource.TranslationId != translation.Id || resource.Verses.Count == 0)
            throw new InvalidDataException("Empty or mismatched Bible resource.");
        var seenVerses = new HashSet<(int Book, int Chapter, int Verse)>();
        var chaptersWithText = new HashSet<(int Book, int Chapter)>();
        (int Book, int Chapter, int Verse) previous = (0, 0, 0);
        foreach (var v in resource.Verses)
        {
            var current = (v.Book, v.Chapter, v.Verse);
            // Tuple CompareTo is lexicographic, so (1, 2, 1) after (1, 1, 30) passes, while (1, 1,
            // 4) after (1, 1, 5) fails, as does any repeat.
            if (v.Book is < 1 or > 66 || v.Chapter < 1 || v.Verse < 1 || v.Text is null ||
                    !seenVerses.Add(current) || current.CompareTo(previous) <= 0)
                throw new InvalidDataException("Invalid Bible verse sequence.");
            // Blank verses are allowed, but they do not make their chapter count as present.
            if (!string.IsNullOrWhiteSpace(v.Text)) chaptersWithText.Add((v.Book, v.Chapter));
            previous = current;
        }
        // Each chapter the translation declares needs at least one non-blank verse, or the error
        // names the first missing book and chapter.
        foreach (var book in translation.Books)
            foreach (var chapter in translation.ChapterNumbers(book))
                if (!chaptersWithText.Contains((BibleTranslation.BookNumber(book), chapter)))
                    throw new InvalidDataException($"Incomplete Bible resource: {book.Name} {chapter}.");
    }

    private static void FlushVerse(List<BibleTextVerse> verses, int book, int chapter, int verse, StringBuilder text, ref bool active)
    {
        // A verse is kept only while collecting and at a valid position; otherwise the buffered
        // text is discarded.
        if (active && book is >= 1 and <= 66 && chapter > 0 && verse > 0)
            verses.Add(new(book, chapter, verse, text.ToString(), ""));
        active = false; text.Clear();
    }
    /// <summary>
    /// OSIS book codes in canonical order, so IndexOf plus one gives the book number for a div's
    /// osisID.
    /// </summary>
    private static readonly string[] OsisBooks = "Gen Exod Lev Num Deut Josh Judg Ruth 1Sam 2Sam 1Kgs 2Kgs 1Chr 2Chr Ezra Neh Esth Job Ps Prov Eccl Song Isa Jer Lam Ezek Dan Hos Joel Amos Obad Jonah Mic Nah Hab Zeph Hag Zech Mal Matt Mark Luke John Acts Rom 1Cor 2Cor Gal Eph Phil Col 1Thess 2Thess 1Tim 2Tim Titus Phlm Heb Jas 1Pet 2Pet 1John 2John 3John Jude Rev".Split(' ');
    /// <summary>
    /// The XML file's format decides which element names in ParseAsync match its books, chapters
    /// and verses.
    /// </summary>
    private static readonly Dictionary<string, string> OpenBibleFiles = new()
    {
        ["web"] = "eng-web.usfx.xml", ["webbe"] = "eng-gb-webbe.usfx.xml", ["kjv"] = "eng-kjv.osis.xml",
        ["asv"] = "eng-asv.zefania.xml", ["bbe"] = "eng-bbe.usfx.xml", ["darby"] = "eng-darby.zefania.xml",
        ["almeida"] = "por-almeida.usfx.xml", ["rccv"] = "ron-rccv.usfx.xml",
        ["clementine"] = "lat-clementine.usfx.xml", ["cuv"] = "chi-cuv.usfx.xml"
    };
}
