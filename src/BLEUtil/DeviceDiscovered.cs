/*
 * Holds one scanned BLE device for data binding. Its id and name raise change notifications. The
 * constructor slices a serial number out of the name and looks it up in
 * DataFile.Instance.machinesLists, then looks up that machine's model. Active, MachineFounded,
 * NumeroSerieAlias and ModelloAlias are derived from these values. The Machine setter raises
 * notifications for the values that depend on it.
 */
using System;
using System.Linq;

using Zennelix.ViewModels;
using Zennelix.Models;

using Xamarin.Forms;

namespace Zennelix.BLEUtil
{
    public class DeviceDiscovered : GenericViewModel
    {
        private Guid guidDevice;
        private string nameDevice;
        private MCC_RGL_Machines machine;
        private MDL_Modelli model;

        public Guid GuidDevice
        {
            get
            {
                return this.guidDevice;
            }
            set
            {
                if (this.guidDevice != value)
                {
                    this.guidDevice = value;
                    OnPropertyChanged("GuidDevice");
                }
            }
        }
        public string NameDevice
        {
            get
            {
                return this.nameDevice;
            }
            set
            {
                if (this.nameDevice != value)
                {
                    this.nameDevice = value;
                    OnPropertyChanged("NameDevice");
                }
            }
        }

        public bool Active
        {
            get
            {
                // Needs a space after the prefix: "BLE 123" counts, while "BLEX" counts only once
                // a machine has been matched.
                return machine != null || (NameDevice != null && (NameDevice.StartsWith("Ble ") || NameDevice.StartsWith("BLE ")));
            }
        }

        public bool MachineFounded
        {
            get
            {
                return machine != null;
            }
        }

        public MCC_RGL_Machines Machine
        {
            get
            {
                return this.machine;
            }
            set
            {
                // Machine accepts a value only while it is null, so the first match sticks. For
                // "Ble light" names, the plain-name branch below also runs, and this rule keeps
                // the earlier match.
                if (this.machine != value && machine == null)
                {
                    this.machine = value;
                    OnPropertyChanged("Machine");
                    OnPropertyChanged("NumeroSerieAlias");
                    OnPropertyChanged("Active");

                }
            }
        }



        public string NumeroSerieAlias
        {
            get
            {
                // Any exception raised while reading the machine's alias gives "" instead.
                try
                {
                    if (machine != null)
                    {
                        return this.machine.NumeroSerieAlias;
                    }
                    return "";
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Unlike Machine, Model can be replaced at any time.
        /// </summary>
        public MDL_Modelli Model
        {
            get
            {
                return this.model;
            }
            set
            {
                if (this.model != value)
                {
                    this.model = value;
                    OnPropertyChanged("Model");
                    OnPropertyChanged("ModelloAlias");
                }
            }
        }

        public string ModelloAlias
        {
            get
            {
                try
                {
                    if (model != null)
                    {
                        return this.model.Alias;
                    }
                    return "";
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Only names starting with "Ble" or "BLE" are parsed; any other name, or null, leaves
        /// Machine and Model null.
        /// </summary>
        public DeviceDiscovered(Guid _GuidDevice, string _NameDevice)
        {
            this.GuidDevice = _GuidDevice;
            this.NameDevice = _NameDevice;
                if (_NameDevice != null)
            {
                if (_NameDevice.StartsWith("Ble") || _NameDevice.StartsWith("BLE"))
                {
                    
                        if (_NameDevice.StartsWith("Ble light") || _NameDevice.StartsWith("BLE LIGHT"))
                        {

                        // Spaces are removed before slicing. E.g. "Ble light 123456" becomes
                        // "Blelight123456", and the 6 characters from index 8 give "123456".
                        // Shorter names give what is there, "Ble light" alone gives "".
                        string serialBBox = _NameDevice.Replace(" ","");
                            serialBBox = new string(serialBBox.Skip(8).Take(6).ToArray());
                            // The first machine whose serial number, as text, equals the sliced
                            // characters wins.
                            this.Machine = DataFile.Instance.machinesLists.Where(x => (x.MCC_Numero_Serie_MS.ToString() == serialBBox)).FirstOrDefault<MCC_RGL_Machines>(); //Serial master
                            if (this.Machine != null)
                            {
                                this.Model = DataFile.Instance.modelliBase64Lists.Where(x => (x.MDL_Id == this.Machine.MCC_MDL_Id_Macchina)).FirstOrDefault<MDL_Modelli>();
                            }
                        }
                        // Spaces are removed and 7 characters are skipped. E.g. "Ble lite 123456"
                        // becomes "Blelite123456", which gives "123456".
                        if (_NameDevice.StartsWith("Ble lite") || _NameDevice.StartsWith("BLE LITE"))
                        {
                            string serialBBox = _NameDevice.Replace(" ", "");
                            serialBBox = new string(serialBBox.Skip(7).Take(6).ToArray());
                            this.Machine = DataFile.Instance.machinesLists.Where(x => (x.MCC_Numero_Serie_MS.ToString() == serialBBox)).FirstOrDefault<MCC_RGL_Machines>();
                            if (this.Machine != null)
                            {
                                this.Model = DataFile.Instance.modelliBase64Lists.Where(x => (x.MDL_Id == this.Machine.MCC_MDL_Id_Macchina)).FirstOrDefault<MDL_Modelli>();
                            }
                        }
                        else
                        {
                            // Plain names drop the 4-character prefix, e.g. "BLE 123456" gives
                            // "123456" and "BLE" alone gives "".
                            string serialBBox = new string(_NameDevice.Skip(4).ToArray());
                            this.Machine = DataFile.Instance.machinesLists.Where(x => (x.MCC_Numero_Serie_MS.ToString() == serialBBox)).FirstOrDefault<MCC_RGL_Machines>(); //Serial master

                        // The model is found by the matched machine's MCC_MDL_Id_Macchina.
                        if (this.Machine != null)
                        {
                            this.Model = DataFile.Instance.modelliBase64Lists.Where(x => (x.MDL_Id == this.Machine.MCC_MDL_Id_Macchina)).FirstOrDefault<MDL_Modelli>();
                        }
                    }

                }
            }
        }
    }
}
