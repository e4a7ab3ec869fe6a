namespace Zennelix.BlackBoxPages
{
    /// <summary>
    /// Modbus RTU frames for the black-box board (unit 1), without their CRC, which IModBus appends.
    /// Read frames are [unit, 0x03, addrHi, addrLo, 0, count] and get count*2+5 bytes back. Writes of
    /// one register are whole FC06 frames; longer writes are FC16 headers [unit, 0x10, addrHi,
    /// addrLo, 0, count, byteCount] followed by the data. Holding registers:
    ///   0-1 serial number (Int32)      2-3 RFID key (Int32)        4 RFID state     5 connection state
    ///   6-9 accelerometer sensitivity: general, X, Y, Z
    ///   10-17 debug: HitCounter, CsqGsm, StateGsm, MinPeriodic, SecPeriodic, NumPeriodic, NumCharge, NumBeacon
    ///   20-35 telemetry (32 bytes)     40-44 Wi-Fi password (10 ASCII bytes)
    ///   50-89 APN: URL 50-69 (40 bytes), user 70-79 (20), password 80-89 (20)
    ///   90-99 ICCID (20 ASCII bytes)
    ///   100, 140, 180, 220, 260: Wi-Fi networks 1-5, 31 registers each (SSID 41 bytes + password 21)
    /// </summary>
    public static class BufferData
    {
        #region READ
        public static readonly byte[] NumeroMatricola = new byte[] { 0x01, 0x03, 0x00, 0, 0x00, 2 };
        public static readonly byte[] keyRFID = new byte[] { 0x01, 0x03, 0x00, 2, 0x00, 2 };
        public static readonly byte[] statoRFID = new byte[] { 0x01, 0x03, 0x00, 4, 0x00, 1 };
        public static readonly byte[] StatoConnessione = new byte[] { 0x01, 0x03, 0x00, 5, 0x00, 1 };
        public static readonly byte[] SensibilitaGeneraleAccelerometroTuttiEQuattro = new byte[] { 0x01, 0x03, 0x00, 6, 0x00, 4 };
        public static readonly byte[] debug = new byte[] { 0x01, 0x03, 0x00, 10, 0x00, 8 };
        public static readonly byte[] telemetria = new byte[] { 0x01, 0x03, 0x00, 20, 0x00, 16 };
        public static readonly byte[] passwordWIFI = new byte[] { 0x01, 0x03, 0x00, 40, 0x00, 5 };
        public static readonly byte[] APN = new byte[] { 0x01, 0x03, 0x00, 50, 0x00, 40 };
        public static readonly byte[] ICCID = new byte[] { 0x01, 0x03, 0x00, 90, 0x00, 10 };
        #endregion

        #region WRITE
        public static readonly byte[] statoRFIDEnableWrite = new byte[] { 0x01, 0x06, 0x00, 4, 0x00, 1 };
        public static readonly byte[] statoRFIDDiseableWrite = new byte[] { 0x01, 0x06, 0x00, 4, 0x00, 0 };
        public static readonly byte[] SetSensibilitaAccelerometro = new byte[] { 0x01, 0x10, 0x00, 6, 0x00, 4, 8 };
        public static readonly byte[] SetPasswordWIFI = new byte[] { 0x01, 0x10, 0x00, 40, 0x00, 5, 10 };
        public static readonly byte[] SetAPN_URL = new byte[] { 0x01, 0x10, 0x00, 50, 0x00, 20, 40 };
        public static readonly byte[] SetAPN_USER = new byte[] { 0x01, 0x10, 0x00, 70, 0x00, 10, 20 };
        public static readonly byte[] SetAPN_PWD = new byte[] { 0x01, 0x10, 0x00, 80, 0x00, 10, 20 };
        public static readonly byte[] SetWifiSSID1 = new byte[] { 0x01, 0x10, 0x00, 100, 0x00, 31, 62 };
        public static readonly byte[] SetWifiSSID2 = new byte[] { 0x01, 0x10, 0x00, 140, 0x00, 31, 62 };
        public static readonly byte[] SetWifiSSID3 = new byte[] { 0x01, 0x10, 0x00, 180, 0x00, 31, 62 };
        public static readonly byte[] SetWifiSSID4 = new byte[] { 0x01, 0x10, 0x00, 220, 0x00, 31, 62 };
        public static readonly byte[] SetWifiSSID5 = new byte[] { 0x01, 0x10, 0x01, 0x04, 0x00, 31, 62 };
        #endregion
    }
}
