using System.Configuration;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

namespace ixnera.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance;

        public Settings()
        {
		}

        public static Settings Default
        {
			get
            {
                return defaultInstance;
            }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8765/")]
        public string RaceServerUrl
        {
            get
            {
                return (string)this["RaceServerUrl"];
            }
        }

		static Settings()
        {
			defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());
        }
    }
}
