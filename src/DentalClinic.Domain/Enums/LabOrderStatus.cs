/*
 * Lab order progress, saved as the text Pending or Delivered.
 */
namespace DentalClinic.Domain.Enums;

public enum LabOrderStatus
{
    Pending = 1,
    Delivered = 2
}
