using CyroLia.Controls;
using CyroLia.Models;
using CyroLia.Services;

namespace CyroLia.Views;

/// <summary>
/// Bible reading (translation, book, chapter), word search across chosen translations, and PDF
/// export of a passage from the current chapter.
/// </summary>
public sealed class BiblePage : WorshipPage
{
    private readonly BibleService _bible;
    private readonly BibleSearchService _search;
    private readonly PdfExporter _exporter;
    private readonly Picker _translations = new() { Title = "Translation", ItemsSource = BibleTranslation.Available.ToList() };
    private readonly Picker _books = new() { Title = "Book", ItemDisplayBinding = new Binding(nameof(BibleBook.Name)) };
    private readonly Picker _chapters = new() { Title = "Chapter" };
    private readonly Label _reference = new(), _error = new(), _progress = new(), _totals = new(), _unavailable = new();
    private readonly VerticalStackLayout _verses = new() { Spacing = 8 }, _hits = new() { Spacing = 6 };
    private readonly Entry _words = new() { Placeholder = "Words to search for" };
    private readonly Entry _fromVerse = new() { Placeholder = "From verse", Keyboard = Keyboard.Numeric };
    private readonly Entry _toChapter = new() { Placeholder = "To chapter", Keyboard = Keyboard.Numeric };
    private readonly Entry _toVerse = new() { Placeholder = "To verse", Keyboard = Keyboard.Numeric };
    private readonly Dictionary<BibleTranslation, CheckBox> _searchIn = [];
    private CancellationTokenSource? _searching;
    private bool _choosing;
    private int _reads;

