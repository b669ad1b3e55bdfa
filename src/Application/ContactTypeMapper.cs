/*
 * Translates domain contact types into their DTO counterparts through static lookup tables. The
 * reverse table is built by inverting the forward one. That works because static initializers run
 * in text order and the forward field is declared above it. If two domain types ever shared one
 * DTO value, ToDictionary would throw during type initialization.
 */
using Syberia.Integration.Sigur.Application.Interfaces;
using Syberia.Integration.Sigur.Domain.Enums;
using System.Collections.Generic;

namespace Syberia.Integration.Sigur.Application
{
    public class ContactTypeMapper : IContactTypeMapper
    {
        /// <summary>
        /// Сопоставление типов контактов: Domain → DTO.
        /// </summary>
        private static readonly Dictionary<ContactType, ContactDetailType> TypeToDtoMap = new()
    {
        { ContactType.SMS, ContactDetailType.SMS },
        { ContactType.VIBER, ContactDetailType.VIBER },
        { ContactType.TELEGRAM, ContactDetailType.TELEGRAM },
        { ContactType.EMAIL, ContactDetailType.EMAIL },
        { ContactType.OTHER, ContactDetailType.OTHER }
    };

        /// <summary>
        /// Сопоставление типов контактов: DTO → Domain (обратное).
        /// </summary>
        private static readonly Dictionary<ContactDetailType, ContactType> DtoToTypeMap =
            TypeToDtoMap.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);

        /// <summary>
        /// Локализованные читаемые названия типов контактов.
        /// </summary>
        private static readonly Dictionary<ContactType, string> ContactTypeDisplayNames = new()
    {
        { ContactType.SMS, "SMS" },
        { ContactType.VIBER, "Viber" },
        { ContactType.TELEGRAM, "Telegram" },
        { ContactType.EMAIL, "E-mail" },
        { ContactType.OTHER, "Other" }
    };

        public ContactDetailType? Map(ContactType contactType)
        {
            // TryGetValue means an unlisted value, such as an integer cast to ContactType outside
            // the five entries, does not throw KeyNotFoundException.
            if (TypeToDtoMap.TryGetValue(contactType, out var dtoType))
                return dtoType;
            // Callers receive null instead of an exception and must handle that case.
            return null;
        }
    }
}
