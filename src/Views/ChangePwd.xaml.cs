/*
 * Loads the page's compiled XAML layout and binds it to a newly created ChangePwdViewModel.
 */
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePwd : ContentPage
    {
        public ChangePwd()
        {
            InitializeComponent();
            // Each page instance creates its own view model, so no state is shared between pages.
            BindingContext = new ChangePwdViewModel();
        }
    }
}
