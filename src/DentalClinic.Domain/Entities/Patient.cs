/*
 * A patient record: name, mobile, gender, optional birth date, address and medical background kept
 * as free text fields.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Domain.Entities;

public sealed class Patient
{
    public int Id { get; set; }
    public string FullName { get; set; } = "";
    public string Mobile { get; set; } = "";
    /// <summary>
    /// Saved by enum name.
    /// </summary>
    public Gender Gender { get; set; }
    /// <summary>
    /// Nullable, so an age can't be derived for every patient.
    /// </summary>
    public DateTime? BirthDate { get; set; }
    public string Address { get; set; } = "";
    public string MedicalHistory { get; set; } = "";
    public string Allergies { get; set; } = "";
    public string ChronicDiseases { get; set; } = "";
    public string CurrentMedications { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
