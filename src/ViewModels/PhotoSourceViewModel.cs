/*
 * Holds one photo path for binding and a command that opens it in PhotoPage as a modal page. The
 * path is set by the constructor, and the setter raises PropertyChanged when it changes. The
 * optional MainteinanceViewModel is handed to PhotoPage together with this instance.
 */
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Zennelix.ViewModels
{
    public class PhotoSourceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Writing the public field directly skips the change notification; only the PhotoSource
        /// setter raises it.
        /// </summary>
        public string photoSource;
        public string PhotoSource
        {
            get { return photoSource; } 
            set
            {
                if (photoSource != value)
                {
                    photoSource = value;
                    OnPropertyChanged("PhotoSource");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // HELPER DEFAULT PROPERTY CHANGE
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        MainteinanceViewModel mVM;

        /// <summary>
        /// A photo of a stored intervention: PhotoPage shows it without the delete button.
        /// </summary>
        public PhotoSourceViewModel(string photoPath) : this(photoPath, null) { }

        /// <summary>
        /// _mVM may be null, as the one-argument constructor passes it.
        /// </summary>
        public PhotoSourceViewModel(string photoPath, MainteinanceViewModel _mVM)
        {
            PhotoSource = photoPath;
            mVM = _mVM;
            DetailPhoto = new Command(
               execute: () => {
                   ExecuteDetailPhotoCmd();
               },
               canExecute: () => {
                   return CanExecuteDetailPhotoCmd(); // Code to determine if this command can execute                
               }
           );

        }

        public ICommand DetailPhoto { get; protected set; }

        /// <summary>
        /// Always true, so the command can run at any time.
        /// </summary>
        protected bool CanExecuteDetailPhotoCmd()
        {
            return true;
        }

        /// <summary>
        /// Each run pushes a new PhotoPage, so two quick runs open two modal pages.
        /// </summary>
        protected async void ExecuteDetailPhotoCmd()
        {
            var modal = new Zennelix.Views.BravaTecPages.PhotoPage(this,mVM);
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(modal);
        }

    }
}
