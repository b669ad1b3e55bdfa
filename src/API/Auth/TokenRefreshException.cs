namespace Syberia.Integration.Sigur.API.Auth;

/// <summary>
/// Ошибка обновления токена по refresh-токену
/// </summary>
public class TokenRefreshException(string message) : Exception(message);
