/*
 * Validates a pass card before a validity-period update, returning the first failed rule's message
 * through error and logging it at debug level.
 */
using Microsoft.Extensions.Logging;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Services.Helpers;

internal static class PassCardServiceHelper
{
    /// <summary>
    /// Проверяет, что у карты есть код, владелец и верный срок действия
    /// </summary>
    public static bool ValidatePassCardForTimeUpdate(PassCard passCard, ILogger logger, out string error)
    {
        // Rules are checked top to bottom and the first match wins, so a card with an empty code
        // and no holder reports only the missing code. DateTime.MinValue counts as an unset date,
        // and equal start and end dates pass.
        error = passCard switch
        {
            { FormattedCodeKey: null or "" } => "Отсутствует код карты",
            { CardHolder: null } => "Отсутствует держатель карты",
            { CardHolder.SigurId: <= 0 } => "Некорректный ID держателя карты",
            _ when passCard.StartDate == DateTime.MinValue || passCard.ExpirationDate == DateTime.MinValue => "Не задан срок действия карты",
            _ when passCard.ExpirationDate < passCard.StartDate => "Дата окончания раньше даты начала",
            _ => string.Empty
        };
        if (error.Length > 0)
            logger.LogDebug("Карта {PassId} не прошла проверку срока действия: {Error}", passCard.SigurId, error);
        return error.Length == 0;
    }
}
