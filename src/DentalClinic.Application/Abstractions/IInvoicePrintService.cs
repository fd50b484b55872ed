/*
 * Contract that exports an invoice to a file in a given directory, together with the patient's
 * paid amount and balance and a receipt-mode flag, and returns a string. A second call prints a
 * file by path.
 */
using DentalClinic.Domain.Entities;

namespace DentalClinic.Application.Abstractions;

public interface IInvoicePrintService
{
    Task<string> ExportAsync(
        Invoice invoice,
        decimal patientPaid,
        decimal patientBalance,
        bool receiptMode,
        string outputDirectory,
        CancellationToken cancellationToken = default
    );

    Task PrintAsync(string filePath, CancellationToken cancellationToken = default);
}
