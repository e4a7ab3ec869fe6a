/*
 * Shows the list bound to a new CantieriPageViewModel. Tapping an item swaps the app's main page
 * for a fleet page built from that item's Cantiere, and the lenteFinder control opens a FinderPage
 * for "Cantiere".
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Zennelix.ViewModels;
using System.Threading;

namespace Zennelix.Views
{
    public partial class CantieriPage : ContentPage
    {
        public CantieriPage()
        {
            CancellationTokenSource token = new CancellationTokenSource();
            CancellationToken cancellationToken = token.Token;
            
            InitializeComponent();

            BindingContext = new CantieriPageViewModel();

            // A single tap replaces the whole main page instead of pushing onto the navigation
            // stack, so there is no back navigation to this page.
            lenteFinder.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Application.Current.MainPage = new FinderPage("Cantiere");
                }),
                NumberOfTapsRequired = 1
            });
        }


        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        { CantiereViewModel selected = (CantiereViewModel)e.Item;
            // Iterates a ToList snapshot so that each RemovePage call does not change the sequence
            // being enumerated.
            foreach (Page page in Navigation.NavigationStack.ToList())
            {
                Navigation.RemovePage(page);
            }
            // Sets the shared DataFile selection to FLOTTA before the fleet page is created.
            DataFile.Instance.selTaps = Constants.TapsSelected.FLOTTA;
            // IsCommercial chooses FlottaPage or FlottaPageTech; both receive the tapped item's
            // Cantiere.
            if (App.IsCommercial)
                Application.Current.MainPage = new FlottaPage(selected.Cantiere);
            else
                Application.Current.MainPage = new Zennelix.Views.BravaTecPages.FlottaPageTech(selected.Cantiere);

        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full garbage collection every time the page disappears.
            GC.Collect();
        }

        private void lenteFinder_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new FinderPage("Cantiere");
        }
    }
}
