/*
 * A XAML page whose bindings run against a view model built from the two view models passed in.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Zennelix.ViewModels;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoPage : ContentPage
    {
        public PhotoPage(PhotoSourceViewModel psVM, MainteinanceViewModel mVM)
        {
            // Set before InitializeComponent, so the XAML bindings find this context when they
            // load.
            BindingContext = new PhotoPageViewModel(psVM, mVM);

            InitializeComponent();
        }
    }
}
