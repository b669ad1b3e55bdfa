/*
 * Declares an internal class named CustomFieldsDTO that has no members.
 */
namespace Syberia.Integration.Sigur.API.DTO
{
    internal class CustomFieldsDTO
    {
    }
}
