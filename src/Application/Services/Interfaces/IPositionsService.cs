/*
 * Contract for creating, reading, updating and deleting positions, with most operations offered
 * both for one position and for a batch. Creation takes a PositionBase and yields a Position,
 * while update and delete take an existing Position.
 */
using Syberia.Integration.Sigur.Domain.Model;
using Syberia.Integration.Sigur.Domain.Model.Base;

namespace Syberia.Integration.Sigur.Application.Services.Interfaces;

public interface IPositionsService
{
    Task<IEnumerable<Position>> CreatePositions(IEnumerable<PositionBase> positionTitles);

    Task<Position> CreatePosition(PositionBase position);

    /// <summary>
    /// The nullable result lets a lookup by id report that no position was found.
    /// </summary>
    Task<Position?> GetPositionById(int positionId);

    Task<IEnumerable<Position>> DeletePositions(IEnumerable<Position> positionsToDelete);

    Task<bool> DeletePosition(Position positionToDelete);

    Task<Position> UpdatePosition(Position positionToUpdate);

    Task<IEnumerable<Position>> UpdatePositions(IEnumerable<Position> positionsToUpdate);

    Task<IEnumerable<Position>> GetAllPositions();

    Task<IEnumerable<Position>> GetPositionsByName(string posName);
}
