/*
 * One cash movement with date, type, amount, category and description; the nullable ids link it to
 * a patient, payment, expense or user when one applies.
 */
namespace DentalClinic.Domain.Entities;

public sealed class CashboxTransaction
{
    public int Id { get; set; }
    public DateTime TransactionDate { get; set; }
    public string Type { get; set; } = "";
    public decimal Amount { get; set; }
    public string Category { get; set; } = "";
    public string Description { get; set; } = "";
    public int? PatientId { get; set; }
    public int? PaymentId { get; set; }
    public int? ExpenseId { get; set; }
    public int? UserId { get; set; }
}
