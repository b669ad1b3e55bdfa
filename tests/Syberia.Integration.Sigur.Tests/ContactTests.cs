/*
 * Tests that CreateContacts converts contact DTOs to typed contact details and refuses incomplete
 * ones.
 */
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Application.Services.Interfaces;
using Syberia.Integration.Sigur.Domain.Enums;

namespace Syberia.Integration.Sigur.Tests;

[Collection(SigurCollection.Name)]
public class ContactTests(SigurFixture sigur)
{
    private readonly IContactService contacts = sigur.Get<IContactService>();

    [Fact]
    public void TypedContactsKeepTypeValueAndPreference()
    {
        // One DTO is built per ContactDetailType value and mapped to ContactType by name, so each
        // name must also exist in ContactType or Enum.Parse throws. Only EMAIL is marked
        // preferable.
        var types = Enum.GetValues<ContactDetailType>();
        var created = contacts.CreateContacts(types.Select(t => new ContactDetailDto
            { Type = Enum.Parse<ContactType>(t.ToString()), Value = "v" + t, Preferable = t == ContactDetailType.EMAIL }));

        Assert.Equal(types.Select(t => ((ContactDetailType?)t, "v" + t, t == ContactDetailType.EMAIL)),
            created.Select(c => (c.Type, c.Value!, c.Preferable)));
    }

    [Fact]
    public void MissingTypeOrEmptyValueIsRefused()
    {
        // A DTO without a type, or with a blank value, raises ArgumentException.
        Assert.Throws<ArgumentException>(() => contacts.CreateContacts([new ContactDetailDto { Value = "a@b.ru" }]));
        Assert.Throws<ArgumentException>(() => contacts.CreateContacts([new ContactDetailDto { Type = ContactType.EMAIL, Value = " " }]));
    }
}
