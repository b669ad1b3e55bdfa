using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

/// <summary>
/// Сервис работы с допусками
/// </summary>
public interface IAdmissionDocumentsService
{
    /// <summary>
    /// Получает документы пачками
    /// </summary>
    Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetAllAsyncPaging(int offset, int limit);

    /// <summary>
    /// Получить документ для допуска
    /// </summary>
    /// <returns>Коллекция документов, запрошенного типа</returns>
    Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetAllAsync();

    /// <summary>
    /// Получение документов по фильтру sigur
    /// </summary>
    /// <param name="filter">Фильтр</param>
    /// <returns>Документы</returns>
    Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetByFilterAsync(SigurQueryFilterAdmisGet filter);

    /// <summary>
    /// Обновление документа допуска
    /// </summary>
    /// <param name="admissionDocumentPattern">Обновляемый документ</param>
    /// <returns>Обновленный документ</returns>
    Task<AdmissionDocumentPattern> UpdateAsync(AdmissionDocumentPattern admissionDocumentPattern);

    /// <summary>
    /// Создание документа для допуска
    /// </summary>
    /// <param name="admissionDocument">База для создания документа допуска</param>
    /// <returns>Созданный документ для допуска</returns>
    Task<AdmissionDocumentPattern> CreateAsync(AdmissionDocumentBase admissionDocument);

    /// <summary>
    /// Удаление документа для допуска
    /// </summary>
    /// <param name="admissionDocumentPattern">Удаляемый документ для допуска</param>
    /// <returns>Удалённый документ</returns>
    Task<AdmissionDocumentPattern> DeleteAsync(AdmissionDocumentPattern admissionDocumentPattern);

    //CATEGORIES

    /// <summary>
    /// Получение категорий документов для автомобилей
    /// </summary>
    /// <returns>Коллекция категорий</returns>
    Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetVehicleCategoriesAsync();

    /// <summary>
    /// Получение категорий документов для сотрудников
    /// </summary>
    /// <returns>Коллекция категорий</returns>
    Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetEmployeeCategoriesAsync();

    Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetEmployeeRequiredAsync();
    
    Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetVehicleRequiredAsync();

    /// <summary>
    /// Получение категорий документов для посетителей
    /// </summary>
    /// <returns>Коллекция категорий</returns>
    Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetVisitorsCategoriesAsync();

    /// <summary>
    /// Получение допусков автомобиля
    /// </summary>
    /// <param name="vehicle">Автомобиль</param>
    /// <returns>Коллекция допусков</returns>
    Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetByVehicleAsync(Vehicle vehicle);

    /// <summary>
    /// Получение допусков сотрудника
    /// </summary>
    /// <param name="employee">Сотрудник</param>
    /// <returns>Коллекция допусков</returns>
    Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetByEmployeeAsync(Employee employee);

    /// <summary>
    /// Обновление документов для автомобиля
    /// </summary>
    /// <param name="vehicle">Автомобиль</param>
    /// <param name="admissionDocuments">Документы для автомобиля</param>
    Task UpdateByVehicleAsync(Vehicle vehicle, IReadOnlyCollection<AdmissionDocumentPattern> admissionDocuments);

    /// <summary>
    /// Обновление документов для сотрудников
    /// </summary>
    /// <param name="employee">Сотрудник</param>
    /// <param name="admissionDocuments">Документы для сотрудника</param>
    Task UpdateByEmployeeAsync(Employee employee, IReadOnlyCollection<AdmissionDocumentPattern> admissionDocuments);
}
