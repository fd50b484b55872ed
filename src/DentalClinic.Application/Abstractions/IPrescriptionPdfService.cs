/*
 * Contract for prescription PDFs: it previews or exports a prescription laid out by a template,
 * and prints a PDF by path. Both PreviewAsync and ExportAsync return a string, but only
 * ExportAsync takes an output directory.
 */
using DentalClinic.Domain.Entities;

namespace DentalClinic.Application.Abstractions;

public interface IPrescriptionPdfService
{
    Task<string> PreviewAsync(
        Prescription prescription,
        PrescriptionTemplate template,
        CancellationToken cancellationToken = default);

    Task<string> ExportAsync(
        Prescription prescription,
        PrescriptionTemplate template,
        string outputDirectory,
        CancellationToken cancellationToken = default);

    Task PrintAsync(
        string pdfPath,
        CancellationToken cancellationToken = default);
}
