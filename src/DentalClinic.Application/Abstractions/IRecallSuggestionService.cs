/*
 * Contract that suggests a recall from a procedure name and a starting date.
 */
namespace DentalClinic.Application.Abstractions;

public interface IRecallSuggestionService
{
    RecallSuggestion Suggest(string procedureName, DateTime fromDate);
}
