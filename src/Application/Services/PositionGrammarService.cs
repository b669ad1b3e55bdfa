/*
 * Counts the given positions and passes that count, together with three forms of the Russian word
 * for position, to the injected pluralization service. It returns the count along with the string
 * the service gives back, so log messages can show both.
 */
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Model;

namespace Syberia.Integration.Sigur.Application.Services;

public class PositionGrammarService(IPluralizationService pluralization) : IPositionGrammarService
{
    private readonly IPluralizationService _pluralization = pluralization;

    public (int count, string word) GetCountAndForm(IEnumerable<Position> positions)
    {
        // Count() enumerates the sequence once. A lazy query is therefore run here, again, even if
        // the caller has already enumerated it.
        var count = positions.Count();
        var formOfWord = _pluralization.Pluralize(count, "должность", "должности", "должностей");
        return (count, formOfWord);
    }
}
