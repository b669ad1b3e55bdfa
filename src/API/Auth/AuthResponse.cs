using System.Text.Json.Serialization;

namespace Syberia.Integration.Sigur.API.Auth;

/// <summary>
/// Ответ Sigur на вход и обновление токена
/// </summary>
public class AuthResponse
{
    [JsonPropertyName("token")]
    public string Token { get; set; } = string.Empty;

    [JsonPropertyName("refreshToken")]
    public string? RefreshToken { get; set; }
}
