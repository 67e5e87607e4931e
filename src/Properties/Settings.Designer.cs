namespace Misadex.DataConn.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.8.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("server=dbserver.example;database=Northwind;Integrated Security=SSPI")]
        public string NavConnStr {
            get {
                return ((string)(this["NavConnStr"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("server=dbserver.example;database=YellowBase;Integrated Security=SSPI")]
        public string YellowBaseConnStr {
            get {
                return ((string)(this["YellowBaseConnStr"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("server=dbserver.example;database=Northwind_bi;uid=appuser;pwd=<password>")]
        public string BIConnStr {
            get {
                return ((string)(this["BIConnStr"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("server=dbserver.example;database=search;uid=sa;pwd=<password>")]
        public string SearchConnStr {
            get {
                return ((string)(this["SearchConnStr"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("server=dbserver.example;database=devtest;uid=appuser;pwd=<password>")]
        public string ErrorDBConnStr {
            get {
                return ((string)(this["ErrorDBConnStr"]));
            }
        }
    }
}
