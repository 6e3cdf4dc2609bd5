namespace TagManager.Properties {
    
    
    // This class allows you to handle specific events on the settings class:
    //  The SettingsSaving event is raised before the setting values are saved.
    internal sealed partial class Settings {
        
        public Settings() {
            this.SettingsSaving += this.SettingsSavingEventHandler;
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
            // Mono saves a setting that still holds its default, or that was never read, as an
            // empty value, which reads back as an empty string (an empty Updates_Address or
            // COM_Databits). Such a setting is saved as its default text instead.
            foreach (global::System.Configuration.SettingsPropertyValue value in this.PropertyValues) {
                _ = value.PropertyValue; // gives a never-read setting its default
                if (value.UsingDefaultValue) {
                    value.SerializedValue = value.Property.DefaultValue;
                }
            }
        }
    }
}
