// Stand-in for the Plugin.Media package: the camera and the gallery return the picture the phone stand-in names.
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    /// <summary>Where and how the camera stores its shot; the stand-in's camera takes the defaults.</summary>
    public class StoreCameraMediaOptions
    {
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        /// <summary>Hook for the phone stand-in: the picture the next pick or shot returns; null = the user cancelled.</summary>
        public static string PhotoPath { get; set; }

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> PickPhotoAsync() => Task.FromResult(PhotoPath == null ? null : new MediaFile(PhotoPath));

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => PickPhotoAsync();
    }
}
