/*
 * Backs a page that shows a site's maps with machine beacons placed on them. On construction it
 * loads the site's maps from the server, collects the site's machine ids from the local database
 * and fetches their beacon entries. It then attaches each beacon to the map whose image id matches
 * and builds the pin list for the map at Position. A 10-second timer refetches the beacons and
 * sends AddPinsWorkspace only when the shown map's pins change, so the page redraws them, and Zoom
 * opens the selected map in a full positioning page.
 */
using Zennelix.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;
using Zennelix.Models;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;

namespace Zennelix.ViewModels
{
    public class WorkspacePositioningPageViewModel : GenericViewModel
    {
        bool Zoom;

        /// <summary>
        /// Holds the machine ids of the site, set by getCoordinates and reused by each timer
        /// refresh. Until that load reaches this point, the timer passes null to getBeaconMaps.
        /// </summary>
        List<int> listMcc;

        bool loading = false;

        /// <summary>
        /// Setting Loading re-queries ZoomCommand, whose CanExecute reads it.
        /// </summary>
        public bool Loading
        {
            get => loading;
            set
            {
                if (loading != value)
                {
                    loading = value;
                    OnPropertyChanged(nameof(Loading));
                    ((Command)ZoomCommand)?.ChangeCanExecute();
                }
            }
        }

        /// <summary>
        /// Indexes into listMaps for the shown map. Pins are built from listMaps[Position], so the
        /// value must stay below the map count.
        /// </summary>
        int position = 0;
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

        /// <summary>
        /// Each read returns a fresh copy, and a null or empty list gives an empty collection.
        /// </summary>
        public ObservableCollection<BeaconMapClass> ListBea => listBea != null && listBea.Count > 0
           ? new ObservableCollection<BeaconMapClass>(listBea)
           : new ObservableCollection<BeaconMapClass>();

        public ObservableCollection<CMA_CantiereMappe> ListaMaps => listMaps != null && listMaps.Count > 0
                ? new ObservableCollection<CMA_CantiereMappe>(listMaps)
                : new ObservableCollection<CMA_CantiereMappe>();

        /// <summary>
        /// True only with two or more maps, since Zoom is never set in this class; with one map
        /// there is nothing to switch to.
        /// </summary>
        public bool Enabled => !Zoom && listMaps != null && listMaps.Count() > 1;

        public void refreshListMap()
        {
            OnPropertyChanged("ListaMapsVisible");
            OnPropertyChanged(nameof(ListaMaps));
        }

        CAN_Cantiere workspace;
        public CAN_Cantiere Workspace
        {
            get => workspace;
            set
            {
                if(workspace != value)
                {
                    workspace = value;
                    OnPropertyChanged(nameof(Workspace));
                }
            }
        }

        public ICommand ZoomCommand { get; protected set; }
        /// <summary>
        /// Opens the positioning page on the shown map with the current pin list. ZoomCommand's
        /// CanExecute blocks the call while loading or when there are no maps.
        /// </summary>
        protected async void ExecuteZoomCmd()
        {
            await Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.MapPositioningPage(Workspace, listMaps[position], listBeaCurrent));
        }

        public ICommand MapChange { get; protected set; }
        /// <summary>
        /// Waits 500 ms before asking the page, through the AddPinsWorkspace message, to redraw the
        /// pins.
        /// </summary>
        protected async void ExecuteMapChangeCmd()
        {
            await Task.Delay(500);
            MessagingCenter.Send<WorkspacePositioningPageViewModel>(this, "AddPinsWorkspace");
        }

        /// <summary>
        /// Holds the pins of the map at Position as last built, and refreshPins compares each new
        /// list with it to decide whether to notify. The list below holds every beacon entry of the
        /// site's machines across all maps.
        /// </summary>
        public List<BeaconMapClass> listBeaCurrent = new List<BeaconMapClass>();
        public List<BeaconMapClass> listBea = new List<BeaconMapClass>();
        List<CMA_CantiereMappe> listMaps = new List<CMA_CantiereMappe>();
        /// <summary>
        /// Keeping the timer in a field keeps it referenced, so it is not collected while the view
        /// model lives.
        /// </summary>
        public Timer timer;
        /// <summary>
        /// The commands are created before getCoordinates runs, because that method sets Loading,
        /// which re-queries ZoomCommand. getCoordinates is async void, so the constructor returns
        /// before the maps arrive.
        /// </summary>
        public WorkspacePositioningPageViewModel(CAN_Cantiere workspace)
        {
            Workspace = workspace;
            ZoomCommand = new Command(() => ExecuteZoomCmd(), () => !Loading && listMaps?.Count > 0);
            MapChange = new Command(() => ExecuteMapChangeCmd(), () => !Loading);
            getCoordinates(workspace);
           
            // The timer first fires after 10 s and then every 10 s, handing refreshPins to the main
            // thread, as it raises bound properties. The page stops it while it is not shown.
            timer = new Timer(x =>
            {
                Device.BeginInvokeOnMainThread(() => refreshPins());
            }, "Running", 10000, 10000);
        }

