/*
 * Adds a confirmed logout on top of the base view model. Pages and view models that subscribe to
 * "Logout" are notified before any navigation changes.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Zennelix.Models;
using Zennelix.Views;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// The top bar's logout: after a confirmation it announces "Logout", closes every modal page
    /// and shows the login page.
    /// </summary>
    public class LogoutCommandViewModel : GenericViewModel
    {
        public ICommand LogoutCommand { get; protected set; }

        public LogoutCommandViewModel()
        {
            LogoutCommand = new Command(() => ExecuteLogoutCmd());
        }

        #region LogoutCommand

        /// <summary>
        /// The whole flow runs only if the user confirms the alert; otherwise nothing changes.
        /// </summary>
        protected virtual async void ExecuteLogoutCmd()
        {
            if (await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("sicuroDiVolerUscireString"), LOC_Localizations.getLabel("Si"), LOC_Localizations.getLabel("No")))
            {
                MessagingCenter.Send<LogoutCommandViewModel>(this, "Logout");
                // Pops one page at a time, without animation, awaiting each pop until the modal
                // stack is empty.
                while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
                // Replaced last, after the modal stack is empty, so no modal page stays above the
                // login page.
                Application.Current.MainPage = new LoginUser();
            }
        }

        #endregion
    }
}
