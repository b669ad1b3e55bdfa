using Syberia.Integration.Sigur.Domain.Enums;

namespace Syberia.Integration.Sigur.Application.Interfaces;

public interface IContactTypeMapper
{
    /// <summary>
    /// Перевод из внутреннего типа в тип Sigur
    /// </summary>
    ContactDetailType? Map(ContactType contactType);
}
