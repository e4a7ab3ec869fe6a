/*
 * Builds a fleet list once, at construction, by narrowing the cached DataFile machines with
 * optional filters. Each machine is wrapped in a FlottaMachinesViewModel, then every item loads
 * its data concurrently while Loading is true. The grouped list is recomputed from listMachines on
 * every read, so it always reflects the current list. A polling timer copies server states into
 * the existing items by serial. The integer timerCorrente is a shared generation counter: both the
 * messages and the timer callback compare against it, which lets any number of old timers die on
 * their next tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Zennelix.Models;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// Fleet list of the customer app: the machines synced at login, filtered by the search
    /// values (serial, model alias, site, client) and grouped by site. The machine states are
    /// refreshed from the server on a timer, which "StopTimer" stops and "StartTimer" restarts.
    /// </summary>
    public class FlottaViewModelGroup : GenericViewModel
    {
        #region fields
        /// <summary>
        /// The site the fleet was opened from, or null when no site filter applies.
        /// </summary>
        CAN_Cantiere cantiereFromCantieri;
        string serialModelSearch;
        bool loading;
        List<FlottaMachinesViewModel> listMachines = new List<FlottaMachinesViewModel>();
        // Each start gets a new number; a timer whose number is no longer current stops itself.
        int timerCorrente = 0;
        #endregion

        #region properties
        /// <summary>
        /// The setter also notifies the two visibility properties derived from this value.
        /// </summary>
        public CAN_Cantiere CantiereFromCantieri
        {
            get => cantiereFromCantieri;
            set
            {
                if (cantiereFromCantieri != value)
                {
                    cantiereFromCantieri = value;
                    OnPropertyChanged(nameof(CantiereFromCantieri));
                    OnPropertyChanged(nameof(CantiereVisible));
                    OnPropertyChanged(nameof(BeaconCantVisible));
                }
            }
        }

        public bool CantiereVisible => cantiereFromCantieri != null;

        /// <summary>
        /// Indoor positioning of the site needs a site with beacons and the positioning claim.
        /// </summary>
        public bool BeaconCantVisible => cantiereFromCantieri != null && cantiereFromCantieri.CAN_BeaconPositioning
            && DataFile.Instance.listClaims.Where(x => x.type == "ShowCardPositioning").FirstOrDefault()?.value == "true";

        public string SerialModelSearch
        {
            get => serialModelSearch;
            set
            {
                if (serialModelSearch != value)
                {
                    serialModelSearch = value;
                    OnPropertyChanged(nameof(SerialModelSearch));
                    OnPropertyChanged(nameof(SerialModelVisible));
                }
            }
        }

        public bool SerialModelVisible => !string.IsNullOrEmpty(serialModelSearch);

        public bool Loading
        {
            get => loading;
            set
            {
                if (loading != value)
                {
                    loading = value;
                    OnPropertyChanged(nameof(Loading));
                }
            }
        }

        /// <summary>
        /// No equality check, so every assignment notifies the list, the groups and both visibility
        /// flags.
        /// </summary>
        public List<FlottaMachinesViewModel> ListMachines
        {
            get => listMachines;
            set
            {
                listMachines = value;
                OnPropertyChanged(nameof(ListMachines));
                OnPropertyChanged(nameof(ListMaccGrouped));
                OnPropertyChanged(nameof(MsgVisible));
                OnPropertyChanged(nameof(IsListVisible));
            }
        }

        /// <summary>
        /// MsgVisible and IsListVisible are always opposite; they switch on whether the list is
        /// empty.
        /// </summary>
        public bool MsgVisible => listMachines.Count == 0;
        public bool IsListVisible => listMachines.Count > 0;

        /// <summary>
        /// The machines grouped by site name, built anew on each read.
        /// </summary>
        public List<GruppoCantiere> ListMaccGrouped => listMachines.GroupBy(x => x.Cantiere).OrderBy(g => g.Key)
            .Select(g => new GruppoCantiere(g.Key, g, ColorBackground, ColorButton)).ToList();
        #endregion

        /// <summary>
        /// Is itself a list of machines, so a grouped list can bind to it directly. It also carries
        /// the site name as the key and copies the parent's colours for the header.
        /// </summary>
        public class GruppoCantiere : List<FlottaMachinesViewModel>
        {
            public string Cantiere { get; set; }
            public Color ColorBackground { get; set; }
            public Color ColorButton { get; set; }

            public GruppoCantiere(string cantiere, IEnumerable<FlottaMachinesViewModel> macchine, Color colorBackground, Color colorButton) : base(macchine)
            {
                Cantiere = cantiere;
                ColorBackground = colorBackground;
                ColorButton = colorButton;
            }
        }

        /// <summary>
        /// Each filter is skipped when its argument is empty, null or zero. With all four empty,
        /// every cached machine is listed.
        /// </summary>
        public FlottaViewModelGroup(string serial, string alias, CAN_Cantiere c, int idUsr)
        {
            CantiereFromCantieri = c;
            // Joins only the non-empty parts. For example, serial "123" and alias "X5" give "123 -
            // X5"; only "123" gives "123"; both empty give "", which hides the search header.
            SerialModelSearch = string.Join(" - ", new[] { serial, alias }.Where(x => !string.IsNullOrEmpty(x)));

            // The Where calls below are deferred and compose into one query. It is evaluated only
            // by the ToList below.
            IEnumerable<MCC_RGL_Machines> macchine = DataFile.Instance.machinesLists;
            // Matches a substring of the numeric serial, or a case-insensitive substring of its
            // alias. A null alias counts as "". For example, "45" matches serial 12345 or alias
            // "ab45".
            if (!string.IsNullOrEmpty(serial))
                macchine = macchine.Where(x => x.MCC_Numero_Serie_ZENNELIX.ToString().Contains(serial) || (x.MCC_Numero_Serie_ZENNELIX_Alias ?? "").ToUpper().Contains(serial.ToUpper()));
            // Keeps machines whose model's Alias equals the given alias exactly, case-sensitively.
            if (!string.IsNullOrEmpty(alias))
                macchine = macchine.Where(x => DataFile.Instance.modelliBase64Lists.Any(m => m.MDL_Id == x.MCC_MDL_Id_Macchina && m.Alias == alias));
            if (c != null)
                macchine = macchine.Where(x => x.MCC_CAN_Id == c.CAN_ID);
            if (idUsr != 0)
                macchine = macchine.Where(x => x.MCC_AUS_USR_Id == idUsr);

            // Sorted by NumeroSerieAlias. The model passed to each item is null when no model in
            // the cache has a matching id.
            ListMachines = macchine.OrderBy(x => x.NumeroSerieAlias)
                .Select(x => new FlottaMachinesViewModel(x, DataFile.Instance.modelliBase64Lists.Where(m => m.MDL_Id == x.MCC_MDL_Id_Macchina).FirstOrDefault()))
                .ToList();

            // Not awaited, so the constructor returns while the items are still loading.
            caricaDati();

            // Bumping the counter makes the running timer see a mismatch on its next tick and
            // stop.
            MessagingCenter.Subscribe<object>(this, "StopTimer", (sender) => { timerCorrente++; });
            // A new start also bumps the counter, so any older timer stops on its next tick and
            // only one keeps polling.
            MessagingCenter.Subscribe<object>(this, "StartTimer", (sender) => { avviaTimer(); });
            avviaTimer();
        }

        async void caricaDati()
        {
            Loading = true;
            // All items load in parallel; Loading turns false only when every item has finished.
            await Task.WhenAll(listMachines.Select(x => x.caricaDati()));
            Loading = false;
        }

        /// <summary>
        /// Every 30 s, while this view model still backs the shown page and no newer start or a
        /// stop came, reads the machines from the server and updates the states.
        /// </summary>
        void avviaTimer()
        {
            // Pre-increment: with timerCorrente at 0, this timer gets generation 1 and the counter
            // becomes 1.
            int timer = ++timerCorrente;
            Device.StartTimer(TimeSpan.FromSeconds(30), () =>
            {
                // Returning false ends the Device.StartTimer recurrence. It also ends once another
                // page's binding context replaces this one. The first check happens 30 s after the
                // start.
                if (timer != timerCorrente || Application.Current.MainPage.BindingContext != this)
                    return false;
                // Not awaited, so a slow request does not delay the next tick and two requests can
                // overlap.
                aggiornaStati();
                return true;
            });
        }

        async void aggiornaStati()
        {
            try
            {
                // Fetches the whole machine list on each tick, not only the listed machines.
                List<MCC_RGL_Machines> macchine = await API.Instance.GetMachines();
                foreach (var macchina in listMachines)
                {
                    // Matches by the serial's string form against each item's NumeroSerie. Items
                    // with no match keep their old state.
                    var aggiornata = macchine.Where(x => x.MCC_Numero_Serie_ZENNELIX.ToString() == macchina.NumeroSerie).FirstOrDefault();
                    if (aggiornata != null)
                        macchina.Stato = aggiornata.Stato;
                }
            }
            catch
            {
            }
        }
    }
}
