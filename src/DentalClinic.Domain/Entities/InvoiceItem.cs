/*
 * One invoice line of a quantity at a unit price.
 */
namespace DentalClinic.Domain.Entities;

public sealed class InvoiceItem
{
    public int Id { get; set; }
    public int InvoiceId { get; set; }
    public string Description { get; set; } = "";
    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    /// <summary>
    /// Computed on read and never stored: quantity 2 at 150 gives 300.
    /// </summary>
    public decimal Total => Quantity * UnitPrice;
}
