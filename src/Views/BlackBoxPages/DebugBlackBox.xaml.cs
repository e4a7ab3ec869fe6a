using System.Net.Http;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace Zennelix.Views.BlackBoxPages
{
    public partial class DebugBlackBox : GenericPage
    {
        #region Public Constructor
        /// <summary>
        /// Code-behind only builds the XAML and sets the DebugBlackBoxViewModel of the board's serial
        /// number; every value, colour and the back command come through bindings.
        /// </summary>
        public DebugBlackBox(int matricola, bool knownMachine = false)
        {
            // Must run first: it builds the named elements.
            InitializeComponent();
            BindingContext = new ViewModels.DebugBlackBoxViewModel(matricola, knownMachine);
        }
        #endregion
    }
}
