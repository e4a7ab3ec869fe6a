/*
 * Lists the parameters of one group of a machine's board and lets the user change them through a
 * two-column picker before sending the changes. The view model's constructor reads the group's
 * rows from the local database and wraps each in a ParameterCell that shows the value the machine
 * last uploaded. A row's EditParamsCommand stores that row as SelectedParam on the shared view
 * model and fills the picker lists. It must run before ChangeParamsCommand, which reads them,
 * turns the choice into the integer the machine takes and queues it. SaveCommand posts every
 * queued value and, on success, reloads the uploaded records.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Zennelix.Views;
using System.Net.Http;
using Zennelix.Models;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Windows.Input;
using Plugin.FirebasePushNotification;
using Plugin.Connectivity;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// One row of the parameter list, built from a parameter's database row; it keeps a reference
    /// back to the page's view model so its command can drive that view model's picker.
    /// </summary>
    public class ParameterCell 
    {
        public String DescrizioneParametro {get;set;}
        public String IdParametroString {get;set;}
        public String UnitaDiMisuraParametro {get; set;}
        public int Min { get; set; }
        public int Max { get; set; }
        public float Precisione { get; set; }
        /// <summary>
        /// When 0, users for whom Disbled is true see "-" instead of the value.
        /// </summary>
        public int IFNotEditShowVisible { get; set; }
        public int EditLevel { get; set; }
        /// <summary>
        /// Text shown for the value, set by the view model's valoreDaMostrare.
        /// </summary>
        public string ValoreSettatoOra { get; set; }
        public int IndexForSavingData { get; set; }
        public string PCM_UM { get; set; }
        public int? PMC_PMD_Id { get; set; }
        public SetParametriPageViewModel ParamVM { get; set; }
        public Color ColorEnable { get; set; }
        public Color ColorDisable { get; set; }
        public ParameterCell(PMC_ParametriMacchina parametro, Color colorEnable,Color colorDisable, SetParametriPageViewModel paramVM) {
            ParamVM = paramVM;
            ColorEnable = colorEnable;
            ColorDisable = colorDisable;
            Max = parametro.PMC_Max;
            Min = parametro.PMC_Min;
            DescrizioneParametro = parametro.PMC_Descrizione;
            IdParametroString = parametro.PMC_Parametro;
            Precisione = parametro.PMC_Precisione;
            UnitaDiMisuraParametro = parametro.PMC_UM;
            IFNotEditShowVisible = parametro.PMC_IfNotEditShowValue;
            IndexForSavingData = parametro.PMC_Id;
            PCM_UM = parametro.PMC_UM;
            PMC_PMD_Id = parametro.PMC_PMD_Id;
            EditLevel = parametro.PMC_EditLevel;

            // canExecute is always true, so any row can open the picker; the view model refuses
            // the change later if the user may not edit it.
            EditParamsCommand = new Command(
               execute: () =>
               {
                   ExecuteEditParams();
               },
               canExecute: () =>
               {
                   return CanExecuteEditParams();
               });
        }
        public ICommand EditParamsCommand { protected set; get; }
        /// <summary>
        /// Fills the picker columns for this row. With no unit the parameter is a dictionary, and
        /// the right column lists the labels of its values. With a unit the right column lists
        /// every integer from Min to Max: Min 0 and Max 3 gives 0, 1, 2, 3, and Min above Max gives
        /// none.
        /// </summary>
        protected async void ExecuteEditParams()
        {
            ParamVM.SelectedParam = this;

            ParamVM.PickerVisible = true;
            List<CustomCell> tmp = new List<CustomCell>();
            if (String.IsNullOrEmpty(PCM_UM))
            {
                ParamVM.AlsoLeft = false;
                // Without a dictionary id the right column stays empty, so nothing can be selected
                // and the view model's selection check stops the change.
                if (PMC_PMD_Id != null)
                {
                    foreach (PMV_ParametriDizionariValori val in App.database.Table<PMV_ParametriDizionariValori>().Where((t) => t.PMV_PMD_Id == PMC_PMD_Id).ToList())
                    {
                        tmp.Add(new CustomCell(val.PMV_Value));
                    }

                }
                ParamVM.RightList = tmp;
            }
            else
            {
                // Only a precision of exactly 10 shows the left column of 0 to 9; any other
                // precision shows the integer range alone.
                ParamVM.AlsoLeft = Precisione == 10;
                for (int i = Min; i <= Max; i++)
                {
                    tmp.Add(new CustomCell(i));
                }
                ParamVM.RightList = tmp;
                // The left digit becomes the tenths, because the view model combines the columns
                // as right × 10 + left.
                if (ParamVM.AlsoLeft)
                {
                    List<CustomCell> tmp2 = new List<CustomCell>();
                    for (int i = 0; i < 10; i++)
                    {
                        tmp2.Add(new CustomCell(i));
                    }
                    ParamVM.LeftList = tmp2;
                }
            }
        }
        protected bool CanExecuteEditParams()
        {
            return true;
        }

        /// <summary>
        /// Text colour follows Disbled: the enabled colour when the current user may edit this row,
        /// the disabled colour otherwise.
        /// </summary>
        public Color ColorWords{
            get{
                if(!Disbled){
                    return ColorEnable;
                }else{
                    return ColorDisable; 
                }
            }
        }
        /// <summary>
        /// True when the logged user may not edit this row. The Admin role can edit every row. A
        /// user with the technician role is blocked from EditLevel 3 up, and any other user from
        /// EditLevel 2 up. For example, EditLevel 2 is editable by a technician but not by an
        /// ordinary user.
        /// </summary>
        public bool Disbled{
            get{
                if(DataFile.Instance.userLogged.AUS_Role == "Admin") return false;
                if(DataFile.Instance.userLogged.HasTechRole){
                    if(EditLevel >= 3){
                        return true;
                    }else{
                        return false;
                    }
                }else{
                    if(EditLevel >= 2){
                        return true;
                    }else{
                        return false;
                    }
                }
            }
        }
        
    }
    public class SaveDataForAPI {
        public String Parametro { get; set; }
        public int Valore { get; set; }
    }
    /// <summary>
    /// One picker entry. value is an int in numeric columns and a string label in dictionary
    /// columns, and ExecuteChangeParamsCmd casts it back to match.
    /// </summary>
    public class CustomCell {
        public Object value { get; set; }
        public CustomCell(Object val) {
            value = val;
        }
    }

    /// <summary>
    /// The parameters of one group (type and, when given, sub-type) of the machine's board, with
    /// the values the machine last uploaded; changed values are sent with PostMachineRegParameters.
    /// </summary>
    public class SetParametriPageViewModel : GenericViewModel
    {
        #region Variabili classe
        /// <summary>
        /// The machine whose parameters are shown; its MS serial number addresses the save and
        /// reload calls.
        /// </summary>
        private MCC_RGL_Machines machine;

        /// <summary>
        /// Changed values by parameter name, waiting to be sent.
        /// </summary>
        private Dictionary<string, int> valoriModificati = new Dictionary<string, int>();

        private string label;
        public string Label { get { return label; } set { if (label != value) { label = value; OnPropertyChanged("Label"); } } }

        private string modelName;
        public string ModelName { get { return modelName; } set { if (modelName != value) { modelName = value; OnPropertyChanged("ModelName"); } } }

        private string numeroMatricola;
        public string NumeroMatricola { get { return numeroMatricola; } set { if (numeroMatricola != value) { numeroMatricola = value; OnPropertyChanged("NumeroMatricola"); } } }

        private List<ParameterCell> listParameter = new List<ParameterCell>();
        public List<ParameterCell> ListParameter { get { return listParameter; } set { if (listParameter != value) { listParameter = value; OnPropertyChanged("ListParameter"); } } }

        public ParameterCell SelectedParam { get; set; }

        private bool pickerVisible;
        public bool PickerVisible { get { return pickerVisible; } set { if (pickerVisible != value) { pickerVisible = value; OnPropertyChanged("PickerVisible"); } } }

        private bool alsoLeft;
        /// <summary>
        /// The decimal column is shown beside the integer one; otherwise the integer column alone.
        /// </summary>
        public bool AlsoLeft { get { return alsoLeft; } set { if (alsoLeft != value) { alsoLeft = value; OnPropertyChanged("AlsoLeft"); OnPropertyChanged("OnlyRight"); } } }
        public bool OnlyRight { get { return !alsoLeft; } }

        private List<CustomCell> rightList = new List<CustomCell>();
        /// <summary>
        /// A new list clears the selection, so a value picked for the previous row cannot carry
        /// over.
        /// </summary>
        public List<CustomCell> RightList { get { return rightList; } set { rightList = value; SelectedRight = null; OnPropertyChanged("RightList"); } }

        private List<CustomCell> leftList = new List<CustomCell>();
        /// <summary>
        /// Only rows with a tenths column replace this list. For other rows the old list and
        /// selection stay but are ignored, because AlsoLeft is false.
        /// </summary>
        public List<CustomCell> LeftList { get { return leftList; } set { leftList = value; SelectedLeft = null; OnPropertyChanged("LeftList"); } }

        private CustomCell selectedRight;
        public CustomCell SelectedRight { get { return selectedRight; } set { if (selectedRight != value) { selectedRight = value; OnPropertyChanged("SelectedRight"); } } }

        private CustomCell selectedLeft;
        public CustomCell SelectedLeft { get { return selectedLeft; } set { if (selectedLeft != value) { selectedLeft = value; OnPropertyChanged("SelectedLeft"); } } }

        private bool showSaveData;
        public bool ShowSaveData { get { return showSaveData; } set { if (showSaveData != value) { showSaveData = value; OnPropertyChanged("ShowSaveData"); } } }
        #endregion

        #region Costruttori
        /// <summary>
        /// Reads the parameters of the machine's board that have the given type, in PMC_Index
        /// order. Each row's shown text comes from the uploaded record at the register equal to its
        /// PMC_Index.
        /// </summary>
        public SetParametriPageViewModel(MCC_RGL_Machines machine, MDL_Modelli modello, int tipo, int? subTipo, string label)
        {
            this.machine = machine;
            Label = label;
            ModelName = modello.Alias;
            NumeroMatricola = machine.NumeroSerieAlias;

            ChangeParamsCommand = new Command(() => ExecuteChangeParamsCmd());
            ClosePickerCommand = new Command(() => ExecuteClosePickerCmd());
            SaveCommand = new Command(() => ExecuteSaveCmd());

            int mcbId = ParametriPageViewModel.getBoard(machine, modello).MCB_Id;
            List<ParameterCell> tmp = new List<ParameterCell>();
            foreach (PMC_ParametriMacchina par in App.database.Table<PMC_ParametriMacchina>().Where(x => x.PMC_MCB_Id == mcbId && x.PMC_Tipo == tipo).OrderBy(x => x.PMC_Index).ToList())
            {
                // A group without a sub-type shows every parameter of its type.
                if (subTipo != null && par.PMC_Tipo_Sub != subTipo)
                    continue;
                ParameterCell cell = new ParameterCell(par, ColorTesto, ColorTestoGrey, this);
                cell.ValoreSettatoOra = valoreDaMostrare(cell, valoreRegistrato(par.PMC_Index));
                tmp.Add(cell);
            }
            ListParameter = tmp;
        }
        #endregion

        /// <summary>
        /// The value the machine uploaded for register n: 1-500 from the first record, 501-700
        /// from the second (null there when not recorded).
        /// </summary>
        private int? valoreRegistrato(int n)
        {
            // The property name is built from n: 42 reads RGP_IDREG_42 and 600 reads
            // RGP2_IDREG_600. n must name an existing property of the record.
            if (n <= 500)
                return (int?)typeof(RGP_RegistrazioneParametri).GetProperty("RGP_IDREG_" + n).GetValue(DataFile.Instance.registrazioneParametriFrom1To500Click);
            return (int?)typeof(RGP_RegistrazioneParametri2).GetProperty("RGP2_IDREG_" + n).GetValue(DataFile.Instance.registrazioneParametriFrom501To700Click);
        }

        /// <summary>
        /// A dictionary parameter shows the label of its key; a precision of 10 keeps one decimal
        /// digit in the units (125 shows 12.5). Users who may not edit see the value only when the
        /// parameter allows it.
        /// </summary>
        private string valoreDaMostrare(ParameterCell cell, int? valore)
        {
            // Checked first, so a hidden value shows "-" even for dictionary or decimal
            // parameters.
            if (valore == null || (cell.Disbled && cell.IFNotEditShowVisible == 0))
                return "-";
            if (String.IsNullOrEmpty(cell.PCM_UM))
            {
                // A missing dictionary id is looked up as 0; when no label matches the key, the
                // raw number is shown instead.
                int pmdId = cell.PMC_PMD_Id ?? 0;
                int key = valore.Value;
                PMV_ParametriDizionariValori pmv = App.database.Table<PMV_ParametriDizionariValori>().Where(x => x.PMV_PMD_Id == pmdId && x.PMV_Key == key).FirstOrDefault();
                return pmv != null ? pmv.PMV_Value : valore.ToString();
            }
            // Integer division and remainder split off the tenths, e.g. 7 gives 0.7.
            if (cell.Precisione == 10)
                return (valore.Value / 10) + "." + (valore.Value % 10);
            return valore.ToString();
        }

        #region ChangeParamsCommand
        public ICommand ChangeParamsCommand { get; protected set; }
        /// <summary>
        /// Applies the picker choice to SelectedParam. It stops with an alert when the user may not
        /// edit the row or when a needed column has no selection. Otherwise it only queues the
        /// change, and nothing reaches the machine until SaveCommand runs.
        /// </summary>
        protected async void ExecuteChangeParamsCmd()
        {
            if (SelectedParam.Disbled)
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("soloPerTecniciString"), LOC_Localizations.getLabel("OK"));
                return;
            }
            if (SelectedRight == null || (AlsoLeft && SelectedLeft == null))
            {
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("pleaseEnterOnePar"), LOC_Localizations.getLabel("OK"));
                return;
            }

            // For a numeric row with a tenths column the value is right × 10 + left, e.g. 12 and 5
            // give 125, which valoreDaMostrare shows as 12.5.
            int valore;
            if (String.IsNullOrEmpty(SelectedParam.PCM_UM))
            {
                // The dictionary list shows labels; the machine takes the label's key.
                int pmdId = SelectedParam.PMC_PMD_Id.Value;
                string scelto = (string)SelectedRight.value;
                // The chosen label is matched back to its key; if two values share a label, the
                // first match's key is taken.
                valore = App.database.Table<PMV_ParametriDizionariValori>().Where(x => x.PMV_PMD_Id == pmdId && x.PMV_Value == scelto).First().PMV_Key;
            }
            else
                valore = AlsoLeft ? (int)SelectedRight.value * 10 + (int)SelectedLeft.value : (int)SelectedRight.value;

            // Keyed by parameter name, so changing the same parameter again replaces the queued
            // value instead of adding a second one.
            valoriModificati[SelectedParam.IdParametroString] = valore;
            SelectedParam.ValoreSettatoOra = valoreDaMostrare(SelectedParam, valore);
            // The rows do not notify, so a new list redraws the changed value.
            ListParameter = new List<ParameterCell>(listParameter);
            // ShowSaveData stays true until a save succeeds.
            PickerVisible = false;
            ShowSaveData = true;
        }
        #endregion

        #region ClosePickerCommand
        public ICommand ClosePickerCommand { get; protected set; }
        protected void ExecuteClosePickerCmd()
        {
            PickerVisible = false;
        }
        #endregion

        #region SaveCommand
        public ICommand SaveCommand { get; protected set; }
        /// <summary>
        /// Sends all queued changes in a single call.
        /// </summary>
        protected async void ExecuteSaveCmd()
        {
            int numeroSerieMs = machine.MCC_Numero_Serie_MS.Value;
            // On failure the queue and the save button are kept, so the user can retry with the
            // same changes.
            if (await API.Instance.PostMachineRegParameters(numeroSerieMs, valoriModificati))
            {
                // Cleared only after the server has accepted the values.
                valoriModificati.Clear();
                ShowSaveData = false;
                // The menu's copy is read again, so reopening a group shows what the server holds.
                DataFile.Instance.registrazioneParametriFrom1To500Click = await API.Instance.GetMachineRegParameters(numeroSerieMs);
                DataFile.Instance.registrazioneParametriFrom501To700Click = await API.Instance.GetMachineRegParameters2(numeroSerieMs);
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("parametersSuccessfullySaved"), LOC_Localizations.getLabel("OK"));
            }
            else
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("parametersCouldNotBeSaved"), LOC_Localizations.getLabel("OK"));
        }
        #endregion
    }
}
