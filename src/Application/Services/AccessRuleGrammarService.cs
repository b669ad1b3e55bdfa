/*
 * Returns the number of access rules together with the Russian noun phrase that the pluralization
 * service picks for that number.
 */
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services;

public class AccessRuleGrammarService(IPluralizationService pluralization) : IAccessRuleGrammarService
{
    private readonly IPluralizationService _pluralization = pluralization;

    public (int count, string form) GetCountAndForm(IEnumerable<AccessRule> rules)
    {
        // Enumerates the rules once; the three candidate forms are passed in the service's
        // argument order.
        var count = rules.Count();
        var formOfWord = _pluralization.Pluralize(count, "правило доступа", 
            "правила доступа", "правил доступа");
        return (count, formOfWord);
    }
}
