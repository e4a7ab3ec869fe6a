/*
 * Wraps one weekly scheduled command for data binding and pairs it with a list of ZoneCmd options.
 * Changes to WSC_Id, WSC_Time, WSC_Command and the list raise PropertyChanged. The UpdateWSC
 * command snapshots the current values into a new WSC_WeeklyScheduledCommands and posts it through
 * API.Instance, showing an alert when the post returns false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Zennelix.ViewModels;
using Xamarin.Forms;

namespace Zennelix.Models
{
    public class WSC_WeeklyScheduledCommandsZone:INotifyPropertyChanged
    {
        
        /// <summary>
        /// The constructor copies the field values from sch, but it stores list by reference, so
        /// later edits to that list also appear here.
        /// </summary>
        public WSC_WeeklyScheduledCommandsZone(WSC_WeeklyScheduledCommands sch,  List<ZoneCmd> list)
        {
            WSC_Id = sch.WSC_Id;
            WSC_MCC_Id = sch.WSC_MCC_Id;
            WSC_Day = sch.WSC_Day;
            WSC_Time = sch.WSC_Time;
            WSC_Command = sch.WSC_Command;
            WSC_Index = sch.WSC_Index;
            ListZoneCommandSet = list;
            // UpdateWSC can always execute because its predicate always returns true.
            UpdateWSC = new Command(
                () => ExecuteUpdateWSCCmd(),
                () => CanExecuteUpdateWSCCmd());
        }

        List<ZoneCmd> listZoneCommandSet = new List<ZoneCmd>();

        private int wsc_Id;
        public int WSC_Id
        {
            get { return wsc_Id; }
            set
            {
                if (wsc_Id != value)
                {
                    wsc_Id = value;
                    OnPropertyChanged("WSC_Id");
                }
            }
        }
        /// <summary>
        /// WSC_MCC_Id, WSC_Day and WSC_Index raise no change notifications, so bound views do not
        /// refresh if these values are set after binding.
        /// </summary>
        public int WSC_MCC_Id { get; set; }

        public int? WSC_Day { get; set; }

        public int? WSC_Index { get; set; }

        private TimeSpan? wsc_Time;
        public TimeSpan? WSC_Time
        {
            get { return wsc_Time; }
            set
            {
                // Nullable comparison treats two nulls as equal, so setting null over null raises
                // no event.
                if (wsc_Time != value)
                {
                    wsc_Time = value;
                    OnPropertyChanged("WSC_Time");
                }
            }
        }
        private int? wsc_Command;
        public int? WSC_Command
        {
            get { return wsc_Command; }
            set
            {
                if (wsc_Command != value)
                {
                    wsc_Command = value;
                    OnPropertyChanged("WSC_Command");
                }
            }
        }

        public List<ZoneCmd> ListZoneCommandSet
        {
            get { return listZoneCommandSet; }
            set
            {
                // This is a reference comparison, so assigning the same list instance again
                // notifies nothing, even if its items changed.
                if (listZoneCommandSet != value)
                {
                    listZoneCommandSet = value;
                    OnPropertyChanged("ListZoneCommandSet");
                }
            }
        }


        public ICommand UpdateWSC { get; protected set; }

        protected bool CanExecuteUpdateWSCCmd()
        {
            return true;
        }
        /// <summary>
        /// Runs fire-and-forget from the Command, so the bool result from postScheduledCommand is
        /// discarded. A failure becomes visible only through the alert.
        /// </summary>
        protected async void ExecuteUpdateWSCCmd()
        {
            // A snapshot is built here so the post carries whatever values the UI has edited up to
            // this moment.
            var sch = new WSC_WeeklyScheduledCommands
            {
                WSC_Id = WSC_Id,
                WSC_MCC_Id = WSC_MCC_Id,
                WSC_Day = WSC_Day,
                WSC_Time = WSC_Time,
                WSC_Index = WSC_Index,
                WSC_Command = WSC_Command
            };
            await postScheduledCommand(sch);
        }

        private async Task<bool> postScheduledCommand(WSC_WeeklyScheduledCommands wsc)
        {
            var result = await API.Instance.PostScheduledCommand(wsc);
            if (!result)
            {
                // The alert title, message and button text all come from localized labels.
                await Application.Current.MainPage.DisplayAlert(LOC_Localizations.getLabel("attenzioneString"), LOC_Localizations.getLabel("Error"), LOC_Localizations.getLabel("OK"));
            }
            return result;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }    
    }
}
