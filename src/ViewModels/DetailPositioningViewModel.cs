/*
 * Shows one machine's position on a site map and keeps it current. The constructor stores the
 * machine and model, then starts a timer whose callback runs refreshPosition on the main thread
 * every 10 seconds. refreshPosition fetches the maps of the machine's site and its beacon entries,
 * keeps the first beacon, and picks the map whose id matches that beacon's map id. Changing Map
 * and toggling zoom both raise change notifications for Map, MapWidth and MapHeight and send
 * "AddPins". The fields zoom, bea and map carry state from one tick to the next.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Xamarin.Forms;
using System.Windows.Input;
using Xamarin.Essentials;
using Zennelix.Models;
using Zennelix.ViewModels;
using Zennelix.Interface;

namespace Zennelix.ViewModels
{
    public class DetailPositioningViewModel : GenericViewModel
    {


        /// <summary>
        /// False makes MapWidth and MapHeight report -1. It is reset to false whenever the map
        /// changes or the beacon id differs between ticks.
        /// </summary>
        public bool zoom;
        public Timer timer;
        private bool loading;
        private bool loadingIcon;
        private MDL_Modelli model;
        private CMA_CantiereMappe map;
        private MCC_RGL_Machines machine;
        private lastBeacon lastBeacon;
        /// <summary>
        /// Last beacon entry kept by refreshPosition. Its BEA_Id is compared on the next tick to
        /// detect that the machine moved.
        /// </summary>
        public BeaconMapClass bea;
        public bool Loading
        {
            get
            {
                return this.loading;
            }
            set
            {
                if (this.loading != value)
                {
                    this.loading = value;
                    OnPropertyChanged("Loading");
                }
            }
        }
        public bool LoadingIcon
        {
            get
            {
                return this.loadingIcon;
            }
            set
            {
                if (this.loadingIcon != value)
                {
                    this.loadingIcon = value;
                    OnPropertyChanged("LoadingIcon");
                }
            }
        }
        /// <summary>
        /// Gives the decoded image width only when zoomed and a map is set, otherwise -1. Every
        /// read decodes the base64 image again and measures it through the IImageManager dependency
        /// service.
        /// </summary>
        public int MapWidth
        {
            get
            {
                if (!zoom)
                    return -1;
                if (map != null)
                {
                    byte[] b = Convert.FromBase64String(map.CMA_CMI.CMI_ImageBase64);
                    return DependencyService.Get<IImageManager>().GetDimensionsFrom(b).Width;
                }
                else
                    return -1;
            }
        }
        public int MapHeight
        {
            get
            {
                if (!zoom)
                    return -1;
                if (map != null)
                {
                    byte[] b = Convert.FromBase64String(map.CMA_CMI.CMI_ImageBase64);
                    return DependencyService.Get<IImageManager>().GetDimensionsFrom(b).Height;
                }
                else
                    return -1;
            }
        }
        public CMA_CantiereMappe Map
        {
            get
            {
                return this.map;
            }
            set
            {
                if (this.map != value)
                {
                    // Checks both the reference and CMA_Id. A fresh object with the same CMA_Id is
                    // not stored, so a refresh that returns the same map keeps the zoom and sends
                    // no AddPins.
                    if (this.map?.CMA_Id != value?.CMA_Id)
                    {
                        this.map = value;
                        // A new map always starts unzoomed, so the MapWidth and MapHeight
                        // notifications below deliver -1.
                        zoom = false;
                        OnPropertyChanged("Map");
                        OnPropertyChanged("MapWidth");
                        OnPropertyChanged("MapHeight");
                        MessagingCenter.Send(this, "AddPins");
                    }
                }
            }
        }
        public string NumeroMatricola
        {
            // Read-only with no change notification. The value comes from the machine passed to
            // the constructor.
            get => machine.NumeroSerieAlias;
        }
        public string ModelName
        {
            get => model.Alias;
        }
        public lastBeacon LastBeacon
        {
            get => this.lastBeacon;
            set
            {
                if (this.lastBeacon != value)
                {
                    this.lastBeacon = value;
                    OnPropertyChanged("LastBeacon");
                }
            }
        }
        public ICommand ZoomCommand { protected set; get; }
		/// <summary>
		/// Toggles zoom and raises "Map" even though the map is unchanged, so bindings re-read the
		/// size properties.
		/// </summary>
		protected async void ExecuteZoomCmd()
		{
            zoom = !zoom;
            OnPropertyChanged("Map");
            OnPropertyChanged("MapWidth");
            OnPropertyChanged("MapHeight");
            MessagingCenter.Send(this, "AddPins");
        }

        /// <summary>
        /// The zoom command can always execute. getCoordinates runs synchronously up to the timer
        /// creation, so the timer already exists when the constructor returns.
        /// </summary>
        public DetailPositioningViewModel(MCC_RGL_Machines tmpMachine, MDL_Modelli modello)
        {
            this.ZoomCommand = new Command(
                execute: () =>
                {
                    this.ExecuteZoomCmd();
                },
                canExecute: () =>
                {
                    return true;
                });
            getCoordinates(tmpMachine, modello);
        } 
            
        async void getCoordinates(MCC_RGL_Machines tmpMachine, MDL_Modelli modello)
        {
            // The spinner stays on until refreshPosition finishes its first complete fetch.
            Loading = true;


            try
            {
                Loading = true;
                this.machine = tmpMachine;
                this.model = modello;
                // A due time of 0 fires the first refresh at once, then every 10000 ms, each run on
                // the main thread, as it raises bound properties and alerts; the timer is kept in a
                // field and stopped by the page while it is not shown.
                timer = new Timer((x) =>
                {
                    Device.BeginInvokeOnMainThread(() => this.refreshPosition());


                }, "Running", 0, 10000);
            }
            catch (NullReferenceException e)
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("machineNeverConnected"), LOC_Localizations.getLabel("OK"));
                Loading = false;
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), "Error.:" + e.Message, LOC_Localizations.getLabel("OK"));
            }
        }
        async void refreshPosition()
        {
            // With no MCC_Numero_Serie_MS every tick does nothing, so Loading keeps the true set
            // by getCoordinates.
            if (machine.MCC_Numero_Serie_MS != null)
            {
                // Holds the previous beacon id, with 0 meaning none yet, so the first beacon found
                // counts as a change.
                var tempBea = 0;
                if (bea == null)
                {
                    // The spinner is shown only while no beacon has been found yet.
                    Loading = true;
                }
                else
                    tempBea = bea.Bea.BEA_Id;
                // Without a site id no maps can be fetched, and the alert below repeats on every
                // tick.
                if (machine.MCC_CAN_Id != null)
                {
                    var listMaps = await API.Instance.getWorkspaceMaps((int)machine.MCC_CAN_Id);

                    var beacons = await API.Instance.getBeaconMaps(new List<int>() { machine.MCC_Id });

                    // A failed read (the API gives null) leaves the last position shown; the next
                    // tick tries again.
                    if (listMaps == null || beacons == null)
                    {
                        Loading = false;
                        return;
                    }

                    // Only the first beacon entry is used. An empty list gives null and leaves Map
                    // untouched.
                    bea = beacons.FirstOrDefault();

                    if (bea != null)
                    {
                        // If no map matches the beacon's map id, Map becomes null.
                        Map = listMaps.Where(x => x.CMA_Id == bea.Bea.BEA_CMA_Id).FirstOrDefault();
                    }

                    
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("machineNeverConnected"), LOC_Localizations.getLabel("OK"));
                }

                Loading = false;

                // For example, 5 before and 7 now resets zoom and resends AddPins even on the same
                // map. With no beacon, 0 compared with null is true, so this also runs on every
                // tick.
                if (tempBea != bea?.Bea?.BEA_Id)
                {
                    this.zoom = false;
                    MessagingCenter.Send(this, "AddPins");
                }
            }
        }
    }
}
