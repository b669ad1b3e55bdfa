/*
 * Lists card formats as fixed integer codes; an unset value defaults to Unknown.
 */
namespace Syberia.Integration.Sigur.API.Mappers;

public enum CardFormatTypeDTO
{
    Unknown = 0,
    W38 = 1,
    W58 = 2,
    UID = 3
}
