/*
 * Handles the change-password form for the logged-in user. The save command checks, in order, that
 * all three fields are filled, that the current password matches the stored hash, that the new one
 * meets the strength rule and that both new entries agree. Only then does it call the server. Each
 * failed check shows its own localized alert and stops there. On success the stored hash and the
 * bearer token are replaced and the app returns to the account page, as the back command also
 * does.
 */
using System;
using Xamarin.Forms;
using System.Windows.Input;
using Zennelix.Models;
using Zennelix;
using Zennelix.Views;
using Zennelix.BlackBoxPages;
using Plugin.FirebasePushNotification;
using System.Text.RegularExpressions;

namespace Zennelix.ViewModels
{
    public class ChangePwdViewModel : GenericViewModel
    {
        private string password;
        public string Password
        {
            get { return password; }
            set
            {
                if (password != value)
                {
                    password = value;
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        private string newPassword;
        public string NewPassword
        {
            get { return newPassword; }
            set
            {
                if (newPassword != value)
                {
                    newPassword = value;
                    OnPropertyChanged(nameof(NewPassword));
                }
            }
        }

        private string confirmNewPassword;
        public string ConfirmNewPassword
        {
            get { return confirmNewPassword; }
            set
            {
                if (confirmNewPassword != value)
                {
                    confirmNewPassword = value;
                    OnPropertyChanged(nameof(ConfirmNewPassword));
                }
            }
        }

        /// <summary>
        /// The page is reached from the account page of a logged user, so the top bar shows
        /// while someone is logged.
        /// </summary>
        public bool LoggedIn
        {
            get { return DataFile.Instance.userLogged != null; }
        }

        /// <summary>
        /// Requires at least one lowercase letter, one uppercase letter and one digit, with 8 to
        /// 100 characters in all. "Abcdefg1" passes, "abcdefg1" fails for lack of an uppercase
        /// letter, and "Abc1" fails for length.
        /// </summary>
        Regex rgx = new Regex("^(?=.*[a-z])(?=.*[A-Z])(?=.*\\d).{8,100}$");

        public ChangePwdViewModel() : base()
        {
            // CanExecuteSaveCmd always returns true, so the button is never disabled; every check
            // happens inside ExecuteSaveCmd and ends in an alert.
            saveCommand = new Command(() => ExecuteSaveCmd(), () => CanExecuteSaveCmd());
            BackCommand = new Command(() => ExecuteBackCmd(), () => CanExecuteBackCmd());
        }

        public ICommand saveCommand { get; protected set; }
        protected async void ExecuteSaveCmd()
        {
            if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(newPassword) || string.IsNullOrEmpty(confirmNewPassword))
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("compileAllFields"), LOC_Localizations.getLabel("OK"));
            else if (LoginUser.checkPassword(DataFile.Instance.userLogged.AUS_Password_Hash, Password))
            {
                if (rgx.IsMatch(newPassword))
                {
                    if (NewPassword.Equals(ConfirmNewPassword))
                    {
                        if (await API.Instance.ChangePwd(Password, newPassword))
                        {
                            // The local hash changes only after the server accepts the change, so
                            // a later check of the current password uses the new one.
                            DataFile.Instance.userLogged.AUS_Password_Hash = LoginUser.hashPassword(newPassword);
                            // Logging in again with the new password yields a fresh token, which
                            // replaces the one used by later API calls.
                            string res = await API.Instance.PostLogin(DataFile.Instance.userLogged.AUS_Username, newPassword);
                            API.Instance.setBearerAuthToken(res);
                            await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("OK"), LOC_Localizations.getLabel("passwordSuccesfullyChanged"), LOC_Localizations.getLabel("OK"));
                            // The main page is replaced rather than pushed, so no back stack leads
                            // to the form.
                            Application.Current.MainPage = new AccountPage(DataFile.Instance.userLogged, true);
                        }
                        else
                            await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("errorInPasswordChanging"), LOC_Localizations.getLabel("OK"));
                    }
                    else
                        await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("pwdFieldsNotMatch"), LOC_Localizations.getLabel("OK"));
                }
                else
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("pwdRuleMsg"), LOC_Localizations.getLabel("OK"));
            }
            else
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("wrongPassword"), LOC_Localizations.getLabel("OK"));
        }
        protected bool CanExecuteSaveCmd()
        {
            return true;
        }

        protected override void ExecuteBackCmd()
        {
            Application.Current.MainPage = new AccountPage(DataFile.Instance.userLogged, true);
        }

    }
}
