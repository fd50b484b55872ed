/*
 * Generates message text from a template, a patient and a context, and builds a web Uri from a
 * mobile number and a message.
 */
using DentalClinic.Domain.Entities;
using DentalClinic.Application.Notifications;

namespace DentalClinic.Application.Abstractions;

public interface INotificationService
{
    string GenerateMessage(NotificationTemplate template, Patient patient, NotificationContext context);
    Uri BuildWebUri(string mobile, string message);
}
