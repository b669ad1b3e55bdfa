/*
 * One contact entry: its type, its value and whether it is the preferred one.
 */
using Syberia.Integration.Sigur.Domain.Enums;

namespace Syberia.Integration.Sigur.API.Models;

public class ContactDetailDto
{
    public ContactType? Type { get; set; }

    public string? Value { get; set; }

    public bool Preferable { get; set; }
}
