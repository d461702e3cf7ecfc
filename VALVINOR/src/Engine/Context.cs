using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALVINOR.Engine.Enums;

namespace VALVINOR.Engine
{
    /// <summary>
    /// Контекст выполнения: the named values visible to a step, in the order they were added.
    /// </summary>
    public class Context : IEnumerable<ContextVariable>
    {
        private readonly List<ContextVariable> _variables = new();

        public int Count => _variables.Count;

        /// <summary>
        /// Null when no value has the name; names are case-sensitive.
        /// </summary>
        public ContextVariable this[string name] => _variables.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.Ordinal));

        /// <summary>
        /// Adds a named value. A name already present throws ArgumentException.
        /// </summary>
        public ContextVariable Add(string name, string scope, DataElementType elementType, Type type, object value, int level, bool isReadOnly)
        {
            ArgumentException.ThrowIfNullOrEmpty(name, nameof(name));
            if (this[name] != null)
                throw new ArgumentException($"The context already has '{name}'.", nameof(name));

            var variable = new ContextVariable(name, scope, elementType, type, value, level, isReadOnly);
            _variables.Add(variable);
            return variable;
        }

        public IEnumerator<ContextVariable> GetEnumerator() => _variables.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
