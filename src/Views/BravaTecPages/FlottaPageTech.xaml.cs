/*
 * Code-behind for a fleet page: each constructor funnels into initialize, which loads the XAML,
 * binds a FlottaViewModelTech built from the serial, alias, site and user id, and wires tap
 * handlers on two images. Leaving via the finder lens or a list tap first sends "StopTimer"
 * through MessagingCenter, so its subscribers can stop before navigation.
 */
using Zennelix.Models;
using Zennelix.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views.BravaTecPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlottaPageTech : ContentPage
    {
        public FlottaPageTech(CAN_Cantiere cantiere)
        {
            initialize(null, null, cantiere, 0);
        }

        public FlottaPageTech(string serial, string alias, CAN_Cantiere cantiere, int idUsr)
        {
            initialize(serial, alias, cantiere, idUsr);
        }

        public FlottaPageTech()
        {
            initialize(null, null, null, 0);
        }

        /// <summary>
        /// InitializeComponent must run first, because lenteFinder and positioningImage exist only
        /// once the XAML is loaded.
        /// </summary>
        private void initialize(string serial, string alias, CAN_Cantiere cantiere, int idUsr)
        {
            InitializeComponent();
            BindingContext = new FlottaViewModelTech(serial, alias, cantiere, idUsr);
            lenteFinder.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    MessagingCenter.Send<object>(this, "StopTimer");
                    // Replacing MainPage swaps the root page instead of pushing onto the current
                    // stack.
                    Application.Current.MainPage = new FinderPage("Flotta");
                }),
                NumberOfTapsRequired = 1
            });
            positioningImage.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The captured cantiere is null when the parameterless constructor was used.
                    Application.Current.MainPage.Navigation.PushModalAsync(new WorkspacePositioningPage(cantiere));
                }),
                NumberOfTapsRequired = 1
            });
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var macchina = e.Item as FlottaMachinesViewModel;

            // ToList takes a snapshot, so removing pages does not alter the sequence being
            // iterated.
            foreach (var page in Navigation.NavigationStack.ToList())
            {
                Navigation.RemovePage(page);
            }
            MessagingCenter.Send<object>(this, "StopTimer");
            // numeroDiSerie must convert to a 64-bit integer, otherwise Convert.ToInt64 throws.
            await Navigation.PushModalAsync(new DetailPage(Convert.ToInt64(macchina.numeroDiSerie)));
        }

        private void ListView_Refreshing(object sender, EventArgs e)
        {
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a garbage collection each time the page leaves the screen.
            GC.Collect();
        }

        /// <summary>
        /// Same action as the lens tap gesture wired in initialize.
        /// </summary>
        private void lenteFinder_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send<object>(this, "StopTimer");
            Application.Current.MainPage = new FinderPage("Flotta");
        }
    }
}
