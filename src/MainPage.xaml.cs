/*
 * Xamarin.Forms page code-behind whose constructor only loads the layout declared in XAML.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Zennelix
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
