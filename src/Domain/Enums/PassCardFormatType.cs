namespace Syberia.Integration.Sigur.Domain.Enums;

/// <summary>
/// Формат карты Сигура.
/// </summary>
public enum PassCardFormatType
{
    W28,
    W34,
    W36,
    W37,
    W42,
    W58,
    W58DEC = 6,
    PIN,
    UID,

    // В случае если протоколы от контроллера не подходят к известным форматам
    Unkown,
}
