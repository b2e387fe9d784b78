/*
 * Builds PDF files from hymns or a Bible passage by handing text, size and spacing to a private
 * writer that wraps words and starts a new A4 page when the cursor nears the bottom margin. Each
 * export first asks PdfExportSelection which hymns or chapters to include, then writes headings,
 * body lines and credits in reading order, and saves the built bytes to the cache folder under a
 * name made from a title. The writer keeps one current page and a vertical cursor, so text must be
 * written in order. Characters the Helvetica fonts cannot draw are replaced, and the replacement
 * is remembered per character.
 */
using System.Globalization;
using System.Text;
using CyroLia.Community;
using CyroLia.Infrastructure.Database.Entities;
using CyroLia.Models;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace CyroLia.Services;

/// <summary>
/// Writes hymns and Bible passages to PDF files in the app's cache folder, with the standard
/// Helvetica fonts; the selection's own errors reach the caller unchanged.
/// </summary>
public sealed class PdfExporter(BibleService bible)
{
    /// <summary>
    /// Returns the path of the saved file. An empty selection throws instead of producing an empty
    /// PDF.
    /// </summary>
    public Task<string> ExportHymnsAsync(IEnumerable<HymnEntity> shown, int? from = null, int? to = null)
    {
        var hymns = PdfExportSelection.Hymns(shown, from, to);
        if (hymns.Count == 0)
            throw new ArgumentException("No hymns match the chosen numbers.");
        var pdf = new PdfWriter();
        foreach (var hymn in hymns)
        {
            // Each hymn opens with a bold heading 14 points below what came before. For the first
            // hymn the cursor goes from 786 to 772, and the 16-point line then drops it by 21.6 to
            // a baseline of 750.4.
            pdf.Write($"{hymn.NumberDisplay} · {hymn.Title}", 16, bold: true, before: 14);
            pdf.Write(hymn.CollectionDisplay, 10);
            foreach (var stanza in HymnLocations.Stanzas(hymn.Lyrics))
            {
                // Only the first line of each stanza gets an 8-point gap, which is what separates
                // stanzas on the page; later lines follow at plain line spacing.
                var first = true;
                foreach (var line in HymnLocations.Lines(stanza))
                {
                    pdf.Write(line, 11, before: first ? 8 : 0);
                    first = false;
                }
            }
            // Blank parts are dropped before joining, so no stray separators appear. With only
            // MusicBy and SourceCredit set, the line reads "Music: … · …".
            var credits = string.Join(" · ", new[]
            {
                string.IsNullOrWhiteSpace(hymn.LyricsBy) ? "" : "Words: " + hymn.LyricsBy,
                string.IsNullOrWhiteSpace(hymn.MusicBy) ? "" : "Music: " + hymn.MusicBy,
                hymn.CopyrightStatus == CopyrightStatuses.PublicDomain ? "Public domain" : "",
                hymn.SourceCredit
            }.Where(part => !string.IsNullOrWhiteSpace(part)));
            // When every part is blank the credits string is empty, and Write still moves the
            // cursor down one line without drawing anything.
            pdf.Write(credits, 9, before: 8);
        }
        // The title is fixed, so each hymn export saves to the same Hymns.pdf in the cache folder,
        // replacing the previous one.
        return pdf.SaveAsync("Hymns");
    }

    /// <summary>
    /// Chapter and verse bounds are inclusive. The heading is "John 3:16–18" within one chapter and
    /// "John 3:16–4:2" across chapters.
    /// </summary>
    public async Task<string> ExportPassageAsync(BibleTranslation translation, BibleBook book, int fromChapter, int fromVerse,
        int toChapter, int toVerse, CancellationToken token = default)
    {
        // The chapter list is worked out before any Bible text is read, so a selection error
        // surfaces before the first read.
        var chapters = PdfExportSelection.Chapters(translation, book, fromChapter, toChapter, fromVerse, toVerse);
        var reference = fromChapter == toChapter
            ? $"{book.Name} {fromChapter}:{fromVerse}–{toVerse}"
            : $"{book.Name} {fromChapter}:{fromVerse}–{toChapter}:{toVerse}";
        var pdf = new PdfWriter();
        pdf.Write(reference, 16, bold: true);
        pdf.Write(translation.Name, 10);
        foreach (var chapter in chapters)
        {
            // Chapters are read one at a time, each awaited before the next, which keeps them in
            // order on the page; the token is passed to every read.
            var passage = await bible.ReadChapterAsync(translation, book, chapter, token);
            // Verse bounds apply only at the edges. For 3:16 to 5:2, chapter 3 gets (16, null),
            // chapter 4 gets (null, null) and chapter 5 gets (null, 2).
            var verses = PdfExportSelection.Verses(passage, chapter == fromChapter ? fromVerse : null, chapter == toChapter ? toVerse : null);
            // A chapter heading is written only when the passage spans chapters, since the top
            // reference already names a single chapter.
            if (chapters.Length > 1)
                pdf.Write(passage.Reference, 12, bold: true, before: 10);
            foreach (var verse in verses)
                pdf.Write($"{verse.Number} {verse.Text}", 11, before: 4);
        }
        pdf.Write(translation.Attribution, 9, before: 12);
        // The reference doubles as the file name; SaveAsync turns its colon into a dot.
        return await pdf.SaveAsync(reference);
    }

