// Stand-in for Plugin.Permissions (not served here): this machine grants every permission the app
// asks for.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms.Platform.Android;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Location, Camera, Storage }
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
        protected BasePermission(Permission permission) { Permission = permission; }
        public Permission Permission { get; }
    }

    public class LocationPermission : BasePermission
    {
        public LocationPermission() : base(Permission.Location) { }
    }

    public class PermissionsImplementation : IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public bool OpenAppSettings()
        {
            ConsolePerson.Say("[settings] app settings");
            return true;
        }

        /// <summary>
        /// Empty here because requests finish at once as granted, while the plugin completes its
        /// pending requests from these Android results.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }
}
