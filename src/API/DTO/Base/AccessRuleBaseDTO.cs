/*
 * Name and description of an access rule, without an identifier.
 */
namespace Syberia.Integration.Sigur.API.DTO.Base;

public class AccessRuleBaseDTO
{
    public string? Name { get; set; }

    public string? Description { get; set; }
}
