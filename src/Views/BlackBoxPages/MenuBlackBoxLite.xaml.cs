/*
 * Page that loads its XAML layout, binds it to a MenuBlackBoxLiteViewModel built from
 * BBoxMatricola and nameDevice, and passes page disappearance and switch toggles on to that view
 * model.
 */
using System;
using Zennelix.ViewModels;
using Zennelix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BlackBoxPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuBlackBoxLite : GenericPage
    {
        MenuBlackBoxLiteViewModel vm;

        public MenuBlackBoxLite(int BBoxMatricola, int? nameDevice = null)
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                throw e;
            }
            vm = new MenuBlackBoxLiteViewModel(BBoxMatricola, nameDevice);
            BindingContext = vm;
        }

        protected override void OnDisappearing()
        {
            vm.disappear();
            GC.Collect();
            base.OnDisappearing();
        }

        /// <summary>
        /// Any toggle, on or off, runs the same view model command, and the new state in e is not
        /// read here.
        /// </summary>
        private void Handle_Toggled(object sender, ToggledEventArgs e)
        {
            vm.ExecuteSwitchRFIDCmd();
        }
    }
}
