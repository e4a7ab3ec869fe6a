/*
 * Shows a machine's last intervention maps together with its serial alias and model alias. The
 * constructor starts getCoordinates without awaiting it. That method sets the labels and loads the
 * maps from the server when the machine has an MS serial number. It turns Loading off on every
 * path, and errors become alerts instead of propagating.
 */
using Zennelix.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Zennelix.ViewModels
{
    public class DetailPositioningUltimoIntViewModel : GenericViewModel
    {
        private bool loading;
        public bool Loading
        {
            get
            {
                return loading;
            }
            set
            {
                if (loading != value)
                {
                    loading = value;
                    OnPropertyChanged(nameof(Loading));
                }
            }
        }


        private string numeroMatricola;
        public string NumeroMatricola
        {
            get { return numeroMatricola; }
            set
            {
                if (numeroMatricola != value)
                {
                    numeroMatricola = value;
                    OnPropertyChanged(nameof(NumeroMatricola));
                }
            }
        }

        private string modelName;
        public string ModelName
        {
            get { return modelName; }
            set
            {
                if (modelName != value)
                {
                    modelName = value;
                    OnPropertyChanged(nameof(ModelName));
                }
            }
        }

        private string modelAlias;
        public string ModelAlias
        {
            get { return modelAlias; }
            set
            {
                if (modelAlias != value)
                {
                    modelAlias = value;
                    OnPropertyChanged(nameof(ModelAlias));
                }
            }
        }

        List<MAP_Workspace> listMaps = new List<MAP_Workspace>();
        /// <summary>
        /// Builds a new collection from listMaps on every read, empty when listMaps is null or has
        /// no items; bound views see new data only when ListaMaps is raised after a load.
        /// </summary>
        public ObservableCollection<MAP_Workspace> ListaMaps
        {
            get
            {
                if (listMaps != null && listMaps.Count > 0)
                    return new ObservableCollection<MAP_Workspace>(listMaps);
                else
                    return new ObservableCollection<MAP_Workspace>();
            }
        }

        public DetailPositioningUltimoIntViewModel(MCC_RGL_Machines tmpMachine, MDL_Modelli modello)
        {
            getCoordinates(tmpMachine, modello);
        }

        private async void getCoordinates(MCC_RGL_Machines tmpMachine, MDL_Modelli modello)
        {
            try
            {
                Loading = true;
                NumeroMatricola = tmpMachine.NumeroSerieAlias;
                ModelName = modello.Alias;

                // A machine without MCC_Numero_Serie_MS gets no request and keeps the empty map
                // list.
                if(tmpMachine.MCC_Numero_Serie_MS != null)
                {
                    // The result replaces listMaps. ListaMaps has no setter, so its change is
                    // raised by hand on the next line.
                    listMaps = await API.Instance.getLastIntMaps(tmpMachine.MCC_Id, 400, 400);
                    OnPropertyChanged(nameof(ListaMaps));
                }
                Loading = false;
            }
            catch(NullReferenceException ex)
            {
                // A NullReferenceException anywhere above, such as from a null machine or model,
                // is reported as a machine that never connected.
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("machineNeverConnected"), LOC_Localizations.getLabel("OK"));
                Loading = false;
            }
            catch (Exception ex)
            {
                // Any other error shows its message text in the alert.
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), "Error.:" + ex.Message, LOC_Localizations.getLabel("OK")); ;
                Loading = false;
            }
        }
    }
}
