using System;

namespace VALVINOR.Core
{
    /// <summary>
    /// Settings whose expressions are compiled first, then built into a value of type T.
    /// </summary>
    public interface ICompilableType<T>
    {
        void Compile(Func<string, object?> compileFunc);

        T Build();
    }
}
