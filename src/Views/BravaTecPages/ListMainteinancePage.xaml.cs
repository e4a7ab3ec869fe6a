/*
 * Shows a page of maintenance records for one machine and model, backed by a view model built with
 * the shared API instance; tapping a record opens its detail page modally.
 */
using Zennelix.Models;
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListMainteinancePage : ContentPage
    {
        /// <summary>
        /// Kept so the tap handler can pass them on to the detail page.
        /// </summary>
        MCC_RGL_Machines _machine;
        MDL_Modelli _modello;
        public ListMainteinancePage(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            _machine = machine;
            _modello = modello;

            this.BindingContext = new MainteinanceListViewModel(machine, modello, API.Instance);
            InitializeComponent();
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast throws if the list's items are not of this type.
            var mainteinanceTapped = (RIM_Registrazione_Intervento_Manutenzione) e.Item;
            await Navigation.PushModalAsync(new DetailMainteinancePage(mainteinanceTapped, _machine, _modello));
        }
    }
}
