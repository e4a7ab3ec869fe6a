/*
 * Loads a machine's maintenance records once, when the view model is built. Loading switches the
 * list and the empty message between hidden and shown.
 */
using System;
using System.Collections.Generic;
using Zennelix.Models;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// The machine's maintenance history from the server; a tapped record opens
    /// DetailMainteinancePage (ListMainteinancePage.ListView_ItemTapped).
    /// </summary>
    public class MainteinanceListViewModel : GenericViewModel
    {
        #region Variabili classe
        /// <summary>
        /// Injected so the list can be read through any IAPI implementation.
        /// </summary>
        private readonly IAPI _API;

        private string numeroSerieAlias;
        public string NumeroSerieAlias { get { return numeroSerieAlias; } set { if (numeroSerieAlias != value) { numeroSerieAlias = value; OnPropertyChanged("NumeroSerieAlias"); } } }

        private string modelAlias;
        public string ModelAlias { get { return modelAlias; } set { if (modelAlias != value) { modelAlias = value; OnPropertyChanged("ModelAlias"); } } }

        private bool loading;
        /// <summary>
        /// Also notifies both visibility flags, which depend on Loading.
        /// </summary>
        public bool Loading { get { return loading; } set { if (loading != value) { loading = value; OnPropertyChanged("Loading"); OnPropertyChanged("ListMainteinanceVisible"); OnPropertyChanged("NoMainteinanceVisible"); } } }

        private List<RIM_Registrazione_Intervento_Manutenzione> listMainteinance = new List<RIM_Registrazione_Intervento_Manutenzione>();
        public List<RIM_Registrazione_Intervento_Manutenzione> ListMainteinance { get { return listMainteinance; } set { if (listMainteinance != value) { listMainteinance = value; OnPropertyChanged("ListMainteinance"); OnPropertyChanged("ListMainteinanceVisible"); OnPropertyChanged("NoMainteinanceVisible"); } } }

        /// <summary>
        /// While Loading, both this and NoMainteinanceVisible are false, so neither the list nor
        /// the message shows.
        /// </summary>
        public bool ListMainteinanceVisible { get { return !Loading && ListMainteinance.Count > 0; } }

        public bool NoMainteinanceVisible { get { return !Loading && ListMainteinance.Count == 0; } }
        #endregion

        #region Costruttori
        /// <summary>
        /// modello must not be null, as its Alias is read directly. The load is started without
        /// being awaited.
        /// </summary>
        public MainteinanceListViewModel(MCC_RGL_Machines machine, MDL_Modelli modello, IAPI API)
        {
            _API = API;
            NumeroSerieAlias = machine.NumeroSerieAlias;
            ModelAlias = modello.Alias;
            getListMainteinance(machine.MCC_Numero_Serie_ZENNELIX);
        }
        #endregion

        /// <summary>
        /// Any failure shows the empty-list message, as AlarmsViewModel does.
        /// </summary>
        private async void getListMainteinance(long numeroSerieZennelix)
        {
            Loading = true;
            try
            {
                // A null result is replaced by an empty list, so Count is always safe to read.
                ListMainteinance = await _API.GetMachineMainteinance(numeroSerieZennelix) ?? new List<RIM_Registrazione_Intervento_Manutenzione>();
            }
            catch (Exception)
            {
                ListMainteinance = new List<RIM_Registrazione_Intervento_Manutenzione>();
            }
            // Reached after both success and failure, so the spinner always stops.
            Loading = false;
        }
    }
}
