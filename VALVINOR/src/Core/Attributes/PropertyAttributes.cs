using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Выходное свойство: его шаг хранит выражение (куда записать результат), а не значение.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class IsOut : Attribute
    {
        public IsOut(bool value = true) { Value = value; }
        public bool Value { get; }
    }

    /// <summary>
    /// Свойство-путь к файлу; extensions such as "*.txt" filter the file dialog.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class FilePathChooser : Attribute
    {
        public FilePathChooser(params string[] fileExtensions) { FileExtensions = fileExtensions ?? Array.Empty<string>(); }
        public string[] FileExtensions { get; }
    }
}
