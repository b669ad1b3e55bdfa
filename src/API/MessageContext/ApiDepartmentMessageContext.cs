/*
 * Holds the Russian-language message texts for department operations against the access-control
 * system API: fetching all, by id, by name, by filter or in pages, counting, and creating,
 * updating or deleting one or many departments. The brace tokens are named placeholders, so
 * whoever logs these must pass one value per placeholder in the order they appear.
 */
namespace Syberia.Integration.Sigur.API.MessageContext;

internal sealed class ApiDepartmentMessageContext
{
    internal const string FetchingAllDepartments =
        "Получение всех подразделений из API системы контроля доступа (СКУД).";

    /// <summary>
    /// Keep placeholder names as they are when editing texts, since values are matched by position
    /// and a template-parsing logger also records them under these names.
    /// </summary>
    internal const string SuccessGettingAllDepartments =
        "Успешно получено '{count}' подразделений.";

    internal const string GettingDepById =
        "Получение подразделения по идентификатору SigurID: '{Id}' из API системы контроля доступа (СКУД).";

    internal const string SuccessGettingDepartmentById =
        "Подразделение с идентификатором '{Id}' успешно получено из API СКУД.";

    /// <summary>
    /// Unlike the other messages this one has no placeholder, so it takes no arguments.
    /// </summary>
    internal const string FetchingAllDepartmentsPaging =
        "Получение  подразделений из API системы контроля доступа (СКУД) методом пагинации";

    internal const string FetchingDepartmentsByName =
        "Поиск подразделений по имени '{Name}' в API системы контроля доступа (СКУД).";

    internal const string FetchingFilteredDepartments =
        "Получение подразделений по фильтру '{Query}' из API системы контроля доступа (СКУД).";

    internal const string CountingDepartments =
        "Получение количества подразделений по фильтру '{Query}' из API системы контроля доступа (СКУД).";

    internal const string AddingDepartment =
        "Создание подразделения '{Name}' в API системы контроля доступа (СКУД).";

    internal const string UpdatingDepartment =
        "Обновление подразделения с идентификатором '{Id}' в API системы контроля доступа (СКУД).";

    internal const string DeletingDepartment =
        "Удаление подразделения с идентификатором '{Id}' из API системы контроля доступа (СКУД).";

    internal const string CreatingDepartments =
        "Создание '{count}' подразделений в API системы контроля доступа (СКУД).";

    internal const string UpdatingDepartments =
        "Обновление '{count}' подразделений в API системы контроля доступа (СКУД).";

    internal const string DeletingDepartments =
        "Удаление '{count}' подразделений из API системы контроля доступа (СКУД).";
}
