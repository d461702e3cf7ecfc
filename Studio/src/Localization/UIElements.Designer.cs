namespace Studio.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UIElements {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UIElements() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Studio.Localization.UIElements", typeof(UIElements).Assembly);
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
        
        /// <summary>
        ///   Looks up a localized string similar to The package is installed already. Install the chosen version over it?.
        /// </summary>
        public static string DependencyManager_Dependency_AlreadyInstall_Message {
            get {
                return ResourceManager.GetString("DependencyManager_Dependency_AlreadyInstall_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Package installed.
        /// </summary>
        public static string DependencyManager_Dependency_AlreadyInstall_Title {
            get {
                return ResourceManager.GetString("DependencyManager_Dependency_AlreadyInstall_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dependency manager.
        /// </summary>
        public static string DependencyManager_Error_Title {
            get {
                return ResourceManager.GetString("DependencyManager_Error_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These packages could not be restored: {0}.
        /// </summary>
        public static string DependencyManager_Error_Restore {
            get {
                return ResourceManager.GetString("DependencyManager_Error_Restore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} - Studio.
        /// </summary>
        public static string MainWindow_Title {
            get {
                return ResourceManager.GetString("MainWindow_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dependencies.
        /// </summary>
        public static string MainWindow_Button_Dependencies {
            get {
                return ResourceManager.GetString("MainWindow_Button_Dependencies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Steps.
        /// </summary>
        public static string MainWindow_Steps {
            get {
                return ResourceManager.GetString("MainWindow_Steps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properties.
        /// </summary>
        public static string MainWindow_Properties {
            get {
                return ResourceManager.GetString("MainWindow_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Known activities: {0}.
        /// </summary>
        public static string MainWindow_Activities {
            get {
                return ResourceManager.GetString("MainWindow_Activities", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I Accept.
        /// </summary>
        public static string NugetConfirmLicenseWindow_Accept {
            get {
                return ResourceManager.GetString("NugetConfirmLicenseWindow_Accept", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I Decline.
        /// </summary>
        public static string NugetConfirmLicenseWindow_Decline {
            get {
                return ResourceManager.GetString("NugetConfirmLicenseWindow_Decline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The following packages require that you accept their licence terms before they are installed..
        /// </summary>
        public static string NugetConfirmLicenseWindow_Message {
            get {
                return ResourceManager.GetString("NugetConfirmLicenseWindow_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License Acceptance.
        /// </summary>
        public static string NugetConfirmLicenseWindow_Title {
            get {
                return ResourceManager.GetString("NugetConfirmLicenseWindow_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View License.
        /// </summary>
        public static string NugetConfirmLicenseWindow_ViewLicense {
            get {
                return ResourceManager.GetString("NugetConfirmLicenseWindow_ViewLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authors:.
        /// </summary>
        public static string NugetManagerWindow_Authors {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Authors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string NugetManagerWindow_ButtonRemove {
            get {
                return ResourceManager.GetString("NugetManagerWindow_ButtonRemove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Package sources.
        /// </summary>
        public static string NugetManagerWindow_Button_NugetSources_ToolTip {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Button_NugetSources_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore packages.
        /// </summary>
        public static string NugetManagerWindow_Button_RestorePackages_ToolTip {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Button_RestorePackages_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retry search.
        /// </summary>
        public static string NugetManagerWindow_Button_RetrySearch {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Button_RetrySearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dependencies:.
        /// </summary>
        public static string NugetManagerWindow_Dependencies {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Dependencies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description:.
        /// </summary>
        public static string NugetManagerWindow_Description {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install.
        /// </summary>
        public static string NugetManagerWindow_DownloadButton_Install {
            get {
                return ResourceManager.GetString("NugetManagerWindow_DownloadButton_Install", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update.
        /// </summary>
        public static string NugetManagerWindow_DownloadButton_Update {
            get {
                return ResourceManager.GetString("NugetManagerWindow_DownloadButton_Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installed:.
        /// </summary>
        public static string NugetManagerWindow_InstalledVersion {
            get {
                return ResourceManager.GetString("NugetManagerWindow_InstalledVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License:.
        /// </summary>
        public static string NugetManagerWindow_License {
            get {
                return ResourceManager.GetString("NugetManagerWindow_License", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installing {0}....
        /// </summary>
        public static string NugetManagerWindow_Loading_Install {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Loading_Install", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing {0}....
        /// </summary>
        public static string NugetManagerWindow_Loading_Remove {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Loading_Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restoring packages....
        /// </summary>
        public static string NugetManagerWindow_Loading_Restore {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Loading_Restore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading packages....
        /// </summary>
        public static string NugetManagerWindow_Loading_Search {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Loading_Search", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installed.
        /// </summary>
        public static string NugetManagerWindow_Mode_Install {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Mode_Install", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Browse.
        /// </summary>
        public static string NugetManagerWindow_Mode_Search {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Mode_Search", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name:.
        /// </summary>
        public static string NugetManagerWindow_Name {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project URL:.
        /// </summary>
        public static string NugetManagerWindow_ProjectUrl {
            get {
                return ResourceManager.GetString("NugetManagerWindow_ProjectUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        public static string NugetManagerWindow_Search_Watermark {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Search_Watermark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tags:.
        /// </summary>
        public static string NugetManagerWindow_Tags {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Tags", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dependency manager.
        /// </summary>
        public static string NugetManagerWindow_Title {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version:.
        /// </summary>
        public static string NugetManagerWindow_Version {
            get {
                return ResourceManager.GetString("NugetManagerWindow_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        public static string NugetSourceManagerWindow_Add {
            get {
                return ResourceManager.GetString("NugetSourceManagerWindow_Add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name:.
        /// </summary>
        public static string NugetSourceManagerWindow_Name {
            get {
                return ResourceManager.GetString("NugetSourceManagerWindow_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string NugetSourceManagerWindow_Remove {
            get {
                return ResourceManager.GetString("NugetSourceManagerWindow_Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source:.
        /// </summary>
        public static string NugetSourceManagerWindow_Source {
            get {
                return ResourceManager.GetString("NugetSourceManagerWindow_Source", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Package sources.
        /// </summary>
        public static string NugetSourceManagerWindow_Title {
            get {
                return ResourceManager.GetString("NugetSourceManagerWindow_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update.
        /// </summary>
        public static string NugetSourceManagerWindow_Update {
            get {
                return ResourceManager.GetString("NugetSourceManagerWindow_Update", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All files.
        /// </summary>
        public static string OpenFileDialog_Filter_AllFiles {
            get {
                return ResourceManager.GetString("OpenFileDialog_Filter_AllFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import the script's parameters.
        /// </summary>
        public static string ExpressionArgumentsEditor_Import {
            get {
                return ResourceManager.GetString("ExpressionArgumentsEditor_Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string HotkeyReader_Cancel {
            get {
                return ResourceManager.GetString("HotkeyReader_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Press the key combination..
        /// </summary>
        public static string HotkeyReader_Prompt {
            get {
                return ResourceManager.GetString("HotkeyReader_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hotkey.
        /// </summary>
        public static string HotkeyReader_Title {
            get {
                return ResourceManager.GetString("HotkeyReader_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string MessageInteractions_Error_Title {
            get {
                return ResourceManager.GetString("MessageInteractions_Error_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read columns.
        /// </summary>
        public static string TeachMLWizard_ReadColumns {
            get {
                return ResourceManager.GetString("TeachMLWizard_ReadColumns", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No element selector is available.
        /// </summary>
        public static string ElementSelector_NotAvailable {
            get {
                return ResourceManager.GetString("ElementSelector_NotAvailable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pick.
        /// </summary>
        public static string StepPropertyEditor_SelectElement {
            get {
                return ResourceManager.GetString("StepPropertyEditor_SelectElement", resourceCulture);
            }
        }
    }
}