    /// <summary>Lays text out top to bottom on A4 pages, wrapping at the margins.</summary>
    private sealed class PdfWriter
    {
        // A4 in points.
        private const double PageWidth = 595, PageHeight = 842, Margin = 56;
        /// <summary>
        /// One builder collects every page. Pages are added as the cursor runs out of room, and the
        /// document is built only at save time.
        /// </summary>
        private readonly PdfDocumentBuilder _builder = new();
        private readonly PdfDocumentBuilder.AddedFont _regular, _bold;
        /// <summary>
        /// Holds the drawable replacement for each character already seen, so each distinct
        /// character is tested against the fonts once per writer.
        /// </summary>
        private readonly Dictionary<char, char> _drawable = [];
        private PdfPageBuilder _page;
        /// <summary>
        /// Baseline of the last line written, in points measured up from the page bottom; it only
        /// decreases until a new page resets it.
        /// </summary>
        private double _y;

        public PdfWriter()
        {
            // Both fonts are registered before the first page is added, and that page is created
            // at once so Width and CanDraw always have a page to measure on.
            _regular = _builder.AddStandard14Font(Standard14Font.Helvetica);
            _bold = _builder.AddStandard14Font(Standard14Font.HelveticaBold);
            _page = NewPage();
        }

        private PdfPageBuilder NewPage()
        {
            // Resets the cursor to the top margin, 842 − 56 = 786 points; the next Line call
            // lowers it by one line height before drawing.
            _y = PageHeight - Margin;
            return _page = _builder.AddPage(PageWidth, PageHeight);
        }

        /// <summary>
        /// Greedy word wrap: words join the current line until line plus next word measures over
        /// 483 points (595 − 2 × 56), then the line is flushed and that word starts the next one.
        /// Blank text still yields one empty line, through DefaultIfEmpty.
        /// </summary>
        public void Write(string text, double size, bool bold = false, double before = 0)
        {
            var font = bold ? _bold : _regular;
            var width = PageWidth - 2 * Margin;
            // The gap is subtracted before Line checks for room. When Line then starts a new page,
            // the cursor resets to the top and the gap does not appear there.
            _y -= before;
            var line = "";
            foreach (var word in Drawable(text).Split(' ', StringSplitOptions.RemoveEmptyEntries).DefaultIfEmpty(""))
            {
                var candidate = line.Length == 0 ? word : line + " " + word;
                // The line.Length check keeps a first word on its line even when that word alone
                // is wider than 483 points; such a word is never split.
                if (line.Length > 0 && Width(candidate, size, font) > width)
                {
                    Line(line, size, font);
                    candidate = word;
                }
                line = candidate;
            }
            Line(line, size, font);
        }

        private void Line(string text, double size, PdfDocumentBuilder.AddedFont font)
        {
            // Checks that a glyph of this size still fits above the bottom margin. At 11 points
            // with the cursor at 65, 65 − 11 = 54 is below 56, so a new page starts.
            if (_y - size < Margin)
                NewPage();
            // Line height is 1.35 times the font size, e.g. 14.85 points for 11-point verse text.
            _y -= size * 1.35;
            // An empty line still uses its height, which is how blank writes make vertical space.
            if (text.Length > 0)
                _page.AddText(text, size, new PdfPoint(Margin, _y), font);
        }

        /// <summary>
        /// Width is where the last measured glyph's baseline ends when starting from x = 0. Write
        /// only measures candidates that contain a word, so there is always a last entry.
        /// </summary>
        private double Width(string text, double size, PdfDocumentBuilder.AddedFont font) =>
            _page.MeasureText(text, size, new PdfPoint(0, 0), font)[^1].EndBaseLine.X;

        /// <summary>
        /// Characters the standard font cannot draw become their unaccented letter, or "?".
        /// </summary>
        private string Drawable(string text)
        {
            var result = new StringBuilder(text.Length);
            // Line breaks and tabs become spaces, so Write's split on spaces treats them as word
            // separators.
            foreach (var c in text.ReplaceLineEndings(" ").Replace('\t', ' '))
            {
                if (!_drawable.TryGetValue(c, out var drawn))
                {
                    // Decomposes to FormD and keeps the first character that is not a combining
                    // mark, so "é" yields "e"; if every part is a mark, the default "?" is used.
                    var plain = c.ToString().Normalize(NormalizationForm.FormD)
                        .FirstOrDefault(p => CharUnicodeInfo.GetUnicodeCategory(p) != UnicodeCategory.NonSpacingMark, '?');
                    // The original character wins if both fonts draw it, then the unaccented
                    // letter, then "?". A "?" result is cached too, so failed characters are not
                    // measured again.
                    drawn = _drawable[c] = CanDraw(c) ? c : CanDraw(plain) ? plain : '?';
                }
                result.Append(drawn);
            }
            return result.ToString();
        }

        /// <summary>
        /// A character counts as drawable only when measuring it succeeds in both regular and bold,
        /// so text of either weight can use the cached result. An InvalidOperationException from
        /// measuring is taken to mean the glyph is missing.
        /// </summary>
        private bool CanDraw(char c)
        {
            try
            {
                _page.MeasureText(c.ToString(), 10, new PdfPoint(0, 0), _regular);
                _page.MeasureText(c.ToString(), 10, new PdfPoint(0, 0), _bold);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public async Task<string> SaveAsync(string title)
        {
            // Characters invalid in file names, plus ':', which the platform list may not contain,
            // become '.'. "John 3:16–18" is saved as "John 3.16–18.pdf".
            var name = string.Concat(title.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == ':' ? '.' : c));
            var file = Path.Combine(FileSystem.CacheDirectory, name + ".pdf");
            // Build produces the whole document in memory, and WriteAllBytesAsync replaces any
            // file of the same name.
            await File.WriteAllBytesAsync(file, _builder.Build());
            return file;
        }
    }
}
