/*
 * Lists the states of a treatment plan item, numbered from 1 so that the default value zero
 * matches no named state.
 */
namespace DentalClinic.Domain.Enums;

public enum TreatmentPlanItemStatus
{
    Proposed = 1,
    Accepted = 2,
    InProgress = 3,
    Completed = 4,
    Cancelled = 5
}
