/*
 * Bindable model for one named, indexed group of scheduled command rows. Name, Index and
 * ScheduledCommands raise PropertyChanged only when their value actually changes. CanAdd is
 * derived from the list size, so it is announced whenever the list instance is replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Zennelix.Models
{
    public class WeeklyModel : INotifyPropertyChanged
    {
        public WeeklyModel()
        {
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }

        }
        /// <summary>
        /// Index is backed by a private auto-property instead of a plain field, and it behaves the
        /// same way.
        /// </summary>
        int index { get; set; }
        public int Index {
            get { return index; }
            set
            {
                if (index!= value)
                {
                    index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        List<WSC_WeeklyScheduledCommandsZone> scheduledCommands;
        public List<WSC_WeeklyScheduledCommandsZone> ScheduledCommands
        {
            get { return scheduledCommands; }
            set
            {
                if (scheduledCommands != value)
                {
                    scheduledCommands = value;
                    OnPropertyChanged("ScheduledCommands");
                    // CanAdd has no setter, so its notification is raised here alongside the list
                    // change. Adding items to the same List does not trigger it.
                    OnPropertyChanged("CanAdd");

                }
            }
        }
        public bool CanAdd
        {
            get
            {
                // ScheduledCommands must be set before CanAdd is read, because it starts as null.
                // With 1 command CanAdd is true, and with 2 or more it is false.
                return ScheduledCommands.Count < 2;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
