/*
 * Shows one machine's telemetry fetched from the server API, with commands for the MainMenu,
 * MapsPage, CantieriPage and Flotta pages. The constructor sends a start request, fetches once,
 * and only after a successful fetch reads the interval and arms a timer that repeats the fetch on
 * the main thread. Each fetch rebuilds both carousel pages, readings and lamps, coloured by how
 * fresh the data is. Any command, logout, a stop message or a failed fetch runs stopTelemetria,
 * which sends a stop request and disposes the timer; a start message builds a new timer and starts
 * over.
 */
using System;
using System.Collections.ObjectModel;

using System.Threading.Tasks;

using Zennelix.Models;
using Zennelix.Views;

using Xamarin.Forms;

using System.Windows.Input;
using Zennelix.Views.BravaTecPages;

namespace Zennelix.ViewModels {
    public class TelemetriaPageViewModel : TelemetriaPageGenericViewModel {
        private string flottaSource;
        private string locationSource;
        private string cantieriSource;
        /// <summary>
        /// Server time of the last fetch, compared with Date to judge freshness.
        /// </summary>
        private DateTime dateNow { get; set; }
        public Color ColorTelemetria
        {
            get
            {
                // Data counts as fresh when it is under 5 minutes older than the server time, e.g.
                // 10:00 against 10:03 gives 3 minutes and ColorTesto, while against 10:07 it gives
                // 7 and ColorTestoGrey; entries read this while they are built, so refreshTel sets
                // both times first.
                if (( dateNow - this.date).TotalMinutes < 5)
                {
                    return this.ColorTesto;
                }
                return this.ColorTestoGrey;
            }
        }
        public string FlottaSource
        {
            get
            {
                return flottaSource;
            }
            set
            {
                if (flottaSource != value)
                {
                    flottaSource = value;
                    OnPropertyChanged("FlottaSource");
                }
            }
        }
        public string LocationSource
        {
            get
            {
                return locationSource;
            }
            set
            {
                if (locationSource != value)
                {
                    locationSource = value;
                    OnPropertyChanged("LocationSource");
                }
            }
        }

        public string CantieriSource
        {
            get
            {
                return cantieriSource;
            }
            set
            {
                if (cantieriSource != value)
                {
                    cantieriSource = value;
                    OnPropertyChanged("CantieriSource");
                }
            }
        }

