namespace Syberia.Integration.Sigur.Application.Services;

/// <summary>
/// Ошибка уровня интеграции: неверные входные данные или сбой операции
/// </summary>
public class SigurIntegrationException : Exception
{
    public SigurIntegrationException(string message) : base(message) { }

    public SigurIntegrationException(string message, Exception innerException) : base(message, innerException) { }
}
