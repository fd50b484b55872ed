/*
 * An invoice header with number, date, total and notes; Items starts as an empty list and Patient
 * is a nullable navigation.
 */
namespace DentalClinic.Domain.Entities;

public sealed class Invoice
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public DateTime InvoiceDate { get; set; } = DateTime.UtcNow;
    public string Number { get; set; } = "";
    /// <summary>
    /// Stored as its own value, not summed from Items here.
    /// </summary>
    public decimal Total { get; set; }
    public string Notes { get; set; } = "";
    public Patient? Patient { get; set; }
    public ICollection<InvoiceItem> Items { get; set; } = new List<InvoiceItem>();
}
