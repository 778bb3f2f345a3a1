using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace GeneralSettings {
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed class Settings : ApplicationSettingsBase {

        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string DBPath {
            get { return (string)this["DBPath"]; }
            set { this["DBPath"] = value; }
        }
    }
}
