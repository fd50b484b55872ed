/*
 * One patient visit with a doctor on a date, with clinical notes, diagnosis and treatment notes as
 * text.
 */
namespace DentalClinic.Domain.Entities;

public sealed class Visit
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public int DoctorId { get; set; }
    public DateTime VisitDate { get; set; }
    public string ClinicalNotes { get; set; } = "";
    public string Diagnosis { get; set; } = "";
    public string TreatmentNotes { get; set; } = "";
}
