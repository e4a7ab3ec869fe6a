/*
 * Builds a compiled XAML page whose bindings read from a view model made from a machine, a model
 * and the calling page's name.
 */
using Zennelix.ViewModels;
using Zennelix.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuMainBravaTec : GenericPage
    {
        public MenuMainBravaTec(MCC_RGL_Machines machine, MDL_Modelli modello, string fromPage)
        {
            InitializeComponent();

            // The page passes its three arguments straight to the view model and keeps no copy of
            // them itself.
            BindingContext = new MenuMainTechViewModel(machine, modello, fromPage);

        }
    }
}
