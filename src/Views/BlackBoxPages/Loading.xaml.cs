/*
 * Loading page whose label shows a localized message followed by an ellipsis.
 */
using Zennelix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BlackBoxPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loading : GenericPage
    {
        public Loading()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates comunicoLabel from the XAML.
            comunicoLabel.Text = LOC_Localizations.getLabel("stoComunicando") + "...";
        }
    }
}
