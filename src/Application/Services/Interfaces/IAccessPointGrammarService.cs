using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IAccessPointGrammarService
{
    /// <summary>
    /// Склонение слова "точка доступа"
    /// </summary>
    /// <param name="accessPoints">Коллекция точек доступа</param>
    (int count, string form) GetCountAndForm(IEnumerable<AccessPoint> accessPoints);
}
