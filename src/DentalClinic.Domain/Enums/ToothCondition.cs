/*
 * Tooth conditions saved by name; Composite is the only member.
 */
namespace DentalClinic.Domain.Enums;

public enum ToothCondition
{
    Composite = 1
}
