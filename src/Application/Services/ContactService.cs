/*
 * Maps each contact detail through the injected mapper and returns a list materialized in input
 * order.
 */
using Syberia.Integration.Sigur.Application.Services.Interfaces;

namespace Syberia.Integration.Sigur.Application.Services;

internal sealed class ContactService(IContactInfoMapper contactInfoMapper) : IContactService
{
    /// <inheritdoc/>
    public IReadOnlyCollection<ContactInfo> CreateContacts(IEnumerable<ContactDetailDto> contactDetailDtos) =>
        contactDetailDtos.Select(contactInfoMapper.Map).ToList();
}
