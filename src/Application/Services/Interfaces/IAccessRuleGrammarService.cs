using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IAccessRuleGrammarService
{
    /// <summary>
    /// Склонение слова "право доступа"
    /// </summary>
    /// <param name="rules">Коллекция прав</param>
    (int count, string form) GetCountAndForm(IEnumerable<AccessRule> rules);
}
