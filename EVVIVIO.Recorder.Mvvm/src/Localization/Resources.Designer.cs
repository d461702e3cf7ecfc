namespace EVVIVIO.Recorder.Mvvm.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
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
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EVVIVIO.Recorder.Mvvm.Localization.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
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
        
        internal static string Scraper_CreateSelectColumnFirstElement_ErrorMessage {
            get {
                return ResourceManager.GetString("Scraper_CreateSelectColumnFirstElement_ErrorMessage", resourceCulture);
            }
        }
        
        internal static string Scraper_CreateSelectColumnSecondElement_ErrorMessage {
            get {
                return ResourceManager.GetString("Scraper_CreateSelectColumnSecondElement_ErrorMessage", resourceCulture);
            }
        }
        
        internal static string Scraper_CreateSelectNextPage_ErrorMessage {
            get {
                return ResourceManager.GetString("Scraper_CreateSelectNextPage_ErrorMessage", resourceCulture);
            }
        }
        
        internal static string Scraper_CreateSelectStruct_ErrorMessage {
            get {
                return ResourceManager.GetString("Scraper_CreateSelectStruct_ErrorMessage", resourceCulture);
            }
        }
        
        internal static string ScrapingResult_ColumnName_Format {
            get {
                return ResourceManager.GetString("ScrapingResult_ColumnName_Format", resourceCulture);
            }
        }
        
        internal static string ScrapingResult_ErrorFindXPath_Message {
            get {
                return ResourceManager.GetString("ScrapingResult_ErrorFindXPath_Message", resourceCulture);
            }
        }
        
        internal static string ScrapingResult_PreviewValue_ToolTip {
            get {
                return ResourceManager.GetString("ScrapingResult_PreviewValue_ToolTip", resourceCulture);
            }
        }
        
        internal static string ScrapingResult_ScrapData_ErrorMessage {
            get {
                return ResourceManager.GetString("ScrapingResult_ScrapData_ErrorMessage", resourceCulture);
            }
        }
    }
}
