/*
 * Contract that returns a count and a word form for a collection of positions.
 */
using Syberia.Integration.Sigur.Domain.Model;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IPositionGrammarService
{
    (int count, string word) GetCountAndForm(IEnumerable<Position> positions);
}
