/*
 * Fills the diagnostics page header for the machine whose serial number matches the given one,
 * then makes the back arrow return to that machine's menu behind a short loading screen.
 */
using Zennelix.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BlackBoxPages
{
    public partial class DiagnosticaBlackBox : GenericPage
    {
        public DiagnosticaBlackBox(int BBoxMatricola)
        {
            InitializeComponent();

            titlePage.Text = LOC_Localizations.getLabel("Diagnostica");

            // If no machine matches, the serial and model labels keep whatever the XAML set.
            var machine = DataFile.Instance.machinesLists.Where(x => x.MCC_Numero_Serie_MS == BBoxMatricola).FirstOrDefault();
            if (machine != null)
            {
                serialName.Text = machine.NumeroSerieAlias;

                try
                {
                    // When no model row matches, reading Alias on the null result throws, and the
                    // catch falls back to the machine's own model text.
                    modelName.Text = App.database.Table<MDL_Modelli>().Where(x => x.MDL_Id == machine.MCC_MDL_Id_Macchina).FirstOrDefault().Alias;
                }
                catch
                {
                    modelName.Text = machine.MCC_Modello;
                }
            }

            backArrow.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushModalAsync(new Loading());
                    await Task.Delay(750);
                    // The whole MainPage is replaced, not popped, so the modal loading page goes
                    // with it.
                    Application.Current.MainPage = new MenuBlackBox(BBoxMatricola);
                }),
                NumberOfTapsRequired = 1
            });
        }
    }
}
