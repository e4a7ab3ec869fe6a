/*
 * Scans for BLE devices whose names begin with "BLE", connects to one by id, picks its read and
 * write characteristics by board type, and then moves raw bytes through them. StartScanAsync fills
 * DeviceListDiscovered through the adapter's discovery and timeout events.
 * ConnectToDeviceUUIDAsync must run before ToWrite or ToRead, because it loads the characteristic
 * list and sets the indices they use. For Full and LiteTelit boards, notification bytes are
 * appended to response. Disconnect releases the device and resets the platform BLE service.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Extensions;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Zennelix.XamarinModBus;
using Zennelix.Interface;

namespace Zennelix.BLEUtil
{
    public class BluetoothConnect
    {
        /// <summary>
        /// Notification bytes pile up here in arrival order across all writes; this class never
        /// clears the list.
        /// </summary>
        public List<byte> response { get; set; } = new List<byte>();
        private IBluetoothLE ble = CrossBluetoothLE.Current;
        public ObservableCollection<DeviceDiscovered> DeviceListDiscovered { get; set; } = new ObservableCollection<DeviceDiscovered>();
        private IAdapter adapter = CrossBluetoothLE.Current.Adapter;
        private IDevice connectedDevice;
        private IReadOnlyList<ICharacteristic> characteristic { get; set; }
        private ICharacteristic singlecharacteristic { get; set; }
        private int indiceCharacteristRead { get; set; }
        private int indiceCharacteristWrite { get; set; }
        private int indiceCharacteristUpdate { get; set; }
        TaskCompletionSource<bool> IsSomethingLoading = new TaskCompletionSource<bool>();
        public static IAdapter adapterConnected { get; set; }
        /// <summary>
        /// Awaits the scan, which the adapter stops after the 4000 ms ScanTimeout, and then returns
        /// the devices the discovery handler collected.
        /// </summary>
        public async Task<ObservableCollection<DeviceDiscovered>> StartScanAsync()


        {
            // A new collection is made on each scan, so a list returned by an earlier call gets no
            // further additions.
            DeviceListDiscovered = new ObservableCollection<DeviceDiscovered>();
            adapter.ScanMode = ScanMode.LowLatency;
            adapter.ScanTimeout = 4000;
            // The adapter is shared: the handlers of an earlier scan are taken off first, so each
            // event is handled once.
            adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
            adapter.DeviceDiscovered -= Adapter_DeviceDiscovered;
            adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
            adapter.DeviceDiscovered += Adapter_DeviceDiscovered;
            await adapter.StartScanningForDevicesAsync();
            return DeviceListDiscovered;
        }

        /// <summary>
        /// Each discovery event walks every device the adapter has found so far, not only e.Device.
        /// It adds devices whose name starts with "BLE" in any letter case and that no entry
        /// already uses, matched by name. A second device with the same name but a different id is
        /// skipped.
        /// </summary>
        private void Adapter_DeviceDiscovered(object sender, DeviceEventArgs e)
        {
            using (IEnumerator<IDevice> enumerator = ((IAdapter)sender).DiscoveredDevices.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IDevice deviceResult = enumerator.Current;
                    if (deviceResult.Name != null)
                    {
                        DeviceDiscovered deviceDiscover = new DeviceDiscovered(deviceResult.Id, deviceResult.Name);
                        if (deviceDiscover.NameDevice.ToUpper().StartsWith("BLE"))
                        {
                            // The count check only avoids the search on an empty list; both
                            // branches add when no entry has the same name.
                            if (DeviceListDiscovered.Count > 0)
                            {
                                if (DeviceListDiscovered.Where(x => x.NameDevice == deviceResult.Name).FirstOrDefault() == null)
                                {
                                    DeviceListDiscovered.Add(deviceDiscover);
                                }
                            }
                            else
                            {
                                DeviceListDiscovered.Add(deviceDiscover);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the first entry whose name is null or empty, if there is one.
        /// </summary>
        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            DeviceDiscovered deviceEmpty = DeviceListDiscovered.Where(x => x.NameDevice == null || x.NameDevice == string.Empty).FirstOrDefault();
            if (deviceEmpty != null)
            {
                DeviceListDiscovered.Remove(deviceEmpty);
            }
        }

        public async Task Disconnect()
        {
            if (connectedDevice != null)
            {
                // Does nothing unless this instance connected a device, even one it then refused.
                await adapter.DisconnectDeviceAsync(connectedDevice);
                // Resets the platform BLE service through DependencyService and then clears the
                // app-wide connected flag.
                DependencyService.Get<IBLEUtil>().reset();
                App.BleConnected = false;
            }
        }

        /// <summary>
        /// Connects by id and takes the last service. It sets the read and write indices by board
        /// type, then loads that service's characteristics. Returns true only when the chosen
        /// characteristics have the needed capabilities. A DeviceConnectionException is dropped and
        /// gives false, while other exceptions reach the caller. connectedDevice is set before any
        /// check, so Disconnect can still release a device that was refused.
        /// </summary>
        public async Task<bool> ConnectToDeviceUUIDAsync(Guid uid, BLEBoardType bLEBoardType)
        {
            bool connected = false;


            try
            {
                IDevice deviceX = await adapter.ConnectToKnownDeviceAsync(uid);
                connectedDevice = deviceX;
                var services = await deviceX.GetServicesAsync();
                try
                {
                    await adapter.ConnectToKnownDeviceAsync(deviceX.Id);

                    // With no services the index is -1, and the resulting exception is not one
                    // that either catch handles.
                    var service = services[services.Count - 1];



                    // here we select the indices of the characteristic depending on the type of device (Android or ios), and the type of board inside them.
                    switch (bLEBoardType)
                    {
                        case BLEBoardType.Full:
                            // Full uses one characteristic for both read and write: index 1 on
                            // Android, 0 elsewhere. LiteUBlox reads at 1 and writes at 2;
                            // LiteTelit uses 0 for both.
                            indiceCharacteristRead = Xamarin.Forms.Device.RuntimePlatform == Device.Android ? 1 : 0;
                            indiceCharacteristWrite = Xamarin.Forms.Device.RuntimePlatform == Device.Android ? 1 : 0;
                            break;
                        case BLEBoardType.LiteUBlox:
                            indiceCharacteristRead = 1;
                            indiceCharacteristWrite = 2;
                            break;
                        case BLEBoardType.LiteTelit:
                            indiceCharacteristRead = 0;
                            indiceCharacteristWrite = 0;
                            break;
                    }



                    characteristic = await service.GetCharacteristicsAsync();

                    if (bLEBoardType == BLEBoardType.Full || bLEBoardType == BLEBoardType.LiteTelit)
                    {
                        // Notifications are taken from the same characteristic used for writing,
                        // and their bytes are added to response.
                        indiceCharacteristUpdate = indiceCharacteristWrite;
                        characteristic[indiceCharacteristWrite].ValueUpdated += BluetoothConnect_ValueUpdated;
                        await characteristic[indiceCharacteristWrite].StartUpdatesAsync();
                        // Updates have already started before this check, even when the method
                        // then returns false.
                        if (characteristic[indiceCharacteristUpdate].CanUpdate && characteristic[indiceCharacteristRead].CanRead && characteristic[indiceCharacteristWrite].CanWrite)
                        {
                            // true is returned only when every required capability is present.
                            connected = true;
                        }
                    }
                    else
                    {
                        // LiteUBlox has no notification subscription, so its data is fetched
                        // through ToRead.
                        if (characteristic[indiceCharacteristRead].CanRead && characteristic[indiceCharacteristWrite].CanWrite)
                        {
                            connected = true;
                        }
                    }

                }
                catch (DeviceConnectionException e)
                {

                    // The exception is discarded, so the caller sees only false.
                    e.Message.ToString();


                }
            }
            catch (DeviceConnectionException e)
            {
                e.ToString();
            }
            return connected;
        }

        private void BluetoothConnect_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            foreach (byte b in e.Characteristic.Value)
            {
                response.Add(b);
            }
        }

        /// <summary>
        /// Returns false without writing when the write characteristic cannot write. LiteTelit data
        /// goes out in chunks of at most 20 bytes, with a 300 ms pause after each. E.g. 45 bytes
        /// are sent as 20, 20 and 5, with about 900 ms of pauses. A write result of 0 counts as
        /// written.
        /// </summary>
        public async Task<bool> ToWrite(byte[] byteToWrite, BLEBoardType bLEBoardType)
        {
            bool written = false;
            if (characteristic[indiceCharacteristWrite].CanWrite)
            {
                try
                {
                    if (bLEBoardType == BLEBoardType.LiteTelit)
                    {
                        int startIdx = 0;
                        while (startIdx < byteToWrite.Length)
                        {
                            byte[] chunk = new byte[Math.Min(20, byteToWrite.Length - startIdx)];
                            Array.Copy(byteToWrite, startIdx, chunk, 0, Math.Min(20, byteToWrite.Length - startIdx));
                            int res = await characteristic[indiceCharacteristWrite].WriteAsync(chunk);
                            // Each chunk overwrites the flag, so the return value reflects only
                            // the last chunk.
                            written = res == 0;
                            startIdx += 20;
                            await Task.Delay(300);
                        }
                    }
                    else
                    {
                        var res = await characteristic[indiceCharacteristWrite].WriteAsync(byteToWrite);
                        written = res == 0;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            else
            {
                return false;
            }
            return written;
        }

        /// <summary>
        /// Does one read from the read characteristic. An empty array means the characteristic
        /// cannot be read.
        /// </summary>
        public async Task<byte[]> ToRead()
        {
            byte[] result;
            if (characteristic[indiceCharacteristRead] != null && characteristic[indiceCharacteristRead].CanRead)
            {
                result = (await characteristic[indiceCharacteristRead].ReadAsync()).data;
            }
            else
            {
                result = new byte[] { };
            }
            return result;
        }



        /// <summary>
        /// Gives the id of the last device in adapter.ConnectedDevices. It gives Guid.Empty when
        /// nothing is connected, or when the discovered list is empty even if a device is
        /// connected.
        /// </summary>
        public Guid IfDeviceConnected()
        {
            Guid guidConnectedDevice = new Guid();
            if (DeviceListDiscovered.Count > 0)
            {
                foreach (IDevice cd in adapter.ConnectedDevices)
                {
                    guidConnectedDevice = cd.Id;
                }
            }
            return guidConnectedDevice;
        }
    }
}