    public BiblePage(BibleService bible, BibleSearchService search, PdfExporter exporter)
    {
        (_bible, _search, _exporter) = (bible, search, exporter);
        Title = "Bible";
        _reference.SetDynamicResource(StyleProperty, "Heading");
        foreach (var label in new[] { _error, _progress, _totals, _unavailable })
            label.SetDynamicResource(StyleProperty, "Caption");
        _translations.SelectedIndexChanged += (_, _) => Choose(books: true);
        _books.SelectedIndexChanged += (_, _) => Choose(books: false);
        _chapters.SelectedIndexChanged += async (_, _) => { if (!_choosing) await ReadAsync(); };

        var searchIn = new VerticalStackLayout();
        foreach (var translation in BibleTranslation.Available)
        {
            var box = _searchIn[translation] = new CheckBox();
            searchIn.Add(new HorizontalStackLayout { Children = { box, new Label { Text = translation.ToString(), VerticalOptions = LayoutOptions.Center } } });
        }
        var searchButton = new Button { Text = "Search", MinimumHeightRequest = 48 };
        searchButton.Clicked += async (_, _) => await SearchAsync();
        var export = new Button { Text = "Export PDF", MinimumHeightRequest = 48 };
        export.Clicked += async (_, _) => await ExportAsync();

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 16, Spacing = 10, MaximumWidthRequest = 760,
                Children =
                {
                    new SelectField { Caption = "Translation", Input = _translations },
                    new Grid
                    {
                        ColumnSpacing = 8, ColumnDefinitions = { new(GridLength.Star), new(GridLength.Star) },
                        Children = { new SelectField { Caption = "Book", Input = _books }, Column(new SelectField { Caption = "Chapter", Input = _chapters }, 1) }
                    },
                    new ReadingToolbar(), _reference, _error, _verses,
                    Section("SEARCH"), _words, searchIn, searchButton, _progress, _totals, _unavailable, _hits,
                    Section("EXPORT PDF FROM THIS CHAPTER"), _fromVerse, _toChapter, _toVerse, export
                }
            }
        };
    }

    // The first time, WEB Psalm 23 (included with the app) is shown.
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (_translations.SelectedItem is null)
            await Open(BibleTranslation.Available[0], BibleCatalog.Books[18], 23);
    }

    private static View Column(View view, int column)
    {
        Grid.SetColumn(view, column);
        return view;
    }

    private static Label Section(string text)
    {
        var label = new Label { Text = text, Margin = new Thickness(0, 16, 0, 0) };
        label.SetDynamicResource(StyleProperty, "Eyebrow");
        return label;
    }

    private BibleTranslation Translation => (BibleTranslation)_translations.SelectedItem;
    private BibleBook Book => (BibleBook)_books.SelectedItem;
    private int Chapter => (int)_chapters.SelectedItem;

    /// <summary>Shows a translation's book and chapter, as a search hit does.</summary>
    public async Task Open(BibleTranslation translation, BibleBook book, int chapter)
    {
        _choosing = true;
        _translations.SelectedItem = translation;
        _books.ItemsSource = translation.Books;
        _books.SelectedItem = translation.Books.First(b => b.Name == book.Name);
        _chapters.ItemsSource = translation.ChapterNumbers(book).ToList();
        _chapters.SelectedItem = chapter;
        _choosing = false;
        _searchIn[translation].IsChecked = true;
        await ReadAsync();
    }

    // A new translation refills the books, a new book the chapters; the first chapter is read.
    private void Choose(bool books)
    {
        if (_choosing || _translations.SelectedItem is null)
            return;
        _choosing = true;
        if (books)
        {
            _books.ItemsSource = Translation.Books;
            _books.SelectedItem = Translation.Books.FirstOrDefault(b => b.Name == (_books.SelectedItem as BibleBook)?.Name) ?? Translation.Books[0];
        }
        _chapters.ItemsSource = Translation.ChapterNumbers(Book).ToList();
        _chapters.SelectedIndex = -1;
        _choosing = false;
        _chapters.SelectedIndex = 0;
    }

    private async Task ReadAsync()
    {
        if (_chapters.SelectedItem is null)
            return;
        var read = ++_reads;
        _reference.Text = $"{Book.Name} {Chapter}";
        _verses.Clear();
        _error.Text = "";
        try
        {
            var passage = await _bible.ReadChapterAsync(Translation, Book, Chapter);
            if (read != _reads)
                return;
            foreach (var verse in passage.Verses)
            {
                var text = new Label { Text = $"{verse.Number} {verse.Text}", FontFamily = "BookSerif", LineHeight = 1.35 };
                text.SetDynamicResource(Label.FontSizeProperty, "ReadingFontSize");
                _verses.Add(text);
                if (!string.IsNullOrWhiteSpace(verse.SourceNotes))
                {
                    var note = new Label { Text = "Note: " + verse.SourceNotes };
                    note.SetDynamicResource(StyleProperty, "Caption");
                    _verses.Add(note);
                }
            }
            _toChapter.Text = Chapter.ToString();
        }
        catch (InvalidOperationException exception)
        {
            if (read == _reads)
                _error.Text = exception.Message;
        }
    }

    private async Task SearchAsync()
    {
        _searching?.Cancel();
        var searching = _searching = new CancellationTokenSource();
        var translations = _searchIn.Where(choice => choice.Value.IsChecked).Select(choice => choice.Key).ToList();
        _hits.Clear();
        (_totals.Text, _unavailable.Text) = ("", "");
        try
        {
            var report = await _search.SearchAsync(_words.Text ?? "", translations,
                new Progress<BibleSearchProgress>(p => _progress.Text = $"{p.Message} {p.Completed} of {p.Total}"), searching.Token);
            _totals.Text = $"{report.TotalMatches} matches in {report.SearchedResources} of {translations.Count} resources"
                + (report.Hits.Count < report.TotalMatches ? $" · the first {report.Hits.Count} shown" : "");
            _unavailable.Text = report.UnavailableResources.Count == 0 ? "" : "Could not be had: " + string.Join(", ", report.UnavailableResources);
            foreach (var hit in report.Hits)
            {
                var open = new Button { Text = $"{hit.Reference} · {hit.Translation.Id.ToUpperInvariant()} — {hit.Verse.Text}", MinimumHeightRequest = 44 };
                open.SetDynamicResource(StyleProperty, "SecondaryButton");
                open.Clicked += async (_, _) => await Open(hit.Translation, hit.Book, hit.Verse.Chapter);
                _hits.Add(open);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    // A number that does not read counts as 0, which the selection refuses as not positive.
    private static int Number(string? text, int blank) =>
        string.IsNullOrWhiteSpace(text) ? blank : int.TryParse(text.Trim(), out var n) ? n : 0;

    private async Task ExportAsync()
    {
        try
        {
            var file = await _exporter.ExportPassageAsync(Translation, Book, Chapter, Number(_fromVerse.Text, 1),
                Number(_toChapter.Text, Chapter), Number(_toVerse.Text, 0));
            await Share.Default.RequestAsync(new ShareFileRequest { Title = _reference.Text, File = new ShareFile(file) });
        }
        catch (Exception exception) when (exception is ArgumentException or InvalidOperationException)
        {
            await DisplayAlertAsync("Export PDF", exception.Message, "OK");
        }
    }
}
