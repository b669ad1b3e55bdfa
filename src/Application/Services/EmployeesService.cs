/*
 * Exposes employee operations against the access-control system. Each method validates its input,
 * maps domain models to DTOs with AutoMapper, and passes an API delegate, an operation description
 * and start and success log callbacks to inherited helpers. Employee names are masked before they
 * appear in logs, and list results are logged with a count and a matching noun form from the
 * grammar service. Some operations chain API calls inside one delegate: firing blocks the employee
 * and then re-reads it, and archiving moves the employee to another department and then blocks it.
 * Name search narrows the API's surname matches by initials in memory.
 */
using AutoMapper;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Model;

using Microsoft.Extensions.Logging;

namespace Syberia.Integration.Sigur.Application.Services
{
    /// <summary>
    /// Hands the API, mapper and logger to the base class; the masker and grammar service are used
    /// only to build log text.
    /// </summary>
    internal sealed class EmployeesService(
        ISigurApiService api,
        IMapper mapper,
        ILogger<EmployeesService> logger,
        ISensitiveDataMasker masker,
        IEmployeeGrammarService employeeGrammarService
    ) : SigurIntegrationServiceBase(api, mapper, logger),
        IEmployeesService
    {
        private readonly ISensitiveDataMasker _masker = masker;
        private readonly IEmployeeGrammarService _employeeGrammarService = employeeGrammarService;

        /// <inheritdoc/>
        public Task<Employee> CreateEmployee(EmployeeBase employee, Department department, Position? position = null, IEnumerable<AdmissionDocument>? admissionDocuments = null)
        {
            ArgumentNullException.ThrowIfNull(employee);
            ArgumentNullException.ThrowIfNull(department);

            // Blank names are rejected with a logged error and a SigurIntegrationException that
            // wraps an ArgumentNullException, before the department id is checked.
            if (string.IsNullOrWhiteSpace(employee.Name))
            {
                Logger.LogError("Имя сотрудника не задано. Создание отменено.");
                throw new SigurIntegrationException("Невалидное имя сотрудника", new ArgumentNullException(nameof(employee.Name)));
            }
            // A department without an id reaches the validator as 0, so the check still runs when
            // SigurId is null.
            ValidateSigurId(department.SigurId ?? 0, nameof(department.SigurId));

            // The DTO is built from the employee, and the department's id and name are then
            // written onto it, overwriting whatever the mapping set for those fields.
            var dto = Mapper.Map<EmployeeDTOBase>(employee);
            dto.DepartmentId = department.SigurId;
            dto.DepartmentName = department.Name;
            // Without a position, the position fields keep whatever the mapping produced.
            if (position is not null)
            {
                dto.PositionId = position.SigurId;
                dto.PositionName = position.Name;
            }
            // Each document becomes a DTO whose Id is its PatternId. When no documents are given,
            // this stays null rather than becoming an empty list.
            var documents = admissionDocuments?.Select(d => new AdmissionDocumentDTO { Id = d.PatternId, Value = d.Value }).ToList();
            // The name is masked once and reused by both log callbacks.
            var masked = Mask(employee);

            // The API call is deferred until the helper invokes the delegate; the label and the
            // null argument are passed as they stand.
            return ExecuteCreateEntityAsync<EmployeeDTO, Employee>(
                () => Api.CreateEmployee(dto, documents!),
                "Сотрудник",
                null,
                () => Logger.LogInformation("Начало создания сотрудника '{Name}' в подразделении ID {DepId}", masked, department.SigurId),
                created => Logger.LogInformation("Создан сотрудник '{Name}' с ID {Id}", masked, created.SigurId)
            );
        }

        /// <inheritdoc/>
        public Task<Employee?> GetEmployeeById(int id)
        {
            // The id is checked before the lookup delegate is handed to the base helper.
            ValidateSigurId(id);

            // The lookup goes through the base by-id helper together with a not-found message. The
            // result type is a nullable Employee, and the success callback logs the masked name of
            // the returned employee.
            return GetEntityByIdAsync<EmployeeDTO, Employee?>(
                id,
                Api.GetEmployeeById,
                "Сотрудник не найден в СКУД",
                () => Logger.LogInformation("Запрос получения сотрудника по идентификатору {Id}", id),
                emp => Logger.LogInformation("Получен сотрудник '{Name}' по идентификатору {Id}", Mask(emp!), id)
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Employee>> GetAllEmployees()
        {
            // The whole API list is mapped to List<Employee> before the success callback counts it
            // for the log.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<List<Employee>>(await Api.GetAllEmployees()),
                "получении всех сотрудников",
                () => Logger.LogInformation("Начало операции получения списка сотрудников из СКУД."),
                emps =>
                {
                    // The grammar service returns the count together with the noun form that
                    // agrees with it.
                    var (count, form) = _employeeGrammarService.GetCountAndForm(emps);
                    Logger.LogInformation("Получено {Count} {EmpNotice} из СКУД.", count, form);
                }
            );
        }

        /// <inheritdoc/>
        public async Task<IReadOnlyCollection<Employee>> GetAllEmployeesPaging(int offset, int limit)
        {
            // The limit returned by the helper replaces the argument and is the value used by both
            // the API call and the start log.
            limit = ValidatePaging(offset, limit);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<List<Employee>>(await Api.GetAllEmployeesPaging(offset, limit)),
                "получении сотрудников методом пагинации",
                () => Logger.LogInformation("Начало получения сотрудников из СКУД: offset={Offset}, limit={Limit}.", offset, limit),
                emps =>
                {
                    var (count, form) = _employeeGrammarService.GetCountAndForm(emps);
                    Logger.LogInformation("Получено {Count} {EmpNotice} методом пагинации из СКУД.", count, form);
                }
            );
        }

        /// <inheritdoc/>
        public async Task<IReadOnlyCollection<Employee>> GetByTabNumber(string tabNumber)
        {
            // Null, empty or whitespace numbers fail fast with a warning rather than an error, and
            // they are never sent to the API.
            if (string.IsNullOrWhiteSpace(tabNumber))
            {
                Logger.LogWarning("Попытка поиска сотрудника по пустому табельному номеру.");
                throw new SigurIntegrationException("Табельный номер не задан", new ArgumentNullException(nameof(tabNumber)));
            }

            // The start log leaves the number out. The API result is a list, so several employees
            // can match.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<List<Employee>>(await Api.GetEmployeeByTabNumber(tabNumber)),
                "поиске сотрудников по табельному номеру",
                () => Logger.LogInformation("Начало поиска сотрудников по табельному номеру."),
                emps =>
                {
                    var (count, form) = _employeeGrammarService.GetCountAndForm(emps);
                    Logger.LogInformation("По табельному номеру найдено {Count} {EmpNotice}.", count, form);
                }
            );
        }

