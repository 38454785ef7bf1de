namespace VELLEREN.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://service.vendor.example:3366/webapi/sms.asmx")]
        public string VELLEREN_smsInterface_sms
        {
            get
            {
                return ((string)(this["VELLEREN_smsInterface_sms"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://service.vendor.example:3366/webapi/BugService.asmx")]
        public string VELLEREN_BugService_BugService
        {
            get
            {
                return ((string)(this["VELLEREN_BugService_BugService"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://service.vendor.example:3366/webapi/app.asmx")]
        public string VELLEREN_appPlatform_App
        {
            get
            {
                return ((string)(this["VELLEREN_appPlatform_App"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://service.vendor.example:3366/webapi/getloginkey.asmx")]
        public string VELLEREN_getloginkey_mtservice_getloginkey
        {
            get
            {
                return ((string)(this["VELLEREN_getloginkey_mtservice_getloginkey"]));
            }
        }
    }
}
