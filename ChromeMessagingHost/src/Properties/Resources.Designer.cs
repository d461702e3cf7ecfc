namespace ChromeMessagingHost.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ChromeMessagingHost.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Метод регистрации манифеста для браузера: {0} не определен.
        /// </summary>
        internal static string ManifestSerializerFactory_BrowserUnknown {
            get {
                return ResourceManager.GetString("ManifestSerializerFactory_BrowserUnknown", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружен дублирующийся экземпляр канала. Проверьте, что запущен только один экземпляр.
        /// </summary>
        internal static string Message_DuplicatePipeInstance {
            get {
                return ResourceManager.GetString("Message_DuplicatePipeInstance", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка чтения сообщения .
        /// </summary>
        internal static string Message_MessageParsingError {
            get {
                return ResourceManager.GetString("Message_MessageParsingError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Port disconnected.
        /// </summary>
        internal static string Message_PortDisconnected {
            get {
                return ResourceManager.GetString("Message_PortDisconnected", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Регистратор не может быть создан для данного браузера..
        /// </summary>
        internal static string Registrator_Exception_BrowserUnknown {
            get {
                return ResourceManager.GetString("Registrator_Exception_BrowserUnknown", resourceCulture);
            }
        }
    }
}
