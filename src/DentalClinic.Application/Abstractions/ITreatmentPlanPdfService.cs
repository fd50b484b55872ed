/*
 * Contract that exports a treatment plan to a PDF in a given directory, with its items passed
 * separately from the plan, and prints a PDF by path.
 */
using DentalClinic.Domain.Entities;

namespace DentalClinic.Application.Abstractions;

public interface ITreatmentPlanPdfService
{
    Task<string> ExportAsync(TreatmentPlan plan, IReadOnlyList<TreatmentPlanItem> items, string outputDirectory, CancellationToken cancellationToken = default);

    Task PrintAsync(string pdfPath, CancellationToken cancellationToken = default);
}
