namespace Velbebex.Automotive.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default() {
            return Settings.defaultInstance;
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastProtocol {
            get {
                return ((string)(this[global::StringTable.Lookup(2253)]));
            }
            set {
                this[global::StringTable.Lookup(2290)] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double VoltageToGScale {
            get {
                return ((double)(this[global::StringTable.Lookup(2279)]));
            }
            set {
                this[global::StringTable.Lookup(2204)] = value;
            }
        }
    }
}
