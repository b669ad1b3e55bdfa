/*
 * Wraps the access-control API calls for admission document patterns. Each public method checks
 * its arguments, then passes an API delegate, an operation description and start and success log
 * callbacks to the inherited helper, mapping between DTOs and domain models with AutoMapper. All
 * list reads go through GetDocumentsAsync, which maps the fetched collection, falls back to an
 * empty collection if the mapper yields null, and logs the size with the matching noun form via
 * LogCount. The two "required" readers reuse the category endpoints and keep only DTOs with
 * Required set before mapping.
 */
using AutoMapper;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;

using Microsoft.Extensions.Logging;

namespace Syberia.Integration.Sigur.Application.Services
{
    /// <summary>
    /// Hands the API, mapper and logger to the base class; the masker and grammar service are kept
    /// in fields and used only to build log text.
    /// </summary>
    internal sealed class AdmissionDocumentsService(
        ISigurApiService api,
        IMapper mapper,
        ILogger<AdmissionDocumentsService> logger,
        ISensitiveDataMasker masker,
        IAdmissionDocumentGrammarService admissionDocumentGrammarService
    ) : SigurIntegrationServiceBase(api, mapper, logger),
        IAdmissionDocumentsService
    {
        private readonly ISensitiveDataMasker _masker = masker;
        private readonly IAdmissionDocumentGrammarService _admissionDocumentGrammarService = admissionDocumentGrammarService;

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetAllAsyncPaging(int offset, int limit)
        {
            // The helper's return value replaces limit, so the API call below receives the limit
            // as returned by the helper, while offset passes through unchanged.
            limit = ValidatePaging(offset, limit);

            // The lambda captures offset and the returned limit; the API is contacted only when
            // the helper invokes it.
            return GetDocumentsAsync(
                () => Api.GetAllAdmissionDocumentsPaging(offset, limit),
                "получении документов методом пагинации",
                "Получено {Count} {DocNotice} методом пагинации из СКУД.");
        }

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetAllAsync() =>
            GetDocumentsAsync(
                Api.GetAllAdmissionDocuments,
                "получении всех документов",
                "Получено {Count} {DocNotice} из СКУД.");

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetByFilterAsync(SigurQueryFilterAdmisGet filter)
        {
            // A null filter is rejected here, before any delegate is built or any start message is
            // logged.
            ArgumentNullException.ThrowIfNull(filter);

            return GetDocumentsAsync(
                () => Api.GetAdmissionDocumentFilter(filter),
                "получении документов по фильтру",
                "Получено {Count} {DocNotice} по фильтру.");
        }

        /// <inheritdoc/>
        public Task<AdmissionDocumentPattern> UpdateAsync(AdmissionDocumentPattern admissionDocumentPattern)
        {
            // Both guards run before the delegate exists, so a null document or a rejected id
            // never reaches the API.
            ArgumentNullException.ThrowIfNull(admissionDocumentPattern);
            ValidateSigurId(admissionDocumentPattern.SigurId, nameof(admissionDocumentPattern.SigurId));

            return ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The domain model is mapped to a DTO for the call. A null reply is turned
                    // into a SigurIntegrationException carrying the id, so the mapping below never
                    // receives null.
                    var updateResult = await Api.UpdateAdmissionDocument(Mapper.Map<AdmissionDocumentPatternDTO>(admissionDocumentPattern))
                                       ?? throw new SigurIntegrationException(
                                           $"СКУД не вернул обновлённый документ (ID: {admissionDocumentPattern.SigurId}).");
                    // The DTO returned by the API is mapped back, not the argument, so the caller
                    // and the success log see the values the API reports.
                    return Mapper.Map<AdmissionDocumentPattern>(updateResult);
                },
                $"обновлении документа (ID: {admissionDocumentPattern.SigurId})",
                () => Logger.LogInformation("Обновление документа ID {Id}.", admissionDocumentPattern.SigurId),
                updated => Logger.LogInformation("Документ '{Name}' (ID: {Id}) успешно обновлён.", updated.Name, updated.SigurId)
            );
        }

        /// <inheritdoc/>
        public Task<AdmissionDocumentPattern> CreateAsync(AdmissionDocumentBase admissionDocument)
        {
            ArgumentNullException.ThrowIfNull(admissionDocument);

            // Null, empty and whitespace-only names stop creation before any mapping. The error is
            // logged and then thrown as a SigurIntegrationException that wraps an
            // ArgumentNullException naming the property.
            if (string.IsNullOrWhiteSpace(admissionDocument.Name))
            {
                Logger.LogError("Имя документа не задано. Создание отменено.");
                throw new SigurIntegrationException("Невалидное наименование документа", new ArgumentNullException(nameof(admissionDocument.Name)));
            }

            // Creation goes through the base helper's entity-creation path, typed from the API's
            // DTO to the domain pattern. The label string and the null argument are passed as they
            // stand, and the success callback logs the name and id of the created document.
            return ExecuteCreateEntityAsync<AdmissionDocumentPatternDTO, AdmissionDocumentPattern>(
                () => Api.CreateAdmissionDocument(Mapper.Map<AdmissionDocumentPatternDTO>(admissionDocument)),
                "Документ",
                null,
                () => Logger.LogInformation("Начало создания документа '{DocName}'", admissionDocument.Name),
                created => Logger.LogInformation("Создан документ '{DocName}' с ID {Id}", created.Name, created.SigurId)
            );
        }

        /// <inheritdoc/>
        public Task<AdmissionDocumentPattern> DeleteAsync(AdmissionDocumentPattern admissionDocumentPattern)
        {
            // These are the same guards as in UpdateAsync: a null pattern or a rejected id ends
            // the call before the API is contacted.
            ArgumentNullException.ThrowIfNull(admissionDocumentPattern);
            ValidateSigurId(admissionDocumentPattern.SigurId, nameof(admissionDocumentPattern.SigurId));

            return ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // A null reply from the delete call becomes an exception, so a missing result
                    // never reaches the success log as a deleted document.
                    var deleteResult = await Api.DeleteAdmissionDocument(Mapper.Map<AdmissionDocumentPatternDTO>(admissionDocumentPattern))
                                       ?? throw new SigurIntegrationException(
                                           $"СКУД не вернул удалённый документ (ID: {admissionDocumentPattern.SigurId}).");
                    // The document the API returns for the deletion is mapped and handed back to
                    // the caller.
                    return Mapper.Map<AdmissionDocumentPattern>(deleteResult);
                },
                $"удалении документа (ID: {admissionDocumentPattern.SigurId})",
                () => Logger.LogInformation("Начало операции по удалению документа ID {Id}.", admissionDocumentPattern.SigurId),
                deleted => Logger.LogInformation("Документ '{Name}' (ID: {Id}) удалён.", deleted.Name, deleted.SigurId)
            );
        }

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetVehicleCategoriesAsync() =>
            GetDocumentsAsync(
                Api.GetVehiclesAdmissionDocuments,
                "получении документов для транспортных средств",
                "Получено {Count} {DocNotice} для транспортных средств.");

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetEmployeeCategoriesAsync() =>
            GetDocumentsAsync(
                Api.GetEmployeesAdmissionDocuments,
                "получении документов для сотрудников",
                "Получено {Count} {DocNotice} для сотрудников.");

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetEmployeeRequiredAsync() =>
            GetDocumentsAsync(
                async () => (await Api.GetEmployeesAdmissionDocuments()).Where(d => d.Required).ToList(),
                "получении обязательных документов для сотрудников",
                "Получено {Count} {DocNotice}, обязательных для сотрудников.");

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetVehicleRequiredAsync() =>
            GetDocumentsAsync(
                async () => (await Api.GetVehiclesAdmissionDocuments()).Where(d => d.Required).ToList(),
                "получении обязательных документов для транспортных средств",
                "Получено {Count} {DocNotice}, обязательных для транспортных средств.");

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetVisitorsCategoriesAsync() =>
            GetDocumentsAsync(
                Api.GetVisitorsAdmissionDocuments,
                "получении документов для посетителей",
                "Получено {Count} {DocNotice} для посетителей.");

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetByVehicleAsync(Vehicle vehicle)
        {
            // A null vehicle or a rejected id stops the call before the API lambda is built.
            ArgumentNullException.ThrowIfNull(vehicle);
            ValidateSigurId(vehicle.SigurId, nameof(vehicle.SigurId));

            // A custom start callback replaces the generic one, so the log shows the vehicle's
            // masked plate. A null plate is masked as a fixed placeholder, and the masking runs
            // only when the callback is invoked.
            return GetDocumentsAsync(
                () => Api.GetVehicleAdmissionDocuments(Mapper.Map<VehicleDTO>(vehicle)),
                $"получении документов транспортного средства (ID: {vehicle.SigurId})",
                "Получено {Count} {DocNotice} транспортного средства.",
                () => Logger.LogInformation("Получение документов транспортного средства '{LpNumber}'",
                    _masker.MaskLicensePlate(vehicle.lpNumber ?? "<без номера>")));
        }

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetByEmployeeAsync(Employee employee)
        {
            ArgumentNullException.ThrowIfNull(employee);
            ValidateSigurId(employee.SigurId, nameof(employee.SigurId));

            // The start callback masks the employee's name, and a null name is masked as an empty
            // string.
            return GetDocumentsAsync(
                () => Api.GetEmployeeAdmissionDocuments(Mapper.Map<EmployeeDTO>(employee)),
                $"получении документов сотрудника (ID: {employee.SigurId})",
                "Получено {Count} {DocNotice} сотрудника.",
                () => Logger.LogInformation("Получение документов сотрудника '{EmpName}'",
                    _masker.MaskFullName(employee.Name ?? string.Empty)));
        }

        /// <inheritdoc/>
        public Task UpdateByVehicleAsync(Vehicle vehicle, IReadOnlyCollection<AdmissionDocumentPattern> admissionDocuments)
        {
            // Only null is rejected for the document collection; an empty collection is mapped and
            // sent as an empty list.
            ArgumentNullException.ThrowIfNull(vehicle);
            ArgumentNullException.ThrowIfNull(admissionDocuments);
            ValidateSigurId(vehicle.SigurId, nameof(vehicle.SigurId));

            // The plate is masked once here and reused by both the start log and the success log.
            var plate = _masker.MaskLicensePlate(vehicle.lpNumber ?? "<без номера>");
            // This overload returns no value, so the success callback takes no argument. The
            // vehicle and the whole document collection are mapped to DTOs inside the delegate,
            // just before the API call.
            return ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.UpdateVehicleAdmissionDocument(
                    Mapper.Map<VehicleDTO>(vehicle),
                    Mapper.Map<List<AdmissionDocumentPatternDTO>>(admissionDocuments)),
                $"обновлении документов транспортного средства (ID: {vehicle.SigurId})",
                () => LogCount("Обновление {Count} {DocNotice} транспортного средства '{LpNumber}'", admissionDocuments, plate),
                () => Logger.LogInformation("Документы транспортного средства '{LpNumber}' обновлены.", plate)
            );
        }

        /// <inheritdoc/>
        public Task UpdateByEmployeeAsync(Employee employee, IReadOnlyCollection<AdmissionDocumentPattern> admissionDocuments)
        {
            ArgumentNullException.ThrowIfNull(employee);
            ArgumentNullException.ThrowIfNull(admissionDocuments);
            ValidateSigurId(employee.SigurId, nameof(employee.SigurId));

            // The name is masked once; a null name becomes an empty string before masking, and
            // both log callbacks share the result.
            var name = _masker.MaskFullName(employee.Name ?? string.Empty);
            // This is the same flow as UpdateByVehicleAsync, with the employee DTO in place of the
            // vehicle DTO.
            return ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.UpdateEmployeeAdmissionDocument(
                    Mapper.Map<EmployeeDTO>(employee),
                    Mapper.Map<List<AdmissionDocumentPatternDTO>>(admissionDocuments)),
                $"обновлении документов сотрудника (ID: {employee.SigurId})",
                () => LogCount("Обновление {Count} {DocNotice} сотрудника '{EmpName}'", admissionDocuments, name),
                () => Logger.LogInformation("Документы сотрудника '{EmpName}' обновлены.", name)
            );
        }

        /// <summary>
        /// Получает документы из СКУД и переводит их в доменные модели.
        /// </summary>
        private Task<IReadOnlyCollection<AdmissionDocumentPattern>> GetDocumentsAsync(
            Func<Task<IReadOnlyCollection<AdmissionDocumentPatternDTO>>> fetch,
            string operationName,
            string successMessage,
            Action? onStart = null) =>
            ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<IReadOnlyCollection<AdmissionDocumentPattern>>(await fetch()) ?? [],
                operationName,
                onStart ?? (() => Logger.LogInformation("Начало операции {Operation}.", operationName)),
                docs => LogCount(successMessage, docs)
            );

        /// <summary>
        /// Projects each pattern to an AdmissionDocument, taking SigurId as PatternId plus Value,
        /// because the grammar service counts that type. The count and the noun form go before any
        /// extra args, so templates must place {Count} and {DocNotice} first. For example, 3
        /// documents and a masked plate produce the arguments [3, form, plate].
        /// </summary>
        private void LogCount(string message, IEnumerable<AdmissionDocumentPattern> documents, params object?[] args)
        {
            // The projection is lazy and is enumerated by the grammar service's Count().
            var (count, word) = _admissionDocumentGrammarService.GetCountAndForm(
                documents.Select(d => new AdmissionDocument { PatternId = d.SigurId, Value = d.Value }));
            // The collection expression spreads args after count and word, so they fill the
            // template's later placeholders in order. With no extra args, only the two values are
            // passed.
            Logger.LogInformation(message, [count, word, .. args]);
        }
    }
}
