namespace VS_Web_Framework.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://maps.googleapis.com/maps/api/geocode/xml?new_forward_geocoder=true&add" +
            "ress=@ADDRESS&client=YOUR_CLIENT_ID")]
        public string GoogleGeoLocationURL {
            get {
                return ((string)(this["GoogleGeoLocationURL"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://maps.googleapis.com/maps/api/geocode/xml?latlng=@LATLNG&client=YOUR_CLIENT_ID")]
        public string GoogleGeoLatLngURL {
            get {
                return ((string)(this["GoogleGeoLatLngURL"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://maps.googleapis.com/maps/api/timezone/xml?location=@LATLNG&timestamp=@TI" +
            "MESTAMP&client=YOUR_CLIENT_ID")]
        public string GoogleGeoTimezoneURL {
            get {
                return ((string)(this["GoogleGeoTimezoneURL"]));
            }
        }
    }
}
