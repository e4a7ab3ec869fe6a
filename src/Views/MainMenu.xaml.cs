/*
 * Main menu page that binds a MainMenuViewModel and, when that view model sends "ShowFrame", pops
 * the loading frame in with a bounce and shrinks it away five seconds later.
 */
using System;
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenu : GenericPage
    {

        
        string BlackBoxWIFISSID
        {
            get;set;
        }
        public MainMenu()
        {
            InitializeComponent();
            
            Unfocus();

            // Width minus 20 pairs with the left margin of 10 set in ShowFrame.
            frameLoading.WidthRequest = Application.Current.MainPage.Width - 20;
            GC.Collect();
            MessagingCenter.Subscribe<MainMenuViewModel>(this, "ShowFrame", sender =>
            {
                ShowFrame();
            });

            BindingContext = new MainMenuViewModel();
            

        }
       
       

       


        protected async void ShowFrame()
        {
            frameLoading.IsVisible = true;

            frameLoading.Margin = new Thickness(10, 90, 0, 0);

            // Overshoots to 1.15, then settles at 1.0, which also restores full size after an
            // earlier shrink to 0.
            await frameLoading.ScaleTo(1.15, 250, Easing.BounceOut);
            await frameLoading.ScaleTo(1.00, 250, Easing.CubicIn);

            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                frameLoading.ScaleTo(0, 550, Easing.SinOut);
                // Returning false stops the timer after this single run.
                return false;
            });
        }

    }
}
