/*
 * Shows an account page whose bindings come from an AccountViewModel built from the user, the
 * login flag and the shared API instance.
 */
using System;
using Zennelix.Models;
using Zennelix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountPage : ContentPage
    {
        public AccountPage(AUS_Users user, bool logIn)
        {
            InitializeComponent();
            // Outside login, the Header and Footer heights are set to zero.
            if(!logIn){
                Header.Height = 0;
                Footer.Height = 0;
            }
            BindingContext = new AccountViewModel(user, logIn, API.Instance);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a garbage collection each time the page leaves view.
            GC.Collect();
        }
    }
}
