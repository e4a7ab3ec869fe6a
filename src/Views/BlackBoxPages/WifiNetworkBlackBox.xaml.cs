/*
 * Xamarin.Forms page that builds its view model from a black-box serial number and lite flag,
 * binds the view to it, and notifies it when the page disappears.
 */
using System;
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BlackBoxPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WifiNetworkBlackBox : GenericPage
    {
        WifiNetworkBlackBoxViewModel vm;

        public WifiNetworkBlackBox(int BBoxSerialNumber, bool isLite =true)
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                throw e;
            }
            vm = new WifiNetworkBlackBoxViewModel(BBoxSerialNumber, isLite);
            BindingContext = vm;
        }
        protected override void OnDisappearing()
        {
            // The view model is told first, before the base page's own disappearing handling runs.
            vm.disappear();
            GC.Collect();
            base.OnDisappearing();
        }
    }  
}
