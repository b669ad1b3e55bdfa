namespace Syberia.Integration.Sigur.Domain.Models;

/// <summary>
/// Документ для допуска: шаблон и значение
/// </summary>
public class AdmissionDocument
{
    public int PatternId { get; set; }

    public string? Value { get; set; }
}
