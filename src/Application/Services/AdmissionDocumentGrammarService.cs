/*
 * Counts the given admission documents and asks the injected pluralization service for the noun
 * form that matches that count, returning both values so callers can build log messages.
 */
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services;

public class AdmissionDocumentGrammarService(IPluralizationService pluralization) : IAdmissionDocumentGrammarService
{
    private readonly IPluralizationService _pluralization = pluralization;

    public (int count, string form) GetCountAndForm(IEnumerable<AdmissionDocument> documents)
    {
        var count = documents.Count();
        var formOfWord = _pluralization.Pluralize(count, "документ", "документа", "документов");
        return (count, formOfWord);
    }
}
