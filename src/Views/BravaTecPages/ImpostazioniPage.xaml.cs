/*
 * Shows a settings screen for one machine: the constructor fills the header with the machine's
 * serial alias and the model alias, sets the section labels from localized strings, and attaches
 * tap commands to the tiles. The back arrow and the parameters tile navigate using the machine and
 * model passed in.
 */
using Zennelix.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImpostazioniPage : GenericPage
    {

        public ImpostazioniPage(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            // This must run before the assignments below, because the named labels and grids are
            // created by it.
            InitializeComponent();

            serialMatricolaName.Text = machine.NumeroSerieAlias;
            modelName.Text = modello.Alias;

            telemetriaLabel.Text = LOC_Localizations.getLabel("telemetriaLabel");
            parametriLabel.Text = LOC_Localizations.getLabel("parametriLabel");
            caricaBatteria.Text = LOC_Localizations.getLabel("caricabatteriaLabel");
            titlePage.Text = LOC_Localizations.getLabel("impostazioniLabel");
            backToText.Text = LOC_Localizations.getLabel("tornaAiDatiLocali");

            //Comandi
            backArrow.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // This pushes the detail page modally, with animation, on top of this page,
                    // keyed by the machine's serial number.
                    await Navigation.PushModalAsync(new DetailPage(machine.MCC_Numero_Serie_ZENNELIX), true);
                }),
                NumberOfTapsRequired = 1,
            });
            
            parametriGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Replacing MainPage drops the current page stack, including this page, so it
                    // replaces the screen rather than stacking on it.
                    Application.Current.MainPage = new ParametriPage(machine, modello);
                }),
                NumberOfTapsRequired = 1,
            });

            telemetriaGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    return;
                }),
                NumberOfTapsRequired = 1,
            });

            caricabatteriaGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    return;
                }),
                NumberOfTapsRequired = 1,
            });

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // This forces a full garbage collection every time the page leaves the screen, after
            // the base handler has run.
            GC.Collect();

        }
    }
}
