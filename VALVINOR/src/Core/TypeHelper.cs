using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVINOR.Core
{
    /// <summary>
    /// Finding types by name and showing them as C# source names.
    /// </summary>
    public static class TypeHelper
    {
        private static readonly Dictionary<Type, string> _aliases = new()
        {
            [typeof(bool)] = "bool", [typeof(byte)] = "byte", [typeof(sbyte)] = "sbyte", [typeof(char)] = "char",
            [typeof(short)] = "short", [typeof(ushort)] = "ushort", [typeof(int)] = "int", [typeof(uint)] = "uint",
            [typeof(long)] = "long", [typeof(ulong)] = "ulong", [typeof(float)] = "float", [typeof(double)] = "double",
            [typeof(decimal)] = "decimal", [typeof(string)] = "string", [typeof(object)] = "object",
        };

        /// <summary>
        /// Looks in the core library first, then in every loaded assembly. Null when no loaded
        /// assembly has the type.
        /// </summary>
        public static Type GetTypeByFullName(string fullName)
        {
            if (string.IsNullOrWhiteSpace(fullName))
                return null;

            return Type.GetType(fullName, throwOnError: false)
                ?? AppDomain.CurrentDomain.GetAssemblies()
                    .Select(assembly => assembly.GetType(fullName, throwOnError: false))
                    .FirstOrDefault(type => type != null);
        }

        /// <summary>
        /// The type as written in C#: "int", "int?", "string[]", "List&lt;string&gt;".
        /// </summary>
        public static string Representation(this Type type)
        {
            if (type == null)
                return string.Empty;
            if (_aliases.TryGetValue(type, out var alias))
                return alias;
            if (type.IsArray)
                return type.GetElementType().Representation() + "[" + new string(',', type.GetArrayRank() - 1) + "]";

            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                return underlying.Representation() + "?";

            if (!type.IsGenericType)
                return type.Name;

            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0)
                name = name[..tick];
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(Representation)) + ">";
        }
    }
}
