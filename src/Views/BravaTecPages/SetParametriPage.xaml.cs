/*
 * A XAML-compiled page that passes its constructor arguments, including the optional sub-type,
 * into a new view model it binds to.
 */
using Zennelix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Zennelix.Models;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetParametriPage : GenericPage
    {

        public SetParametriPage(MCC_RGL_Machines machine, MDL_Modelli modello, int PMC_Tipo_Click, int? PMC_SUB_Tipo_Click, string label)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the bindings built from the XAML resolve against
            // this view model.
            BindingContext = new SetParametriPageViewModel(machine,modello,PMC_Tipo_Click,PMC_SUB_Tipo_Click,label);
        }
    }
}
