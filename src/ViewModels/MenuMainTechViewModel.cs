/*
 * Drives a technician's menu for one machine: it shows the serial and model aliases and exposes
 * six commands, each of which opens a modal page for that machine and model. The constructor
 * builds the commands and then decides, by the logged user's role and dealer link, whether the
 * machine's register parameters may be loaded. That loading runs as fire-and-forget async work, so
 * IsEnabledParam can change after construction. When the load succeeds, it stores the parameters
 * in the shared DataFile.Instance. Four commands share the isEnabledParam flag, and the back
 * command returns to the page named by fromPage.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Zennelix.Models;
using Zennelix.Views;
using Zennelix.Views.BravaTecPages;
using Xamarin.Forms;

namespace Zennelix.ViewModels
{
    public class MenuMainTechViewModel : GenericViewModel
    {
        #region PARAMETRI PRIVATI
        private string numeroSerieAlias;
        private string modelAlias;
        /// <summary>
        /// All three flags start true, so every command reads as enabled until the constructor or
        /// the asynchronous checks clear them.
        /// </summary>
        private bool isEnabledParam = true;
        private bool isEnabledMainteinance = true;
        private bool isEnabledCommand = true;
        /// <summary>
        /// Holds the caller's page name, which ExecuteBackCmd compares with "Flotta" to choose
        /// where back navigation goes and whether to send "StartTimer".
        /// </summary>
        private string fromPage;
        #endregion

        /// <summary>
        /// Kept so that back navigation can rebuild DetailPage from this machine's ZENNELIX serial
        /// number.
        /// </summary>
        private MCC_RGL_Machines machine;

        /// <summary>
        /// Follows isEnabledParam, not isEnabledCommand, so it dims together with the parameter,
        /// alarm, battery and telemetry commands.
        /// </summary>
        public Color ColorCommand
        {
            get
            {
                if (isEnabledParam)
                    return ColorTesto;
                else
                    return ColorSemiTrasp;
            }
        }

        /// <summary>
        /// Dims when maintenance is disabled; IsEnabledMainteinance's setter raises a change for
        /// this property so bindings refresh.
        /// </summary>
        public Color ColorCommandMainteinance
        {
            get
            {
                if (isEnabledMainteinance)
                    return ColorTesto;
                else
                    return ColorSemiTrasp;
            }
        }

        public bool LocationAndCommandVisible
        {
            get
            {
                // Location and command are offered only in the commercial build with typeApp Zennelix, to
                // advanced-app users, and only when the language setting is Italian.
                return App.IsCommercial && App.typeApp == Constants.AppType.Zennelix && DataFile.Instance.userLogged.AUS_AdvanceApp && DataFile.Instance.settings.Language == "it";
            }
        }

        public bool IsNotCommercial
        {
            get
            {
                return !App.IsCommercial;
            }
        }

        public string NumeroSerieAlias
        {
            get { return numeroSerieAlias; }
            set
            {
                if (numeroSerieAlias != value)
                {
                    numeroSerieAlias = value;
                    OnPropertyChanged("NumeroSerieAlias");
                }
            }
        }

        public String ModelAlias
        {
            get { return modelAlias; }
            set
            {
                if (modelAlias != value)
                {
                    modelAlias = value;
                    OnPropertyChanged("ModelAlias");
                }
            }
        }

        /// <summary>
        /// The parameter, alarm, battery and telemetry commands all use this flag as their
        /// CanExecute, and ColorCommand derives from it, so the setter raises both notifications.
        /// </summary>
        public bool IsEnabledParam
        {
            get { return isEnabledParam; }
            set
            {
                if (value != isEnabledParam)
                {
                    isEnabledParam = value;
                    OnPropertyChanged("IsEnabledParam");
                    OnPropertyChanged("ColorCommand");
                }
            }
        }

        public bool IsEnabledMainteinance
        {
            get { return isEnabledMainteinance; }
            set
            {
                if (value != isEnabledMainteinance)
                {
                    isEnabledMainteinance = value;
                    OnPropertyChanged("IsEnabledMainteinance");
                    OnPropertyChanged("ColorCommandMainteinance");
                }
            }
        }

        /// <summary>
        /// Gates only CommandCommand and has no derived colour, so one notification is enough.
        /// </summary>
        public bool IsEnabledCommand
        {
            get { return isEnabledCommand; }
            set
            {
                if (value != isEnabledCommand)
                {
                    isEnabledCommand = value;
                    OnPropertyChanged("IsEnabledCommand");
                }
            }
        }

        /// <summary>
        /// The machine's MCC_Numero_Serie_MS must have a value on every path that calls
        /// getIfUpdate, because .Value throws on a null nullable int.
        /// </summary>
        public MenuMainTechViewModel(MCC_RGL_Machines machine, MDL_Modelli modello, string _fromPage)
        {
            fromPage = _fromPage;
            this.machine = machine;
            NumeroSerieAlias = machine.NumeroSerieAlias;
            ModelAlias = modello.Alias;

            // Each lambda captures the constructor's machine and modello, and each CanExecute
            // reads its flag at the moment it is queried.
            ParameterCommand = new Command(() => ExecuteParameterCmd(machine, modello), () => isEnabledParam);
            AlarmCommand = new Command(() => ExecuteAlarmCmd(machine, modello), () => isEnabledParam);
            BatteryCommand = new Command(() => ExecuteBatteryCmd(machine, modello), () => isEnabledParam);
            TelemetryCommand = new Command(() => ExecuteTelemetryCmd(machine, modello), () => isEnabledParam);
            MainteinanceCommand = new Command(() => ExecuteMainteinanceCmd(machine, modello), () => isEnabledMainteinance);
            CommandCommand = new Command(() => ExecuteCommandCmd(machine, modello), () => isEnabledCommand);

            // For Service Center and Dealer users, a monitor user loads parameters for any
            // machine. Other users load them only for machines whose MCC_AUS_DLR_Id equals their
            // own AUS_Id, and otherwise parameters are disabled. Technical users go through the
            // dealer-link check, and every other role always loads.
            if (DataFile.Instance.userLogged.AUS_Role == "ServiceCenter" || DataFile.Instance.userLogged.AUS_Role == "Dealer")
            {
                if (DataFile.Instance.userLogged.AUS_Monitor)
                {
                    getIfUpdate(machine.MCC_Numero_Serie_MS.Value);
                }
                else if (machine.MCC_AUS_DLR_Id == DataFile.Instance.userLogged.AUS_Id)
                {
                    getIfUpdate(machine.MCC_Numero_Serie_MS.Value);
                }
                else
                    IsEnabledParam = false;
            }
            else if (DataFile.Instance.userLogged.AUS_Role == "Technical")
            { getIfTechnical(machine); }
            else
            {
                getIfUpdate(machine.MCC_Numero_Serie_MS.Value);
            }

            // Set synchronously, so the maintenance state is final when the constructor returns,
            // unlike the parameter state.
            IsEnabledMainteinance = (DataFile.Instance.userLogged.HasTechRole || DataFile.Instance.userLogged.AUS_Mainteinance || DataFile.Instance.userLogged.IsAdmin);
        }

        /// <summary>
        /// Async void, so the constructor does not wait for it. Parameters stay enabled from the
        /// initial true until one of its branches disables them or getIfUpdate finishes.
        /// </summary>
        async void getIfTechnical(MCC_RGL_Machines machine)
        {
            //verifico se il tecnico possiede almeno un dealer abbinato, per poter agire solo sulle macchine di quel dealer e non su tutte
            //cerco relazione USER-BRAVATEC
            int? dealerPerTechCollegato = (from x in App.database.Table<URE_UserRelations>() where x.URE_AUS_Id2 == DataFile.Instance.userLogged.AUS_Id select x.URE_AUS_Id1).FirstOrDefault();
            if (dealerPerTechCollegato != null)
            {
                //se esiste, ricavo id dealer
                //e poi ricavo dealer da API
                AUS_Users dealer = await API.Instance.GetUserDealer();
                if (dealer != null)
                {
                    // A monitor dealer unlocks every machine. For example, a non-monitor Dealer
                    // with AUS_Id 7 unlocks only machines whose MCC_AUS_DLR_Id is 7, and any other
                    // dealer role disables parameters.
                    if (dealer.AUS_Role == "Dealer" || dealer.AUS_Monitor)
                    {
                        if (dealer.AUS_Monitor)
                            getIfUpdate(machine.MCC_Numero_Serie_MS.Value);
                        else if (machine.MCC_AUS_DLR_Id == dealer.AUS_Id)
                        {
                            getIfUpdate(machine.MCC_Numero_Serie_MS.Value);
                        }
                        else
                            IsEnabledParam = false;
                    }
                    else
                        IsEnabledParam = false;
                }
                else
                    IsEnabledParam = false;
            }
            else
            {
                //altrimenti si blocca il download dei parametri a onda
                IsEnabledParam = false;
            }
        }

        /// <summary>
        /// First asks the API how many register parameters the machine has. Zero means the machine
        /// has never connected, so it disables parameters and alerts the user. Otherwise it
        /// downloads both parameter ranges into DataFile.Instance and re-enables parameters.
        /// </summary>
        async void getIfUpdate(int NumeroSerieMicroSystems)
        {
            int countParams = await API.Instance.GetMachineRegParametersCount(NumeroSerieMicroSystems);

            // Only exactly zero counts as never connected; any other count goes on to the
            // download.
            if (countParams == 0)
            {
                IsEnabledParam = false;
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("machineNeverConnectedCantLoadParams"), LOC_Localizations.getLabel("OK"));
            }
            else
            {
                try
                {
                    // Both ranges are awaited in order, and IsEnabledParam becomes true only after
                    // both have been stored.
                    DataFile.Instance.registrazioneParametriFrom1To500Click = await API.Instance.GetMachineRegParameters(NumeroSerieMicroSystems);
                    DataFile.Instance.registrazioneParametriFrom501To700Click = await API.Instance.GetMachineRegParameters2(NumeroSerieMicroSystems);
                    IsEnabledParam = true;
                }
                catch (Exception ex) // in realtà non dovrebbe andare mai in eccezione, lo lascio per sicurezza
                {
                    // A failed download disables parameters and shows the same alert text with the
                    // exception message appended.
                    IsEnabledParam = false;
                    await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("machineNeverConnectedCantLoadParams") + ex.Message, LOC_Localizations.getLabel("OK"));
                }
            }
        }

        /// <summary>
        /// "StartTimer" is sent for a "Flotta" origin before navigating, whichever navigation
        /// branch runs next.
        /// </summary>
        protected async override void ExecuteBackCmd()
        {
            if (fromPage.Equals("Flotta"))
                MessagingCenter.Send(this as object, "StartTimer");

            // An open modal is popped first. Only with an empty modal stack is MainPage replaced,
            // with the fleet page for "Flotta" and otherwise the detail page.
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else if (fromPage.Equals("Flotta"))
            {
                Application.Current.MainPage = new FlottaPageTech();
            }
            else
            {
                // Any fromPage other than "Flotta" returns to the machine detail page, keyed by
                // the ZENNELIX serial number.
                Application.Current.MainPage = new DetailPage(machine.MCC_Numero_Serie_ZENNELIX);
            }
        }

        #region ParameterCommand
        public ICommand ParameterCommand { get; protected set; }
        /// <summary>
        /// The push is started without awaiting, so the command returns before the modal page is
        /// shown.
        /// </summary>
        protected void ExecuteParameterCmd(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.BravaTecPages.ParametriPage(machine, modello));
        }
        #endregion

        #region AlarmCommand
        public ICommand AlarmCommand { get; protected set; }
        protected void ExecuteAlarmCmd(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            Application.Current.MainPage.Navigation.PushModalAsync(new AlarmsPage(machine, modello));
        }
        #endregion

        #region BatteryCommand
        public ICommand BatteryCommand { get; protected set; }
        protected void ExecuteBatteryCmd(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.BravaTecPages.CaricabatteriePage(machine, modello));
        }
        #endregion

        #region TelemetryCommand
        public ICommand TelemetryCommand { get; protected set; }
        protected void ExecuteTelemetryCmd(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            // "Detail" is passed as the origin page name, together with the same machine and
            // model.
            Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.BravaTecPages.TelemetriaPage("Detail", machine, modello));
        }
        #endregion

        #region MainteinanceCommand
        public ICommand MainteinanceCommand { get; protected set; }
        protected void ExecuteMainteinanceCmd(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            Application.Current.MainPage.Navigation.PushModalAsync(new Zennelix.Views.BravaTecPages.ListMainteinancePage(machine, modello));
        }
        #endregion

        #region CommandCommand
        public ICommand CommandCommand { get; protected set; }
        protected void ExecuteCommandCmd(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            // Reached only while isEnabledCommand is true, the flag that gates this command.
            Application.Current.MainPage.Navigation.PushModalAsync(new LocationAndCommandPage(machine, modello));
        }
        #endregion
}
}
