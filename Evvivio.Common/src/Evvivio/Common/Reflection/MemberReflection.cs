/*
 * Reflection helpers that pull a non-public instance method or field from an object's runtime type
 * by name.
 */
using System;
using System.Reflection;

namespace Evvivio.Common.Reflection;


public static class MemberReflection
{
    public static Action<T> ExtractPrivateAction<T>(this object obj, string name)
    {
        // Private members declared on base types are not found this way; a missing method yields
        // null, and a missing field throws NullReferenceException.
        var methodInfo = obj.GetType()
                            .GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, [typeof(T)]);
        return methodInfo != null ? (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), obj, methodInfo) : null;
    }


    public static T ExtractPrivateField<T>(this object obj, string name) =>
        (T)obj.GetType()
              .GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)
              .GetValue(obj);
}
