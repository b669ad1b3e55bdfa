/*
 * Declares an internal class named APIPassCardMessageContext that has no members.
 */
namespace Syberia.Integration.Sigur.API.MessageContext
{
    internal class APIPassCardMessageContext
    {
    }
}
