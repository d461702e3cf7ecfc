using VALVINOR.Core.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace VALVINOR.Core
{
    /// <summary>
    /// Коллекция аргументов и их значений для компиляции
    /// </summary>
    public class ExpressionArguments : ObservableCollection<ArgumentItem>, ICloneable, VALVINOR.Logic.IScriptExpressionContainer
    {
        /// <summary>
        /// создает экземпляр класса <see cref="ExpressionArguments"/>.
        /// </summary>
        public ExpressionArguments()
        { }

        /// <summary>
        /// созддает экземпляр класса <see cref="ExpressionArguments"/>
        /// запольняя из коллекции.
        /// </summary>
        /// <param name="collection"></param>
        public ExpressionArguments(IEnumerable<ArgumentItem> collection) : base(collection) { }

        /// <summary>
        /// Значения выражений после компиляции.
        /// </summary>
        public Dictionary<string, object> ExecutedValues { get; internal set; } = new Dictionary<string, object>();

        /// <summary>
        /// The collection itself is its expression list; excluded from serialization.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<VALVINOR.Logic.IScriptExpression> Expressions => this;

        /// <summary>
        /// Builds a new context holding one Parameter entry per executed value, named after its
        /// key. An empty ExecutedValues gives an empty context.
        /// </summary>
        public Engine.Context ToContext()
        {
            var context = new Engine.Context();
            foreach (var pair in ExecutedValues)
            {
                // A null value is added with a null type.
                context.Add(pair.Key, Evvivio.Activities.Properties.LocalizedStrings.VariableScope_ScriptName, Engine.Enums.DataElementType.Parameter, pair.Value?.GetType(), pair.Value,
                    0, false);
            }
            return context;
        }

        public object Clone()
        {
            // The copy starts with an empty ExecutedValues; only the items are carried over.
            var newItems = new ExpressionArguments();
            foreach (var item in this)
            {
                // Each item is copied with ArgumentItem.Clone, which is a member-wise copy.
                newItems.Add(item.Clone() as ArgumentItem);
            }
            return newItems;
        }

        public override string ToString()
        {
            // The format string receives the number of arguments as its only argument.
            return String.Format(Evvivio.Activities.Properties.LocalizedStrings.ExpressionArguments_ToString_Format, this.Count);
        }

    }
    /// <summary>
    /// Объект параметра для компиляции
    /// </summary>
    [DataContract]
    public class ArgumentItem : PropertyChangedCatcher, ICloneable, IDisposable, VALVINOR.Logic.IScriptExpression
    {
        /// <summary>
        /// Подписывается на изменения коллекций ошибок; десериализация подписывается в OnDeserialized
        /// </summary>
        public ArgumentItem()
        {
            NameErrors.CollectionChanged += NameErrors_CollectionChanged;
            ValueErrors.CollectionChanged += ValueErrors_CollectionChanged;
        }

        /// <summary>
        /// Имя аргумента
        /// </summary>
        [DataMember]
        public string ArgumentName { get; set; } = string.Empty;

        /// <summary>
        /// Выражение для компиляции
        /// </summary>
        [DataMember]
        public string Expression { get; set; } = string.Empty;

        /// <summary>
        /// Описание аргумента
        /// </summary>
        [DataMember]
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Является ли обязательным параметром
        /// </summary>
        [DataMember]
        public bool IsRequired { get; set; } = true;

        /// <summary>
        /// Выбранный тип аргумента. Если пустой, считается системным объектом
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// Ошибки в имени
        /// </summary>
        public ObservableCollection<string> NameErrors { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Ошибки в значении
        /// </summary>
        public ObservableCollection<string> ValueErrors { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Указатель на наличие ошибок в имени
        /// </summary>
        public bool HaveNameErrors => NameErrors?.Any() ?? false;

        /// <summary>
        /// Указатель на наличие ошибок в значении
        /// </summary>
        public bool HaveValueErrors => ValueErrors?.Any() ?? false;

        /// <summary>
        /// Ошибки имени в виде одной строки
        /// </summary>
        public string NameErrorString
        {
            // One line per error, each ending with a line break; no errors gives an empty string.
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (var item in NameErrors)
                {
                    stringBuilder.AppendLine(item);
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Ошибки значения в виде одной строки
        /// </summary>
        public string ValueErrorString
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (var item in ValueErrors)
                {
                    stringBuilder.AppendLine(item);
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Клонирует объект; у копии свои, пустые коллекции ошибок
        /// </summary>
        public object Clone()
        {
            var clone = (ArgumentItem)this.MemberwiseClone();
            clone.OnDeserialized(default);
            return clone;
        }

        /// <summary>
        /// Отписывается от событий изменения коллекций ошибок
        /// </summary>
        public void Dispose()
        {
            // Removing a handler that was never attached does nothing, so this also works on items
            // that were never deserialized.
            NameErrors.CollectionChanged -= NameErrors_CollectionChanged;
            ValueErrors.CollectionChanged -= ValueErrors_CollectionChanged;
        }

        /// <summary>
        /// Пересоздает коллекции ошибок после десериализации и подписывается на их изменения
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // DataContractSerializer runs no constructors or field initializers, and these
            // collections are not data members. Without this they would be null after
            // deserialization.
            NameErrors = new ObservableCollection<string>();
            ValueErrors = new ObservableCollection<string>();

            NameErrors.CollectionChanged += NameErrors_CollectionChanged;
            ValueErrors.CollectionChanged += ValueErrors_CollectionChanged;
        }

        /// <summary>
        /// Событие на добавление ошибок в NameErrors. Вызывает пропертичендж
        /// </summary>
        private void NameErrors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The strings must match the property names exactly for bindings to refresh.
            RaisePropertyChanged("HaveNameErrors");
            RaisePropertyChanged("NameErrorString");
        }

        /// <summary>
        /// Событие на добавление ошибок в ValueErrors. Вызывает пропертичендж
        /// </summary>
        private void ValueErrors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("HaveValueErrors");
            RaisePropertyChanged("ValueErrorString");
        }
    }
}
