/*
 * Appointment states saved by name; Completed, valued 1, is the only member.
 */
namespace DentalClinic.Domain.Enums;

public enum AppointmentStatus
{
    Completed = 1
}
