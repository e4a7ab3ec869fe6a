/*
 * Collects a serial, a note and photos through commands. The serial is either typed or written
 * back by the scan page, which receives this view model. Both photo commands share one permission
 * check and the same addPhoto path. Saving first finds the machine in DataFile's cache and copies
 * each photo into the machine's folder. It then inserts the intervention and its image rows into
 * App.database, signals "StartTimerIntervention" and closes the page.
 */
using Zennelix.Interface;
using Zennelix.Models;
using Zennelix.Views.BravaTecPages;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// A new maintenance intervention: the machine's serial (typed or scanned), a note and photos.
    /// Saving stores it locally with RIM_Id null; App.uploadIntervention sends it.
    /// </summary>
    public class MainteinanceViewModel : GenericViewModel
    {
        #region Variabili classe
        private string serialNumber;
        /// <summary>
        /// Set by the constructor, by the user or by ScanViewModel after a successful scan.
        /// </summary>
        public string SerialNumber { get { return serialNumber; } set { if (serialNumber != value) { serialNumber = value; OnPropertyChanged("SerialNumber"); } } }

        private string note;
        public string Note { get { return note; } set { if (note != value) { note = value; OnPropertyChanged("Note"); } } }

        /// <summary>
        /// Changed in place by addPhoto and DeletePhoto. Those methods raise PhotosVisible
        /// themselves, because a count change does not notify that property.
        /// </summary>
        private ObservableCollection<PhotoSourceViewModel> photoList = new ObservableCollection<PhotoSourceViewModel>();
        public ObservableCollection<PhotoSourceViewModel> PhotoList { get { return photoList; } set { if (photoList != value) { photoList = value; OnPropertyChanged("PhotoList"); OnPropertyChanged("PhotosVisible"); } } }

        public bool PhotosVisible { get { return photoList.Count > 0; } }

        private bool loading;
        /// <summary>
        /// Saving is offered only while nothing is being loaded or saved.
        /// </summary>
        public bool Loading { get { return loading; } set { if (loading != value) { loading = value; OnPropertyChanged("Loading"); OnPropertyChanged("SaveCommandEnabled"); } } }

        public bool SaveCommandEnabled { get { return !loading; } }
        #endregion

        #region Costruttori
        public MainteinanceViewModel(string serialNumber)
        {
            SerialNumber = serialNumber;

            ScanCommand = new Command(() => ExecuteScanCmd());
            PickPhotoCommand = new Command(() => ExecutePickPhotoCmd());
            PhotoCommand = new Command(() => ExecutePhotoCmd());
            SaveCommand = new Command(() => ExecuteSaveCmd());
        }
        #endregion

        #region ScanCommand
        public ICommand ScanCommand { get; protected set; }
        protected void ExecuteScanCmd()
        {
            // The scan page gets this view model so it can write the serial back. The push is not
            // awaited.
            Application.Current.MainPage.Navigation.PushModalAsync(new ScanPage(this));
        }
        #endregion

        #region PickPhotoCommand
        public ICommand PickPhotoCommand { get; protected set; }
        protected async void ExecutePickPhotoCmd()
        {
            // Permission is checked before the media plugin is initialised; if it is denied,
            // nothing else happens.
            if (await checkPermission())
            {
                await CrossMedia.Current.Initialize();
                // An unsupported picker shows the PermissionDenied text and returns.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("PermissionDenied"), LOC_Localizations.getLabel("OK"));
                    return;
                }
                addPhoto(await CrossMedia.Current.PickPhotoAsync());
            }
        }
        #endregion

        #region PhotoCommand
        public ICommand PhotoCommand { get; protected set; }
        protected async void ExecutePhotoCmd()
        {
            if (await checkPermission())
            {
                await CrossMedia.Current.Initialize();
                // Needs both a camera and photo-taking support; otherwise it shows the same alert
                // as the picker.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("PermissionDenied"), LOC_Localizations.getLabel("OK"));
                    return;
                }
                addPhoto(await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()));
            }
        }
        #endregion

        /// <summary>
        /// Asks for the photos permission as DetailMainteinanceViewModel does.
        /// </summary>
        private async Task<bool> checkPermission()
        {
            // An already granted permission returns true without any prompt.
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>();
            if (status != PermissionStatus.Granted)
            {
                // The explanation appears before the request only when the platform asks for one.
                // Its text is formatted with App.Title.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Photos))
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), String.Format(LOC_Localizations.getLabel("AllowToAccessPhoto"), App.Title), LOC_Localizations.getLabel("OK"));
                }
                status = await CrossPermissions.Current.RequestPermissionAsync<PhotosPermission>();
            }
            // Any outcome other than Granted returns false, so the calling command does nothing.
            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// A cancelled pick or shot gives no file and adds nothing.
        /// </summary>
        private void addPhoto(MediaFile file)
        {
            if (file == null)
                return;
            // The item gets this view model so it can call DeletePhoto later.
            photoList.Add(new PhotoSourceViewModel(file.Path, this));
            OnPropertyChanged("PhotosVisible");
        }

        /// <summary>
        /// Called by PhotoPage to drop a photo from the intervention.
        /// </summary>
        public void DeletePhoto(PhotoSourceViewModel photo)
        {
            // Removing a photo that is not in the list does nothing.
            photoList.Remove(photo);
            OnPropertyChanged("PhotosVisible");
        }

        #region SaveCommand
        public ICommand SaveCommand { get; protected set; }
        protected async void ExecuteSaveCmd()
        {
            // A blank or whitespace-only serial is rejected before any lookup.
            if (String.IsNullOrWhiteSpace(SerialNumber))
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("compileAllFields"), LOC_Localizations.getLabel("OK"));
                return;
            }
            // The serial is the ZENNELIX serial or its alias, as printed on the machine.
            MCC_RGL_Machines machine = DataFile.Instance.machinesLists.Where(x => x.MCC_Numero_Serie_ZENNELIX.ToString() == SerialNumber.Trim() || x.MCC_Numero_Serie_ZENNELIX_Alias == SerialNumber.Trim()).FirstOrDefault();
            // Without a matching cached machine, nothing is saved.
            if (machine == null)
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("noMachineFounded"), LOC_Localizations.getLabel("OK"));
                return;
            }

            // Disables saving until the record is stored.
            Loading = true;
            // The photos are copied under the machine's folder first, so the record and its photo
            // rows are stored together and an upload pass never finds the record without them.
            IFileManager fileManager = DependencyService.Get<IFileManager>();
            List<RII_RIM_Image> immagini = new List<RII_RIM_Image>();
            for (int i = 0; i < photoList.Count; i++)
            {
                // The name is a timestamp to the second, an underscore, the index and the original
                // extension, for example "<timestamp>_2.jpg". The index keeps names distinct when
                // photos share the same second.
                string nome = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + i + Path.GetExtension(photoList[i].PhotoSource);
                // RII_Path is whatever SaveImage returns for the copy. RIA_Order keeps the
                // on-screen order of the photos.
                immagini.Add(new RII_RIM_Image
                {
                    RII_Path = fileManager.SaveImage(machine.MCC_Numero_Serie_ZENNELIX.ToString(), nome, fileManager.getByteImage(photoList[i].PhotoSource)),
                    RIA_Name = nome,
                    RIA_Order = i,
                    RII_DtUpdate = DateTime.UtcNow
                });
            }

            // RIM_Id null marks the record as not yet on the server.
            RIM_Registrazione_Intervento_Manutenzione rim = new RIM_Registrazione_Intervento_Manutenzione
            {
                RIM_Id = null,
                RIM_MCC_Id = machine.MCC_Id,
                // Uploaded with isUTC=true.
                RIM_DateTime = DateTime.UtcNow,
                RIM_Nome_Tecnico = DataFile.Instance.userLogged.AUS_Name + " " + DataFile.Instance.userLogged.AUS_Surname,
                RIM_AUS_Id = DataFile.Instance.userLogged.AUS_Id,
                RIM_Note = Note
            };
            // rim.RIM_Local is read right after this insert, so the insert must come before the
            // images are linked.
            App.database.Insert(rim);
            // Photos are linked by the local key, as App.uploadIntervention reads them.
            immagini.ForEach(x => x.RII_RIM_Id_Local = rim.RIM_Local);
            App.database.InsertAll(immagini);
            // Reset before the page closes.
            Loading = false;

            // The upload pass runs at once instead of at the next tick.
            MessagingCenter.Send<Object>(this, "StartTimerIntervention");
            // Pops the modal maintenance page through the base back command.
            ExecuteBackCmd();
        }
        #endregion
    }
}
