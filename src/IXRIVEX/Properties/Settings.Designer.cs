namespace IXRIVEX.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        public Settings()  {
        }

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        public static Settings GetInstance() {
            return defaultInstance;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=(LocalDB)\\MSSQLLocalDB;AttachDbFilename=C:\\Users\\devuser\\source\\r" +
            "epos\\IXRIVEX\\IXRIVEX\\Auxiliar\\LocalBBDDs\\local_DB.mdf;Integrated Security=True")]
        public string local_db_connection_string {
            get {
                return ((string)(this[StringResources.Get(-108793051)]));
            }
            set {
                this[StringResources.Get(-108793051)] = value;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=(LocalDB)\\MSSQLLocalDB;AttachDbFilename=|DataDirectory|\\Auxiliar\\L" +
            "ocalBBDDs\\local_DB.mdf;Integrated Security=True;Connect Timeout=30")]
        public string local_conection {
            get {
                return ((string)(this[StringResources.Get(-108792638)]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=(LocalDB)\\MSSQLLocalDB;AttachDbFilename=|DataDirectory|\\local_DB.md" +
            "f;Integrated Security=True;Connect Timeout=30")]
        public string connection {
            get {
                return ((string)(this[StringResources.Get(-108792612)]));
            }
        }
    }
}
