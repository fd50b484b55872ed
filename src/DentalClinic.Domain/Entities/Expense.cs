/*
 * One clinic expense with date, category, description, amount and an optional user id.
 */
namespace DentalClinic.Domain.Entities;

public sealed class Expense
{
    public int Id { get; set; }
    public DateTime ExpenseDate { get; set; }
    public string Category { get; set; } = "";
    public string Description { get; set; } = "";
    public decimal Amount { get; set; }
    public int? UserId { get; set; }
}
