// The app's platform services, as the Android head would give them: a SQLite file, files in the app's data folder,
// image sizes read from the encoded bytes, local notifications shown on the phone stand-in, the Bluetooth reset.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using Headless;
using Plugin.BLE;
using SQLite;
using Zennelix.Interface;

namespace Zennelix.Host
{
    public class DatabaseConnection : IDatabaseConnection
    {
        readonly string path;
        public DatabaseConnection(string path) { this.path = path; }
        public SQLiteConnection DbConnection() => new SQLiteConnection(path);
    }

    public class FileManager : IFileManager
    {
        readonly string folder;
        public FileManager(string folder) { this.folder = folder; }

        /// <summary>Copies what the URI names (a local file or a web address) into the data folder.</summary>
        public bool SaveFile(string uri, string filename)
        {
            try
            {
                var source = new Uri(uri, UriKind.RelativeOrAbsolute);
                return SaveFile(!source.IsAbsoluteUri || source.IsFile ? File.ReadAllBytes(source.IsAbsoluteUri ? source.LocalPath : uri) : new HttpClient().GetByteArrayAsync(source).Result, filename);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SaveFile(byte[] bytes, string filename)
        {
            File.WriteAllBytes(Path.Combine(folder, filename), bytes);
            return true;
        }

        public void SaveFileText(string filename, string text) => File.WriteAllText(Path.Combine(folder, filename), text);

        public string SaveImage(string FolderName, string fileName, byte[] imageBytes)
        {
            var directory = Directory.CreateDirectory(Path.Combine(folder, FolderName)).FullName;
            var path = Path.Combine(directory, fileName);
            File.WriteAllBytes(path, imageBytes);
            return path;
        }

        public byte[] getByteImage(string path) => File.ReadAllBytes(path);
    }

    /// <summary>Pixel size from the PNG header (IHDR) or the JPEG frame header (SOFn); empty when neither is found.</summary>
    public class ImageManager : IImageManager
    {
        public Size GetDimensionsFrom(byte[] bytes)
        {
            int Word(int at) => bytes[at] << 8 | bytes[at + 1];
            if (bytes.Length >= 24 && bytes.Take(8).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }))
                return new Size(Word(16) << 16 | Word(18), Word(20) << 16 | Word(22));
            for (int at = 2; bytes.Length > 1 && bytes[0] == 0xFF && bytes[1] == 0xD8 && at + 9 < bytes.Length && bytes[at] == 0xFF; at += 2 + Word(at + 2))
            {
                var marker = bytes[at + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return new Size(Word(at + 7), Word(at + 5));
            }
            return Size.Empty;
        }
    }

    /// <summary>Notifications appear on the phone stand-in's output as NOTIFY lines.</summary>
    public class NotificationManager : INotificationManager
    {
        public event EventHandler NotificationReceived;

        /// <summary>This phone needs no notification channel, so there is nothing to set up.</summary>
        public void Initialize() { }

        public void SendNotification(string title, string message, DateTime? notifyTime = null) =>
            Phone.Current.Print($"NOTIFY {title}: {message}" + (notifyTime != null ? $" at {notifyTime:yyyy-MM-dd HH:mm}" : ""));

        public void ReceiveNotification(string title, string message) => NotificationReceived?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>After a disconnection the radio is left with no open link.</summary>
    public class BLEUtil : IBLEUtil
    {
        public void reset()
        {
            var adapter = CrossBluetoothLE.Current.Adapter;
            foreach (var device in adapter.ConnectedDevices.ToList())
                adapter.DisconnectDeviceAsync(device);
        }
    }
}
