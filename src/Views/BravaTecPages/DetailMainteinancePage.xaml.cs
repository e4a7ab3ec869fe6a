/*
 * Shows the details of a maintenance intervention: the page loads its compiled XAML layout, then
 * binds it to a view model built from the intervention record, machine and model.
 */
namespace Zennelix.Views.BravaTecPages {
 using Xamarin.Forms.Xaml;
 using Xamarin.Forms;
    
    
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class DetailMainteinancePage : ContentPage {
        
        public DetailMainteinancePage(Zennelix.Models.RIM_Registrazione_Intervento_Manutenzione rim, Zennelix.Models.MCC_RGL_Machines machine, Zennelix.Models.MDL_Modelli modello) {
            this.InitializeComponent();
            // All three constructor arguments go to the view model unchanged, and the page keeps
            // no reference to them.
            this.BindingContext = new Zennelix.ViewModels.DetailMainteinanceViewModel(rim, machine ,modello);
        }
    }
}
