namespace EVVIVIO.Recorder.Desktop.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UI {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UI() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EVVIVIO.Recorder.Desktop.Localization.UI", typeof(UI).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string PaginationWindow_Info_TextBlock {
            get {
                return ResourceManager.GetString("PaginationWindow_Info_TextBlock", resourceCulture);
            }
        }
        
        public static string ScraperWindow_Button_StartSelection {
            get {
                return ResourceManager.GetString("ScraperWindow_Button_StartSelection", resourceCulture);
            }
        }
        
        public static string ScraperWindow_Complete_ErrorMessage {
            get {
                return ResourceManager.GetString("ScraperWindow_Complete_ErrorMessage", resourceCulture);
            }
        }
        
        public static string ScraperWindow_DesktopProvider {
            get {
                return ResourceManager.GetString("ScraperWindow_DesktopProvider", resourceCulture);
            }
        }
        
        public static string ScraperWindow_TextBlock_NoResult {
            get {
                return ResourceManager.GetString("ScraperWindow_TextBlock_NoResult", resourceCulture);
            }
        }
        
        public static string ScraperWindow_Title {
            get {
                return ResourceManager.GetString("ScraperWindow_Title", resourceCulture);
            }
        }
        
        public static string ScraperWindow_WebProvider {
            get {
                return ResourceManager.GetString("ScraperWindow_WebProvider", resourceCulture);
            }
        }
        
        public static string ScrapingResult_Button_Close {
            get {
                return ResourceManager.GetString("ScrapingResult_Button_Close", resourceCulture);
            }
        }
        
        public static string ScrapingResult_Button_Complete {
            get {
                return ResourceManager.GetString("ScrapingResult_Button_Complete", resourceCulture);
            }
        }
        
        public static string ScrapingResult_Button_Delete {
            get {
                return ResourceManager.GetString("ScrapingResult_Button_Delete", resourceCulture);
            }
        }
        
        public static string ScrapingResult_Button_Edit {
            get {
                return ResourceManager.GetString("ScrapingResult_Button_Edit", resourceCulture);
            }
        }
        
        public static string ScrapingResult_Button_NextPage {
            get {
                return ResourceManager.GetString("ScrapingResult_Button_NextPage", resourceCulture);
            }
        }
        
        public static string ScrapingResult_Button_Restart {
            get {
                return ResourceManager.GetString("ScrapingResult_Button_Restart", resourceCulture);
            }
        }
        
        public static string ScrapingResult_Button_SelectColumn {
            get {
                return ResourceManager.GetString("ScrapingResult_Button_SelectColumn", resourceCulture);
            }
        }
        
        public static string ScrapingResult_CheckBox_FirstRowAsHeader {
            get {
                return ResourceManager.GetString("ScrapingResult_CheckBox_FirstRowAsHeader", resourceCulture);
            }
        }
        
        public static string ScrapingResult_CheckBox_HorizontalScroll {
            get {
                return ResourceManager.GetString("ScrapingResult_CheckBox_HorizontalScroll", resourceCulture);
            }
        }
        
        public static string ScrapingResult_CheckBox_VerticalScroll {
            get {
                return ResourceManager.GetString("ScrapingResult_CheckBox_VerticalScroll", resourceCulture);
            }
        }
        
        public static string ScrapingResult_TextBlock_NextPage_Format {
            get {
                return ResourceManager.GetString("ScrapingResult_TextBlock_NextPage_Format", resourceCulture);
            }
        }
        
        public static string ScrapingResult_TextBlock_NoNextPage {
            get {
                return ResourceManager.GetString("ScrapingResult_TextBlock_NoNextPage", resourceCulture);
            }
        }
        
        public static string SelectionTooltip_SelectElement_TextBlock {
            get {
                return ResourceManager.GetString("SelectionTooltip_SelectElement_TextBlock", resourceCulture);
            }
        }
        
        public static string SelectionTooltip_SelectTwoElement_TextBlock {
            get {
                return ResourceManager.GetString("SelectionTooltip_SelectTwoElement_TextBlock", resourceCulture);
            }
        }
        
        public static string SelectionWindow_Button_Cancel {
            get {
                return ResourceManager.GetString("SelectionWindow_Button_Cancel", resourceCulture);
            }
        }
        
        public static string XPathEditor_Button_Accept {
            get {
                return ResourceManager.GetString("XPathEditor_Button_Accept", resourceCulture);
            }
        }
        
        public static string XPathEditor_Button_Edit {
            get {
                return ResourceManager.GetString("XPathEditor_Button_Edit", resourceCulture);
            }
        }
        
        public static string XPathEditor_Button_Ok {
            get {
                return ResourceManager.GetString("XPathEditor_Button_Ok", resourceCulture);
            }
        }
        
        public static string XPathEditor_Title {
            get {
                return ResourceManager.GetString("XPathEditor_Title", resourceCulture);
            }
        }
        
        public static string XPathEditor_Variable_Placeholder {
            get {
                return ResourceManager.GetString("XPathEditor_Variable_Placeholder", resourceCulture);
            }
        }
    }
}
