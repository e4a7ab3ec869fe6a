/*
 * Lets the user edit and save their registration details (registered office, VAT, contract email,
 * attorney), withdraw from the contract, ask for the contract PDF, change password and go back.
 * The constructor loads the four fields from the passed user and builds the commands. Each field
 * setter also raises couldExecute, so bindings re-check whether all four are filled. Saving copies
 * the fields back into the same user object before the PUT, then replaces MainPage according to
 * LoggedIn and the app's commercial flag. Withdrawal goes through a confirmation:
 * ExecuteUnregisterCmd calls showRecedeQuest, which calls RealUnregister only on a yes.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Zennelix.Models;
using Zennelix.Views;

namespace Zennelix.ViewModels
{
    public class AccountViewModel : GenericViewModel
    {
        #region Variabili classe
        private readonly IAPI _API;
        /// <summary>
        /// The same user object passed to the constructor is changed on save and on withdrawal, so
        /// the caller's instance sees those edits.
        /// </summary>
        private AUS_Users user;

        private string sedeLegale;
        public string SedeLegale
        {
            get { return sedeLegale; }
            set
            {
                if (sedeLegale != value)
                {
                    sedeLegale = value;
                    OnPropertyChanged("SedeLegale");
                    // Raised on every field change because couldExecute reads all four fields; the
                    // other three setters do the same.
                    OnPropertyChanged("couldExecute");
                }
            }
        }

        private string pIVA;
        public string PIVA
        {
            get { return pIVA; }
            set
            {
                if (pIVA != value)
                {
                    pIVA = value;
                    OnPropertyChanged("PIVA");
                    OnPropertyChanged("couldExecute");
                }
            }
        }

        private string emailComunContr;
        public string EmailComunContr
        {
            get { return emailComunContr; }
            set
            {
                if (emailComunContr != value)
                {
                    emailComunContr = value;
                    OnPropertyChanged("EmailComunContr");
                    OnPropertyChanged("couldExecute");
                }
            }
        }

        private string rapprLegale;
        public string RapprLegale
        {
            get { return rapprLegale; }
            set
            {
                if (rapprLegale != value)
                {
                    rapprLegale = value;
                    OnPropertyChanged("RapprLegale");
                    OnPropertyChanged("couldExecute");
                }
            }
        }

        private bool loggedIn;
        /// <summary>
        /// True only when logged in and the user has the commercial role; it is computed, and the
        /// LoggedIn setter does not raise a change event for it.
        /// </summary>
        public bool showContract
        {
            get
            {
                return loggedIn && user.HasCommercialRole;
            }
        }

        public bool LoggedIn
        {
            get
            {
                return loggedIn;
            }
            set
            {
                if (loggedIn != value)
                {
                    loggedIn = value;
                    OnPropertyChanged("LoggedIn");
                }
            }
        }

        /// <summary>
        /// All four fields must be non-null and non-empty; whitespace alone counts as filled.
        /// ExecuteSaveCmd checks this itself, since CanExecuteSaveCmd returns true.
        /// </summary>
        public bool couldExecute
        {
            get
            {
                return !string.IsNullOrEmpty(sedeLegale) &&
                       !string.IsNullOrEmpty(pIVA) &&
                       !string.IsNullOrEmpty(emailComunContr) &&
                       !string.IsNullOrEmpty(rapprLegale);
            }
        }

        public bool showSaveCmd 
        { 
            get 
            {
                // Hides the save action when the app reports no connection; it is computed and has
                // no change notification.
                return (App.connectionType != Constants.ConnectionType.NONE);
            } 
        }

        #endregion

        #region Costruttori
        /// <summary>
        /// Fields are set through their setters, so each raises its change events during
        /// construction; user must not be null because its fields are read directly.
        /// </summary>
        public AccountViewModel(AUS_Users userIn, bool logIn, IAPI API)
        {
            _API = API;
            user = userIn;
            LoggedIn = logIn;
            SedeLegale = user.AUS_RegisteredOffice;
            PIVA = user.AUS_VAT;
            EmailComunContr = user.AUS_EmailContract;
            RapprLegale = user.AUS_Attorney;
            // Each command pairs an execute method with its can-execute check; BackCommand comes
            // from the base view model and its handler is overridden below.
            saveCommand = new Command(() => ExecuteSaveCmd(), () => CanExecuteSaveCmd());
            unregisterCommand = new Command(() => ExecuteUnregisterCmd(), () => CanExecuteUnregisterCmd());
            downloadCommand = new Command(() => ExecuteDownloadCmd(), () => CanExecuteDownloadCmd());
            BackCommand = new Command(() => ExecuteBackCmd(), () => CanExecuteBackCmd());
            ChangePwdCommand = new Command(() => ExecuteChangePwdCmd(), () => CanExecuteChangePwdCmd());
        }
        #endregion


        #region SaveCommand
        public ICommand saveCommand { protected set; get; }

        protected async void ExecuteSaveCmd()
        {
            if (couldExecute)
            {
                // The edited values are written into the user before the request so the PUT sends
                // them, and they remain on the object whatever the result.
                user.AUS_RegisteredOffice = SedeLegale;
                user.AUS_Attorney = RapprLegale;
                user.AUS_VAT = PIVA;
                user.AUS_EmailContract = EmailComunContr;

                if ((await _API.PutUsers(user)))
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                        LOC_Localizations.getLabel("parametersSuccessfullySaved"), LOC_Localizations.getLabel("OK"));
                    // Not logged in on a commercial build means registration is in progress: a
                    // user without a contract goes to the contract page with the rent list, and
                    // one with a contract goes back to login. Any other case stores the user as
                    // the logged-in user and opens the main menu.
                    if (!LoggedIn && App.IsCommercial)
                    {
                        if (!user.AUS_Contract)
                        {
                            // Fetched through the shared API instance rather than the injected
                            // _API.
                            var contracts = await API.Instance.GetContractRentList();
                            Application.Current.MainPage = new ContractPage(user, contracts);
                        }
                        else
                        {
                            Application.Current.MainPage = new LoginUser();
                        }
                    }
                    else
                    {
                        DataFile.Instance.userLogged = user;
                        Application.Current.MainPage = new MainMenu();
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                        LOC_Localizations.getLabel("parametersCouldNotBeSaved"), LOC_Localizations.getLabel("OK"));
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                        LOC_Localizations.getLabel("impossibleWithdraw"), LOC_Localizations.getLabel("OK"));
            }
        }

        protected bool CanExecuteSaveCmd()
        {
            return true;
        }
        #endregion

        #region UnregisterCommand
        public ICommand unregisterCommand { protected set; get; }

        /// <summary>
        /// Only opens the confirmation; the withdrawal itself runs in RealUnregister after a yes.
        /// </summary>
        protected void ExecuteUnregisterCmd()
        {
            showRecedeQuest();
        }

        protected async void RealUnregister()
        {
            // The local contract flag is cleared before the request, which also carries the
            // language from the app settings.
            user.AUS_Contract = false;
            var res = (await _API.PutUsersContract(user, false, DataFile.Instance.settings.Language));
            if (res)
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("OK"),
                    LOC_Localizations.getLabel("successfulWithdrawal"), LOC_Localizations.getLabel("OK"));

                // After a successful withdrawal the user is sent back to the login page.
                Application.Current.MainPage = new LoginUser();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                    LOC_Localizations.getLabel("impossibleWithdraw"), LOC_Localizations.getLabel("OK"));
            }
        }

        protected bool CanExecuteUnregisterCmd()
        {
            // Withdrawal and PDF download are enabled only while logged in.
            return LoggedIn;
        }
        #endregion

        #region DownloadCommand
        public ICommand downloadCommand { protected set; get; }

        protected async void ExecuteDownloadCmd()
        {
            // Requests the contract PDF for this user's id in the settings language; the alert
            // text is formatted with the contract email of the user held in DataFile, not the one
            // being edited.
            if (await _API.DownloadContractPdf(user.AUS_Id, DataFile.Instance.settings.Language))
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                    string.Format(LOC_Localizations.getLabel("mailContractOk"), DataFile.Instance.userLogged.AUS_EmailContract), LOC_Localizations.getLabel("OK"));
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                    string.Format(LOC_Localizations.getLabel("mailContractErr"), DataFile.Instance.userLogged.AUS_EmailContract), LOC_Localizations.getLabel("OK"));
            }
        }

        protected bool CanExecuteDownloadCmd()
        {
            return LoggedIn;
        }
        #endregion

        #region BackCommand

        protected override void ExecuteBackCmd()
        {
            // Matches the save navigation: during commercial registration back returns to login,
            // otherwise to the main menu.
            if (!LoggedIn && App.IsCommercial)
            {
                Application.Current.MainPage = new LoginUser();
            }
            else
            {
                Application.Current.MainPage = new MainMenu();
            }
        }

        #endregion

        #region ChangePwdCommand
        public ICommand ChangePwdCommand { protected set; get; }

        /// <summary>
        /// CanExecute returns true, so when not logged in the command runs but changes nothing.
        /// </summary>
        protected void ExecuteChangePwdCmd()
        {
            if (LoggedIn)
            {
                Application.Current.MainPage = new Zennelix.Views.ChangePwd();
            }
        }

        protected bool CanExecuteChangePwdCmd()
        {
            return true;
        }
        #endregion

        #region showRecedeQuest

        public async void showRecedeQuest()
        {
            // The two-button alert returns true when the localized yes button is chosen.
            var response = await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
                        LOC_Localizations.getLabel("recedeQuest"), LOC_Localizations.getLabel("Si"), LOC_Localizations.getLabel("No"));
            if (response)
            {
                RealUnregister();
            }
        }
        #endregion
    }
}
