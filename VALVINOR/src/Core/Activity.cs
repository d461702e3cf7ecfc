using VALVINOR.Core.Attributes;
using VALVINOR.Core.Model;
using VALVINOR.Engine;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Engine.Helper;
using VALVINOR.Enums;
using VALVINOR.Loggers;
using Evvivio.Activities.Properties;
using Evvivio.Activities.Resources;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

namespace VALVINOR.Core
{
    /// <summary>
    /// Активность рабочей книги
    /// </summary>
    [DataContract]
    [TypeForwardedFrom("Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
    public abstract class Activity : ICloneable, IActivity
    {
        /// <summary>
        /// Expected number of activity types; sizes the property cache so that it rarely grows.
        /// </summary>
        public const int ApproximatlyActivityCount = 300;

        /// <summary> Кэш свойств активностей по их типу </summary>
        protected static ConcurrentDictionary<Type, ReadOnlyCollection<Property>> _defaultProperties;
        /// <summary>
        /// Backing value for AllowsExceptionHandling; ignored whenever CanHasChilds is true.
        /// </summary>
        private bool _allowsExceptionHandling;
        /// <summary>
        /// Null means no ImageAttribute was read, and the getter then returns Images._default.
        /// </summary>
        private byte[] _imageData;

        /// <summary>
        /// Запуск действия, которое должна выполнять активность
        /// </summary>
        /// <param name="optionID">Индекс выбранного варианта из перечня</param>
		public abstract void Execute(int? optionID);

        /// <summary>
        /// Runs once per process, before the first activity is constructed.
        /// </summary>
        static Activity()
        {
            // The concurrency level follows the processor count, since several threads may
            // construct activities at once.
            _defaultProperties = new ConcurrentDictionary<Type, ReadOnlyCollection<Property>>(Environment.ProcessorCount, Activity.ApproximatlyActivityCount);
            // The value is discarded. Only the read matters, because it makes CodePageEncodings
            // initialize before any activity exists.
            _ = CodePageEncodings.CP866;
        }


        /// <summary>
        /// Имя активности
        /// </summary>
        [IgnoreDataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Имя со всеми параметрами
        /// </summary>
        [IgnoreDataMember]
        public string FullName { get; private set; }

        /// <summary>
        /// Отображаемое имя активности
        /// </summary>
        [IgnoreDataMember]
        public string ScreenName { get; private set; }

        /// <summary>
        /// Описание активности
        /// </summary>
        [IgnoreDataMember]
        public string Description { get; private set; } = "";

        /// <summary>
        /// Путь к активности
        /// </summary>
        [IgnoreDataMember]
        public string Path { get; private set; } = "";

        /// <summary>
        /// Null when the PathIndex attribute is missing or has no value.
        /// </summary>
        [IgnoreDataMember]
        public int[] PathIndex { get; private set; }

        /// <summary>
        /// Теги для поиска и группировки
        /// </summary>
        [IgnoreDataMember]
        public List<string> Tags { get; private set; }

        /// <summary>
        /// Не для пользователя
        /// </summary>
        [IgnoreDataMember]
        public bool NotForUser { get; private set; }

        /// <summary>
        /// Устарело
        /// </summary>
        [IgnoreDataMember]
        public bool Deprecated { get; private set; }

        /// <summary>
        /// Может содержать дочерние активности
        /// </summary>
        [IgnoreDataMember]
        public bool CanHasChilds { get; private set; }

        /// <summary>
        /// Активность поддерживается GPT-ассистентом
        /// </summary>
        [IgnoreDataMember]
        public bool IsGptAssisted { get; private set; }

        /// <summary>
        /// Список опций для выполнения
        /// </summary>
        [IgnoreDataMember]
        public IReadOnlyList<string> OptionList { get; private set; } = new List<string>().AsReadOnly();

        /// <summary>
        /// Список описаний опций для выполнения
        /// </summary>
        [IgnoreDataMember]
        public IReadOnlyList<string> OptionsDescriptions { get; private set; } = new List<string>().AsReadOnly();



        /// <summary>
        /// Если активность может иметь дочерние активности, в данной коллекции сомжно указать,
        /// какие дочерние активности ожидаются, чтобы другие не принимались.
        /// </summary>
        [IgnoreDataMember]
        public ReadOnlyCollection<Type> AllowedChildren { get; private set; }

        /// <summary>
        /// В данной коллекции указываем, какие активности ожидаются в качестве родительских
        /// </summary>
        [IgnoreDataMember]
        public ReadOnlyCollection<Type> AllowedParents { get; private set; }

        /// <summary>
        /// В данной коллекции указываем, какие активности ожидаются в качестве предыдущих соседей по ветвям.
        /// Если коллекция равна null или пустой, выполняется попытка подключиться к любому, кто предшествует.
        /// </summary>
        [IgnoreDataMember]
        public ReadOnlyCollection<Type> AllowedPrecedingSiblings { get; private set; }

        /// <summary>
        /// В данной коллекции указываем, какие активности ожидаются в качестве следующих соседей по ветвям.
        /// Если коллекция равна null или пустой, выполняется попытка подключиться к любому, кто следует.
        /// </summary>
        [IgnoreDataMember]
        public ReadOnlyCollection<Type> AllowedSubsequentSiblings { get; private set; }

        /// <summary>
        /// Индекс варианта по-умолчанию
        /// </summary>
        [IgnoreDataMember]
        public int DefaultOptionIndex { get; private set; }

        /// <summary>
        /// Путь к иконке активности
        /// </summary>
        [IgnoreDataMember]
        public Uri Icon { get; private set; }

        /// <summary>
        /// Содержит сжатые в GZip основные иконки (16, 24, 16x-200%) или отдельную иконку,
        /// заданную с помощью одного из конструкторов атрибута <see cref="ImageAttribute"/>.
        /// Если не задано, функция возвращает изображение активности "по умолчанию" (<see cref="Images._default"/>).
        /// </summary>
        [IgnoreDataMember]
        public byte[] ImageData
        {
            get => _imageData ?? Images._default;
            private set => _imageData = value;
        }

        /// <summary>
        /// Определяет, содержит ли ImageData сжатые в GZip основные иконки (16, 24, 16x-200%)
        /// или отдельную иконку, заданную с помощью одного из конструкторов атрибута <see cref="ImageAttribute"/>.
        /// </summary>
        [IgnoreDataMember]
        public ImageKind ImageKind { get; private set; }

        /// <summary>
        /// Строковая репрезентация активности
        /// </summary>
        [IgnoreDataMember]
        private string _representation { get; set; } = "";

        /// <summary>
        /// страница для открывания с описанием кода
        /// </summary>
        [IgnoreDataMember]
        public string PageAdress { get; private set; }

        /// <summary>
        /// Not serialized; read by CheckPauseOrCancel together with PauseToken.
        /// </summary>
        [IgnoreDataMember]
        public CancellationToken CancellationToken { get; set; }

        [IgnoreDataMember]
        public PauseToken PauseToken { get; set; }

        /// <summary>
        /// Некоторые данные, выделяемые активностью для веток, анализируемых Next()
        /// </summary>
        [IgnoreDataMember]
        public object BranchData { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        protected Activity()
        {
            Type type = this.GetType();

            // Name and FullName must be set before ReadAttr, because ScreenName falls back to Name
            // when its attribute is missing or null.
            FullName = type.FullName;
            Name = type.Name;

            // Set to true before ReadAttr so that DisallowExceptionHandlingAttribute can turn it
            // off.
            AllowsExceptionHandling = true;
            // Built from the last namespace segment and the class name: a type Foo in namespace
            // A.B.Loops gives "actions-Loops-Foo". ReadAttr replaces it only with a non-blank
            // PageAddress attribute.
            PageAdress = $"actions-{type.Namespace.Split('.').Last()}-{Name}";

            // Attribute order inside ReadAttr matters. OptionList is read before
            // DefaultOptionAttribute, whose index is kept only when it falls within OptionList;
            // otherwise DefaultOptionIndex stays 0. Attributes are looked up with inheritance, so
            // a derived type without its own attribute takes its base type's.
            ReadAttr(type);
            // Called from the base constructor, so derived field initializers have run but derived
            // constructor bodies have not. Values set in those bodies are not captured as
            // defaults.
            ReadProps(type);
        }

        /// <inheritdoc cref = "IActivity.Next" />
        public virtual ControlAction Next() => VALVINOR.Engine.ControlActions.ControlAction.Default;

        /// <summary> Проверить, не нужно ли приостановиться или прервать операцию </summary>
        protected void CheckPauseOrCancel()
        {
            // Blocks the calling thread until the pause ends; cancellation is checked only after
            // that.
            this.PauseToken.WaitWhilePausedAsync().Wait();

            // Throws OperationCanceledException once cancellation has been requested.
            this.CancellationToken.ThrowIfCancellationRequested();
        }

        [IgnoreDataMember]
        public Context Context { get; set; }
        [IgnoreDataMember]
        public EngineLogger Logger { get; internal set; }
        [IgnoreDataMember]
        internal bool IsLoop { get; private set; }
        [IgnoreDataMember]
        public bool IsManager { get; private set; }
        [IgnoreDataMember]
        public bool IsDisplayedAsTree { get; private set; }
        [IgnoreDataMember]
        public bool HaveObjectsToClose { get; private set; }
        /// <summary>
        /// An empty array, not null, unless the Childs attribute supplies one.
        /// </summary>
        [IgnoreDataMember]
        public System.Type[] Childs { get; private set; } = new System.Type[0];
        /// <summary>
        /// Containers (CanHasChilds) never allow exception handling, whatever the attribute says.
        /// </summary>
        [IgnoreDataMember]
        public bool AllowsExceptionHandling { get => CanHasChilds ? false : _allowsExceptionHandling; private set => _allowsExceptionHandling = value; }
        
        /// <summary>
        /// Свойства
        /// </summary>
        [IgnoreDataMember]
        public IReadOnlyList<Property> Properties { get; protected set; }= new List<Property>().AsReadOnly();

        /// <summary>
        /// Поддерживаемые версии приложения
        /// </summary>
        [IgnoreDataMember]
        public List<PlatformCompatibilityTypes> SupportedPlatforms { get; private set; }

        /// <summary>
        /// Строковая репрезентация для отображения активности в текстовом виде
        /// </summary>
        /// <param name="optionID">Индекс выбранного варианта из перечня</param>
        /// <returns>Строка репрезентации</returns>
        public virtual string GetRepresentation(int? optionID) => this._representation;


        /// <summary>
        /// Считывает атрибуты для данной активности
        /// </summary>
        /// <param name="type">Тип активности</param>
        private void ReadAttr(Type type)
        {
            { if (this.TryGetAttribute(out IsLoop attribute, ref type)) IsLoop = attribute.Value; }
            { if (this.TryGetAttribute(out IsManager attribute, ref type)) IsManager = attribute.Value; }
            { if (this.TryGetAttribute(out ScreenName attribute, ref type) && attribute.Value != null) ScreenName = attribute.Value; else ScreenName = this.Name; }
            { if (this.TryGetAttribute(out Description attribute, ref type)) Description = attribute.Value ?? string.Empty; }
            { if (this.TryGetAttribute(out Path attribute, ref type)) Path = attribute.Value ?? string.Empty; }
            { if (this.TryGetAttribute(out PathIndex attribute, ref type)) PathIndex = attribute.Value; }
            { if (this.TryGetAttribute(out Tags attribute, ref type)) Tags = attribute.Value; }
            { if (this.TryGetAttribute(out IsStepIDChooser attribute, ref type) && this.TryGetAttribute(out Path pathAttribute, ref type)) Path = pathAttribute.Value ?? string.Empty; }
            { if (this.TryGetAttribute(out NotForUser attribute, ref type)) NotForUser = attribute.Value; }
            { if (this.TryGetAttribute(out Deprecated attribute, ref type)) Deprecated = attribute.Value; }
            { if (this.TryGetAttribute(out CanHasChilds attribute, ref type)) { CanHasChilds = attribute.Value; AllowedChildren = attribute.Types; }
                                                                                                            }
            { if (this.TryGetAttribute(out OnlyForParents attribute, ref type)) AllowedParents = attribute.Types; }
            { if (this.TryGetAttribute(out IsGptAssisted attribute, ref type)) IsGptAssisted = attribute.Value; }
            { if (this.TryGetAttribute(out AllowedPrecedingSiblingsAttribute attribute, ref type)) AllowedPrecedingSiblings = attribute.Types; }
            { if (this.TryGetAttribute(out AllowedSubsequentSiblingsAttribute attribute, ref type)) AllowedSubsequentSiblings = attribute.Types; }
            { if (this.TryGetAttribute(out OptionList attribute, ref type)) { var array = attribute.Value; if (array.Length > 0) OptionList = Array.AsReadOnly(array); } }
            { if (this.TryGetAttribute(out DefaultOptionAttribute attribute, ref type)) { var value = attribute.Value; if (value >= 0 && value < OptionList.Count) DefaultOptionIndex = value; } }
            { if (this.TryGetAttribute(out OptionsDescriptions attribute, ref type)) { var array = attribute.Value; if (array.Length > 0) OptionsDescriptions = Array.AsReadOnly(array); } }
            { if (this.TryGetAttribute(out Childs attribute, ref type)) Childs = attribute.Value; }
            { if (this.TryGetAttribute(out Representation attribute, ref type)) _representation = attribute.Value ?? ""; }
            { if (this.TryGetAttribute(out Icon attribute, ref type)) { Icon = attribute.IconUri; } }
            { if (this.TryGetAttribute(out DisallowExceptionHandlingAttribute attribute, ref type)) AllowsExceptionHandling = !attribute.DisallowsHandling; }
            { if (this.TryGetAttribute(out ImageAttribute attribute, ref type)) { ImageData = attribute.ImageData; ImageKind = attribute.ImageKind; } }
            { if (this.TryGetAttribute(out PageAddress attribute, ref type)) { if (string.IsNullOrWhiteSpace(attribute.Value) == false) PageAdress = attribute.Value; } }
            { if (this.TryGetAttribute(out DisplayAsTreeAttribute attribute, ref type)) { IsDisplayedAsTree = attribute.Value; } }
            { if (this.TryGetAttribute(out PlatformCompatibilityAttribute attribute, ref type)) { SupportedPlatforms = attribute.SupportedPlatforms; } }
            { if (this.TryGetAttribute(out HaveObjectsToCloseAttribute attribute, ref type)) { HaveObjectsToClose = attribute.Value; } }
        }

        /// <summary>
        /// Чтение свойств активности
        /// </summary>
        protected virtual void ReadProps(Type type)
        {
            // Ридонли, потому как активность через ICloneable, доступ к свойствам не должен вводить в заблуждение что их можно менять, для этого есть Clone, к которой нет доступа из логики
            // Исключить нельзя, потому как в WPF билдере можно через биндинг менять свойства, и при этом будут меняться не только свойства, но они же и попадут в соответствующие коллекции
            Properties = _defaultProperties.GetOrAdd(type, (t) =>
             {
                 // Runs once per type, and the result is shared by all instances of that type.
                 // Under concurrent first use the factory may run more than once, but only one
                 // result is stored.
                 var propertyInfos = t.GetProperties();
                 var props = new List<Property>(propertyInfos.Length);

                 // Activity's own public settable properties, such as Context and
                 // CancellationToken, are excluded by the DeclaringType check.
                 foreach (PropertyInfo info in propertyInfos)
                 {
                     // Не базовые свойства также будут включены, т.к. они могут не менять свои значения, а всего лишь проверять что-то.
                     // И боооольшинство свойств это будут делать, что НЕ ПРАВИЛЬНО, поскольку клон будет проверятся в Define, а должен выполняться в Execute.
                     // Но исключить мы их тоже не можем, т.к. они могут хранить важные для испонения данные, если же они только для проверки, то атрибут и ридонли в помощь.
                     if (info.CanRead &&
                        info.CanWrite &&
                        info.SetMethod.IsPublic &&
                        info.GetMethod.IsPublic &&
                        info.DeclaringType != typeof(Activity)
                        )
                     {
                         // The value is read from the instance that first fills the cache, so it
                         // serves as the default for every later instance of the type.
                         props.Add(new Property(info, info.GetValue(this)));
                     }
                 }
                 return props.AsReadOnly();
             });
        }
        
        /// <summary>
        /// Возвращает клон активности
        /// </summary>
        public object Clone() => this.MemberwiseClone();

        /// <summary>
        /// Преобразует <see cref="SecureString"/> в обычную строку.
        /// </summary>
        protected string SecureStringToString(SecureString secureString)
        {
            // Stays zero if SecureStringToGlobalAllocUnicode throws before the assignment.
            IntPtr ptr = IntPtr.Zero;

            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(secureString);

                return Marshal.PtrToStringUni(ptr)!;
            }
            finally
            {
                // The unmanaged copy is zeroed and freed in every case; the returned managed
                // string stays in memory until it is collected.
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }

    /// <summary>
    /// Utility class for working with Activity instances.
    /// </summary>
    static class ActivityExtensions
    {
        // read <T> attribute and set it in attribute, if attribute is not null then "result id true" else
        // we set null and "result is false"
        internal static bool TryGetAttribute<T>(this Activity _, out T attribute, ref Type type) where T : Attribute
            => (attribute = (T)System.Attribute.GetCustomAttribute(type, typeof(T))) != null;
    }
}
