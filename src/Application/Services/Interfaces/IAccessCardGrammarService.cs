using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.API.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IAccessCardGrammarService
{
    /// <summary>
    /// Склонение слова "пропуск"
    /// </summary>
    /// <param name="cards">Коллекция пропусков</param>
    (int count, string form) GetCountAndForm(IEnumerable<PassCard> cards);
    
    /// <summary>
    /// Склонение слова "пропуск"
    /// </summary>
    /// <param name="cards">Коллекция пропусков</param>
    (int count, string form) GetCountAndForm(IEnumerable<PassCardDTO> cards);
}
