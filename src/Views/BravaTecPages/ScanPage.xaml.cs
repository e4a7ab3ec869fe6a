/*
 * Page that builds a ScanViewModel from a maintenance view model as its binding context, and can
 * close itself off the modal stack.
 */
using Zennelix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPage : ContentPage
    {

        public ScanPage(MainteinanceViewModel mv)
        {
            InitializeComponent();

            BindingContext = new ScanViewModel(mv);
        }


        protected async void Back()
        {
            // Removes the topmost modal page, which is this page when it was shown modally.
            await Navigation.PopModalAsync();
        }

    }
}
