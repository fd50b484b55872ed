/*
 * Contract for showing a message string as a toast.
 */
namespace DentalClinic.Application.Abstractions;

public interface IToastService
{
    void Show(string message);
}
