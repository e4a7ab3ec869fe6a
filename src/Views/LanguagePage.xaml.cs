/*
 * Compiled-XAML page bound to its own new LanguagePageViewModel that forces a garbage collection
 * whenever it disappears.
 */
using Zennelix.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguagePage : GenericPage
    {
        public LanguagePage()
        {
            InitializeComponent();
            BindingContext = new LanguagePageViewModel();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Runs after the base handler, so its disappearing work finishes before the collection
            // starts.
            GC.Collect();
        }
    }
}
