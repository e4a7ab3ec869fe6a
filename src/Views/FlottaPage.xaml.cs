/*
 * Code-behind for a page whose three constructors all funnel into initialize, which builds the
 * XAML view, binds a FlottaViewModelGroup and wires taps on two images. Tapping a list item clears
 * the navigation stack, sends "StopTimer" and opens DetailPage modally, passing the item's
 * NumeroSerie converted to a long. The finder button and the finder image both send "StopTimer"
 * and then replace MainPage with a FinderPage.
 */
using Zennelix.Models;
using Zennelix.ViewModels;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlottaPage : ContentPage
    {
        public FlottaPage(CAN_Cantiere cantiere)
        {
            // Passes no serial, alias or user, and uses 0 as the user id.
            initialize(null, null, cantiere, 0);
        }

        public FlottaPage(string serial, string alias,CAN_Cantiere cantiere, int idUsr)
        {
            initialize(serial, alias, cantiere, idUsr);
        }

        public FlottaPage()
        {
            initialize(null, null, null, 0);
        }

        private void initialize(string serial,string alias, CAN_Cantiere cantiere, int idUsr)
        {
            // Must run first, because lenteFinder and positioningImage only exist after the XAML
            // is loaded.
            InitializeComponent();
            BindingContext = new FlottaViewModelGroup(serial, alias, cantiere, idUsr);

            lenteFinder.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Stops the cyclic timer, as the click handler does, then replaces the whole
                    // MainPage instead of pushing, so this page is not kept underneath the finder.
                    MessagingCenter.Send<object>(this, "StopTimer");
                    Application.Current.MainPage = new FinderPage("Flotta");
                }),
                NumberOfTapsRequired = 1
            });

            positioningImage.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The lambda captures the constructor's cantiere, so this page gets the same
                    // object the view model received, which is null for the parameterless
                    // constructor.
                    Application.Current.MainPage.Navigation.PushModalAsync(new WorkspacePositioningPage(cantiere));
                }),
                NumberOfTapsRequired = 1
            });
        }

        //chiamato ogni volta che vado avanti da una pagina all'altra 
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect();
        }

        async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            //interrompe il timer ciclico
            FlottaMachinesViewModel item = (FlottaMachinesViewModel)e.Item;
            // ToList copies the stack first, so removing pages does not alter the collection being
            // enumerated.
            foreach (Page p in Navigation.NavigationStack.ToList())
            {
                Navigation.RemovePage(p);
            }
            MessagingCenter.Send<object>(this, "StopTimer");
            //versione Modal 
            await Navigation.PushModalAsync(new DetailPage(Convert.ToInt64(item.NumeroSerie)), true);
        }

        /// <summary>
        /// Does the same as the tap gesture on lenteFinder set up in initialize.
        /// </summary>
        private void lenteFinder_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send<object>(this, "StopTimer");
            Application.Current.MainPage = new FinderPage("Flotta");
        }
    }
}
