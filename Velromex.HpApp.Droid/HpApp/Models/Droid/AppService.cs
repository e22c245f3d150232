/*
 * Platform actions for shared code: opening the Bluetooth settings screen, launching the assistant
 * app, and checking or requesting location permission through Plugin.Permissions.
 */
using Android.App;
using Android.Content;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(Velromex.HpApp.Models.Droid.AppService))]
namespace Velromex.HpApp.Models.Droid
{
    class AppService : IAppService
    {
        /// <summary>
        /// The type argument is not consulted, so every call opens the Bluetooth settings screen.
        /// </summary>
        public void OpenSettings(SettingsPage type)
        {
            var intent = new Intent();
            intent.SetAction(Android.Provider.Settings.ActionBluetoothSettings);
            // NewTask is needed because the activity is started from the application context, not
            // from an activity.
            intent.SetFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        public Task OpenApp(ExternalApp app)
        {
            if(app == ExternalApp.GoogleAssistant)
            {
                var pm = CrossCurrentActivity.Current.AppContext.PackageManager;
                var intent = pm.GetLaunchIntentForPackage("com.google.android.apps.googleassistant");
                // The package's launch intent is tried first. If it is missing or fails to start,
                // a voice-command intent aimed at another package is tried, and its outcome is not
                // checked.
                if(intent == null || !startActivity(intent))
                {
                    intent = new Intent(Intent.ActionVoiceCommand);
                    intent.SetFlags(ActivityFlags.NewTask);
                    intent.SetPackage("com.google.android.googlequicksearchbox");
                    startActivity(intent);
                }
                return Task.CompletedTask;
            }
            else
            {
                // Any other app value throws.
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Turns a failed start into false so OpenApp can try the fallback intent.
        /// </summary>
        private bool startActivity(Intent intent)
        {
            try
            {
                var context = CrossCurrentActivity.Current.AppContext;
                context.StartActivity(intent);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public async Task<bool> CheckPermission()
        {
            return await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location) == PermissionStatus.Granted;
        }

        public async Task<bool> RequestPermission()
        {
            var result = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
            // Only the location entry of the result map is read.
            return result[Permission.Location] == PermissionStatus.Granted;
        }
    }
}
