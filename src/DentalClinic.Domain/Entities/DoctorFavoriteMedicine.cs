/*
 * Links a doctor to a medicine and keeps the dosage, frequency and duration last used, all as
 * text.
 */
namespace DentalClinic.Domain.Entities;

public sealed class DoctorFavoriteMedicine
{
    public int Id { get; set; }
    public int DoctorId { get; set; }
    public int MedicineId { get; set; }
    public string LastDosage { get; set; } = "";
    public string LastFrequency { get; set; } = "";
    public string LastDuration { get; set; } = "";
}
