/*
 * Exception carrying a Sigur error code and the parsed error body, if any. Its message is the
 * body's message, or else a generic text with the code.
 */
using Syberia.Integration.Sigur.API.Models;

namespace Syberia.Integration.Sigur.API.Utilities;

/// <summary>
/// Ошибка, которую вернул API Sigur
/// </summary>
public class SigurException(SigurErrorCode errorCode, SigurErrorDto? error = null)
    : Exception(error?.Message ?? $"Ошибка Sigur: {errorCode}")
{
    public SigurErrorCode ErrorCode { get; } = errorCode;

    public SigurErrorDto? Error { get; } = error;
}
