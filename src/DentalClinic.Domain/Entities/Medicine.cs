/*
 * A medicine catalogue entry with default dosage and frequency and free notes.
 */
namespace DentalClinic.Domain.Entities;

public sealed class Medicine
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string DefaultDosage { get; set; } = "";
    public string DefaultFrequency { get; set; } = "";
    public string Notes { get; set; } = "";
}
