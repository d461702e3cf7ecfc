/*
 * Shifts the canvas along the axes of the edge bands. Each axis is smoothed on its own, and an
 * axis keeps its direction sign after the cursor leaves that band.
 */
using System.Numerics;

namespace UI.Flowchart.Services.CanvasShiftDirection;

public sealed class StraightDirectionCalculator : DirectionCalculator
{
    private float _xAxisCurrentVelocity = 0;
    private float _yAxisCurrentVelocity = 0;

    public StraightDirectionCalculator()
    {
    }

    private protected override void UpdateActualSpeed(float deltaTime)
    {
        // Separate velocities let one axis speed up while the other eases to zero.
        _xAxisActualSpeed = SmoothDamp(
            _xAxisActualSpeed,
            _xAxisTargetSpeed,
            ref _xAxisCurrentVelocity,
            SmoothTime,
            deltaTime: deltaTime);
        _yAxisActualSpeed = SmoothDamp(
            _yAxisActualSpeed,
            _yAxisTargetSpeed,
            ref _yAxisCurrentVelocity,
            SmoothTime,
            deltaTime: deltaTime);
    }

    private protected override Vector2 UpdateDirection()
    {
        if (_currentEdgeSide.X != 0)
        {
            // Only axes inside a band are rewritten. After a corner, moving into the left band
            // keeps the old Y sign while Y speed decays.
            _currentDirection = new Vector2(_currentEdgeSide.X, _currentDirection.Y);
        }
        if (_currentEdgeSide.Y != 0)
        {
            _currentDirection = new Vector2(_currentDirection.X, _currentEdgeSide.Y);
        }

        return _currentDirection;
    }
}
