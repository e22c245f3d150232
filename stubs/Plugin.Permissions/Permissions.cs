// Replacement for Plugin.Permissions (not served here): Android runtime permissions through the current activity.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.CurrentActivity;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Only Location is defined here, whereas Plugin.Permissions lists many more permission groups.
    /// </summary>
    public enum Permission
    {
        Unknown,
        Location,
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown,
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation : IPermissions
    {
        const int RequestCode = 25;
        TaskCompletionSource<bool> _request;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        static string[] Names(Permission permission) => permission == Permission.Location
            ? new[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation }
            : new string[0];

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            var context = CrossCurrentActivity.Current.AppContext;
            var granted = Names(permission).All(n => context.CheckSelfPermission(n) == Android.Content.PM.Permission.Granted);
            return Task.FromResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        /// <summary>
        /// Asks the activity for the permissions that are not granted yet and waits for the answer.
        /// </summary>
        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var missing = new List<string>();
            foreach (var permission in permissions)
            {
                if (await CheckPermissionStatusAsync(permission) != PermissionStatus.Granted)
                {
                    missing.AddRange(Names(permission));
                }
            }
            if (missing.Count > 0)
            {
                _request = new TaskCompletionSource<bool>();
                CrossCurrentActivity.Current.Activity.RequestPermissions(missing.ToArray(), RequestCode);
                await _request.Task;
            }
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                result[permission] = await CheckPermissionStatusAsync(permission);
            }
            return result;
        }

        /// <summary>
        /// Called by the activity with the user's answer.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == RequestCode)
            {
                // The permissions and grantResults arguments are ignored, and
                // RequestPermissionsAsync checks each status again afterwards, whereas the library
                // builds its results from the answers passed in.
                _request?.TrySetResult(true);
            }
        }
    }
}
