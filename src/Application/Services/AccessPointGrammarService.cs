/*
 * Counts access points and returns the count with the word form that the injected pluralization
 * service picks from three supplied forms.
 */
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services;

public class AccessPointGrammarService(IPluralizationService pluralization) : IAccessPointGrammarService
{
    private readonly IPluralizationService _pluralization = pluralization;

    public (int count, string form) GetCountAndForm(IEnumerable<AccessPoint> accessPoints)
    {
        // Count() enumerates the sequence once, and that same number selects the form.
        var count = accessPoints.Count();
        var formOfWord = _pluralization.Pluralize(count, "точка доступа",
            "точки доступа", "точек доступа");
        return (count, formOfWord);
    }
}
