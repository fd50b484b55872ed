/*
 * A patient payment with date, amount, method saved by enum name, notes and an optional invoice
 * link.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Domain.Entities;

public sealed class Payment
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int? InvoiceId { get; set; }
    public DateTime PaymentDate { get; set; }
    public decimal Amount { get; set; }
    public PaymentMethod Method { get; set; }
    public string Notes { get; set; } = "";
}
