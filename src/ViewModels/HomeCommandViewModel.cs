using System.Windows.Input;
using Xamarin.Forms;
using Zennelix.Views;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// The top bar's home: closes every modal page and shows the main menu.
    /// </summary>
    public class HomeCommandViewModel : GenericViewModel
    {
        public ICommand HomeCommand { get; protected set; }

        public HomeCommandViewModel()
        {
            HomeCommand = new Command(async () =>
            {
                while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
                Application.Current.MainPage = new MainMenu();
            });
        }
    }
}
