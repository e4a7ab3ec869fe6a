/*
 * Plain data for one weekly scheduled command tied to an MCC id. The day, index, time and command
 * fields may each be null.
 */
using System;

namespace Zennelix.Models
{
    public class WSC_WeeklyScheduledCommands
    {
        public int WSC_Id { get; set; }
        public int WSC_MCC_Id { get; set; }
        public int? WSC_Day{ get; set; }

        public int? WSC_Index { get; set; }
        public TimeSpan? WSC_Time { get; set; }
        public int? WSC_Command { get; set; }
    }
}
