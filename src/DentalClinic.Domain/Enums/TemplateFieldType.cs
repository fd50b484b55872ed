/*
 * Which value a template field prints, numbered 1 to 8, saved by name.
 */
namespace DentalClinic.Domain.Enums;

public enum TemplateFieldType
{
    PatientName = 1,
    PatientAge = 2,
    PrescriptionDate = 3,
    Diagnosis = 4,
    Medicines = 5,
    DoctorName = 6,
    Signature = 7,
    Notes = 8
}
