using System;
using VALVINOR.Engine.Enums;

namespace VALVINOR.Engine
{
    /// <summary>
    /// A named value of a <see cref="Context"/>.
    /// </summary>
    public class ContextVariable
    {
        public ContextVariable(string name, string scope, DataElementType elementType, Type type, object value, int level, bool isReadOnly)
        {
            Name = name;
            Scope = scope;
            ElementType = elementType;
            Type = type;
            Value = value;
            Level = level;
            IsReadOnly = isReadOnly;
        }

        public string Name { get; }

        /// <summary>
        /// Where the value is declared, e.g. the script.
        /// </summary>
        public string Scope { get; }

        public DataElementType ElementType { get; }

        /// <summary>
        /// Null for a null value added without a type.
        /// </summary>
        public Type Type { get; }

        public object Value { get; set; }

        /// <summary>
        /// Nesting depth of the scope; 0 for the script.
        /// </summary>
        public int Level { get; }

        public bool IsReadOnly { get; }
    }
}
