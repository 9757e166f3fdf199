namespace ZenvaBex.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Şirket koduna göre net kâra katılmayan masraf kodları (sekmeyle ayrılmış).</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection MasrafHaric
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["MasrafHaric"])); }
            set { this["MasrafHaric"] = value; }
        }

        /// <summary>Merkez sunucunun adresi (izin ve sürüm denetimi).</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:5080/")]
        public string MerkezAdresi
        {
            get { return ((string)(this["MerkezAdresi"])); }
        }
    }
}
