namespace Syberia.Integration.Sigur;

/// <summary>
/// Настройки подключения к API СКУД Sigur
/// </summary>
public class SigurOptions
{
    /// <summary>
    /// Имя секции конфигурации
    /// </summary>
    public const string SectionName = "SigurCreditial";

    public string BaseUrl { get; set; } = string.Empty;

    public string Login { get; set; } = string.Empty;

    public string Password { get; set; } = string.Empty;

    public string AuthEndpoint { get; set; } = "/api/v1/auth/login";

    public string RefreshEndpoint { get; set; } = "/api/v1/auth/refresh";

    /// <summary>
    /// Показывать ФИО и госномера в логах открытым текстом
    /// </summary>
    public bool ShowSensitiveDataInPlaintext { get; set; }
}
