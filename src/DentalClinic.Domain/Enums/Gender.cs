/*
 * Gender values saved by name; Male, valued 1, is the only member.
 */
namespace DentalClinic.Domain.Enums;

public enum Gender
{
    Male = 1
}
