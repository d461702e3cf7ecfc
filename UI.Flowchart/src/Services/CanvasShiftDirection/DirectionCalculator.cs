/*
 * Turns a cursor position near the viewport edges into a canvas shift for each frame. Callers set
 * the viewport size and cursor position, then call ComputeDirection once per rendered frame. It
 * finds which 100-unit edge bands hold the cursor and maps band depth to a target speed. It then
 * smooths the actual speed over elapsed time and takes a direction from the subclass, which it
 * negates and scales per axis. Subclasses share all of this state through the protected fields.
 */
using System;
using System.Numerics;

namespace UI.Flowchart.Services.CanvasShiftDirection;

public abstract class DirectionCalculator
{
    private protected const float EdgeOffset = 100f;
    private protected const float MinSpeed = 1f;
    private protected const float MaxSpeed = 30f;
    private protected const float SmoothTime = 0.15f;
    private protected float _relativeToEdgeMouseX;
    private protected float _relativeToEdgeMouseY;
    /// <summary>
    /// Holds the sign for each axis of the band holding the cursor: -1 for left or top, 1 for right
    /// or bottom, 0 outside. In a corner both are nonzero.
    /// </summary>
    private protected Vector2 _currentEdgeSide;
    private protected Vector2 _currentDirection;

    private protected float _xAxisTargetSpeed;
    private protected float _yAxisTargetSpeed;
    private protected float _xAxisActualSpeed;
    private protected float _yAxisActualSpeed;

    private protected Vector2? _viewportMousePos;
    private protected float _viewportWidth;
    private protected float _viewportHeight;

    private TimeSpan _lastSpeedUpdate;
    /// <summary>
    /// Becomes true once the cursor is seen outside every band, or is absent. Until then
    /// ComputeDirection returns zero, and nothing here resets it.
    /// </summary>
    private bool _mouseCursorWasInCenter;

    private protected abstract void UpdateActualSpeed(float deltaTime);
    private protected abstract Vector2 UpdateDirection();

    private protected DirectionCalculator()
    {
    }
    
    public void SetViewportMousePos(Vector2? currentMousePos)
    {
        _viewportMousePos = currentMousePos;
    }

    public void SetViewportSize(float width, float height)
    {
        _viewportWidth = width;
        _viewportHeight = height;
    }

    public Vector2 ComputeDirection(TimeSpan renderingTime)
    {
        UpdateRelativeToEdgePos();
        if (_currentEdgeSide == Vector2.Zero)
        {
            _mouseCursorWasInCenter = true;
        }

        // A cursor that starts inside a band shifts nothing until it has visited the inner area.
        if (!_mouseCursorWasInCenter)
        {
            return Vector2.Zero;
        }

        UpdateTargetSpeed();
        // Counts seconds since the last update, with a floor of 0.0001 because SmoothDamp divides
        // by it. The first call measures from zero time.
        var deltaTime = (float)(renderingTime - _lastSpeedUpdate).TotalMilliseconds / 1000f;
        deltaTime = MathF.Max(0.0001f, deltaTime);
        UpdateActualSpeed(deltaTime);
        _lastSpeedUpdate = renderingTime;
        
        var shift = UpdateDirection();
        if (shift == Vector2.Zero)
        {
            return Vector2.Zero;
        }

        shift *= -1; // to get the opposite direction
        // Each axis is scaled by its own smoothed speed. For example, (-1, 0) negated to (1, 0) at
        // speed 24.2 yields (24.2, 0).
        shift = new Vector2(shift.X * _xAxisActualSpeed, shift.Y * _yAxisActualSpeed);

        return shift;
    }

    private protected float SmoothDamp(
        float current, 
        float target, 
        ref float currentVelocity,
        float smoothTime,
        float maxSpeed = float.PositiveInfinity, 
        float deltaTime = 0.016f)
    {
        smoothTime = MathF.Max(0.0001F, smoothTime);
        // Eases current toward target like a damped spring and keeps the velocity between calls.
        // With smoothTime 0.15 and deltaTime 0.016, omega is 13.33, x is 0.213 and exp is about
        // 0.81.
        var omega = 2F / smoothTime;

        var x = omega * deltaTime;
        var exp = 1F / (1F + x + 0.48F * x * x + 0.235F * x * x * x);
        
        var change = current - target;
        var originalTo = target;
        
        var maxChange = maxSpeed * smoothTime;
        // With the default infinite maxSpeed, this clamp leaves change unchanged.
        change = Math.Clamp(change, -maxChange, maxChange);
        target = current - change;
        
        var temp = (currentVelocity + omega * change) * deltaTime;
        currentVelocity = (currentVelocity - omega * temp) * exp;
        var output = target + (change + temp) * exp;
        
        // If the step passed the target in the direction of travel, the output snaps to the target
        // and the velocity becomes zero.
        if (originalTo - current > 0.0F == output > originalTo)
        {
            output = originalTo;
            currentVelocity = (output - originalTo) / deltaTime;
        }

        return output;
    }

    private void UpdateRelativeToEdgePos()
    {
        _currentEdgeSide = new Vector2(0, 0);
        if (_viewportMousePos is null)
        {
            return;
        }

        // Example: width 800 puts the right band above x 700, so x 750 gives depth 50 and side (1,
        // 0).
        var widthWithOffset = _viewportWidth - EdgeOffset;
        var heightWithOffset = _viewportHeight - EdgeOffset;
        // A cursor beyond the viewport is clamped, so it counts as full depth 100.
        var x = Math.Clamp(_viewportMousePos.Value.X, 0, _viewportWidth);
        var y = Math.Clamp(_viewportMousePos.Value.Y, 0, _viewportHeight);
        if (x < EdgeOffset)
        {
            _relativeToEdgeMouseX = EdgeOffset - x;
            _currentEdgeSide += new Vector2(-1, 0);
        }
        else if (x > widthWithOffset)
        {
            _relativeToEdgeMouseX = x - widthWithOffset;
            _currentEdgeSide += new Vector2(1, 0);
        }

        if (y < EdgeOffset)
        {
            _relativeToEdgeMouseY = EdgeOffset - y;
            _currentEdgeSide += new Vector2(0, -1);
            // A top-band hit returns before the bottom check.
            return;
        }

        if (y > heightWithOffset)
        {
            _relativeToEdgeMouseY = y - heightWithOffset;
            _currentEdgeSide += new Vector2(0, 1);
        }
    }

    private void UpdateTargetSpeed()
    {
        if (_currentEdgeSide.X == 0)
        {
            // An axis outside any band targets zero, so its actual speed decays.
            _xAxisTargetSpeed = 0;
        }
        else
        {
            // Speed grows linearly from MinSpeed 1 at the band's inner border to MaxSpeed 30 at
            // the edge. A depth of 50 gives 15.5.
            _xAxisTargetSpeed = MinSpeed + (_relativeToEdgeMouseX / EdgeOffset) * (MaxSpeed - MinSpeed);
        }

        if (_currentEdgeSide.Y == 0)
        {
            _yAxisTargetSpeed = 0;
        }
        else
        {
            _yAxisTargetSpeed = MinSpeed + (_relativeToEdgeMouseY / EdgeOffset) * (MaxSpeed - MinSpeed);
        }
    }
}
