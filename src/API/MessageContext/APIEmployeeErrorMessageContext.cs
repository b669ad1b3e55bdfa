/*
 * Declares an internal class named APIEmployeeErrorMessageContext that has no members.
 */
using Syberia.Integration.Sigur.API.Models;

namespace Syberia.Integration.Sigur.API.MessageContext
{
    internal class APIEmployeeErrorMessageContext
    {
    }
}
