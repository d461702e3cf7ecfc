/*
 * Supplies a radial canvas shift: the direction comes from the viewport centre toward the cursor,
 * and both axes share one smoothed speed.
 */
using System;
using System.Linq;
using System.Numerics;

namespace UI.Flowchart.Services.CanvasShiftDirection;

public sealed class CircularDirectionCalculator : DirectionCalculator
{
    private float _currentVelocity = 0;

    public CircularDirectionCalculator()
    {
    }
    
    private protected override void UpdateActualSpeed(float deltaTime)
    {
        // The faster axis target drives one smoothed speed. For example, band depths 50 and 80
        // give 24.2 on both axes.
        var maxSpeed = MathF.Max(_xAxisTargetSpeed, _yAxisTargetSpeed);
        _xAxisActualSpeed = SmoothDamp(
            _xAxisActualSpeed,
            maxSpeed,
            ref _currentVelocity,
            SmoothTime,
            deltaTime: deltaTime);
        _yAxisActualSpeed = _xAxisActualSpeed;
    }

    private protected override Vector2 UpdateDirection()
    {
        // With no cursor, or with the cursor outside every band, the last direction is kept so the
        // shift eases out as speed decays.
        if (_viewportMousePos == null || _currentEdgeSide == Vector2.Zero)
        {
            return _currentDirection;
        }

        // Example: in an 800×600 viewport a cursor at (790, 300) gives (390, 0), which normalises
        // to (1, 0).
        _currentDirection = new Vector2(
            _viewportMousePos.Value.X - _viewportWidth / 2, 
            _viewportMousePos.Value.Y - _viewportHeight / 2);
        _currentDirection = Vector2.Normalize(_currentDirection);
        
        return _currentDirection;
    }
}
