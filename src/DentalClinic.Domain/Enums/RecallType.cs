/*
 * Kinds of recall, numbered 1 to 4 and saved by name.
 */
namespace DentalClinic.Domain.Enums;

public enum RecallType
{
    Cleaning = 1,
    FollowUp = 2,
    Examination = 3,
    Orthodontic = 4
}
