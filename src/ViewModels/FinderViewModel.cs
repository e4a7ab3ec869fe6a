/*
 * Holds the fleet search form. The constructor fills the picker lists: clients chosen by app mode
 * and role, models unique by Alias, and sites unique by name. The search command requires at least
 * one filter, then opens the commercial or technical fleet page with the chosen filters. The back
 * command sends a navigation message that the bottom bar view model handles.
 */
using Zennelix.Models;
using Zennelix.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Windows.Input;

namespace Zennelix.ViewModels
{
    public class FinderViewModel : GenericViewModel
    {
        /// <summary>
        /// Picker selections. A null value means that filter is not used.
        /// </summary>
        AUS_Users selectedClient;
        MDL_Modelli selectedModel;
        CAN_Cantiere selectedCantiere;

        string serialNumber;
        public AUS_Users SelectedClient
        {
            get
            {
                return selectedClient;
            }
            set
            {
                if (selectedClient != value)
                {
                    selectedClient = value;
                    OnPropertyChanged("SelectedClient");
                }
            }
        }
        public MDL_Modelli SelectedModel
        {
            get
            {
                return selectedModel;
            }
            set
            {
                if (selectedModel != value)
                {
                    selectedModel = value;
                    OnPropertyChanged("SelectedModel");
                }
            }
        }
        public CAN_Cantiere SelectedCantiere
        {
            get
            {
                return selectedCantiere;
            }
            set
            {
                if (selectedCantiere != value)
                {
                    selectedCantiere = value;
                    OnPropertyChanged("SelectedCantiere");
                }
            }
        }
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                if (serialNumber != value)
                {
                    serialNumber = value;
                    OnPropertyChanged("SerialNumber");
                }
            }
        }
        /// <summary>
        /// These start as empty lists. In technical mode with a role other than Dealer or Admin,
        /// ListClient stays empty.
        /// </summary>
        List<AUS_Users> listClient = new List<AUS_Users>();
        List<MDL_Modelli> listModels = new List<MDL_Modelli>();
        List<CAN_Cantiere> listCantieri = new List<CAN_Cantiere>();

        public FinderViewModel(string FromClicked)
        {
            // Commercial mode lists only user rows whose AUS_Username equals the logged-in
            // username, sorted by company.
            if (App.IsCommercial)
            {

                ListClient = App.database.Table<AUS_Users>().Where((user) => user.AUS_Username == DataFile.Instance.settings.Username).OrderBy(x => x.AUS_Company).ToList();
            }
            else
            {
                // A dealer sees customers linked to it. The dealer's id must be URE_AUS_Id1 and
                // the customer's id URE_AUS_Id2 in a DealerToCustomer relation.
                if (DataFile.Instance.userLogged.AUS_Role == "Dealer")
                {

                    ListClient = App.database.Table<AUS_Users>()
                                    .Join(
                                        App.database.Table<URE_UserRelations>(),
                                        user => user.AUS_Id,                       // Chiave della tabella AUS_Users
                                        userRealtions => userRealtions.URE_AUS_Id2,   // Chiave della tabella URE_UserRelations
                                        (user, userRealtions) => new { user, userRealtions })                                         // Seleziona entrambi gli oggetti
                                        .Where(a => a.user.AUS_Role == "Customer" && a.userRealtions.URE_AUS_Id1 == DataFile.Instance.settings.UserID && a.userRealtions.URE_Type == (int)Constants.UserRelation.DealerToCustomer)
                                        .Select(a => a.user)
                                        .Select(X => X)
                                        .OrderBy(x => x?.AUS_Company?.ToUpper())
                                        .ToList();
                }
                else if (DataFile.Instance.userLogged.AUS_Role == "Admin")
                {
                    // Admins see every customer that has a company, and the null filter makes the
                    // ToUpper sort below safe.
                    ListClient = App.database.Table<AUS_Users>().Where(user => user.AUS_Role == "Customer" && user.AUS_Company != null)

                                        .Select(X => X)
                                        .OrderBy(x => x.AUS_Company.ToUpper())
                                        .ToList();
                }
            }

            // Keeps one model per Alias, the first in list order. Two entries aliased "X" give one
            // picker item.
            ListModels = DataFile.Instance.modelliBase64Lists.GroupBy(p => p.Alias).Select(g => g.First()).ToList();

            // Keeps one site per CAN_Nome, and all null names form a single group. The sort treats
            // null as "" so that group comes first.
            ListCantieri = App.database.Table<CAN_Cantiere>().GroupBy(x => x.CAN_Nome).Select(group => group.FirstOrDefault()).OrderBy(x => x.CAN_Nome != null ? x.CAN_Nome.ToUpper() : "").ToList();


            this.SearchCommand = new Command(
                execute: () =>
                {
                    this.ExecuteSearchCmd();
                },
                canExecute: () =>
                {
                    return this.CanExecuteSearchCmd();
                });
            this.BackCommand = new Command(
                execute: () =>
                {
                    // FromClicked is captured here and later decides where Back leads.
                    this.ExecuteBackCmd(FromClicked);
                },
                canExecute: () =>
                {
                    return this.CanExecuteBackCmd();
                });
        }
        public List<AUS_Users> ListClient {
            get {
                return listClient;
            }
            set
            {
                if (listClient != value)
                {
                    listClient = value;
                    OnPropertyChanged("ListClient");
                }
            }
        }

        public List<MDL_Modelli> ListModels
        {
            get
            {
                return listModels;
            }
            set
            {
                if (listModels != value)
                {
                    listModels = value;
                    OnPropertyChanged("ListModels");
                }
            }
        }
        public List<CAN_Cantiere> ListCantieri
        {
            get
            {
                return listCantieri;
            }
            set
            {
                if (listCantieri != value)
                {
                    listCantieri = value;
                    OnPropertyChanged("ListCantieri");
                }
            }
        }
        /// <summary>
        /// True only outside commercial mode.
        /// </summary>
        public bool IsTech { get { return !App.IsCommercial; } }
        public ICommand SearchCommand { protected set; get; }
        protected void ExecuteSearchCmd()
        {
            // 0 stands for no client selected.
            int clientId = 0;
            if (SelectedClient != null)
                clientId = SelectedClient.AUS_Id;

            // A serial number of "" counts as not given. With all four filters empty an alert is
            // shown and the page stays.
            if (String.IsNullOrEmpty(SerialNumber) && SelectedModel == null && selectedCantiere == null && clientId == 0)
            {
                Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("pleaseEnterOnePar"), LOC_Localizations.getLabel("OK"));
                return;
            }
            // Recorded so the new page's bottom bar highlights the fleet tab.
            DataFile.Instance.selTaps = Constants.TapsSelected.FLOTTA;
            // The model is passed by Alias, or null when none is selected. The same four filters
            // go to whichever page matches the app mode.
            if (App.IsCommercial)
                Application.Current.MainPage = new FlottaPage(
                   SerialNumber,
                  (SelectedModel != null) ? SelectedModel.Alias : null,
                    SelectedCantiere,
                    clientId
                    );
            else
                Application.Current.MainPage = new Views.BravaTecPages.FlottaPageTech(
                   SerialNumber,
                  (SelectedModel != null) ? SelectedModel.Alias : null,
        SelectedCantiere,
                    clientId
                    );
        }
        protected bool CanExecuteSearchCmd()
        {
            return true;
        }
        /// <summary>
        /// Only the exact, case-sensitive "Cantiere" goes back to sites, and any other value,
        /// including null, goes to the fleet. The cast to object matches the
        /// Subscribe&lt;object&gt; handlers in DownCommandBarViewModel.
        /// </summary>
        protected void ExecuteBackCmd(string fromClicked)
        {
            if (fromClicked == "Cantiere")
                MessagingCenter.Send((object)this, "GoToCantieri");
            else
                MessagingCenter.Send((object)this, "GoToFlotta");
        }
    }
}
