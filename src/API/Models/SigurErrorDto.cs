namespace Syberia.Integration.Sigur.API.Models;

/// <summary>
/// Тело ошибки, которое возвращает Sigur
/// </summary>
public class SigurErrorDto
{
    public string? Code { get; set; }

    public string? Message { get; set; }
}
