/*
 * Content view that loads its compiled XAML layout and creates its own view model.
 */
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownCommandBar : ContentView
    {
        public DownCommandBar()
        {
            InitializeComponent();
            // Each instance binds to a new view model instead of inheriting its parent's binding
            // context.
            BindingContext = new DownCommandBarViewModel();
        }
    }
}
