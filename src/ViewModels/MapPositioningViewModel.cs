/*
 * Keeps a site map and its workspace for binding, and keeps the beacon pins on that map up to
 * date. The constructor stores the map and seeds listBeaCurrent with the beacons passed in. It
 * then reads from the local database the ids of the machines that belong to the workspace, and
 * starts a timer that runs refreshPins. Each refresh asks the API for the beacon maps of those
 * machines and keeps the ones placed on this map. It compares them with listBeaCurrent by beacon
 * id and MccCount, and sends "AddPins" through MessagingCenter only when the two differ.
 * MoveCommand sends "Move" the same way.
 */
using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;
using Zennelix.Models;
using Xamarin.Forms.Maps;
using System;
using System.Collections.Generic;
using Zennelix.Interface;
using System.Linq;


namespace Zennelix.ViewModels
{
    public class MapPositioningViewModel : GenericViewModel
    {
        /// <summary>
        /// Public so the owner can change or dispose it; its callback runs on a thread-pool thread.
        /// </summary>
        public System.Threading.Timer timer;

        bool loading;
        public bool Loading
        {
            get { return loading; }
            set
            {
                if (loading != value)
                {
                    loading = value;
                    OnPropertyChanged("Loading");
                }
            }
        }

        bool loadingIcon = false;
        public bool LoadingIcon
        {
            get { return loadingIcon; }
            set
            {
                if (loadingIcon != value)
                {
                    loadingIcon = value;
                    OnPropertyChanged("LoadingIcon");
                }
            }
        }



        #region MAP VARIABLES

        /// <summary>
        /// Each read decodes the whole base64 image again through the IImageManager dependency
        /// service, so Map and its CMA_CMI image must be set before a view reads these.
        /// </summary>
        public int MapWidth { get { return DependencyService.Get<IImageManager>().GetDimensionsFrom(Convert.FromBase64String(map.CMA_CMI.CMI_ImageBase64)).Width; } }
        public int MapHeight { get { return DependencyService.Get<IImageManager>().GetDimensionsFrom(Convert.FromBase64String(map.CMA_CMI.CMI_ImageBase64)).Height; } }

        CMA_CantiereMappe map;
        public CMA_CantiereMappe Map
        {
            get { return map; }
            set
            {
                if (map != value)
                {
                    map = value;
                    OnPropertyChanged("Map");
                }
            }
        }

        CAN_Cantiere workspace;
        public CAN_Cantiere Workspace
        {
            get { return workspace; }
            set
            {
                if (workspace != value)
                {
                    workspace = value;
                    OnPropertyChanged("Workspace");
                }
            }
        }

        #endregion




        #region MOVE VARIABLES AND METHOD

        public ICommand MoveCommand { get; protected set; }

        protected async void ExecuteMoveCmd()
        {
            // The message carries this view model as sender; the command's canExecute always
            // returns true.
            MessagingCenter.Send(this, "Move");
        }

        #endregion

        List<int> listMcc;
        public List<BeaconMapClass> listBeaCurrent = new List<BeaconMapClass>();
        public MapPositioningViewModel(CAN_Cantiere workspace, CMA_CantiereMappe map, List<BeaconMapClass> listBea)
        {
            #region COMMANDS
            MoveCommand = new Command(
          execute: () =>
          {
              ExecuteMoveCmd();

          },
          canExecute: () =>
          {
              return true; // Code to determine if this command can execute                
          }
          );
            #endregion

            Map = map;
            Workspace = workspace;
            // With a null listBea the empty list stays, so the first refresh that finds any beacon
            // on this map sends "AddPins".
            if (listBea != null)
                listBeaCurrent = listBea; // popolo la list per il confronto sucessivo

            // Machine ids are read once, here, so the workspace argument must not be null and
            // machines added later are not polled.
            listMcc = App.database.Table<MCC_RGL_Machines>().Where(x => x.MCC_CAN_Id == workspace.CAN_ID).Select(x => x.MCC_Id).ToList();

            // The first tick comes after 200 ms, then one every 10 s; the "Running" state is
            // ignored by the callback. Because refreshPins is async void, the timer does not wait
            // for a refresh to finish.
            timer = new System.Threading.Timer((x) =>
            {
                refreshPins();
            }, "Running", 200, 10000);
        }

        private async void refreshPins()
        {
            var listAllBea = await API.Instance.getBeaconMaps(listMcc);
            // A failed read (the API gives null) leaves the pins shown; the next tick tries again.
            if (listAllBea == null)
                return;
            map.BEA_Beacon = new List<BEA_Beacon>();
            // Keeps only beacons whose BEA_CMA_Id equals this map's CMA_CMI_Id, so pins of other
            // maps of the same machines are left out.
            map.BEA_Beacon = listAllBea.Where(x => x.Bea.BEA_CMA_Id == map.CMA_CMI_Id).Select(x => x.Bea).ToList();
            List<BeaconMapClass> listNew = new List<BeaconMapClass>();

            // Rebuilds the BeaconMapClass list in the map's beacon order, taking the first API
            // entry with each BEA_Id.
            foreach (BEA_Beacon bea in map.BEA_Beacon.Distinct())
            {
                var newBea = listAllBea.Where(x => x.Bea.BEA_Id == bea.BEA_Id).FirstOrDefault();
                if (newBea != null)
                    listNew.Add(newBea);
            }

            // Two passes make the check symmetric. Current {A:2, B:1} and new {A:3, B:1}: the
            // first pass finds no A with count 3. Current {A, B} and new {A}: the first pass
            // matches A, the second finds B missing. Only membership is tested, so current {A:1,
            // A:1} against new {A:1} counts as equal.
            bool thereIsADifference = false;
            foreach (var bea in listNew)
            {
                var condition = listBeaCurrent.Where(x => x.Bea.BEA_Id == bea.Bea.BEA_Id && x.MccCount == bea.MccCount).FirstOrDefault();
                if (condition == null)
                {
                    thereIsADifference = true;
                    break;
                }
            }

            if (!thereIsADifference)
            {
                foreach (var bea in listBeaCurrent)
                {
                    var condition = listNew.Where(x => x.Bea.BEA_Id == bea.Bea.BEA_Id && x.MccCount == bea.MccCount).FirstOrDefault();
                    if (condition == null)
                    {
                        thereIsADifference = true;
                        break;
                    }
                }
            }

            // Replaced even when nothing changed, so the next tick compares with the latest reply.
            listBeaCurrent = listNew;

            if (thereIsADifference)
            {
                // Sent half a second later, with this view model as sender, so subscribers can
                // read the new pins from it.
                await Task.Delay(500);
                MessagingCenter.Send(this, "AddPins");
            }
        }

    }

}
