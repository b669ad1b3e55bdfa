/*
 * Categories of document holder: employee, vehicle or visitors.
 */
namespace Syberia.Integration.Sigur.Domain.Enums;

public enum DocumentHolderCategory
{
    Employee,
    Vehicle,
    Visitors
}
