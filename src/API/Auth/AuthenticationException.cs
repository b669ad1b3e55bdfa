/*
 * Exception for a failed Sigur sign-in. It can carry the HTTP status code or an inner exception.
 */
using System.Net;

namespace Syberia.Integration.Sigur.API.Auth;

/// <summary>
/// Ошибка входа в Sigur
/// </summary>
public class AuthenticationException : Exception
{
    /// <summary>
    /// Null unless the status-code constructor was used.
    /// </summary>
    public HttpStatusCode? StatusCode { get; }

    public AuthenticationException(string message) : base(message) { }

    public AuthenticationException(string message, HttpStatusCode statusCode) : base(message) => StatusCode = statusCode;

    public AuthenticationException(string message, Exception innerException) : base(message, innerException) { }
}
