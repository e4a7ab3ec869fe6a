// Stand-in for the Plugin.Permissions package: the phone stand-in decides through CrossPermissions.Granted.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Denied, Granted }

    public enum Permission { Photos }
}

namespace Plugin.Permissions
{
    /// <summary>The photo library permission (storage on Android).</summary>
    public class PhotosPermission
    {
    }

    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        /// <summary>Hook for the phone stand-in: whether the user grants what the app asks.</summary>
        public static bool Granted { get; set; } = true;

        PermissionStatus Status => Granted ? PermissionStatus.Granted : PermissionStatus.Denied;

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() => Task.FromResult(Status);

        public Task<PermissionStatus> RequestPermissionAsync<T>() => Task.FromResult(Status);

        /// <summary>Android shows a rationale once the user has denied the permission before.</summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(!Granted);
    }
}
