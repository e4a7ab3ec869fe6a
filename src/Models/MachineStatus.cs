namespace Zennelix.Models
{
    /// <summary>
    /// Machine state as the server sends it in MCC_RGL_Machines.Stato; -1, the initial value of
    /// a fleet cell, is none of them.
    /// </summary>
    public enum MachineStatus
    {
        WORKING = 0,
        STARTING = 1,
        ALARM = 2,
        ONLINE = 3
    }
}
