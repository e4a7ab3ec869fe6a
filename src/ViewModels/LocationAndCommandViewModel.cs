/*
 * A view model for one machine's control page: it shows the machine's identity fields, its current
 * work zone and last command time, and posts zone and stop commands to the API as soon as the
 * bound values change. It also keeps a weekly schedule as seven day models, each holding the
 * scheduled entries for its day. The constructor builds the pick lists from two zone requests. It
 * starts the position-and-state load without waiting for it, then blocks until the schedule has
 * loaded. The loaders write backing fields and raise notifications by hand, so loaded values are
 * not posted back. Every schedule edit is sent first, and the whole schedule is reloaded only if
 * the API accepts it.
 */
using Zennelix.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Zennelix.ViewModels
{
    public class LocationAndCommandViewModel : GenericViewModel
    {
        /// <summary>
        /// English day keys, used only to look up localized labels; an entry's index is also the
        /// day number matched against WSC_Day, so 0 is Monday.
        /// </summary>
        string[] days = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };

        /// <summary>
        /// Index of the day page in view, kept in 0..6 by the wrap-around in NextDay and PrevDay.
        /// </summary>
        int position;

        public Zone Zone
        {
            get => zone;
            set
            {
                if (zone != value)
                {
                    zone = value;
                    // ZoneDescr has no setter, so the text is built here; a zone named "Garden"
                    // with index 2 gives "Garden (Zone 2)" with the label localized, and null
                    // gives "-". It stays null until the first assignment of a different zone.
                    zoneDescr = value != null ? zone.name + " (" + LOC_Localizations.getLabel("Zone") + " " + zone.index + ")" : "-";

                    OnPropertyChanged(nameof(Zone));
                    OnPropertyChanged(nameof(ZoneDescr));
                }
            }
        }
        public int Position
        {
            get => position;
            set
            {
                if (position != value)
                {
                    position = value;
                    OnPropertyChanged(nameof(Position));
                }
            }
        }
        public List<WeeklyModel> WeeklyModelList
        {
            get => weeklyModelList;
            set
            {
                if (weeklyModelList != value)
                {
                    weeklyModelList = value;
                    OnPropertyChanged(nameof(WeeklyModelList));
                }
            }
        }

        DateTime? lastSendCommand;
        /// <summary>
        /// Formatted with the culture named in the settings, using the "g" short date and short
        /// time pattern; "-" until a time has been loaded.
        /// </summary>
        public string LastSendCommand
        {
            get
            {
                if (lastSendCommand.HasValue)
                    return lastSendCommand.Value.ToString("g", new CultureInfo(DataFile.Instance.settings.Language));
                return "-";
            }
        }

        string zoneDescr;
        public string ZoneDescr => zoneDescr;

        public List<ZoneCmd> ListZoneCommand
        {
            get => listZoneCommand;
            set
            {
                if (listZoneCommand != value)
                {
                    listZoneCommand = value;
                    OnPropertyChanged(nameof(ListZoneCommand));
                }
            }
        }

        ZoneCmd selectedZone;
        public ZoneCmd SelectedZone
        {
            get => selectedZone;
            set
            {
                // Any change, including one made by the picker binding, sends the zone command;
                // the loader writes selectedZone directly so that a loaded value is not sent.
                if (SelectedZone != value)
                {
                    selectedZone = value;
                    OnPropertyChanged(nameof(SelectedZone));
                    OnPropertyChanged(nameof(ShowProgramming));


                    sendZoneCommand();
                }
            }
        }

        /// <summary>
        /// True only when the "Programming" entry, zone 100, is selected; the constructor adds that
        /// entry to the list only when the info flags allow it.
        /// </summary>
        public bool ShowProgramming
        {
            get
            {
                try
                {
                    if (selectedZone != null)
                        return selectedZone.zone == 100;
                    return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        bool stopMachineState;
        public bool StopMachineState
        {
            get => stopMachineState;
            set
            {
                if (stopMachineState != value)
                {
                    stopMachineState = value;
                    OnPropertyChanged(nameof(StopMachineState));
                    // A change posts the stop state; the loader assigns stopMachineState directly
                    // so that loading does not post.
                    sendMachineState();
                }
            }
        }

        string numeroSerieAlias;
        public string NumeroSerieAlias
        {
            get => numeroSerieAlias;
            set
            {
                if (numeroSerieAlias != value)
                {
                    numeroSerieAlias = value;
                    OnPropertyChanged(nameof(NumeroSerieAlias));
                }
            }
        }

        string numeroMatricola;
        public string NumeroMatricola
        {
            get => numeroMatricola;
            set
            {
                if (numeroMatricola != value)
                {
                    numeroMatricola = value;
                    OnPropertyChanged(nameof(NumeroMatricola));
                }
            }
        }

        string modellName;
        public string ModelName
        {
            get => modellName;
            set
            {
                if (modellName != value)
                {
                    modellName = value;
                    OnPropertyChanged(nameof(ModelName));
                }
            }
        }

        string modelAlias;
        public string ModelAlias
        {
            get => modelAlias;
            set
            {
                if (modelAlias != value)
                {
                    modelAlias = value;
                    OnPropertyChanged(nameof(ModelAlias));
                }
            }
        }


        bool loading;
        public bool Loading
        {
            get => loading;
            set
            {
                if (loading != value)
                {
                    loading = value;
                    OnPropertyChanged(nameof(Loading));
                }
            }
        }



        MCC_RGL_Machines machine;
        Zone zone = new Zone();
        List<WeeklyModel> weeklyModelList = new List<WeeklyModel>();
        List<ZoneCmd> listZoneCommand = new List<ZoneCmd>();
        /// <summary>
        /// Zone choices handed to every schedule entry; they use only the localized ZONE1..ZONE4
        /// labels, never the names the API returns.
        /// </summary>
        List<ZoneCmd> listZoneCommandSet = new List<ZoneCmd>();

        public LocationAndCommandViewModel(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            this.machine = machine;
            this.NumeroMatricola = machine.MCC_Numero_Serie_ZENNELIX.ToString();
            this.ModelName = modello.MCM_MacroModelli.MCM_Name;
            this.NumeroSerieAlias = machine.NumeroSerieAlias;
            this.ModelAlias = modello.Alias;

            // The four commands are created before any request so bindings find them; every
            // CanExecute returns true.
            NextDay = new Command(() => ExecuteNextDayCmd(), () => CanExecuteNextDayCmd());
            PrevDay = new Command(() => ExecutePrevDayCmd(), () => CanExecutePrevDayCmd());
            DeleteWSC = new Command<int>((arg) => ExecuteDeleteWSCCmd(arg), (arg) => CanExecuteDeleteWSCCmd(arg));
            AddWSC = new Command<int>((arg) => ExecuteAddWSCCmd(arg), (arg) => CanExecuteAddWSCCmd(arg));


            // A failed request gives null, as a refused one does, so reading Result below does
            // not throw out of the constructor.
            var taskzone = Task.Run(async () =>
            {
                try { return await API.Instance.GetWorkZoneList(this.machine.MCC_Numero_Serie_MS.Value); }
                catch { return null; }
            });
            var taskinfozone = Task.Run(async () =>
            {
                try { return await API.Instance.GetInfoZone(this.machine.MCC_Numero_Serie_MS.Value); }
                catch { return null; }
            });

            // Entry zone 0, "None", comes first in both lists, before any zone from the API.
            ListZoneCommand.Add(new ZoneCmd { name = LOC_Localizations.getLabel("None"), zone = 0 });


            listZoneCommandSet.Add(new ZoneCmd { name = LOC_Localizations.getLabel("None"), zone = 0 });

            weeklyModelList = new List<WeeklyModel>();
            // Seven day models with Index 0..6, upper-case localized names and empty lists, so the
            // day pages bind to something before the schedule arrives.
            for (int i = 0; i < 7; i++)
            {
                WeeklyModel wm = new WeeklyModel
                {
                    Index = i,
                    Name = LOC_Localizations.getLabel(days[i]).ToUpper(),
                    ScheduledCommands = new List<WSC_WeeklyScheduledCommandsZone>()
                };
                weeklyModelList.Add(wm);
            }


            // Reading Result blocks this thread until the request ends; zones 1 to 4 are added
            // only when the zone list came back.
            if (taskzone.Result != null)
            {
                for (int i = 1; i < 5;)
                {

                    // Uses the API name for the matching index, or else the localized "ZONE"
                    // label; if the API returns index 2 named "Front" and nothing for 3, entry 2
                    // reads "Front" and entry 3 shows the ZONE3 label.
                    ListZoneCommand.Add(new ZoneCmd { name = taskzone.Result.Where(x => x.index == i)?.FirstOrDefault()?.name == null ? LOC_Localizations.getLabel("ZONE" + i.ToString()) : taskzone.Result.Where(x => x.index == i)?.FirstOrDefault()?.name, zone = i });

                    i++;
                }


                for (int i = 1; i < 5; i++)
                {
                    listZoneCommandSet.Add(new ZoneCmd { name = LOC_Localizations.getLabel("ZONE" + i.ToString()), zone = i });
                }
            }

            if (taskinfozone.Result != null)
            {
                // Both flags must be true for the programming entry (zone 100) to be offered.
                if (taskinfozone.Result.isPlus && taskinfozone.Result.IsZoneProgrammingEnabled)
                {
                    ListZoneCommand.Add(new ZoneCmd { name = LOC_Localizations.getLabel("Programming"), zone = 100 });
                }

                OnPropertyChanged(nameof(ListZoneCommand));
            }


            // Not awaited: the zone, time and stop state arrive later on a pool thread and update
            // bindings through notifications.
            Task.Run(async () =>
            {
                await getMachinePositionAndState();
            });

            // Wait blocks the constructor until the schedule has loaded, so WeeklyModelList is
            // filled when construction returns.
            Task.Run(async () =>
            {
                await getListScheduledCommand();
            }).Wait();

            OnPropertyChanged(nameof(WeeklyModelList));
        }

        /// <summary>
        /// Loads the current zone through the Zone setter, so ZoneDescr updates too, then the last
        /// command time, the stop state and the zone command in effect. A missing value shows an
        /// alert and loading goes on; an exception shows one alert and skips the remaining steps.
        /// Loading is shared with the schedule loader, so either method may set it back to false.
        /// </summary>
        private async Task getMachinePositionAndState()
        {
            Loading = true;
            try
            {
                Zone = await API.Instance.GetWorkZone(machine.MCC_Numero_Serie_MS.Value);

                lastSendCommand = await API.Instance.GetLastSendCommand(machine.MCC_Numero_Serie_MS.Value);
                OnPropertyChanged(nameof(LastSendCommand));


                ListZoneCommand.Add(new ZoneCmd { name = LOC_Localizations.getLabel("None"), zone = 0 });

                bool? result = await API.Instance.GetStopCommandState(machine.MCC_Numero_Serie_MS.Value);
                if (result.HasValue)
                {
                    // The backing field is written instead of the property so the loaded state is
                    // not posted back to the machine.
                    stopMachineState = result.Value;
                    OnPropertyChanged(nameof(StopMachineState));
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK"));
                }

                int? resultstop = await API.Instance.GetStopZoneCommandValue(machine.MCC_Numero_Serie_MS.Value);
                if (resultstop.HasValue)
                {
                    // The match is by zone number; FirstOrDefault gives null when no entry carries
                    // it, for example 100 without the programming entry, and ShowProgramming is
                    // then false.
                    selectedZone = ListZoneCommand.Where(x => x.zone == resultstop.Value)?.FirstOrDefault();
                    OnPropertyChanged(nameof(SelectedZone));
                    OnPropertyChanged(nameof(ShowProgramming));
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK"));
                }
            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK"));
            }
            Loading = false;
        }

        /// <summary>
        /// Fetches every scheduled entry for the machine, wraps each one with the zone choices, and
        /// splits them by WSC_Day into the seven day models. Each call replaces every day's list,
        /// so edits made only in the view are lost.
        /// </summary>
        private async Task getListScheduledCommand()
        {
            Loading = true;
            try
            {
                var resultWSC = await API.Instance.GetListScheduledCommand(machine.MCC_Numero_Serie_MS.Value);
                // An empty result gets one placeholder with Id 0 on day 0 at midnight with command
                // 0, so Monday always shows at least one entry.
                if (resultWSC.Count == 0)
                {
                    resultWSC.Add(new WSC_WeeklyScheduledCommands
                    {
                        WSC_Id = 0,
                        WSC_MCC_Id = machine.MCC_Id,
                        WSC_Day = 0,
                        WSC_Time = TimeSpan.Zero,
                        WSC_Command = 0,
                        WSC_Index = 0
                    });
                }

                List<WSC_WeeklyScheduledCommandsZone> result = new List<WSC_WeeklyScheduledCommandsZone>();

                //LIST WORK-ZONE
                foreach (var x in resultWSC)
                {
                    WSC_WeeklyScheduledCommandsZone wscZone = new WSC_WeeklyScheduledCommandsZone(x, listZoneCommandSet);
                    result.Add(wscZone);
                }
                for (int i = 0; i < 7; i++)
                {
                    // Entries whose WSC_Day lies outside 0..6 match no day and are not shown.
                    weeklyModelList[i].ScheduledCommands = result.Where(x => x.WSC_Day == i).ToList();
                }
                OnPropertyChanged(nameof(WeeklyModelList));
            }
            catch
            {
                // Posted to the UI thread and not awaited: the constructor blocks that thread
                // until this load ends.
                Device.BeginInvokeOnMainThread(async () => await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK")));
            }
            Loading = false;
        }

        /// <summary>
        /// async void, so the setter returns before the post ends; on a false result an alert
        /// shows, and the property keeps the new value.
        /// </summary>
        private async void sendMachineState()
        {
            if (!await API.Instance.PostStopCommand(machine.MCC_Numero_Serie_MS.Value, stopMachineState))
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK"));
        }

        /// <summary>
        /// Sends the number of the selected entry: 0 for none, 1 to 4 for a zone, or 100 for
        /// programming.
        /// </summary>
        private async void sendZoneCommand()
        {
            if (!await API.Instance.PostZoneCommand(machine.MCC_Numero_Serie_MS.Value, selectedZone.zone))
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK"));
        }

        /// <summary>
        /// This helper and the two post helpers return the API result, so callers reload only after
        /// a success; each shows an alert on failure.
        /// </summary>
        private async Task<bool> deleteScheduledCommand(int wscId)
        {
            bool result = await API.Instance.DeleteScheduledCommand(wscId);
            if (!result)
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK"));

            return result;
        }

        private async Task<bool> postNewScheduledCommand(WSC_WeeklyScheduledCommands wsc)
        {
            bool result = await API.Instance.PostNewScheduledCommand(wsc);
            if (!result)
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK"));

            return result;
        }

        private async Task<bool> postScheduledCommand(WSC_WeeklyScheduledCommands wsc)
        {
            bool result = await API.Instance.PostScheduledCommand(wsc);
            if (!result)
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK"));

            return result;
        }

        public ICommand NextDay { get; protected set; }

        protected bool CanExecuteNextDayCmd()
        {
            return true;
        }

        protected async void ExecuteNextDayCmd()
        {
            // Wraps forward, so 6 becomes 0.
            Position = (position + 1) % 7;
            // The whole schedule is fetched again on every page change.
            await getListScheduledCommand();
            OnPropertyChanged(nameof(WeeklyModelList));
        }
        public ICommand PrevDay { get; protected set; }

        protected bool CanExecutePrevDayCmd()
        {
            return true;
        }

        protected async void ExecutePrevDayCmd()
        {
            // Wraps backward, so 0 becomes 6.
            if (position > 0)
            {
                Position = position - 1;
            }
            else
            {
                Position = 6;
            }
            await getListScheduledCommand();
            OnPropertyChanged(nameof(WeeklyModelList));
        }
        public ICommand DeleteWSC { get; protected set; }

        protected bool CanExecuteDeleteWSCCmd(int wsc)
        {
            return true;
        }

        /// <summary>
        /// The argument is the entry's WSC_Id; the schedule is reloaded only if the delete
        /// succeeded.
        /// </summary>
        protected async void ExecuteDeleteWSCCmd(int wscId)
        {
            bool result = await deleteScheduledCommand(wscId);
            if (result)
                await getListScheduledCommand();
        }

        public ICommand AddWSC { get; protected set; }

        protected bool CanExecuteAddWSCCmd(int day)
        {
            return true;
        }

        protected async void ExecuteAddWSCCmd(int day)
        {
            // The new entry's index is the day's current count, so it goes after the others: with
            // 3 entries on day 2 it gets WSC_Index 3. The day must be 0..6, or the list indexer
            // throws.
            int index = weeklyModelList[day].ScheduledCommands.Count();
            WSC_WeeklyScheduledCommands wsc = new WSC_WeeklyScheduledCommands
            {
                WSC_Id = 0,
                WSC_MCC_Id = machine.MCC_Id,
                WSC_Day = day,
                WSC_Time = TimeSpan.Zero,
                WSC_Command = 0,
                WSC_Index = index
            };
            // Id 0 marks a new entry, and it is sent through the create endpoint rather than
            // PostScheduledCommand.
            bool result = await postNewScheduledCommand(wsc);
            if (result)
            {
                await getListScheduledCommand();
                OnPropertyChanged(nameof(WeeklyModelList));
            }
        }
    }

    /// <summary>
    /// One picker entry: a label and the number the API receives, where 0 is none, 1 to 4 are zones
    /// and 100 is programming.
    /// </summary>
    public class ZoneCmd
    {
        public string name { get; set; }
        public int zone { get; set; }
    }
}
