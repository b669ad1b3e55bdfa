/*
 * Admission document template fields; AdmissionDocumentProfile turns Category into the Sigur
 * entity name and Type into its name string.
 */
using Syberia.Integration.Sigur.Domain.Enums;

namespace Syberia.Integration.Sigur.Domain.Models.Bases;

public class AdmissionDocumentBase
{
    public string? Name { get; set; }

    public DocumentType Type { get; set; }

    public DocumentHolderCategory Category { get; set; }

    public bool Required { get; set; }
}
