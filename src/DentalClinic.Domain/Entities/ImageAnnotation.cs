/*
 * A labelled rectangle on a patient image, given as X, Y, Width and Height doubles, with notes and
 * a UTC creation time.
 */
namespace DentalClinic.Domain.Entities;

public sealed class ImageAnnotation
{
    public int Id { get; set; }
    public int PatientImageId { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public string Label { get; set; } = "";
    public string Notes { get; set; } = "";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
