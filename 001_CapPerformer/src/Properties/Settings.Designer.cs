namespace CapPerformer.Properties {


    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.6.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("170")]
        public int size_of_ready_image {
            get {
                return ((int)(this["size_of_ready_image"]));
            }
            set {
                this["size_of_ready_image"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("115")]
        public int radius_of_captured_image {
            get {
                return ((int)(this["radius_of_captured_image"]));
            }
            set {
                this["radius_of_captured_image"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string default_folder_with_collection {
            get {
                return ((string)(this["default_folder_with_collection"]));
            }
            set {
                this["default_folder_with_collection"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string default_folder_with_scans {
            get {
                return ((string)(this["default_folder_with_scans"]));
            }
            set {
                this["default_folder_with_scans"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool display_confirm_box_before_save_photo {
            get {
                return ((bool)(this["display_confirm_box_before_save_photo"]));
            }
            set {
                this["display_confirm_box_before_save_photo"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("jpg")]
        public string default_extension {
            get {
                return ((string)(this["default_extension"]));
            }
            set {
                this["default_extension"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("info.cpi")]
        public string name_of_meta_file_in_every_catalog {
            get {
                return ((string)(this["name_of_meta_file_in_every_catalog"]));
            }
            set {
                this["name_of_meta_file_in_every_catalog"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("list,tiles,images,images_inside_parent,link")]
        public string available_list_types {
            get {
                return ((string)(this["available_list_types"]));
            }
            set {
                this["available_list_types"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("jpg,png,bmp")]
        public string available_extensions {
            get {
                return ((string)(this["available_extensions"]));
            }
            set {
                this["available_extensions"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string connect_website_login {
            get {
                return ((string)(this["connect_website_login"]));
            }
            set {
                this["connect_website_login"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string connect_website_website_address {
            get {
                return ((string)(this["connect_website_website_address"]));
            }
            set {
                this["connect_website_website_address"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("v1")]
        public string connect_website_api_version {
            get {
                return ((string)(this["connect_website_api_version"]));
            }
            set {
                this["connect_website_api_version"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("JPEG (*.jpg)| *.jpg; |Obraz PNG (*.png)| *.png;|BMP (*.bmp)| *.bmp;")]
        public string available_extensions_save {
            get {
                return ((string)(this["available_extensions_save"]));
            }
            set {
                this["available_extensions_save"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool upgrade_settings_after_update {
            get {
                return ((bool)(this["upgrade_settings_after_update"]));
            }
            set {
                this["upgrade_settings_after_update"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("150")]
        public global::System.Windows.GridLength size_of_bottom_pictures_preview {
            get {
                return ((global::System.Windows.GridLength)(this["size_of_bottom_pictures_preview"]));
            }
            set {
                this["size_of_bottom_pictures_preview"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string connect_website_password {
            get {
                return ((string)(this["connect_website_password"]));
            }
            set {
                this["connect_website_password"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool display_confirm_box_before_delete_photo {
            get {
                return ((bool)(this["display_confirm_box_before_delete_photo"]));
            }
            set {
                this["display_confirm_box_before_delete_photo"] = value;
            }
        }
    }
}
