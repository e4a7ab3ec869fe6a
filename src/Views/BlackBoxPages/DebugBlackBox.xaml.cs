using System.Net.Http;
using Zennelix.Model;
using Zennelix.Model.ModelWEB;
using Zennelix.Model.ModelWEB_FM.ModelRemoteConfigurationsCSL;
using Zennelix.Repositories.RepositoriesFM;
using Zennelix.Services;
using Zennelix.Services.ServicesCSL;
using Zennelix.Services.ServicesFM;
using Zennelix.Services.ServicesFM.Bluetooth;
using Zennelix.Services.ServicesFM.SQLite;
using Zennelix.Services.ServicesFM.SQLite.SQLiteClasses;
using Zennelix.ViewModels.ViewModelsFM;
using Zennelix.Views.MainPages;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace Zennelix.Views.BlackBoxPages
{
    public partial class DebugBlackBox : GenericPage
    {
        #region Public Constructor
        /// <summary>
        /// Code-behind only builds the XAML; every value, colour and the back command come through
        /// bindings, so the page shows nothing until a binding context is set.
        /// </summary>
        public DebugBlackBox()
        {
            // Must run first: it builds the named elements.
            InitializeComponent();
        }
        #endregion
    }
}
