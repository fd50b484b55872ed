/*
 * One box on a prescription template: which value it shows, its position and size, font size, and
 * whether its text runs right to left.
 */
using DentalClinic.Domain.Enums;

namespace DentalClinic.Domain.Entities;

public sealed class PrescriptionTemplateField
{
    public int Id { get; set; }
    public int PrescriptionTemplateId { get; set; }
    public TemplateFieldType FieldType { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public double FontSize { get; set; }
    public bool IsRtl { get; set; }
}
