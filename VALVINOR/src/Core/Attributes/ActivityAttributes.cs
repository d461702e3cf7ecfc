using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using VALVINOR.Enums;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Активность является циклом
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class IsLoop : Attribute
    {
        public IsLoop(bool value = true) { Value = value; }
        public bool Value { get; }
    }

    /// <summary>
    /// Активность является менеджером (отображается деревом)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class IsManager : Attribute
    {
        public IsManager(bool value = true) { Value = value; }
        public bool Value { get; }
    }

    /// <summary>
    /// Отображаемое имя активности или свойства
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = true)]
    public class ScreenName : Attribute
    {
        public ScreenName(string value) { Value = value; }
        public string Value { get; }
    }

    /// <summary>
    /// Описание активности или свойства
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = true)]
    public class Description : Attribute
    {
        public Description(string value) { Value = value; }
        public string Value { get; }
    }

    /// <summary>
    /// Путь к активности в дереве активностей, например "Files/Excel"
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class Path : Attribute
    {
        public Path(string value) { Value = value; }
        public string Value { get; }
    }

    /// <summary>
    /// Порядковые номера узлов пути
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class PathIndex : Attribute
    {
        public PathIndex(params int[] value) { Value = value; }
        public int[] Value { get; }
    }

    /// <summary>
    /// Теги для поиска и группировки
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class Tags : Attribute
    {
        public Tags(params string[] value) { Value = value == null ? null : new List<string>(value); }
        public List<string> Value { get; }
    }

    /// <summary>
    /// Marks an activity, or its property, that chooses the ID of another step (the target of a
    /// GoTo).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = true)]
    public class IsStepIDChooser : Attribute
    {
    }

    /// <summary>
    /// Не для пользователя: шаг нельзя удалить или перетащить
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class NotForUser : Attribute
    {
        public NotForUser(bool value = true) { Value = value; }
        public bool Value { get; }
    }

    /// <summary>
    /// Устаревшая активность
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class Deprecated : Attribute
    {
        public Deprecated(bool value = true) { Value = value; }
        public bool Value { get; }
    }

    /// <summary>
    /// Активность может содержать дочерние; types, when given, are the only children accepted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class CanHasChilds : Attribute
    {
        public CanHasChilds(bool value, params Type[] types)
        {
            Value = value;
            Types = Array.AsReadOnly(types ?? Type.EmptyTypes);
        }
        public bool Value { get; }
        public ReadOnlyCollection<Type> Types { get; }
    }

    /// <summary>
    /// Активность допускается только внутри указанных родителей
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class OnlyForParents : Attribute
    {
        public OnlyForParents(params Type[] types) { Types = Array.AsReadOnly(types ?? Type.EmptyTypes); }
        public ReadOnlyCollection<Type> Types { get; }
    }

    /// <summary>
    /// Активность поддерживается GPT-ассистентом
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class IsGptAssisted : Attribute
    {
        public IsGptAssisted(bool value = true) { Value = value; }
        public bool Value { get; }
    }

    /// <summary>
    /// Активности, допустимые как предыдущие соседи по ветвям
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class AllowedPrecedingSiblingsAttribute : Attribute
    {
        public AllowedPrecedingSiblingsAttribute(params Type[] types) { Types = Array.AsReadOnly(types ?? Type.EmptyTypes); }
        public ReadOnlyCollection<Type> Types { get; }
    }

    /// <summary>
    /// Активности, допустимые как следующие соседи по ветвям
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class AllowedSubsequentSiblingsAttribute : Attribute
    {
        public AllowedSubsequentSiblingsAttribute(params Type[] types) { Types = Array.AsReadOnly(types ?? Type.EmptyTypes); }
        public ReadOnlyCollection<Type> Types { get; }
    }

    /// <summary>
    /// Список вариантов выполнения активности
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class OptionList : Attribute
    {
        public OptionList(params string[] value) { Value = value ?? Array.Empty<string>(); }
        public string[] Value { get; }
    }

    /// <summary>
    /// Индекс варианта по умолчанию в <see cref="OptionList"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class DefaultOptionAttribute : Attribute
    {
        public DefaultOptionAttribute(int value) { Value = value; }
        public int Value { get; }
    }

    /// <summary>
    /// Описания вариантов выполнения, по порядку <see cref="OptionList"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class OptionsDescriptions : Attribute
    {
        public OptionsDescriptions(params string[] value) { Value = value ?? Array.Empty<string>(); }
        public string[] Value { get; }
    }

    /// <summary>
    /// Активности, шаги которых создаются вместе с шагом этой активности
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class Childs : Attribute
    {
        public Childs(params Type[] value) { Value = value ?? Type.EmptyTypes; }
        public Type[] Value { get; }
    }

    /// <summary>
    /// Строковая репрезентация активности
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class Representation : Attribute
    {
        public Representation(string value) { Value = value; }
        public string Value { get; }
    }

    /// <summary>
    /// Путь к иконке активности
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class Icon : Attribute
    {
        public Icon(string iconUri) { IconUri = new Uri(iconUri, UriKind.RelativeOrAbsolute); }
        public Uri IconUri { get; }
    }

    /// <summary>
    /// Запрещает (или разрешает) обработку исключений для шага активности
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class DisallowExceptionHandlingAttribute : Attribute
    {
        public DisallowExceptionHandlingAttribute(bool disallowsHandling = true) { DisallowsHandling = disallowsHandling; }
        public bool DisallowsHandling { get; }
    }

    /// <summary>
    /// Изображение активности: одна иконка, или набор основных иконок (16, 24, 16x-200%), сжатый в GZip.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ImageAttribute : Attribute
    {
        /// <summary>
        /// A single icon, kept as given.
        /// </summary>
        public ImageAttribute(byte[] imageData)
        {
            ImageData = imageData;
            ImageKind = ImageKind.SingleImage;
        }

        /// <summary>
        /// The three main icons, stored one after another (each preceded by its length as a
        /// 32-bit integer) and compressed with GZip.
        /// </summary>
        public ImageAttribute(byte[] icon16, byte[] icon24, byte[] icon16x200)
        {
            using var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
            using (var writer = new BinaryWriter(gzip))
            {
                foreach (var icon in new[] { icon16, icon24, icon16x200 })
                {
                    writer.Write(icon?.Length ?? 0);
                    if (icon != null)
                        writer.Write(icon);
                }
            }
            ImageData = output.ToArray();
            ImageKind = ImageKind.GZippedIconSet;
        }

        public byte[] ImageData { get; }
        public ImageKind ImageKind { get; }
    }

    /// <summary>
    /// Адрес страницы с описанием активности
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class PageAddress : Attribute
    {
        public PageAddress(string value) { Value = value; }
        public string Value { get; }
    }

    /// <summary>
    /// Шаг активности отображается деревом
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class DisplayAsTreeAttribute : Attribute
    {
        public DisplayAsTreeAttribute(bool value = true) { Value = value; }
        public bool Value { get; }
    }

    /// <summary>
    /// Платформы, на которых работает активность
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class PlatformCompatibilityAttribute : Attribute
    {
        public PlatformCompatibilityAttribute(params PlatformCompatibilityTypes[] supportedPlatforms)
        {
            SupportedPlatforms = new List<PlatformCompatibilityTypes>(supportedPlatforms ?? Array.Empty<PlatformCompatibilityTypes>());
        }
        public List<PlatformCompatibilityTypes> SupportedPlatforms { get; }
    }

    /// <summary>
    /// Активность открывает объекты, которые нужно закрыть
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class HaveObjectsToCloseAttribute : Attribute
    {
        public HaveObjectsToCloseAttribute(bool value = true) { Value = value; }
        public bool Value { get; }
    }
}