        /// <inheritdoc/>
        public Task<int> GetEmployeesCount()
        {
            // The API's count is returned as is and logged on success.
            return ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.GetEmployeesCount(),
                "получении количества сотрудников",
                () => Logger.LogInformation("Начало операции получения количества сотрудников"),
                count => Logger.LogInformation("Получено значение количества сотрудников: {EmpCount}", count)
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Employee>> GetFilteredEmployees(IEmployeeFilter filter)
        {
            // A null filter is rejected before any API call; the filter object goes to the API
            // without mapping.
            ArgumentNullException.ThrowIfNull(filter);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<List<Employee>>(await Api.GetFilteredEmployees(filter)),
                "получении сотрудников по фильтру",
                () => Logger.LogInformation("Начало операции поиска сотрудников по фильтру"),
                emps =>
                {
                    var (count, form) = _employeeGrammarService.GetCountAndForm(emps);
                    Logger.LogInformation("Получено {Count} {EmpNotice} по фильтру.", count, form);
                }
            );
        }

        /// <inheritdoc/>
        public async Task<Employee> UpdateEmployee(Employee employee)
        {
            // ValidateEmployee rejects null and checks the id before anything is mapped.
            ValidateEmployee(employee);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // A null reply becomes an exception carrying the id, so the mapping below
                    // always receives a DTO.
                    var updated = await Api.UpdateEmployee(Mapper.Map<EmployeeDTO>(employee))
                                  ?? throw new SigurIntegrationException(
                                      $"СКУД не вернул обновлённого сотрудника (ID: {employee.SigurId}).");
                    // Success is logged at Debug level, unlike the other operations in this class,
                    // using the masked name of the returned employee.
                    return Mapper.Map<Employee>(updated);
                },
                $"обновлении сотрудника (ID: {employee.SigurId})",
                () => Logger.LogInformation("Обновление сотрудника ID {Id}.", employee.SigurId),
                updated => Logger.LogDebug("Сотрудник '{Name}' (ID: {Id}) успешно обновлён.", Mask(updated), updated.SigurId)
            );
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteEmployee(Employee employee)
        {
            ValidateEmployee(employee);

            // The API's bool is returned to the caller as is. A false result is logged as an
            // unsuccessful status and is not turned into an exception here.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.DeleteEmployee(Mapper.Map<EmployeeDTO>(employee)),
                $"удалении сотрудника (ID: {employee.SigurId})",
                () => Logger.LogInformation("Начало удаления сотрудника '{Name}' (ID: {Id})", Mask(employee), employee.SigurId),
                deleted => Logger.LogInformation(
                    "Удаление сотрудника ID {Id} завершено: {Status}.",
                    employee.SigurId,
                    deleted ? "успешно" : "неудачно"
                )
            );
        }

        /// <inheritdoc/>
        public async Task<bool> Block(Employee employee)
        {
            ValidateEmployee(employee);

            // This has the same shape as DeleteEmployee: the block result is returned, and its
            // value picks the status word in the log.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.BlockEmployee(Mapper.Map<EmployeeDTO>(employee)),
                $"блокировке сотрудника (ID: {employee.SigurId})",
                () => Logger.LogInformation("Начало блокировки сотрудника '{Name}' (ID: {Id})", Mask(employee), employee.SigurId),
                blocked => Logger.LogInformation(
                    "Блокировка сотрудника ID {Id} завершена: {Status}.",
                    employee.SigurId,
                    blocked ? "успешно" : "неудачно"
                )
            );
        }

        /// <inheritdoc/>
        public async Task<bool> UnBlock(Employee employee)
        {
            ValidateEmployee(employee);

            // The unblock result is returned unchanged and reported in the log the same way.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                () => Api.UnBlockEmployee(Mapper.Map<EmployeeDTO>(employee)),
                $"разблокировке сотрудника (ID: {employee.SigurId})",
                () => Logger.LogInformation("Начало разблокировки сотрудника '{Name}' (ID: {Id})", Mask(employee), employee.SigurId),
                unblocked => Logger.LogInformation(
                    "Разблокировка сотрудника ID {Id} завершена: {Status}.",
                    employee.SigurId,
                    unblocked ? "успешно" : "неудачно"
                )
            );
        }

        /// <inheritdoc/>
        public async Task<Employee> TryFiredEmployee(Employee employee)
        {
            ValidateEmployee(employee);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The block call's bool is not used. Instead, the employee is read back by id,
                    // so the returned model holds the state stored after blocking, and its
                    // IsBlocked value is what gets logged.
                    await Api.BlockEmployee(Mapper.Map<EmployeeDTO>(employee));
                    // If the re-read finds nothing, the exception names the id and states that the
                    // employee was missing after blocking.
                    var fired = await Api.GetEmployeeById(employee.SigurId)
                                ?? throw new SigurIntegrationException($"Сотрудник (ID: {employee.SigurId}) не найден в СКУД после блокировки.");
                    return Mapper.Map<Employee>(fired);
                },
                $"увольнении сотрудника (ID: {employee.SigurId})",
                () => Logger.LogInformation("Начало увольнения сотрудника '{Name}' (ID: {Id})", Mask(employee), employee.SigurId),
                fired => Logger.LogInformation(
                    "Увольнение сотрудника ID {Id} завершено, заблокирован: {IsBlocked}.",
                    fired.SigurId,
                    fired.IsBlocked
                )
            );
        }

        /// <inheritdoc/>
        public async Task Archive(Employee employee, Department archiveDepartment, string? initiator = null)
        {
            // Both the employee and the archive department are checked before masking; a missing
            // department id reaches the validator as 0.
            ValidateEmployee(employee);
            ArgumentNullException.ThrowIfNull(archiveDepartment);
            ValidateSigurId(archiveDepartment.SigurId ?? 0, nameof(archiveDepartment.SigurId));

            var masked = Mask(employee);
            // A missing initiator is logged as fixed text instead of being masked.
            var maskedInitiator = initiator is null ? "не указан" : _masker.MaskFullName(initiator);

            await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The department change is applied to a freshly mapped DTO, and that same DTO
                    // is then used for the block call.
                    var dto = Mapper.Map<EmployeeDTO>(employee);
                    dto.DepartmentId = archiveDepartment.SigurId;
                    dto.DepartmentName = archiveDepartment.Name;
                    // The update runs before the block; if the update throws, the block is never
                    // attempted. The update's reply is not inspected.
                    await Api.UpdateEmployee(dto);
                    await Api.BlockEmployee(dto);
                },
                $"архивировании сотрудника (ID: {employee.SigurId})",
                () => Logger.LogInformation("Начало архивирования сотрудника '{Name}' (ID: {Id})", masked, employee.SigurId),
                () => Logger.LogInformation(
                    "Сотрудник '{Name}' (ID: {Id}) перемещён в архивное подразделение ID {DepId} и заблокирован. Инициатор: {Initiator}",
                    masked,
                    employee.SigurId,
                    archiveDepartment.SigurId,
                    maskedInitiator
                )
            );
        }

        /// <inheritdoc/>
        public async Task<IReadOnlyCollection<EmployeeDTO>> GetByName(string name)
        {
            // "Иванов И.И." / "Иванов И. И." -> ["Иванов", "И", "И"]
            var parts = (name ?? string.Empty).Split([' ', '.'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            // Null input, or input made only of spaces and dots, yields no parts. It returns an
            // empty result with a warning, without calling the API.
            if (parts.Length == 0)
            {
                Logger.LogWarning("Поисковый запрос по имени сотрудника пуст.");
                return [];
            }

            // At most two initials after the surname are used, and any later parts are ignored.
            // For the query "Sm J" the surname is "Sm" and the initials are ["J"].
            var initials = parts.Skip(1).Take(2).ToArray();
            // name cannot be null here, because a null name produces zero parts and returns above.
            var masked = _masker.MaskFullName(name!);

            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () =>
                {
                    // The API is queried by the first part only; the initials are matched
                    // afterwards in memory.
                    var found = await Api.GetEmployeeByName(parts[0]);
                    return found
                        .Where(e =>
                        {
                            // Stored names are split on spaces only, so the comparison runs word
                            // by word.
                            var words = (e.Name ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            // The first word must start with the query surname, and word i+1 must
                            // start with initial i, ignoring case; a stored name with too few
                            // words fails. For example, "Sm J" matches "Smith John" but not "Smith
                            // Adam". With no initials, All() over an empty sequence is true, so a
                            // surname prefix alone is enough.
                            return words.Length > 0 && words[0].StartsWith(parts[0], StringComparison.OrdinalIgnoreCase) && initials
                                .Select((initial, i) => words.Length > i + 1 && words[i + 1].StartsWith(initial, StringComparison.OrdinalIgnoreCase))
                                .All(match => match);
                        })
                        .ToList();
                },
                "поиске сотрудников по имени",
                () => Logger.LogInformation("Начало поиска сотрудников по имени '{Name}'", masked),
                emps =>
                {
                    // The log shows the masked query alongside the count and the matching noun
                    // form.
                    var (count, form) = _employeeGrammarService.GetCountAndForm(emps);
                    Logger.LogInformation("По имени '{Name}' найдено {Count} {EmpNotice}.", masked, count, form);
                }
            );
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<PassCard>> GetEmployeeCards(Employee employee)
        {
            ValidateEmployee(employee);

            // The employee's cards are mapped to a List, which gives the success log a Count to
            // report.
            return await ExecuteWithLoggingAndExceptionHandlingAsync(
                async () => Mapper.Map<List<PassCard>>(await Api.GetPassCardDtOsByEmployee(Mapper.Map<EmployeeDTO>(employee))),
                $"получении карт пропуска сотрудника (ID: {employee.SigurId})",
                () => Logger.LogInformation("Начало получения карт пропуска сотрудника ID {Id}", employee.SigurId),
                cards => Logger.LogInformation("Для сотрудника ID {Id} получено карт пропуска: {Count}", employee.SigurId, cards.Count)
            );
        }

        /// <inheritdoc/>
        [Obsolete("Используйте метод GetEmployeeCards вместо TryGetEmployeeCards.")]
        public Task<IEnumerable<PassCard>> TryGetEmployeeCards(Employee employee) => GetEmployeeCards(employee);

        /// <summary>
        /// A null name is masked as an empty string; employee names shown in this class's logs pass
        /// through here.
        /// </summary>
        private string Mask(EmployeeBase employee) => _masker.MaskFullName(employee.Name ?? string.Empty);

        /// <summary>
        /// This is the shared guard for methods that take an existing employee: null throws
        /// ArgumentNullException, and then the id goes to the base validator.
        /// </summary>
        private void ValidateEmployee(Employee employee)
        {
            ArgumentNullException.ThrowIfNull(employee);
            ValidateSigurId(employee.SigurId, nameof(employee.SigurId));
        }
    }
}
