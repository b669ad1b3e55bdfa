/*
 * Converts a contact detail DTO into a ContactInfo model. It rejects null input, a missing type
 * and a blank value before building anything, and hands only the type to the injected type mapper.
 */
using Syberia.Integration.Sigur.Application.Interfaces;
using Syberia.Integration.Sigur.API.DTO;
using Syberia.Integration.Sigur.API.Interfaces;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application
{
    public class ContactInfoMapper : IContactInfoMapper
    {
        private readonly IContactTypeMapper _contactTypeMapper;

        public ContactInfoMapper(
            IContactTypeMapper contactTypeMapper)
        {
            _contactTypeMapper = contactTypeMapper;
        }

        public ContactInfo Map(ContactDetailDto dto)
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));

            if (!dto.Type.HasValue)
                throw new ArgumentException("Contact type is missing.");

            // Whitespace-only values count as empty, so a value of "  " is rejected here rather
            // than stored.
            if (string.IsNullOrWhiteSpace(dto.Value))
                throw new ArgumentException("Contact value is empty.");

            // Value and Preferable are copied as given; only Type passes through the mapper.
            return new ContactInfo
            {
                Type = _contactTypeMapper.Map(dto.Type.Value),
                Value = dto.Value,
                Preferable = dto.Preferable
            };
        }
    }
}
