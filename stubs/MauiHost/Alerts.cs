// Stand-in for the MAUI platform host's dialogs: alerts, action sheets and prompts print, record and take queued answers.
using Microsoft.Maui.Controls.Internals;

namespace MauiHost;

public static partial class HostStandIn
{
    internal static readonly List<string> AlertList = [];
    internal static readonly Queue<object?> Answers = new();

    public static IReadOnlyList<string> Alerts => AlertList.AsReadOnly();

    // Answers the next dialogs in order: a bool (or a button's text) for an alert, a string (or null) for an
    // action sheet or prompt. Answer(null) queues one null: a cancelled prompt.
    public static void Answer(params object?[]? answers)
    {
        lock (Gate)
            foreach (var answer in answers ?? [null])
                Answers.Enqueue(answer);
    }
}

static class StandInDialogs
{
    public static Task<bool> Alert(Page page, AlertArguments a)
    {
        Show(a.Title, a.Message, a.Accept, a.Cancel);
        // An alert with one button has nothing to choose: it just completes, and takes no answer.
        if (a.Accept is null)
            return Task.FromResult(false);
        return Task.FromResult(Next(true) switch
        {
            bool b => b,
            string s when s == a.Accept || s == a.Cancel => s == a.Accept,
            var other => throw Unexpected(other, "an alert"),
        });
    }

    public static Task<string> ActionSheet(Page page, ActionSheetArguments a)
    {
        Show(a.Title, null, [a.Destruction, .. a.Buttons ?? [], a.Cancel]);
        return Text(Next(a.Cancel), "an action sheet");
    }

    public static Task<string> Prompt(Page page, PromptArguments a)
    {
        Show(a.Title, a.Message, a.Accept, a.Cancel);
        return Text(Next(null), "a prompt");
    }

    static void Show(string? title, string? message, params string?[] buttons)
    {
        var line = ($"{title}: {message}".TrimEnd() + $" [{string.Join(", ", buttons.Where(b => b is not null))}]")
            .ReplaceLineEndings(" ");
        Console.WriteLine($"Alert: {line}");
        HostStandIn.Record(HostStandIn.AlertList, line);
    }

    static object? Next(object? unanswered)
    {
        lock (HostStandIn.Gate)
            return HostStandIn.Answers.TryDequeue(out var answer) ? answer : unanswered;
    }

    // MAUI's delegates are typed Task<string>, but null is a real answer (a prompt cancelled).
    static Task<string> Text(object? answer, string dialog) =>
        answer is null or string ? Task.FromResult((string)answer!) : throw Unexpected(answer, dialog);

    static InvalidOperationException Unexpected(object? answer, string dialog)
    {
        Console.WriteLine($"Alert: the queued answer '{answer}' does not fit {dialog}");
        return new InvalidOperationException($"The queued answer '{answer}' does not fit {dialog}.");
    }
}
