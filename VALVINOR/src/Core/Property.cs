using System;
using System.Reflection;
using VALVINOR.Core.Attributes;

namespace VALVINOR.Core
{
    /// <summary>
    /// A public settable property of an activity, with the value it had on a new instance.
    /// </summary>
    public class Property
    {
        public Property(PropertyInfo propertyInfo, object defaultValue)
        {
            ArgumentNullException.ThrowIfNull(propertyInfo, nameof(propertyInfo));

            Name = propertyInfo.Name;
            Type = propertyInfo.PropertyType;
            DefaultValue = defaultValue;
            // A missing ScreenName attribute, or one with a null value, gives the property name.
            ScreenName = propertyInfo.GetCustomAttribute<ScreenName>()?.Value ?? Name;
            Description = propertyInfo.GetCustomAttribute<Description>()?.Value ?? string.Empty;
            IsOut = propertyInfo.GetCustomAttribute<IsOut>()?.Value ?? false;
            IsGoToTargetSelector = propertyInfo.GetCustomAttribute<IsStepIDChooser>() != null;
            FilePathChooserFileExtensions = propertyInfo.GetCustomAttribute<FilePathChooser>()?.FileExtensions ?? Array.Empty<string>();
        }

        public string Name { get; }

        public string ScreenName { get; }

        public string Description { get; }

        public Type Type { get; }

        public object DefaultValue { get; }

        /// <summary>
        /// Выходное свойство (<see cref="IsOut"/>)
        /// </summary>
        public bool IsOut { get; }

        /// <summary>
        /// Свойство выбирает ID шага, к которому переходит GoTo (<see cref="IsStepIDChooser"/>)
        /// </summary>
        public bool IsGoToTargetSelector { get; }

        /// <summary>
        /// Never null: empty when the property has no <see cref="FilePathChooser"/>.
        /// </summary>
        public string[] FilePathChooserFileExtensions { get; }

        public override string ToString() => Name;
    }
}
