using System.Windows.Input;
using Xamarin.Forms;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// One photo full size. A photo of an intervention being written can be deleted; one of a
    /// stored intervention (no maintenance view model) is view only.
    /// </summary>
    public class PhotoPageViewModel : GenericViewModel
    {
        private PhotoSourceViewModel photo;
        private MainteinanceViewModel mainteinanceVM;

        public string PhotoSource { get { return photo.PhotoSource; } }

        public bool Edit { get { return mainteinanceVM != null; } }
        public bool NoEdit { get { return mainteinanceVM == null; } }

        public PhotoPageViewModel(PhotoSourceViewModel psVM, MainteinanceViewModel mVM)
        {
            photo = psVM;
            mainteinanceVM = mVM;
            DeleteCommand = new Command(() => ExecuteDeleteCmd());
        }

        #region DeleteCommand
        public ICommand DeleteCommand { get; protected set; }
        protected void ExecuteDeleteCmd()
        {
            mainteinanceVM.DeletePhoto(photo);
            ExecuteBackCmd();
        }
        #endregion
    }
}
