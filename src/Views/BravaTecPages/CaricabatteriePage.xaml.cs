/*
 * Shows a machine's battery-charger recharge log and lets non-commercial users delete it. The
 * constructor fills the localized labels, sets up the list and wires the back and delete taps,
 * then starts loading. getCaricaBatterie fetches the log, localizes the outcome text, scales the
 * amp-hours, sorts the rows newest first and binds them with the two counters. deleteLogCariche
 * asks the API to delete the log and empties the list on success. Both calls take the serial
 * stored in numeroDiSerieMicroSystem, converted to an integer each time.
 */
using Zennelix.Converter;
using Zennelix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaricabatteriePage : GenericPage
    {
       /// <summary>
       /// Holds the machine's microsystem serial as text. Both the load and the delete run it
       /// through Convert.ToInt32, so it has to stay numeric.
       /// </summary>
       public string numeroDiSerieMicroSystem = string.Empty;

        public CaricabatteriePage(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            InitializeComponent();
            dataInizioLabel.Text = LOC_Localizations.getLabel("dataInizioLabel");
            ahLabel.Text = "Ah";
            durataLabel.Text = LOC_Localizations.getLabel("durataLabel");
            esitoLabel.Text = LOC_Localizations.getLabel("esitoLabel");

            //recupero seriale
            this.numeroDiSerieMicroSystem = machine.MCC_Numero_Serie_MS.ToString();
            serialMatricolaName.Text = machine.NumeroSerieAlias;
            modelName.Text = modello.Alias;

            backToText.Text = LOC_Localizations.getLabel("impostazioniLabel");
            titlePage.Text = LOC_Localizations.getLabel("caricabatteriaLabel");
            cancellaLogLabelButton.Text = LOC_Localizations.getLabel("cancellaLabel");
            ricaricheComplete.Text = LOC_Localizations.getLabel("ricaricheComplete");
            ricaricheTotali.Text = LOC_Localizations.getLabel("ricaricheTotali");

            listView.IsVisible = true;
            listView.IsPullToRefreshEnabled = false;
            listView.SeparatorVisibility = SeparatorVisibility.None;
            listView.SeparatorColor = Color.Black;
            //Event BackPageTap
            backArrow.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // If this page was pushed modally, popping it returns to the caller. Otherwise
                    // the app root is replaced with the menu page for the same machine and model.
                    if (Navigation.ModalStack.Count> 0)
                    {
                        Navigation.PopModalAsync();
                        return;
                    }
                    Application.Current.MainPage = new MenuMainBravaTec(machine, modello, "Detail");
                }),
                NumberOfTapsRequired = 1
            });
            // When App.IsCommercial is true, the delete button and its backing view are hidden and
            // the button is also disabled, so the tap handler below cannot fire.
            cancellaLogLabelButton.IsVisible = !App.IsCommercial;
            cancellaLogLabelButton.IsEnabled = !App.IsCommercial;
            cancellaLogLabelButtonBack.IsVisible = !App.IsCommercial;

            //Event cancella log caricabatterie
            cancellaLogLabelButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    var resultAlert = await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("vuoiCancellareLogCariche"), LOC_Localizations.getLabel("Si"), LOC_Localizations.getLabel("No"));

                    // The delete runs only if the user picks the "Si" button; "No" closes the
                    // alert with no other effect.
                    if (resultAlert)
                    {
                        await this.deleteLogCariche();
                    }
                }),
                NumberOfTapsRequired = 1
            });
            //fine evento
            this.getCaricaBatterie(Convert.ToInt32(numeroDiSerieMicroSystem));
        }

        public async System.Threading.Tasks.Task deleteLogCariche()
        {
            // A refused request, a network error or a serial that is not numeric is shown in an
            // alert, and the log is left as it is.
            try
            {
                // A false result means the server refused, so the error alert is shown and the
                // list keeps its rows.
                if (!await API.Instance.DeleteBatteryRecharges(Convert.ToInt32(numeroDiSerieMicroSystem)))
                {
                    await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK"));
                    return;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("erroreDiRete") + " " + ex.Message, LOC_Localizations.getLabel("OK"));
                return;
            }

            await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("logCancellatoCorrettamente"), LOC_Localizations.getLabel("OK"));

            // This clears the rows on screen without fetching again; the two counter labels keep
            // their old values until the page is reloaded.
            listView.ItemsSource = null;
        }
        /// <summary>
        /// The constructor starts this without awaiting it. The loading indicator stays visible
        /// during the fetch and is hidden after the try/catch, on both the success path and the
        /// error path.
        /// </summary>
        public async void getCaricaBatterie(int numeroMatricolaMS)
        {
            loading.IsVisible = true;

            try
            {
                caricaBatterieView objCaricaBatterie = await API.Instance.GetBatteryRecharges(numeroMatricolaMS);

                // A null grid is replaced with an empty list so the loop and the sort below still
                // run; the page then shows no rows.
                if (objCaricaBatterie.batteriaGrid == null)
                {
                    objCaricaBatterie.batteriaGrid = new List<caricaBatteriaTableObject>();
                }

                // Each row also has ampereOra parsed and divided by 100 using the current culture,
                // e.g. "1234" becomes "12.34".
                for (var i = 0; i < objCaricaBatterie.batteriaGrid.Count; i++)
                {
                    // Only these two exact outcome strings are replaced with localized labels; any
                    // other value is shown as received.
                    if (objCaricaBatterie.batteriaGrid[i].esito == "Carica parziale")
                    {
                        objCaricaBatterie.batteriaGrid[i].esito = LOC_Localizations.getLabel("CaricaParziale");
                    }

                    if (objCaricaBatterie.batteriaGrid[i].esito == "Carica completa")
                    {
                        objCaricaBatterie.batteriaGrid[i].esito = LOC_Localizations.getLabel("CaricaCompleta");
                    }

                    //questa modifica è fatta in questo modo in quanto sul web questi numeri vengono restituiti interi diviso per 100
                    objCaricaBatterie.batteriaGrid[i].ampereOra = (Convert.ToDouble(objCaricaBatterie.batteriaGrid[i].ampereOra) / 100).ToString();
                }

                //effettuare l'ordering
                objCaricaBatterie.batteriaGrid = objCaricaBatterie.batteriaGrid.OrderBy(x => x.date).ToList();
                // Sorting by date ascending and then reversing leaves the newest row first; rows
                // with equal dates come out in the reverse of their received order.
                objCaricaBatterie.batteriaGrid.Reverse();

                listView.ItemsSource = objCaricaBatterie.batteriaGrid;
                // The counters come from the totals in the response, not from counting the grid
                // rows.
                ricaricheTotNumber.Text = objCaricaBatterie.ricaricheTotali.ToString();
                ricaricheCompleteNumber.Text = objCaricaBatterie.ricaricheComplete.ToString();



            }
            catch (Exception ex)
            {
                await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("erroreDiRete") + " " + ex.Message, LOC_Localizations.getLabel("OK"));
            }
            loading.IsVisible = false;
        }
    }

}
