/*
 * Compiled XAML content view that loads its markup, then binds itself to a new
 * LogoutCommandViewModel.
 */
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogoutCommand : ContentView
    {
        public LogoutCommand()
        {
            InitializeComponent();

            // Each instance gets its own view model instead of inheriting its parent's binding
            // context.
            BindingContext = new LogoutCommandViewModel();

        }
    }
}
