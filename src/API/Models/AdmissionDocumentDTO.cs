namespace Syberia.Integration.Sigur.API.Models;

/// <summary>
/// Документ для допуска, выданный при создании сотрудника или автомобиля
/// </summary>
public class AdmissionDocumentDTO
{
    /// <summary>
    /// Идентификатор шаблона документа
    /// </summary>
    public int Id { get; set; }

    public string? Value { get; set; }
}
