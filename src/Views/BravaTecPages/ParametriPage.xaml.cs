/*
 * Builds a page whose XAML controls bind to a ParametriPageViewModel created from the given
 * machine and model.
 */
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using Zennelix.Models;
using System.Security.Principal;
using Timer = System.Timers.Timer;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.Contracts;
using Zennelix.ViewModels;

namespace Zennelix.Views.BravaTecPages
{
    public partial class ParametriPage : GenericPage
    {
        public ParametriPage(MCC_RGL_Machines machine, MDL_Modelli modello )
        {
            // Set before InitializeComponent, so each XAML control inherits this view model as it
            // is added.
            BindingContext = new ParametriPageViewModel(machine, modello);
            InitializeComponent();

        }
    }
}
