namespace VALVINOR.Engine.Enums
{
    /// <summary>
    /// Вид элемента данных контекста
    /// </summary>
    public enum DataElementType
    {
        Variable,
        Parameter
    }
}
