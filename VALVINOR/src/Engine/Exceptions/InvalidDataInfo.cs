/*
 * Holds one validation error message together with the name of the property it concerns. Both
 * values stay settable after construction.
 */
namespace VALVINOR.Engine.Exceptions
{
    public class InvalidDataInfo
    {
        // Конструктор
        public InvalidDataInfo(string message, string propertyName)
        {
            ErrorInfo = message;
            PropertyName = propertyName;
        }

        // Свойство ErrorInfo
        public string ErrorInfo { get; set; }

        // Свойство PropertyName
        public string PropertyName { get; set; }
    }
}
