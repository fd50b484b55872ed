/*
 * Checks which recall RecallSuggestionService proposes for a procedure text. Each listed procedure
 * family gets its recall type and a date that many days after midnight of the start day, including
 * one entry in non-Latin script. An unmatched procedure or blank text yields null.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Enums;

namespace DentalClinic.Tests;

public sealed class RecallTests
{
    [Fact]
    public async Task Suggest_gives_each_procedure_family_its_recall_and_nothing_for_others()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var recall = clinic.Get<IRecallSuggestionService>();
        var from = new DateTime(2026, 3, 1, 15, 30, 0);

        // The time of day is dropped: a 15:30 start plus 10 days gives midnight ten days later,
        // and the title and day count are returned too.
        Assert.Equal(new RecallSuggestion(RecallType.FollowUp, "Root canal follow-up", new DateTime(2026, 3, 11), 10),
            recall.Suggest("Root canal treatment", from));
        (string Procedure, RecallType Type, int Days)[] families =
        [
            ("Scaling and Polishing", RecallType.Cleaning, 180),
            ("Extraction", RecallType.FollowUp, 7),
            ("خلع ضرس العقل", RecallType.FollowUp, 7),
            ("Implant Follow-up", RecallType.Examination, 90),
            ("Bridge cementation", RecallType.FollowUp, 14),
            ("Orthodontic adjustment", RecallType.Orthodontic, 28),
            ("Gingivitis treatment", RecallType.FollowUp, 21)
        ];
        foreach (var family in families)
        {
            var suggestion = recall.Suggest(family.Procedure, from);
            Assert.Equal((family.Type, from.Date.AddDays(family.Days)), (suggestion.RecallType, suggestion.RecallDate));
        }

        Assert.Null(recall.Suggest("Consultation", from));
        Assert.Null(recall.Suggest("  ", from));
    }
}
