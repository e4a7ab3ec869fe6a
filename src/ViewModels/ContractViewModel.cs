/*
 * Drives the contract acceptance page reached from login. The constructor picks the three
 * acceptance texts from the user's role and contract state, and each checkbox feeds couldSave,
 * which must be true to save. A customer who has never accepted the licence signs the user
 * contract. Otherwise the first machine in the rental list is signed, dropped from the list, and a
 * new contract page opens for the rest. So one page is shown per machine until the list is empty
 * and the login page returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Windows.Input;
using Zennelix.Models;
using Zennelix;
using Zennelix.Views;

namespace Zennelix.ViewModels
{
    public class ContractViewModel : GenericViewModel
    {
        /// <summary>
        /// Leaves user and listMccRent null and creates no save command; only the other constructor
        /// sets these up.
        /// </summary>
        public ContractViewModel() : base()
        {

        }

        AUS_Users user;
        /// <summary>
        /// Each pair holds an id passed to PutContractRent and an optional name. Only the first
        /// pair is ever read, and it is removed after each successful signing.
        /// </summary>
        List<Tuple<int, string>> listMccRent;

        public ContractViewModel(AUS_Users userIn, List<Tuple<int, string>> mccToSign) : base()
        {
            user = userIn;
            listMccRent = mccToSign;
            // Holds the company name put into the third acceptance text, chosen by App.typeApp;
            // any type not listed gets the default branch's name.
            String drarevexOrZennelix = "";
            switch (App.typeApp)
            {
                case Constants.AppType.Drarevex: drarevexOrZennelix = "Drarevex S.p.A."; break;
                case Constants.AppType.Zennelix: drarevexOrZennelix = "Zennelix S.p.A."; break;
                case Constants.AppType.Telvolor: drarevexOrZennelix = "Telvolor S.p.A."; break;
                default: drarevexOrZennelix = "Zennelix S.p.A."; break;
            }
            if (user.AUS_Role == "Customer")
            {
                // A customer without AUS_Contract sees the general licence texts; the third uses a
                // localized format with the company name at its placeholder.
                if (!user.AUS_Contract)
                {
                    Accept1String = LOC_Localizations.getLabel("acceptLicenseAgreement");
                    Accept2String = LOC_Localizations.getLabel("agreeInDetailsTheFollowingItems");
                    Accept3String = String.Format(LOC_Localizations.getLabel("appointResponsible"), drarevexOrZennelix);
                }
                else
                {
                    Accept1String = LOC_Localizations.getLabel("Accetto")+" "+LOC_Localizations.getLabel("ContrattoLicenzaUsoSoftware");
                    Accept2String = LOC_Localizations.getLabel("AccettoSpecificamente") + " " + LOC_Localizations.getLabel("SeguentiArticoliNoleggio");
                    // mccToSign must hold at least one pair here. A null Item2 gives the singular
                    // wording with the company alone; otherwise Item2 is appended after a comma
                    // and the plural label is used.
                    if(mccToSign[0].Item2 == null)
                        Accept3String = LOC_Localizations.getLabel("Designo") + " " + drarevexOrZennelix + LOC_Localizations.getLabel("QualeResponsabile");
                    else
                        Accept3String = LOC_Localizations.getLabel("Designo") + " " + drarevexOrZennelix +","+ mccToSign[0].Item2 + LOC_Localizations.getLabel("QualiResponsabili");
                }
            }
            else
            {
                Accept1String = LOC_Localizations.getLabel("Accetto") + " " + LOC_Localizations.getLabel("ContrattoLicenzaUsoSoftware");
                Accept2String = LOC_Localizations.getLabel("AccettoSpecificamente") + " " + LOC_Localizations.getLabel("SeguentiArticoliNoleggioSc");
                // Non-customers have no third acceptance, so it is hidden and preset to true;
                // couldSave then depends only on the first two boxes.
                ShowAccept3 = false;
                Accept3 = true;
            }

            saveCommand = new Command(() => ExecuteSaveCmd(), () => CanExecuteSaveCmd());
        }


        bool showAccept3 = true;
        public bool ShowAccept3
        {
            get
            {
                return showAccept3;
            }
            set
            {
                if (showAccept3 != value)
                {
                    showAccept3 = value;
                    OnPropertyChanged(nameof(ShowAccept3));
                }
            }
        }

        String accept1String = "";
        public String Accept1String
        {
            get
            {
                return accept1String;
            }
            set
            {
                if (accept1String != value)
                {
                    accept1String = value;
                    OnPropertyChanged(nameof(Accept1String));
                }
            }
        }

        String accept2String = "";
        public String Accept2String
        {
            get
            {
                return accept2String;
            }
            set
            {
                if (accept2String != value)
                {
                    accept2String = value;
                    OnPropertyChanged(nameof(Accept2String));
                }
            }
        }

        String accept3String = "";
        public String Accept3String
        {
            get
            {
                return accept3String;
            }
            set
            {
                if (accept3String != value)
                {
                    accept3String = value;
                    OnPropertyChanged(nameof(Accept3String));
                }
            }
        }

        bool accept1 = false;
        public bool Accept1
        {
            get { return accept1; }
            set
            {
                if (accept1 != value)
                {
                    accept1 = value;
                    OnPropertyChanged(nameof(Accept1));
                    // couldSave has no setter, so each acceptance setter raises its change to
                    // refresh any binding on it.
                    OnPropertyChanged(nameof(couldSave));
                }
            }
        }
        bool accept2 = false;
        public bool Accept2
        {
            get { return accept2; }
            set
            {
                if (accept2 != value)
                {
                    accept2 = value;
                    OnPropertyChanged(nameof(Accept2));
                    OnPropertyChanged(nameof(couldSave));
                }
            }
        }

        bool accept3 = false;
        public bool Accept3
        {
            get { return accept3; }
            set
            {
                if (accept3 != value)
                {
                    accept3 = value;
                    OnPropertyChanged(nameof(Accept3));
                    OnPropertyChanged(nameof(couldSave));
                }
            }
        }

        /// <summary>
        /// Checked again inside ExecuteSaveCmd, since the command itself is always enabled.
        /// </summary>
        public bool couldSave
        {
            get { return accept1 && accept2 && accept3; }
        }

        public ICommand saveCommand { get; protected set; }
        protected async void ExecuteSaveCmd()
        {
            if (couldSave)
            {
                bool contractSigned = true;
                if(user.AUS_Role == "Customer")
                {
                    if (!user.AUS_Contract)
                    {
                        // The flag is set before the request and set back to false on failure, so
                        // the local user matches the server's answer either way.
                        user.AUS_Contract = true;
                        contractSigned = await API.Instance.PutUsersContract(user, true, DataFile.Instance.settings.Language);
                        
                        if (contractSigned)
                        {
                            await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("OK"), LOC_Localizations.getLabel("contractSuccessfullyAccepted"), LOC_Localizations.getLabel("OK"));
                            // Success on this path returns to the login page; listMccRent is not
                            // used here.
                            Application.Current.MainPage = new LoginUser();
                        }
                        else
                        {
                            user.AUS_Contract = false;
                            await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("wrongAcceptanceOfTheContract"), LOC_Localizations.getLabel("OK"));
                        }
                    }
                    else
                    {
                        // Only the first pending rental is signed per save. With three pairs, for
                        // example, the page is rebuilt with two and then with one, and the third
                        // success opens the login page.
                        contractSigned = await API.Instance.PutContractRent(listMccRent[0].Item1);
                        if (contractSigned)
                        {
                            await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("OK"), LOC_Localizations.getLabel("contractSuccessfullyAccepted"), LOC_Localizations.getLabel("OK"));
                            listMccRent.RemoveAt(0);

                            if (listMccRent.Count() > 0)
                            {
                                Application.Current.MainPage = new ContractPage(user, listMccRent);
                            }
                            else
                            {
                                Application.Current.MainPage = new LoginUser();
                            }
                        }
                        else
                        {
                            // On failure the list is left unchanged, so the same machine can be
                            // signed again.
                            await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("wrongAcceptanceOfTheContract"), LOC_Localizations.getLabel("OK"));
                        }
                    }
                    
                }
                else
                {
                    // Non-customers always take the rental path and sign the first pending
                    // machine, as the customer branch above does.
                    contractSigned = await API.Instance.PutContractRent(listMccRent[0].Item1);
                    if (contractSigned)
                    {
                        await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("OK"), LOC_Localizations.getLabel("contractSuccessfullyAccepted"), LOC_Localizations.getLabel("OK"));
                        listMccRent.RemoveAt(0);

                        if (listMccRent.Count() > 0)
                        {
                            Application.Current.MainPage = new ContractPage(user, listMccRent);
                        }
                        else
                        {
                            Application.Current.MainPage = new LoginUser();
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("wrongAcceptanceOfTheContract"), LOC_Localizations.getLabel("OK"));
                    }
                }
            }
            else
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("acceptAllConditions"), LOC_Localizations.getLabel("OK"));
        }
        protected bool CanExecuteSaveCmd()
        {
            return true;
        }


        /// <summary>
        /// Leaving without saving goes to the login page, and any pending rental contracts in the
        /// list are dropped with this page.
        /// </summary>
        protected override void ExecuteBackCmd()
        {
            Application.Current.MainPage = new LoginUser();
        }
    }
}
