/*
 * Returns the number of pass cards, domain or DTO, together with the matching word form. Both
 * public overloads count the sequence and hand the count to one private method, which passes it
 * and three word forms to the pluralization service.
 */
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services;

public class AccessCardGrammarService(IPluralizationService pluralization) : IAccessCardGrammarService
{
    private readonly IPluralizationService _pluralization = pluralization;

    public (int count, string form) GetCountAndForm(IEnumerable<PassCard> cards) => GetCountAndForm(cards.Count());

    public (int count, string form) GetCountAndForm(IEnumerable<PassCardDTO> cards) => GetCountAndForm(cards.Count());

    private (int count, string form) GetCountAndForm(int count) =>
        (count, _pluralization.Pluralize(count, "пропуск", "пропуска", "пропусков"));
}
