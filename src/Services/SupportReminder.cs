namespace CyroLia.Services;

/// <summary>
/// When to offer the support reminder: never at the first start, then at most once every
/// IntervalDays days. Reading ShouldShow as true records the showing.
/// </summary>
public static class SupportReminder
{
    public const int IntervalDays = 30;

    /// <summary>The amounts offered by the reminder and the Support page.</summary>
    public static readonly int[] Amounts = [5, 10, 25, 50];

    private const string FirstStartKey = "support_first_start";
    private const string LastShownKey = "support_reminder_shown";

    public static bool ShouldShow
    {
        get
        {
            var now = DateTime.UtcNow;
            if (!Preferences.Default.ContainsKey(FirstStartKey))
            {
                Preferences.Default.Set(FirstStartKey, now);
                return false;
            }
            if (now - Preferences.Default.Get(LastShownKey, DateTime.MinValue) < TimeSpan.FromDays(IntervalDays))
                return false;
            Preferences.Default.Set(LastShownKey, now);
            return true;
        }
    }
}
