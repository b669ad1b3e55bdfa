/*
 * Value kinds Date through Long, numbered from zero in declared order.
 */
namespace Syberia.Integration.Sigur.Domain.Enums;

public enum DocumentType
{
    Date,
    DateTime,
    Boolean,
    String,
    Time,
    List,
    Long
}
