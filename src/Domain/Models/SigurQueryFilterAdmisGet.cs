/*
 * Admission document query criteria by entity, required flag and name, each of them nullable.
 */
using Syberia.Integration.Sigur.Domain.Enums;

namespace Syberia.Integration.Sigur.Domain.Models;

/// <summary>
/// Фильтр документов для допуска
/// </summary>
public class SigurQueryFilterAdmisGet
{
    public SigurQueryAdmissionDocumentEntity? Entity { get; set; }

    public bool? Required { get; set; }

    public string? Name { get; set; }
}
