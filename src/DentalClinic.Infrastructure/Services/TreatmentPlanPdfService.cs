/*
 * Writes a treatment plan and its items as UTF-8 text into a file with a .pdf name, and sends a
 * file path to the operating system's print verb. ExportAsync returns the path it wrote, which
 * PrintAsync can take; both finish their work before returning their task.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Entities;

namespace DentalClinic.Infrastructure.Services;

public sealed class TreatmentPlanPdfService : ITreatmentPlanPdfService
{
    public Task<string> ExportAsync(TreatmentPlan plan, IReadOnlyList<TreatmentPlanItem> items, string outputDirectory, CancellationToken cancellationToken = default)
    {
        Directory.CreateDirectory(outputDirectory);
        // The name carries the plan id and the local time to the second, so a second export of the
        // same plan within one second overwrites the first.
        var output = Path.Combine(outputDirectory, $"TreatmentPlan_{plan.Id}_{DateTime.Now:yyyyMMddHHmmss}.pdf");

        // Simple local PDF-like text file export.
        var sb = new System.Text.StringBuilder();
        sb.AppendLine(plan.Title);
        sb.AppendLine(plan.Notes);
        sb.AppendLine();

        foreach (var item in items)
        {
            sb.AppendLine($"{item.StageName} | Teeth: {item.ToothNumbers} | {item.Procedure} | {item.Status} | Cost: {item.EstimatedCost:0.00} | Paid: {item.PaidAmount:0.00} | Remaining: {item.RemainingBalance:0.00}");
        }

        File.WriteAllText(output, sb.ToString(), System.Text.Encoding.UTF8);
        return Task.FromResult(output);
    }

    public Task PrintAsync(string pdfPath, CancellationToken cancellationToken = default)
    {
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(pdfPath) { UseShellExecute = true, Verb = "print" });
        return Task.CompletedTask;
    }
}
