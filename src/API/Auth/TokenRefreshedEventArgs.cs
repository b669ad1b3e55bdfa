/*
 * Event data holding a new token and when it expires.
 */
namespace Syberia.Integration.Sigur.API.Auth;

public class TokenRefreshedEventArgs : EventArgs
{
    public string NewToken { get; set; } = string.Empty;

    public DateTime ExpiresAt { get; set; }
}
