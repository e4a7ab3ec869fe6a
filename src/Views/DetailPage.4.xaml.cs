using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Zennelix.Services;
using Plugin.FirebasePushNotification;
using Zennelix.Utility;
using Zennelix.Entities;
using Zennelix.Data;
using Zennelix.ViewModel;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : GenericPage
    {

        #region Bottone dati Ultimo Intervento (popup della diagnostica)

        /// <summary>
        /// Wired to the Clicked event of bottoneTextDatiUltimoIntervento in the XAML, so renaming
        /// it or changing its signature breaks the page.
        /// </summary>
        void clickDatiUltimoIntervento(System.Object sender, System.EventArgs e)
        {
            Button button = (Button)sender;
            Diagnos diagnos = diagnosticaUltimoIntervento;
            // diagnosticaUltimoIntervento must be set before a click, or reading its fields throws
            // NullReferenceException.
            DiagnosticaVM diagnosticaPageModal = new DiagnosticaVM(matricola, diagnos.idTipoDiagnostica, false, diagnosticaList, diagnos.dataOraRet);
        }
        #endregion

    }
}
