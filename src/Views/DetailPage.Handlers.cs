/*
 * Event handlers of the detail page: previous and next step through the statistics carousel,
 * wrapping at both ends, and the last-intervention button opens its page only once SetData has
 * hidden the loading view.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Zennelix.Models;

namespace Zennelix.Views
{
    public partial class DetailPage : GenericPage
    {
        /// <summary>
        /// Waits 2 ms, then returns a colour whose red, green and blue are each drawn by rand from
        /// 0 to 255.
        /// </summary>
        public async Task<Color> GetRandomColour(Random rand)
        {
            await Task.Delay(2);
            return Color.FromRgb(rand.Next(256), rand.Next(256), rand.Next(256));
        }
        void clickmeNext(object sender, System.EventArgs e)
        {
            // Past the last card, next goes back to the first: with 5 cards, position 4 becomes 0.
            if (carouselView.Position < myCarousel.Count - 1)
                carouselView.Position += 1;
            else
                carouselView.Position = 0;
        }
        void clickmePrev(object sender, System.EventArgs e)
        {
            // Before the first card, previous goes to the last: position 0 becomes Count - 1.
            if (carouselView.Position > 0)
                carouselView.Position -= 1;
            else
                carouselView.Position = myCarousel.Count - 1;
        }
        async void clickDatiUltimoIntervento(object sender, System.EventArgs e)
        {
            // While loading is visible SetData has not finished, so surface, prossimaManutenzione
            // and kWTotali may not be set yet.
            if(loading.IsVisible)
            {
                await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("attendiSincronizzazione"), LOC_Localizations.getLabel("OK"));
            }
            else
            {
                await Navigation.PushModalAsync(new DetailPageUltimoIntervento(SerialNumberZennelix, surface, prossimaManutenzione, kWTotali, modello));
            }
            
        }
        protected override void OnDisappearing()
        {

            System.GC.Collect(); // Garbage Collector
            base.OnDisappearing();
        }
        private void carouselView_PositionSelected(object sender, SelectedPositionChangedEventArgs e)
        {
            var pos = (int) e.SelectedPosition;
        }
    }
}
