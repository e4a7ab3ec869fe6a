using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Zennelix.Models;
using Zennelix.Views.BravaTecPages;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// The parameter groups of the machine's board, from the PGR/PGV tables synced at login; a
    /// group opens its parameters on SetParametriPage.
    /// </summary>
    public class ParametriPageViewModel : GenericViewModel
    {
        #region Variabili classe
        private string modelName;
        public string ModelName { get { return modelName; } set { if (modelName != value) { modelName = value; OnPropertyChanged("ModelName"); } } }

        private string numeroMatricola;
        public string NumeroMatricola { get { return numeroMatricola; } set { if (numeroMatricola != value) { numeroMatricola = value; OnPropertyChanged("NumeroMatricola"); } } }

        private List<ParametriGruppoCell> listParams = new List<ParametriGruppoCell>();
        public List<ParametriGruppoCell> ListParams { get { return listParams; } set { if (listParams != value) { listParams = value; OnPropertyChanged("ListParams"); } } }
        #endregion

        #region Costruttori
        public ParametriPageViewModel(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            ModelName = modello.Alias;
            NumeroMatricola = machine.NumeroSerieAlias;

            int mcbId = getBoard(machine, modello).MCB_Id;
            List<PGV_ParametriGruppiValori> valori = App.database.Table<PGV_ParametriGruppiValori>().ToList();
            // Groups are listed by type, each followed by its sub-types.
            ListParams = App.database.Table<PGR_ParametriGruppi>().Where(x => x.PGR_MCB_ID == mcbId && x.PGR_Tipo != null).ToList()
                .OrderBy(x => x.PGR_Tipo).ThenBy(x => x.PGR_Tipo_Sub)
                .Select(x => new ParametriGruppoCell(machine, modello, x, valori.FirstOrDefault(v => v.PGV_Id == x.PGR_PGV_Id))).ToList();
        }
        #endregion

        /// <summary>
        /// The machine's board as TelemetriaBlackBoxViewModel finds it: by board name and macro
        /// model, else the macro model's first board, else the first board.
        /// </summary>
        public static MCB_MacroModelBoard getBoard(MCC_RGL_Machines machine, MDL_Modelli modello)
        {
            return App.database.Table<MCB_MacroModelBoard>().Where(x => x.MCB_Board == machine.MCC_MCB_Board && x.MCB_MCM_Id == modello.MDL_MCM_Id).FirstOrDefault()
                ?? App.database.Table<MCB_MacroModelBoard>().Where(x => x.MCB_MCM_Id == modello.MDL_MCM_Id).FirstOrDefault()
                ?? App.database.Table<MCB_MacroModelBoard>().FirstOrDefault();
        }
    }

    /// <summary>
    /// One group row: a sub-type is indented under its type and shows no icon.
    /// </summary>
    public class ParametriGruppoCell : GenericViewModel
    {
        public string label { get; set; }
        public string image { get; set; }
        public Thickness Margin { get; set; }

        public ParametriGruppoCell(MCC_RGL_Machines machine, MDL_Modelli modello, PGR_ParametriGruppi gruppo, PGV_ParametriGruppiValori valore)
        {
            label = valore != null ? valore.PGV_Group : "";
            image = gruppo.PGR_Tipo_Sub == null ? "parametriIcon.png" : null;
            Margin = new Thickness(gruppo.PGR_Tipo_Sub == null ? 60 : 80, 0, 0, 0);
            GoToPageCommand = new Command(() => ExecuteGoToPageCmd(machine, modello, gruppo));
        }

        #region GoToPageCommand
        public ICommand GoToPageCommand { get; protected set; }
        protected void ExecuteGoToPageCmd(MCC_RGL_Machines machine, MDL_Modelli modello, PGR_ParametriGruppi gruppo)
        {
            Application.Current.MainPage.Navigation.PushModalAsync(new SetParametriPage(machine, modello, gruppo.PGR_Tipo.Value, gruppo.PGR_Tipo_Sub, label));
        }
        #endregion
    }
}
