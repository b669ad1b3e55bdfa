using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IPassCardService
{
    Task BlockPassCardNow(PassCard passCard);

    Task<PassCard?> TryGetPassCardById(int id);

    Task<IEnumerable<PassCard>> GetAllPassCards();

    Task<IEnumerable<PassCard>> GetAllPassCardsPaging(int offset, int limit);

    Task<PassCard> CreatePassCard(PassCardBase passCard);

    Task TryAssociationByVehicle(PassCard passCard, Vehicle vehicle);

    Task TryAssociationByEmployee(PassCard passCard, Employee employee);

    /// <summary>
    /// если список IsBlockedNow в протоколе sigur
    /// </summary>
    Task UpdateTimePassCards(IEnumerable<PassCard> passCards);

    Task UpdateTimePassCard(PassCard passCard);

    Task<IEnumerable<PassCard>> GetPassCardsByEmployee(Employee employee);

    Task<PassCard> UpdatePassCard(PassCard passCard);

    /// <summary>
    /// Удаляет выбранные сотруднику карты известными методами по числу карт
    /// </summary>
    /// <param name="passCards"> Выбранный массив карт для удаления </param>
    Task<IEnumerable<PassCard>> DeleteEmployeePassCards(IEnumerable<PassCard> passCards);

    Task<bool> DeletePassCard(PassCard passCard);

    Task<IEnumerable<PassCard>> GetPassCardsByVehicle(Vehicle vehicle);

    Task<IEnumerable<AccessPoint>> GetAccessPoints(PassCard passCard);

    Task<IEnumerable<AccessRule>> GetAccessRules(PassCard passCard);

    /// <summary>
    /// Метод по уникальному ключу карты.
    /// </summary>
    Task<IEnumerable<PassCard>> TryGetPassCardsByCodeKey(string codekey);

    Task<PassCard> CreateGuestPass(Department guestDepartment, PassCardBase guestPassCard);
}
