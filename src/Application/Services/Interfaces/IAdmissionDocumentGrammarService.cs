using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IAdmissionDocumentGrammarService
{
    /// <summary>
    /// Склонение слова "документ"
    /// </summary>
    /// <param name="documents">Коллекция документов</param>
    (int count, string form) GetCountAndForm(IEnumerable<AdmissionDocument> documents);
}
