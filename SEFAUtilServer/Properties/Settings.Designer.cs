namespace SEFAUtilServer.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.1.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        public Settings() {
            this.PropertyChanged += new global::System.ComponentModel.PropertyChangedEventHandler(this.PropertyChangedEventHandler);
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [DoNotExportSetting()]
        public string AuthKey_SefautilServer {
            get {
                return ((string)(this.GetUserSetting("AuthKey_SefautilServer")));
            }
            set {
                this.SetUserSetting("AuthKey_SefautilServer", value);
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MultiDelegatePublishDelay {
            get {
                return ((int)(this.GetUserSetting("MultiDelegatePublishDelay")));
            }
            set {
                this.SetUserSetting("MultiDelegatePublishDelay", value);
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IMBotNotifyUserOfChange {
            get {
                return ((bool)(this.GetUserSetting("IMBotNotifyUserOfChange")));
            }
            set {
                this.SetUserSetting("IMBotNotifyUserOfChange", value);
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AllowIMBotNotifyUserWhenDND {
            get {
                return ((bool)(this.GetUserSetting("AllowIMBotNotifyUserWhenDND")));
            }
            set {
                this.SetUserSetting("AllowIMBotNotifyUserWhenDND", value);
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [DoNotExportSetting()]
        public bool UpgradeSettings {
            get {
                return ((bool)(this["UpgradeSettings"]));
            }
            set {
                this.SetUserSetting("UpgradeSettings", value);
            }
        }
        
        private string GPORegKey {
            get {
                return "Software\\Policies\\MilevexTechnologiesLLC\\SefaUtilServer";
            }
        }

        internal void SetUserSetting(string PropertyName, object value)
        {
            this[PropertyName] = value;
        }

        internal object GetUserSetting(string PropertyName)
        {
            object Result = GetRegistrySetting(PropertyName);

            if (Result == null)
            {
                Result = this[PropertyName];
            }

            return Result;
        }

        private object GetRegistrySetting(string PropertyName)
        {
            return null;
        }

        private void PropertyChangedEventHandler(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) {
            this.Save();
        }
    }
}
