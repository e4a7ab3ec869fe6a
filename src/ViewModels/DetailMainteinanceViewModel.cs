/*
 * Shows one maintenance record and its photos for a machine. The constructor copies the display
 * aliases from the machine and model and, when a record is given, starts downloadPhoto and keeps
 * its task. downloadPhoto first secures the photos permission, then fetches the record's photo
 * paths from the server and publishes them as PhotoList. Loading marks the fetch. PhotosVisible is
 * derived from the list count and is refreshed whenever PhotoList or Loading changes.
 */
using Zennelix.Models;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Zennelix.ViewModels
{
    public class DetailMainteinanceViewModel : GenericViewModel
    {
        /// <summary>
        /// Holds the download started by the constructor; it is not awaited there, so the page
        /// opens before the photos arrive.
        /// </summary>
        Task photoTask;

        MCC_RGL_Machines _machine;

        private RIM_Registrazione_Intervento_Manutenzione rim;
        public RIM_Registrazione_Intervento_Manutenzione Rim
        {
            get { return rim; }
            set
            {
                if (value != rim)
                {
                    rim = value;
                    OnPropertyChanged(nameof(Rim));
                }
            }
        }

        /// <summary>
        /// Index of the photo on show; reset to 0 after every download.
        /// </summary>
        public int position;
        public int Position
        {
            get
            {
                return position;
            }
            set
            {
                if(position != value)
                {
                    position = value;
                    OnPropertyChanged(nameof(Position));
                }
            }
        }


        private string numeroSerieAlias;
        public string NumeroSerieAlias
        {
            get { return numeroSerieAlias; }
            set
            {
                if (numeroSerieAlias != value)
                {
                    numeroSerieAlias = value;
                    OnPropertyChanged(nameof(NumeroSerieAlias));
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

        protected ObservableCollection<PhotoSourceViewModel> photoList = new ObservableCollection<PhotoSourceViewModel>();

        public ObservableCollection<PhotoSourceViewModel> PhotoList
        {
            get { return photoList; }
            set
            {
                if (photoList != value)
                {
                    photoList = value;
                    OnPropertyChanged(nameof(PhotoList));
                    OnPropertyChanged(nameof(PhotosVisible));
                }
            }
        }

        bool loading;
        public bool Loading
        {
            get
            {
                return loading;
            }
            set
            {
                if (value != loading)
                {
                    loading = value;
                    OnPropertyChanged(nameof(PhotosVisible));
                    OnPropertyChanged(nameof(Loading));
                }
            }
        }

        /// <summary>
        /// Has no field of its own, so the PhotoList and Loading setters raise its change to update
        /// the view.
        /// </summary>
        public bool PhotosVisible
        {
            get
            {
                return photoList.Count > 0;
            }
        }


        public DetailMainteinanceViewModel(RIM_Registrazione_Intervento_Manutenzione _rim, MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            _machine = machine;

            NumeroSerieAlias = machine.NumeroSerieAlias;
            ModelAlias = modello.Alias;

            Rim = _rim;

            if (rim != null)
            {
                // With a null record nothing is downloaded and the photo list stays empty.
                photoTask = downloadPhoto();
            }
        }

        public async Task downloadPhoto()
        {
            // When the permission is missing, a rationale alert comes first if the platform asks
            // for one, then the request is made and its result replaces status.
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>();
            if (status != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Photos))
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), String.Format(LOC_Localizations.getLabel("AllowToAccessPhoto"), App.Title), LOC_Localizations.getLabel("OK"));
                }

                status = await CrossPermissions.Current.RequestPermissionAsync<PhotosPermission>();
            }

            if (status == PermissionStatus.Granted)
            {
                await Plugin.Media.CrossMedia.Current.Initialize();
                // If picking photos is not supported, an alert is shown and nothing is loaded.
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("PermissionDenied"), LOC_Localizations.getLabel("OK"));
                    return;
                }
                else
                {
                    // The status is read again after the media plugin is initialized; loading
                    // starts only if it is still granted.
                    var permissionStorageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>();
                    if (permissionStorageStatus == PermissionStatus.Granted)
                    {
                        Loading = true;
                        ObservableCollection<PhotoSourceViewModel> photoListtemp = new ObservableCollection<PhotoSourceViewModel>();

                        // Photos are fetched only on a data connection. On any other connection
                        // type the list keeps its current content, and only Position and Loading
                        // are reset.
                        if (App.connectionType == Constants.ConnectionType.DATA_CONN)
                        {
                            // A failed request gives null: no photos, as the history list does.
                            foreach (var val in await API.Instance.GetListPhoto((int)rim.RIM_Id, _machine.MCC_Numero_Serie_ZENNELIX.ToString()) ?? new List<RII_RIM_Image>())
                            {
                                // One PhotoSourceViewModel is built per RII_RIM_Image, from its
                                // server path.
                                photoListtemp.Add(new PhotoSourceViewModel(val.RII_Path));
                            }

                            // The collection is replaced once it is filled, so bound views and
                            // PhotosVisible refresh in one change.
                            PhotoList = photoListtemp;

                        }
                        Position = 0;
                        Loading = false;
                    }
                }
            }
        }
    }
}
