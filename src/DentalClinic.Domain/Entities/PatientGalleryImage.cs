/*
 * Places a patient image in the patient's gallery with a role, treatment category, image date and
 * notes.
 */
namespace DentalClinic.Domain.Entities;

public sealed class PatientGalleryImage
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int PatientImageId { get; set; }
    public string Role { get; set; } = "";
    public string TreatmentCategory { get; set; } = "";
    public DateTime ImageDate { get; set; }
    public string Notes { get; set; } = "";
}
