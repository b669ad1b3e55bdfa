/*
 * Contract for converting one API contact detail into a domain ContactInfo.
 */
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Interfaces;

public interface IContactInfoMapper
{
    ContactInfo Map(ContactDetailDto dto);
}
