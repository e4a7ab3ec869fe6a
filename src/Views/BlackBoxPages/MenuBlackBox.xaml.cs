using System;
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BlackBoxPages
{
    /// <summary>
    /// Menu of a full board: the lite entries plus Wi-Fi, SIM, debug and the connection state.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuBlackBox : GenericPage
    {
        MenuBlackBoxViewModel vm;

        public MenuBlackBox(int BBoxMatricola, int? nameDevice = null)
        {
            InitializeComponent();
            vm = new MenuBlackBoxViewModel(BBoxMatricola, nameDevice);
            BindingContext = vm;
        }

        protected override void OnDisappearing()
        {
            // Stops the connection-state polling; returning from a sub-page restarts it
            // through "StartTimerSIM".
            vm.disappear();
            GC.Collect();
            base.OnDisappearing();
        }

        private void Handle_Toggled(object sender, ToggledEventArgs e)
        {
            vm.ExecuteSwitchRFIDCmd();
        }
    }
}
