/*
 * Holds string constants used as message keys, each value spelled exactly like its field name.
 * Because keys are compared as plain strings, sender and receiver match only when both use the
 * same constant, and a near-duplicate such as StartTimer versus StartTimerSIM is a different key.
 */
namespace Zennelix.Message
{
    /// <summary>
    /// These are const fields, so their values are compiled into every referencing assembly, and
    /// changing one requires rebuilding those callers.
    /// </summary>
    public class MessangerKeys
    {
        public const string GoToCantieri = "GoToCantieri";
        public const string GoToFlotta = "GoToFlotta";
        public const string GoToMaps = "GoToMaps";
        public const string Logout = "Logout";
        public const string AddPins = "AddPins";
        public const string AddPinsWorkspace = "AddPinsWorkspace";
        public const string AddMaps = "AddMaps";
        public const string Move = "Move";
        public const string ResumeApp = "ResumeApp";
        public const string ShowFrame = "ShowFrame";
        public const string SleepingApp = "SleepingApp";
        public const string StartSensing = "StartSensing";
        public const string StartTelemetry = "StartTelemetry";
        public const string StartTimer = "StartTimer";
        public const string StartTimerSIM = "StartTimerSIM";
        public const string StartTimerIntervention = "StartTimerIntervention";
        public const string StopTelemetry = "StopTelemetry";
        public const string StopTimer = "StopTimer";
    }
}
