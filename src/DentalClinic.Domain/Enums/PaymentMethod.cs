/*
 * Payment methods saved by name; Cash is the only member.
 */
namespace DentalClinic.Domain.Enums;

public enum PaymentMethod
{
    Cash = 1
}
