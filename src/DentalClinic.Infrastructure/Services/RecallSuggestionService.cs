/*
 * Suggests a recall visit from a free-text procedure name by matching English and Arabic keywords.
 * The first matching rule decides the recall type, reason and interval in days. The due date is
 * counted from the calendar day of the given date, and no match returns null. Because matching
 * uses plain substrings, "Scaling after extraction" becomes a 180-day cleaning recall, since the
 * cleaning rule is checked first.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Enums;

namespace DentalClinic.Infrastructure.Services;

public sealed class RecallSuggestionService : IRecallSuggestionService
{
    public RecallSuggestion? Suggest(string? procedureName, DateTime fromDate)
    {
        if (string.IsNullOrWhiteSpace(procedureName))
        {
            return null;
        }

        // Lowercasing makes the English keywords case-insensitive. It does not change the Arabic
        // ones.
        var value = procedureName.ToLowerInvariant();
        if (ContainsAny(value, "scaling", "cleaning", "تنظيف", "جير"))
        {
            return Build(RecallType.Cleaning, "Cleaning recall", fromDate, 180);
        }

        if (ContainsAny(value, "extraction", "خلع"))
        {
            return Build(RecallType.FollowUp, "Extraction follow-up", fromDate, 7);
        }

        if (ContainsAny(value, "root canal", "endo", "عصب"))
        {
            return Build(RecallType.FollowUp, "Root canal follow-up", fromDate, 10);
        }

        if (ContainsAny(value, "implant", "زرعة"))
        {
            return Build(RecallType.Examination, "Implant follow-up", fromDate, 90);
        }

        if (ContainsAny(value, "crown", "bridge", "تاج", "جسر"))
        {
            return Build(RecallType.FollowUp, "Crown / bridge follow-up", fromDate, 14);
        }

        if (ContainsAny(value, "orthodontic", "ortho", "تقويم"))
        {
            return Build(RecallType.Orthodontic, "Orthodontic follow-up", fromDate, 28);
        }

        if (ContainsAny(value, "gingivitis", "لثة"))
        {
            return Build(RecallType.FollowUp, "Gingivitis follow-up", fromDate, 21);
        }

        return null;
    }

    /// <summary>
    /// Uses the date part only, so a procedure at 15:30 with a 7-day interval is due at midnight
    /// seven days later. The interval is also returned as a day count.
    /// </summary>
    private static RecallSuggestion Build(RecallType type, string reason, DateTime fromDate, int days) =>
        new(type, reason, fromDate.Date.AddDays(days), days);

    /// <summary>
    /// Substring matching means short keywords such as "endo" or "ortho" also match inside longer
    /// words.
    /// </summary>
    private static bool ContainsAny(string value, params string[] needles) =>
        needles.Any(value.Contains);
}
