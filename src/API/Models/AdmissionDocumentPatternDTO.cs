namespace Syberia.Integration.Sigur.API.Models;

/// <summary>
/// Шаблон документа для допуска
/// </summary>
public class AdmissionDocumentPatternDTO
{
    public int Id { get; set; }

    public string? Name { get; set; }

    /// <summary>
    /// Тип значения, см. DocumentType
    /// </summary>
    public string? Type { get; set; }

    /// <summary>
    /// Сущность: EMPLOYEES, VEHICLES или VISITORS
    /// </summary>
    public string? Entity { get; set; }

    public bool Required { get; set; }

    /// <summary>
    /// Значение документа у сотрудника или автомобиля
    /// </summary>
    public string? Value { get; set; }
}
