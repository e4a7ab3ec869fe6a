/*
 * Shows the alarms of one machine, with the serial numbers and model names taken from the passed
 * machine and model. The constructor fills these header fields and, only when the machine has an
 * MS serial number, starts loading alarms without awaiting; otherwise the list stays empty and the
 * empty state shows at once. LoadingAl and ListAlarms both raise the two visibility flags, so the
 * list, the empty message and the loader switch together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zennelix.Models;
using Xamarin.Forms;

namespace Zennelix.ViewModels
{
    public class AlarmsViewModel : GenericViewModel
    {
        #region Variabili classe
        private readonly IAPI _API;

        private List<RGA_Allarmi> listAlarms = new List<RGA_Allarmi>();

        private string numeroSerieAlias;
        public string NumeroSerieAlias { get { return numeroSerieAlias; } set { if (numeroSerieAlias != value) { numeroSerieAlias = value; OnPropertyChanged("NumeroSerieAlias"); } } }

        private string numeroMatricola;
        public string NumeroMatricola { get { return numeroMatricola; } set { if (numeroMatricola != value) { numeroMatricola = value; OnPropertyChanged("NumeroMatricola"); } } }

        private string modellName;
        public string ModelName { get { return modellName; } set { if (modellName != value) { modellName = value; OnPropertyChanged("ModelName"); } } }

        private string modelAlias;
        public string ModelAlias { get { return modelAlias; } set { if (modelAlias != value) { modelAlias = value; OnPropertyChanged("ModelAlias"); } } }

        private bool loadingAl;
        public bool LoadingAl { get { return loadingAl; } set { if (loadingAl != value) { loadingAl = value; OnPropertyChanged("LoadingAl"); OnPropertyChanged("ListAlarmVisible"); OnPropertyChanged("NoAlarmVisible"); } } }

        public List<RGA_Allarmi> ListAlarms { get { return listAlarms; } set { if (this.listAlarms != value) { listAlarms = value; OnPropertyChanged("ListAlarms"); OnPropertyChanged("ListAllarmi"); OnPropertyChanged("ListAlarmVisible"); OnPropertyChanged("NoAlarmVisible"); } } }
        /// <summary>
        /// Builds a new collection from the current list on every read; the ListAlarms setter
        /// raises ListAllarmi so bindings read it again after a load.
        /// </summary>
        public ObservableCollection<RGA_Allarmi> ListAllarmi { get { if (listAlarms.Count > 0) { return new ObservableCollection<RGA_Allarmi>(listAlarms); } else { return new ObservableCollection<RGA_Allarmi>(); } } }

        /// <summary>
        /// Both flags are false while loading; afterwards exactly one is true, depending on whether
        /// any alarm was returned.
        /// </summary>
        public bool ListAlarmVisible { get { return !LoadingAl && ListAlarms.Count > 0; } }

        public bool NoAlarmVisible { get { return !LoadingAl && ListAlarms.Count == 0; } }
        #endregion

        #region Costruttori

        public AlarmsViewModel(MCC_RGL_Machines machine, MDL_Modelli modello, IAPI API)
        {
            _API = API;
            NumeroMatricola = machine.MCC_Numero_Serie_ZENNELIX.ToString();
            ModelName = modello.MCM_MacroModelli.MCM_Name;
            NumeroSerieAlias = machine.NumeroSerieAlias;
            ModelAlias = modello.Alias;
            if (machine.MCC_Numero_Serie_MS.HasValue)
            {
                getListAlarm(machine.MCC_Numero_Serie_MS.Value);
            }
        }
        #endregion

        #region Attgetta Allarmi

        /// <summary>
        /// Runs as async void from the constructor. LoadingAl is set before the request and cleared
        /// after it whether the call succeeds or throws. Any exception becomes an empty list, which
        /// shows the no-alarm state. The current resource culture name is sent along with the
        /// serial.
        /// </summary>
        private async void getListAlarm(int numeroSerieMs)
        {
            LoadingAl = true;
            try
            {
                ListAlarms = await _API.GetMachineAlarms(numeroSerieMs, Language.AppResources.Culture.Name);
            }
            catch (Exception)
            {
                ListAlarms = new List<RGA_Allarmi>();
            }
            LoadingAl = false;
        }
        #endregion

    }
}
