namespace Syberia.Integration.Sigur.API.Models;

public enum SigurErrorCode
{
    // Объект не найден в базе
    ObjectNotFound,
    // Объек уже существует в базе
    DuplicateObject,
    // Неверно предоставленные данные
    InvalidInputData,
    // Отказ в доступе
    AccessDenied,
    // Внутренняя ошибка серврера
    InternalServerError,
    // Сервис временно недоступен
    ServiceUnavailable,
    // Time-out
    Timeout,
    // Ошибка сети
    NetworkError,
    // Непредвиденная ошибка
    UnknownError,
    // Отсутствует или неверно предоставлено значение обязательного поля
    RequiredMissingCustomField,
    // Не создан
    NotCreated,
    // Неизвестный Код карты
    UnknowCardId,
    //Дублирует значения кода карты
    DuplicateCodeKey
}
