// Stand-in for the Plugin.BLE package's abstractions: the contracts, event arguments, exception and extension the app uses.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Abstractions.Contracts
{
    /// <summary>
    /// Only LowLatency is defined in this stub, while Plugin.BLE's ScanMode also has Passive,
    /// LowPower and Balanced.
    /// </summary>
    public enum ScanMode { LowLatency }

    public interface IBluetoothLE
    {
        bool IsAvailable { get; }
        bool IsOn { get; }
        IAdapter Adapter { get; }
    }

    public interface IAdapter
    {
        ScanMode ScanMode { get; set; }
        /// <summary>Milliseconds.</summary>
        int ScanTimeout { get; set; }
        event EventHandler<EventArgs.DeviceEventArgs> DeviceDiscovered;
        event EventHandler ScanTimeoutElapsed;
        IReadOnlyList<IDevice> DiscoveredDevices { get; }
        IReadOnlyList<IDevice> ConnectedDevices { get; }
        Task StartScanningForDevicesAsync();
        Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid);
        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        Task<IReadOnlyList<IService>> GetServicesAsync();
    }

    public interface IService
    {
        Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync();
    }

    public interface ICharacteristic
    {
        bool CanRead { get; }
        bool CanWrite { get; }
        bool CanUpdate { get; }
        byte[] Value { get; }
        event EventHandler<EventArgs.CharacteristicUpdatedEventArgs> ValueUpdated;
        Task StartUpdatesAsync();
        /// <summary>0 when the write succeeded.</summary>
        Task<int> WriteAsync(byte[] data);
        Task<(byte[] data, int resultCode)> ReadAsync();
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    /// <summary>
    /// This stub's DeviceEventArgs is empty, unlike Plugin.BLE's, which carries the discovered
    /// device in its Device member.
    /// </summary>
    public class DeviceEventArgs : System.EventArgs
    {
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic) { Characteristic = characteristic; }

        public ICharacteristic Characteristic { get; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(string message) : base(message) { }
    }
}

namespace Plugin.BLE.Abstractions.Extensions
{
    public static class GuidExtension
    {
        /// <summary>A stable id for an advertised name, so the same board keeps its id from scan to scan.</summary>
        public static Guid ToDeviceGuid(this string name)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
        }
    }
}
