using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Domain.Models;

/// <summary>
/// Шаблон документа для допуска; у сотрудника или автомобиля несёт значение
/// </summary>
public class AdmissionDocumentPattern : AdmissionDocumentBase
{
    public int SigurId { get; set; }

    public string? Value { get; set; }
}
