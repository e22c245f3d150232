namespace Velromex.HpApp.Resx {
    /// <summary>
    ///   文字列のローカライズなどを行うための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは ResGen または Visual Studio のようなツールを使用して StronglyTypedResourceBuilder
    // クラスから自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResource() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Velromex.HpApp.Resx.AppResource", typeof(AppResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string connect_allow {
            get {
                return ResourceManager.GetString("connect_allow", resourceCulture);
            }
        }
        
        internal static string connect_allow_locale_info {
            get {
                return ResourceManager.GetString("connect_allow_locale_info", resourceCulture);
            }
        }
        
        internal static string connect_bluetooth_turnon {
            get {
                return ResourceManager.GetString("connect_bluetooth_turnon", resourceCulture);
            }
        }
        
        internal static string connect_bluetooth_turnon_ja {
            get {
                return ResourceManager.GetString("connect_bluetooth_turnon_ja", resourceCulture);
            }
        }
        
        internal static string connect_button_next {
            get {
                return ResourceManager.GetString("connect_button_next", resourceCulture);
            }
        }
        
        internal static string connect_button_open_setting {
            get {
                return ResourceManager.GetString("connect_button_open_setting", resourceCulture);
            }
        }
        
        internal static string connect_button_retry {
            get {
                return ResourceManager.GetString("connect_button_retry", resourceCulture);
            }
        }
        
        internal static string connect_connecting {
            get {
                return ResourceManager.GetString("connect_connecting", resourceCulture);
            }
        }
        
        internal static string connect_explain_1 {
            get {
                return ResourceManager.GetString("connect_explain_1", resourceCulture);
            }
        }
        
        internal static string connect_explain_2 {
            get {
                return ResourceManager.GetString("connect_explain_2", resourceCulture);
            }
        }
        
        internal static string connect_explain_4 {
            get {
                return ResourceManager.GetString("connect_explain_4", resourceCulture);
            }
        }
        
        internal static string connect_explain_5 {
            get {
                return ResourceManager.GetString("connect_explain_5", resourceCulture);
            }
        }
        
        internal static string connect_explain_6 {
            get {
                return ResourceManager.GetString("connect_explain_6", resourceCulture);
            }
        }
        
        internal static string connect_explain_7 {
            get {
                return ResourceManager.GetString("connect_explain_7", resourceCulture);
            }
        }
        
        internal static string connect_failed {
            get {
                return ResourceManager.GetString("connect_failed", resourceCulture);
            }
        }
        
        internal static string connect_finish_connect {
            get {
                return ResourceManager.GetString("connect_finish_connect", resourceCulture);
            }
        }
        
        internal static string connect_paired {
            get {
                return ResourceManager.GetString("connect_paired", resourceCulture);
            }
        }
        
        internal static string connect_pairing {
            get {
                return ResourceManager.GetString("connect_pairing", resourceCulture);
            }
        }
        
        internal static string connect_start {
            get {
                return ResourceManager.GetString("connect_start", resourceCulture);
            }
        }
        
        internal static string connect_start_explain {
            get {
                return ResourceManager.GetString("connect_start_explain", resourceCulture);
            }
        }
        
        internal static string connect_title {
            get {
                return ResourceManager.GetString("connect_title", resourceCulture);
            }
        }
        
        internal static string control_bass_boost {
            get {
                return ResourceManager.GetString("control_bass_boost", resourceCulture);
            }
        }
        
        internal static string control_bass_boost_1 {
            get {
                return ResourceManager.GetString("control_bass_boost_1", resourceCulture);
            }
        }
        
        internal static string control_bass_boost_2 {
            get {
                return ResourceManager.GetString("control_bass_boost_2", resourceCulture);
            }
        }
        
        internal static string control_bass_boost_3 {
            get {
                return ResourceManager.GetString("control_bass_boost_3", resourceCulture);
            }
        }
        
        internal static string control_equalizer {
            get {
                return ResourceManager.GetString("control_equalizer", resourceCulture);
            }
        }
        
        internal static string control_equalizer_dance {
            get {
                return ResourceManager.GetString("control_equalizer_dance", resourceCulture);
            }
        }
        
        internal static string control_equalizer_flat {
            get {
                return ResourceManager.GetString("control_equalizer_flat", resourceCulture);
            }
        }
        
        internal static string control_equalizer_jazz {
            get {
                return ResourceManager.GetString("control_equalizer_jazz", resourceCulture);
            }
        }
        
        internal static string control_equalizer_pop {
            get {
                return ResourceManager.GetString("control_equalizer_pop", resourceCulture);
            }
        }
        
        internal static string control_equalizer_rock {
            get {
                return ResourceManager.GetString("control_equalizer_rock", resourceCulture);
            }
        }
        
        internal static string control_equalizer_vocal {
            get {
                return ResourceManager.GetString("control_equalizer_vocal", resourceCulture);
            }
        }
        
        internal static string control_exit {
            get {
                return ResourceManager.GetString("control_exit", resourceCulture);
            }
        }
        
        internal static string control_noise_cancelling {
            get {
                return ResourceManager.GetString("control_noise_cancelling", resourceCulture);
            }
        }
        
        internal static string control_noise_cancelling_hearthrough {
            get {
                return ResourceManager.GetString("control_noise_cancelling_hearthrough", resourceCulture);
            }
        }
        
        internal static string control_noise_cancelling_hearthrough_explain {
            get {
                return ResourceManager.GetString("control_noise_cancelling_hearthrough_explain", resourceCulture);
            }
        }
        
        internal static string control_noise_cancelling_off {
            get {
                return ResourceManager.GetString("control_noise_cancelling_off", resourceCulture);
            }
        }
        
        internal static string control_noise_cancelling_off_explain {
            get {
                return ResourceManager.GetString("control_noise_cancelling_off_explain", resourceCulture);
            }
        }
        
        internal static string control_noise_cancelling_on {
            get {
                return ResourceManager.GetString("control_noise_cancelling_on", resourceCulture);
            }
        }
        
        internal static string control_noise_cancelling_on_explain {
            get {
                return ResourceManager.GetString("control_noise_cancelling_on_explain", resourceCulture);
            }
        }
        
        internal static string control_play_control {
            get {
                return ResourceManager.GetString("control_play_control", resourceCulture);
            }
        }
        
        internal static string control_preset {
            get {
                return ResourceManager.GetString("control_preset", resourceCulture);
            }
        }
        
        internal static string control_preset_delete {
            get {
                return ResourceManager.GetString("control_preset_delete", resourceCulture);
            }
        }
        
        internal static string disconnect_disconnecting {
            get {
                return ResourceManager.GetString("disconnect_disconnecting", resourceCulture);
            }
        }
        
        internal static string disconnect_explain_1 {
            get {
                return ResourceManager.GetString("disconnect_explain_1", resourceCulture);
            }
        }
        
        internal static string disconnect_explain_2 {
            get {
                return ResourceManager.GetString("disconnect_explain_2", resourceCulture);
            }
        }
        
        internal static string disconnect_explain_3 {
            get {
                return ResourceManager.GetString("disconnect_explain_3", resourceCulture);
            }
        }
        
        internal static string info_license_info {
            get {
                return ResourceManager.GetString("info_license_info", resourceCulture);
            }
        }
        
        internal static string info_no {
            get {
                return ResourceManager.GetString("info_no", resourceCulture);
            }
        }
        
        internal static string info_privacy_policy {
            get {
                return ResourceManager.GetString("info_privacy_policy", resourceCulture);
            }
        }
        
        internal static string info_query_reset {
            get {
                return ResourceManager.GetString("info_query_reset", resourceCulture);
            }
        }
        
        internal static string info_reset {
            get {
                return ResourceManager.GetString("info_reset", resourceCulture);
            }
        }
        
        internal static string info_reset_button {
            get {
                return ResourceManager.GetString("info_reset_button", resourceCulture);
            }
        }
        
        internal static string info_title {
            get {
                return ResourceManager.GetString("info_title", resourceCulture);
            }
        }
        
        internal static string info_version {
            get {
                return ResourceManager.GetString("info_version", resourceCulture);
            }
        }
        
        internal static string info_yes {
            get {
                return ResourceManager.GetString("info_yes", resourceCulture);
            }
        }

        internal static string language_code {
            get {
                return ResourceManager.GetString("language_code", resourceCulture);
            }
        }

        internal static string sidedrawer_app_version {
            get {
                return ResourceManager.GetString("sidedrawer_app_version", resourceCulture);
            }
        }
        
        internal static string sidedrawer_connect_device {
            get {
                return ResourceManager.GetString("sidedrawer_connect_device", resourceCulture);
            }
        }
        
        internal static string sidedrawer_google_assistant {
            get {
                return ResourceManager.GetString("sidedrawer_google_assistant", resourceCulture);
            }
        }
        
        internal static string sidedrawer_how_to_use {
            get {
                return ResourceManager.GetString("sidedrawer_how_to_use", resourceCulture);
            }
        }
        
        internal static string sidedrawer_setup_actionbutton {
            get {
                return ResourceManager.GetString("sidedrawer_setup_actionbutton", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_1 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_1", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_10 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_10", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_11 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_11", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_12 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_12", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_2 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_2", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_3 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_3", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_4 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_4", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_5 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_5", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_6 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_6", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_7 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_7", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_8 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_8", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_explain_9 {
            get {
                return ResourceManager.GetString("tutorial_assistant_explain_9", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_title_1 {
            get {
                return ResourceManager.GetString("tutorial_assistant_title_1", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_title_2 {
            get {
                return ResourceManager.GetString("tutorial_assistant_title_2", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_title_3 {
            get {
                return ResourceManager.GetString("tutorial_assistant_title_3", resourceCulture);
            }
        }
        
        internal static string tutorial_assistant_title_4 {
            get {
                return ResourceManager.GetString("tutorial_assistant_title_4", resourceCulture);
            }
        }
        
        internal static string tutorial_dial {
            get {
                return ResourceManager.GetString("tutorial_dial", resourceCulture);
            }
        }
        
        internal static string tutorial_dial_and_finish {
            get {
                return ResourceManager.GetString("tutorial_dial_and_finish", resourceCulture);
            }
        }
        
        internal static string tutorial_dial_not_disturb {
            get {
                return ResourceManager.GetString("tutorial_dial_not_disturb", resourceCulture);
            }
        }
        
        internal static string tutorial_double_tap {
            get {
                return ResourceManager.GetString("tutorial_double_tap", resourceCulture);
            }
        }
        
        internal static string tutorial_long_tap {
            get {
                return ResourceManager.GetString("tutorial_long_tap", resourceCulture);
            }
        }
        
        internal static string tutorial_music {
            get {
                return ResourceManager.GetString("tutorial_music", resourceCulture);
            }
        }
        
        internal static string tutorial_next_track {
            get {
                return ResourceManager.GetString("tutorial_next_track", resourceCulture);
            }
        }
        
        internal static string tutorial_noise_cancelling_explain_1 {
            get {
                return ResourceManager.GetString("tutorial_noise_cancelling_explain_1", resourceCulture);
            }
        }
        
        internal static string tutorial_noise_cancelling_explain_2 {
            get {
                return ResourceManager.GetString("tutorial_noise_cancelling_explain_2", resourceCulture);
            }
        }
        
        internal static string tutorial_play_pause {
            get {
                return ResourceManager.GetString("tutorial_play_pause", resourceCulture);
            }
        }
        
        internal static string tutorial_redial {
            get {
                return ResourceManager.GetString("tutorial_redial", resourceCulture);
            }
        }
        
        internal static string tutorial_start_track {
            get {
                return ResourceManager.GetString("tutorial_start_track", resourceCulture);
            }
        }
        
        internal static string tutorial_volume_down {
            get {
                return ResourceManager.GetString("tutorial_volume_down", resourceCulture);
            }
        }
        
        internal static string tutorial_volume_up {
            get {
                return ResourceManager.GetString("tutorial_volume_up", resourceCulture);
            }
        }
        
        internal static string update_button_start {
            get {
                return ResourceManager.GetString("update_button_start", resourceCulture);
            }
        }
        
        internal static string update_explain_1 {
            get {
                return ResourceManager.GetString("update_explain_1", resourceCulture);
            }
        }
        
        internal static string update_explain_２ {
            get {
                return ResourceManager.GetString("update_explain_２", resourceCulture);
            }
        }
        
        internal static string update_updating {
            get {
                return ResourceManager.GetString("update_updating", resourceCulture);
            }
        }
    }
}
