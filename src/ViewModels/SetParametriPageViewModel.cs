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
    /// One row of the parameter list, built from a PMC_ParametriMacchina record, which also fills
    /// the shared picker on the page view model when tapped.
    /// </summary>
    public class ParameterCell 
    {
        public String DescrizioneParametro {get;set;}
        public String IdParametroString {get;set;}
        public String UnitaDiMisuraParametro {get; set;}
        public int Min { get; set; }
        public int Max { get; set; }
        public float Precisione { get; set; }
        public int IFNotEditShowVisible { get; set; }
        public int EditLevel { get; set; }
        public string ValoreSettatoOra { get; set; }
        public int IndexForSavingData { get; set; }
        public string PCM_UM { get; set; }
        public int? PMC_PMD_Id { get; set; }
        public SetParametriPageViewModel ParamVM { get; set; }
        public Color ColorEnable { get; set; }
        public Color ColorDisable { get; set; }
        public ParameterCell(PMC_ParametriMacchina tmp, Color colorEnable,Color colorDisable, SetParametriPageViewModel paramVM) {
            ParamVM = paramVM;
            ColorEnable = colorEnable;
            ColorDisable = colorDisable;
            Max = tmp.PMC_Max;
            Min = tmp.PMC_Min;
            DescrizioneParametro = tmp.PMC_Descrizione;
            IdParametroString = tmp.PMC_Parametro;
            Precisione = tmp.PMC_Precisione;
            UnitaDiMisuraParametro = tmp.PMC_UM;
            IFNotEditShowVisible = (int)tmp.PMC_IfNotEditShowValue;
            IndexForSavingData = tmp.PMC_Id;
            PCM_UM = tmp.PMC_UM;
            PMC_PMD_Id = tmp.PMC_PMD_Id;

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
        protected async void ExecuteEditParams()
        {
            // The selected row is set before the lists are filled, so the picker knows which
            // parameter the chosen value belongs to.
            ParamVM.SelectedParam = this;

            ParamVM.PickerVisible = true;
            List<CustomCell> tmp = new List<CustomCell>();
            // A parameter with no unit of measure is a dictionary parameter, so its picker lists
            // the stored dictionary values instead of a numeric range.
            if (String.IsNullOrEmpty(PCM_UM))
            {
                ParamVM.AlsoLeft = false;
                // With no dictionary id the right list is set to empty, so the picker still opens
                // but offers nothing.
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
                // Only a precision of exactly 10 shows the left column of 0 to 10; any other
                // precision shows the integer range alone.
                ParamVM.AlsoLeft = Precisione == 10;
                // Inclusive range, e.g. Min 5 and Max 8 give 5, 6, 7, 8; if Min is greater than
                // Max the list is empty.
                for (int i = Min; (float)i <= Max; i++)
                {
                    tmp.Add(new CustomCell(i));
                }
                ParamVM.RightList = tmp;
                if (ParamVM.AlsoLeft)
                {
                    List<CustomCell> tmp2 = new List<CustomCell>();
                    for (int i = 0; i <= 10; i++)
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
        /// The text colour follows Disbled, so it reflects the logged-in user's role each time it
        /// is read.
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
        /// Admin can always edit. A user with the tech role is locked out from EditLevel 3 up,
        /// anyone else from EditLevel 2 up.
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
    public class CustomCell {
        public Object value { get; set; }
        public CustomCell(Object val) {
            value = val;
        }
    }
}
