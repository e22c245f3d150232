/*
 * Walks the tutorial, side menu, about page and guide pages as a user would, on a simulated phone.
 * Some tests swap the console writer so they can read back the intents and links the simulator
 * prints. Others answer the alert the app shows. The helper here starts a connected phone and
 * closes the first-connect tutorial so tests can begin from the control page.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Rg.Plugins.Popup.Services;
using Simulator;
using Velromex.Forms;
using Velromex.HpApp.ViewModels;
using Velromex.HpApp.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Velromex.Tests
{
    /// <summary>
    /// The tutorial, the side menu, the about page and the guide pages, reached as a user reaches them.
    /// </summary>
    public class MenuAndGuideTests
    {
        /// <summary>
        /// Each page's view model is its binding context. The cast throws if the page holds another
        /// type.
        /// </summary>
        static T Model<T>(Xamarin.Forms.Page page) => (T)page.BindingContext;

        /// <summary>
        /// Starts on a phone whose headset's audio link is up; the tutorial of the first connect is closed.
        /// </summary>
        static DeviceControlPageViewModel ConnectedPastTheTutorial(string phone = "")
        {
            // The phone fragment comes first and the headset fragment second. The tutorial appears
            // after the first connect and may take up to 20 seconds.
            AppHost.Start(AppHost.Phone(phone, "\"bonded\": true, \"audioConnected\": true"));
            Model<HowToUseRootPageViewModel>(AppHost.WaitFor<HowToUseRootPage>(seconds: 20)).CloseCommand.Execute(null);
            return Model<DeviceControlPageViewModel>(AppHost.WaitFor<DeviceControlPage>());
        }

        /// <summary>
        /// Launched intents and opened links show up as console text. This writer replaces
        /// Console.Out so a test can wait for them.
        /// </summary>
        static StringWriter CaptureOutput()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            return output;
        }

        [Fact]
        public void TheTutorialDetailAndTheAncPopupCloseWithBack()
        {
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true, \"audioConnected\": true"));
            var root = AppHost.WaitFor<HowToUseRootPage>(seconds: 20);
            Model<HowToUseRootPageViewModel>(root).MenuItemCommand.Execute(HowToUse.Anc);
            Assert.Equal("Noise cancelling", AppHost.WaitFor<HowToUseDetailPage>().Title);
            Launcher.Back();
            AppHost.WaitFor<HowToUseRootPage>();

            // A toolbar item made with only an activated action runs it when tapped.
            var activated = false;
            // The item has only an activated action. It is the last child of the toolbar's left
            // stack, so that is the button clicked below.
            root.LeftToolbarItems.Add(new AppToolbarItem("back", "cmn_return", () => activated = true));
            var left = (Xamarin.Forms.StackLayout)((LcrLayout)root.AppToolbar.Content).Left;
            ((Xamarin.Forms.IButtonController)left.Children.Last()).SendClicked();
            Assert.True(activated);
            Model<HowToUseRootPageViewModel>(root).CloseCommand.Execute(null);
            var control = Model<DeviceControlPageViewModel>(AppHost.WaitFor<DeviceControlPage>());

            control.AncInfoCommand.Execute(null);
            // The ANC info popup goes onto the popup stack, not the page stack, so Back must empty
            // that stack and leave the control page in place.
            AppHost.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 1);
            Launcher.Back();
            AppHost.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.IsType<DeviceControlPage>(AppHost.Page);
        }

        [Fact]
        public void TheAssistantOpensOrFallsBackToAVoiceCommandAndTheAboutPageOpensItsLinkAndLicences()
        {
            var output = CaptureOutput();
            var control = ConnectedPastTheTutorial("\"installedApps\": [\"com.google.android.apps.googleassistant\"]");
            // With the assistant package installed, the menu item targets it directly. Once only
            // the other package is installed, the item falls back to a voice-command intent aimed
            // at that package.
            control.MenuItemCommand.Execute(MenuItems.GoogleAssistant);
            AppHost.WaitUntil(() => output.ToString().Contains("pkg=com.google.android.apps.googleassistant"));
            Phone.Current.InstalledApps = new() { "com.google.android.googlequicksearchbox" };
            control.MenuItemCommand.Execute(MenuItems.GoogleAssistant);
            AppHost.WaitUntil(() => output.ToString().Contains("act=android.intent.action.VOICE_COMMAND pkg=com.google.android.googlequicksearchbox"));

            control.AboutThisAppCommand.Execute(null);
            var about = Model<AboutThisAppPageViewModel>(AppHost.WaitFor<AboutThisAppPage>());
            // Item 1 opens the privacy link and item 2 opens the licence list.
            about.MenuItemCommand.Execute(about.Items[1]);
            AppHost.WaitUntil(() => output.ToString().Contains("open uri: https://www.vendor.example/privacy/"));
            about.MenuItemCommand.Execute(about.Items[2]);
            var licenses = AppHost.WaitFor<LicenseListPage>();
            Model<LicenseListPageViewModel>(licenses).MenuItemCommand.Execute("Rg.Plugins.Popup");
            Assert.Contains("MIT", Model<LicenseViewPageViewModel>(AppHost.WaitFor<LicenseViewPage>()).License);
        }

        [Fact]
        public void ResetAsksFirstThenClearsTheSettingsAndGoesBackToTheGuide()
        {
            ConnectedPastTheTutorial().AboutThisAppCommand.Execute(null);
            var about = Model<AboutThisAppPageViewModel>(AppHost.WaitFor<AboutThisAppPage>());
            about.ResetCommand.Execute(null);
            AppHost.WaitUntil(() => FormsAppCompatActivity.CurrentAlert?.Title == "Reset");
            // Answering false must leave the stored settings, including UsedDevice. The wait for
            // the alert to clear keeps the next wait from seeing this same alert.
            FormsAppCompatActivity.CurrentAlert.SetResult(false);
            AppHost.WaitUntil(() => FormsAppCompatActivity.CurrentAlert == null);
            Assert.Contains("UsedDevice", Xamarin.Forms.Application.Current.Properties.Keys);

            about.ResetCommand.Execute(null);
            AppHost.WaitUntil(() => FormsAppCompatActivity.CurrentAlert != null);
            // Answering true clears every application property, drops the BLE link and returns to
            // the guide.
            FormsAppCompatActivity.CurrentAlert.SetResult(true);
            AppHost.WaitFor<ConnectStartGuidePage>();
            Assert.Empty(Xamarin.Forms.Application.Current.Properties);
            Assert.False(Phone.Current.Headset.BleConnected);
        }

        [Fact]
        public void WhereTheAppCannotDriveBluetoothDisconnectShowsTheGuideToTheBluetoothSettings()
        {
            var output = CaptureOutput();
            // On the iOS platform, disconnect shows the guide to the Bluetooth settings instead of
            // dropping the link, so BLE stays connected.
            ConnectedPastTheTutorial("\"platform\": \"iOS\"").DisconnectCommand.Execute(null);
            var guide = AppHost.WaitFor<DisconnectGuidePage>();
            Model<DisconnectGuidePageViewModel>(guide).OpenBluetoothSettingsCommand.Execute(null);
            Assert.Contains("act=android.settings.BLUETOOTH_SETTINGS", output.ToString());
            Assert.True(Phone.Current.Headset.BleConnected);
        }
    }
}
