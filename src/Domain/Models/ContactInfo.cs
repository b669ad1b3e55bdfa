/*
 * Domain contact entry: an optional type, its value and a preference flag.
 */
using Syberia.Integration.Sigur.Domain.Enums;

namespace Syberia.Integration.Sigur.Domain.Models;

public class ContactInfo
{
    public ContactDetailType? Type { get; set; }

    public string? Value { get; set; }

    public bool Preferable { get; set; }
}
