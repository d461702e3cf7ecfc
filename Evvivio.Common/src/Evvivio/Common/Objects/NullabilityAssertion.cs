/*
 * Extension asserts return a non-null value unchanged and otherwise throw NullReferenceException
 * naming the caller's source expression, captured by CallerArgumentExpression.
 */
using System;
using System.Diagnostics;

namespace Evvivio.Common.Objects;

public static class NullabilityAssertion
{
    /// <summary>
    /// Hidden from stack traces and the debugger, so a failure points at the caller.
    /// </summary>
    [StackTraceHidden]
    [DebuggerHidden]
    public static T ThrowIfNull<T>(this T value, [System.Runtime.CompilerServices.CallerArgumentExpression(nameof(value))]
        string? expression = null) where T : class
    {
        return value is null ? throw CreateExceptionWith(expression) : value;
    }


    [StackTraceHidden]
    [DebuggerHidden]
    public static T ThrowIfNull<T>(this T? value, [System.Runtime.CompilerServices.CallerArgumentExpression(nameof(value))]
        string? expression = null) where T : struct
    {
        // Returns the unwrapped T, so a nullable struct comes out as a plain value.
        return !value.HasValue
            ? throw CreateExceptionWith(expression)
            : value.GetValueOrDefault();
    }

    private static NullReferenceException CreateExceptionWith(string expression)
    {
        return new NullReferenceException($"{expression ?? "null"} asserted to not be null.");
    }
}
