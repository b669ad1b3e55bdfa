/*
 * Declares one method that turns contact detail DTOs into a read-only collection of ContactInfo.
 */
using Syberia.Integration.Sigur.API.Models;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IContactService
{
    IReadOnlyCollection<ContactInfo> CreateContacts(IEnumerable<ContactDetailDto> contactDetailDtos);
}
