/*
 * A lab order for a patient sent to a lab partner, with tooth, order type, shade, price, order,
 * required and completion dates, status and a files path.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Domain.Entities;

public sealed class LabOrder
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int LabPartnerId { get; set; }
    public string ToothNumber { get; set; } = "";
    public string OrderType { get; set; } = "";
    public string Shade { get; set; } = "";
    public decimal Price { get; set; }
    /// <summary>
    /// The only nullable text here, matching the NULL Notes column in the AddLabEntities migration.
    /// </summary>
    public string? Notes { get; set; }
    public DateTime OrderDate { get; set; }
    public DateTime RequiredDate { get; set; }
    public DateTime? CompletedDate { get; set; }
    /// <summary>
    /// Stored as the text Pending or Delivered.
    /// </summary>
    public LabOrderStatus Status { get; set; }
    public string FilesPath { get; set; } = "";
    public LabPartner? LabPartner { get; set; }
    public Patient? Patient { get; set; }
}
