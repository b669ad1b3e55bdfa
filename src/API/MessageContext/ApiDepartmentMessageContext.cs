namespace Syberia.Integration.Sigur.API.MessageContext;

internal sealed class ApiDepartmentMessageContext
{
    internal const string FetchingAllDepartments =
        "Получение всех подразделений из API системы контроля доступа (СКУД).";

    internal const string SuccessGettingAllDepartments =
        "Успешно получено '{count}' подразделений.";

    internal const string GettingDepById =
        "Получение подразделения по идентификатору SigurID: '{Id}' из API системы контроля доступа (СКУД).";

    internal const string SuccessGettingDepartmentById =
        "Подразделение с идентификатором '{Id}' успешно получено из API СКУД.";

    internal const string FetchingAllDepartmentsPaging =
        "Получение  подразделений из API системы контроля доступа (СКУД) методом пагинации";
}
