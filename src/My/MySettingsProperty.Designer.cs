namespace DJX81_Flash_win7.My {
    [global::Microsoft.VisualBasic.HideModuleNameAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class MySettingsProperty {
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Settings")]
        internal static global::DJX81_Flash_win7.MySettings Settings {
            get {
                return global::DJX81_Flash_win7.MySettings.Default;
            }
        }
    }
}