        private async void refreshPins()
        {
            // A failed read keeps the beacons of the last one.
            listBea = await API.Instance.getBeaconMaps(listMcc) ?? listBea;

            // With no map (none on the site, or the first load failed or still running) or no
            // beacons read yet, there is nothing to draw; the next tick tries again.
            if (listMaps == null || listMaps.Count == 0 || listBea == null)
                return;

            // Rebuilds each map's beacon list from the fresh fetch by matching BEA_CMA_Id to the
            // map's CMA_CMI_Id.
            foreach (var map in listMaps)
            {
                map.BEA_Beacon = new List<BEA_Beacon>();
                map.BEA_Beacon = listBea.Where(x => x.Bea.BEA_CMA_Id == map.CMA_CMI_Id).Select(x => x.Bea).ToList();
            }

            // Enabled and ListBea are raised again, but ListaMaps is not, since the maps
            // themselves are not refetched.
            OnPropertyChanged(nameof(Enabled));
            OnPropertyChanged(nameof(ListBea));

            List<BeaconMapClass> changedList = new List<BeaconMapClass>();

            // Distinct drops only repeated references, since BEA_Beacon keeps default equality.
            // Each beacon is then matched back to the first listBea entry with its BEA_Id.
            foreach (var bea in listMaps[Position].BEA_Beacon.Distinct())
            {
                var bba = listBea.Where(x => x.Bea.BEA_Id == bea.BEA_Id).FirstOrDefault();
                if (bba != null)
                {
                    changedList.Add(bba);
                }
            }

            // Two one-way checks compare the lists as sets of (BEA_Id, MccCount) pairs: any new or
            // missing pair marks a change. For example, old pins {1:2, 4:0} and new pins {1:3,
            // 4:0} differ, because 1:3 is absent from the old list.
            bool changed = false;
            foreach (var item in changedList)
            {
                if (listBeaCurrent.Where(x => x.Bea.BEA_Id == item.Bea.BEA_Id && x.MccCount == item.MccCount).FirstOrDefault() == null)
                {
                    changed = true;
                    break;
                }
            }

            if (!changed)
            {
                foreach (var item in listBeaCurrent)
                {
                    if (changedList.Where(x => x.Bea.BEA_Id == item.Bea.BEA_Id && x.MccCount == item.MccCount).FirstOrDefault() == null)
                    {
                        changed = true;
                        break;
                    }
                }
            }

            // Stored even when nothing changed, so a zoom page opened later gets the latest
            // entries.
            listBeaCurrent = changedList;

            // The message is sent only on a change, so an unchanged tick does not make the page
            // redraw.
            if (changed)
            {
                MessagingCenter.Send<WorkspacePositioningPageViewModel>(this, "AddPinsWorkspace");
            }
        }

        /// <summary>
        /// Loads the maps first, then the machine ids from SQLite, then the beacons, because
        /// attaching beacons needs both lists. Loading is set to false before the 500 ms pause, so
        /// the commands work while the pin message is pending. A site with no maps fails at
        /// listMaps[Position] with an out-of-range exception and gets the generic alert.
        /// </summary>
        private async void getCoordinates(CAN_Cantiere workspace)
        {
            Loading = true;
            try
            {
                Loading = true;

                listMaps = await API.Instance.getWorkspaceMaps(workspace.CAN_ID);

                // Only machines stored locally for this site are queried for beacons.
                listMcc = App.database.Table<MCC_RGL_Machines>().Where(x => x.MCC_CAN_Id == workspace.CAN_ID).Select(x => x.MCC_Id).ToList();
                listBea = await API.Instance.getBeaconMaps(listMcc);

                foreach (var map in listMaps)
                {
                    map.BEA_Beacon = new List<BEA_Beacon>();
                    map.BEA_Beacon = listBea.Where(x => x.Bea.BEA_CMA_Id == map.CMA_CMI_Id).Select(x => x.Bea).ToList();
                }

                // Builds pins the same way as refreshPins but without change detection, since this
                // is the first set.
                listBeaCurrent = new List<BeaconMapClass>();
                foreach (var bea in listMaps[Position].BEA_Beacon.Distinct())
                {
                    var bba = listBea.Where(x => x.Bea.BEA_Id == bea.BEA_Id).FirstOrDefault();
                    if (bba != null)
                    {
                        listBeaCurrent.Add(bba);
                    }
                }

                OnPropertyChanged(nameof(ListaMaps));
                OnPropertyChanged(nameof(Enabled));
                OnPropertyChanged(nameof(ListBea));
                Loading = false;

                await Task.Delay(500);
                MessagingCenter.Send<WorkspacePositioningPageViewModel>(this, "AddPinsWorkspace");
            }
            catch (NullReferenceException ex)
            {
                // A null list from either API call reaches this branch through the foreach or
                // Where below it, and the user sees the never-connected alert.
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("machineNeverConnected"), LOC_Localizations.getLabel("OK"));
                Loading = false;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), "Error.:" + ex.Message, LOC_Localizations.getLabel("OK"));
                Loading = false;
            }
        }
    }
}
