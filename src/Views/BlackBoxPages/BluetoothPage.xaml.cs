/*
 * Builds a page whose XAML bindings resolve against a BluetoothPageViewModel made in the
 * constructor, and passes each tapped list item to that view model's select method.
 */
using Zennelix.BLEUtil;
using Zennelix.ViewModels;
using Zennelix.Views;
using Plugin.BLE;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BlackBoxPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BluetoothPage : GenericPage
    {
        private ObservableCollection<DeviceDiscovered> deviceList { get; set; } =
            new ObservableCollection<DeviceDiscovered>();

        private BluetoothPageViewModel vm;

        public BluetoothPage()
        {
            InitializeComponent();
            vm = new BluetoothPageViewModel();
            this.BindingContext = vm;
        }

        private async void DeviceListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Takes the device from the ListView's SelectedItem, not the event args, so the sender
            // must be a ListView of DeviceDiscovered items or the cast throws.
            var device = (DeviceDiscovered) ((ListView) sender).SelectedItem;
            vm.select(device);
        }
    }
}
