/*
 * A message body for a channel and language, with a name and an IsSystem flag.
 */
namespace DentalClinic.Domain.Entities;

public sealed class NotificationTemplate
{
    public int Id { get; set; }
    public string Channel { get; set; } = "";
    public string Name { get; set; } = "";
    public string Language { get; set; } = "";
    public string Body { get; set; } = "";
    public bool IsSystem { get; set; }
}