        private MCC_RGL_Machines machine;
        private MDL_Modelli modello;
        public TelemetriaPageViewModel(MCC_RGL_Machines machine, MDL_Modelli modello) {
            this.machine = machine;
            this.modello = modello;
            colorTaps();
            HomeCommand = new Command(
                    execute: () =>
                    {
                        ExecuteHomeCmd();
                    },
                    canExecute: () =>
                    {
                        return CanExecuteHomeCmd();
                    }
                    );
            LocationCommand = new Command(
                        execute: () =>
                        {
                            ExecuteLocationCmd();
                        },
                        canExecute: () =>
                        {
                            return CanExecuteLocationCmd();
                        }
                        );
            CantieriCommand = new Command(
                            execute: () =>
                            {
                                ExecuteCantieriCmd();
                            },
                            canExecute: () =>
                            {
                                return CanExecuteCantieriCmd();
                            }
                            );
            FlottaCommand = new Command(
                            execute: () =>
                            {
                                ExecuteFlottaCmd();
                            },
                            canExecute: () =>
                            {
                                return CanExecuteFlottaCmd();
                            }
                            );

            // Header fields come straight from the passed machine and model; a null model throws
            // here.
            SerialNumber = machine.NumeroSerieAlias;
            this.numeroSerieMS = machine.MCC_Numero_Serie_MS.ToString();
            this.Model = modello.Alias;
            // Created idle with infinite due time and period, so runTelemetry can arm it only
            // after the first fetch succeeds.
            timer = new System.Threading.Timer(new System.Threading.TimerCallback(refreshTelemetria), "Running", System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            // Not awaited, so the first fetch in runTelemetry can begin before this start request
            // has finished.
            startTelemetria();
            runTelemetry();
            // The placeholder pair stays until a fetch replaces the whole collection.
            this.MyCarousel = new ObservableCollection<CustomCellTelemetry>
            {
                new CustomCellTelemetry("Loading.."),
                new CustomCellTelemetry("Loading..")
            };

            MessagingCenter.Subscribe<LogoutCommandViewModel>(this, "Logout", (sender) =>
            {
                Logout();
            });

            MessagingCenter.Subscribe<object>(this, "StopTelemetry", (sender) =>
            {
                stopTelemetria();
            });

            MessagingCenter.Subscribe<object>(this, "StartTelemetry", (sender) =>
            {
                restartTelemetria();
            });
        }

        public ICommand HomeCommand { get; protected set; }
        protected void ExecuteHomeCmd() {
            // Every navigation command stops polling before it replaces the main page, so the
            // timer stops fetching once the user leaves.
            stopTelemetria();
            App.Current.MainPage = new MainMenu();
        }
        protected bool CanExecuteHomeCmd() {
            return true;
        }
        public ICommand LocationCommand { get; protected set; }
        protected void ExecuteLocationCmd() {
            stopTelemetria();
            DataFile.Instance.selTaps = Constants.TapsSelected.MAPS;
            App.Current.MainPage = new MapsPage();
        }
        protected bool CanExecuteLocationCmd() {
            return true;
        }
        protected override void ExecuteBackCmd() {
            stopTelemetria();
            // With a modal page open, back closes it; otherwise the main page is replaced by
            // MenuMainBravaTec for this machine and model.
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else
            {
                App.Current.MainPage = new MenuMainBravaTec(this.machine, modello, "Detail");
            }
            
        }

        public ICommand CantieriCommand { get; protected set; }
        protected void ExecuteCantieriCmd() {
            stopTelemetria();
            DataFile.Instance.selTaps = Constants.TapsSelected.CANTIERI;
            App.Current.MainPage = new CantieriPage();
        }
        protected bool CanExecuteCantieriCmd() {
            return true;
        }

        public ICommand FlottaCommand { get; protected set; }
        protected void ExecuteFlottaCmd() {
            stopTelemetria();
            DataFile.Instance.selTaps = Constants.TapsSelected.FLOTTA;
            if (App.IsCommercial)
            {
                App.Current.MainPage = new FlottaPage();
            }
            else
            {
                App.Current.MainPage = new FlottaPageTech();
            }
        }
        protected bool CanExecuteFlottaCmd() {
            return true;
        }

        private async Task startTelemetria()
        {
            // Start request; stopTelemetria makes the same call with 1 instead of 0 as the second
            // argument.
            await API.Instance.PutReturns(System.Convert.ToInt32(this.numeroSerieMS), 0, 1);
        }

        private async void runTelemetry()
        {
            // Polling is armed only after a first successful fetch; a failed fetch has already
            // shown its error and run stopTelemetria.
            if (await this.refreshTel())
            {
                int interval = await API.Instance.GetTelemetryInterval();
                // Interval is in seconds; e.g. 30 gives a 30000 ms first delay and period. No
                // timer means stopTelemetria ran meanwhile, so polling stays stopped.
                this.timer?.Change(interval * 1000, interval * 1000);
            }
        }

        private void refreshTelemetria(object state)
        {
            // Timer callbacks discard the result, so a failure is handled only inside refreshTel,
            // which runs on the UI thread since it changes bound properties.
            Device.BeginInvokeOnMainThread(() => _ = this.refreshTel());
        }

        private async void restartTelemetria()
        {
            // A fresh idle timer is needed because stopTelemetria disposed and cleared the old
            // one; unlike the constructor, this path waits for the start request before the first
            // fetch.
            this.timer = new System.Threading.Timer(new System.Threading.TimerCallback(refreshTelemetria), "Running", System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            await startTelemetria();
            runTelemetry();
        }

        private async Task<bool> refreshTel() {
            try {
                // Returns true once both pages are rebuilt, and false after a null response or any
                // exception, both of which show the error and stop polling.
                Loading = true;
                var tel = await API.Instance.GetTelemetry(System.Convert.ToInt32(this.numeroSerieMS));
                if (tel != null)
                {
                    // Both lists empty is handled as no data yet: the start request is sent again
                    // and the fetch repeated once, and that result is used even if still empty; a
                    // null second reply throws into the catch.
                    if (tel.listaRegistrazione.Count == 0 && tel.listaSemafori.Count == 0)
                    {
                        await startTelemetria();
                        tel = await API.Instance.GetTelemetry(System.Convert.ToInt32(this.numeroSerieMS));
                    }
                    // Both times are turned into local time before ColorTelemetria compares them
                    // below.
                    Date = tel.dateTelemetria.ToLocalTime();
                    dateNow = tel.dateNow.ToLocalTime();
                    var listaRegistrazione = tel.listaRegistrazione;
                    CustomCellTelemetry cellList;
                    ObservableCollection<TelemetriaGenericViewModel> infoList = new ObservableCollection<TelemetriaGenericViewModel>();
                    foreach (telemetriaModelLancette telemetriaVal in listaRegistrazione)
                    {
                        TelemetriaGenericViewModel telemetriaValue = new TelemetriaGenericViewModel(telemetriaVal, this.ColorTelemetria);
                        infoList.Add(telemetriaValue);
                    }
                    cellList = new CustomCellTelemetry("dati", LOC_Localizations.getLabel("No"), infoList);

                    // A new collection replaces the old one on each fetch, so unlike the black-box
                    // model nothing is merged, and MyCarouselVisible is announced every time.
                    ObservableCollection<CustomCellTelemetry> carousel = new ObservableCollection<CustomCellTelemetry>();
                    carousel.Add(cellList);
                    var listaSemaforo = tel.listaSemafori;

                    infoList = new ObservableCollection<TelemetriaGenericViewModel>();
                    foreach (string s in listaSemaforo.Keys)
                    {
                        TelemetriaGenericViewModel lampSem = new TelemetriaGenericViewModel(listaSemaforo, this.ColorTelemetria, s);
                        infoList.Add(lampSem);
                    }
                    cellList = new CustomCellTelemetry("semafori", LOC_Localizations.getLabel("No"), infoList);
                    carousel.Add(cellList);
                    MyCarousel = carousel;
                }
                else
                {
                    // Loading is cleared again in finally; false tells runTelemetry not to arm the
                    // timer.
                    Loading = false;
                    showErrMsg(new Exception(LOC_Localizations.getLabel("telemetriaNonDisponibileSulDB")));
                    stopTelemetria();
                    return false;
                }
            }
            catch (Exception exception)
            {
                Loading = false;
                showErrMsg(exception);
                stopTelemetria();
                return false;
            }
            finally
            {
                Loading = false;
            }
            return true;
        }

        /// <summary>
        /// Shows the error, then closes the top modal page; exceptions from either step are
        /// ignored, and callers do not wait because the method is async void.
        /// </summary>
        private async void showErrMsg(Exception ex)
        {
            try
            {
                await Application.Current.MainPage.DisplayAlert($"{LOC_Localizations.getLabel("attenzioneString")}", ex.Message, $"{LOC_Localizations.getLabel("OK")}");
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch { }
        }
        public async void stopTelemetria() {
            // The timer is taken at once, so a second stop or a pending runTelemetry finds none.
            var stopped = this.timer;
            this.timer = null;
            // Callers do not wait for this async void method, and the timer is disabled only after
            // the stop request returns, so a tick that falls due in between can still fire.
            await API.Instance.PutReturns(System.Convert.ToInt32(this.numeroSerieMS), 1, 1);
            stopped?.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            stopped?.Dispose();
        }

        private void Logout() {
            // Polling stops before the login page replaces the main page.
            stopTelemetria();
            App.Current.MainPage = new LoginUser();
        }

        private void colorTaps()
        {
            // All three icons are reset to the plain image, then only the selected tab's icon
            // turns blue; any other selTaps value leaves all three plain.
            FlottaSource = "flottaDown.png";
            LocationSource = "locationDown.png";
            CantieriSource = "cantieriDown.png";
            switch (DataFile.Instance.selTaps)
            {
                case Constants.TapsSelected.FLOTTA:
                    FlottaSource = "flottaDownBlue.png";
                    break;
                case Constants.TapsSelected.CANTIERI:
                    CantieriSource = "cantieriDownBlue.png";
                    break;
                case Constants.TapsSelected.MAPS:
                    LocationSource = "locationDownBlue.png";
                    break;
            }
        }
    }
}
