/*
 * Bundles two timestamps, a map of boolean states and a list of telemetriaModelLancette readings.
 * getListTelemetriaModel builds the boolean map from flag configurations and a raw byte array.
 */
using System;
using System.Collections.Generic;

namespace Zennelix.Models
{
    public class telemetriaJsonTransfer
    {
        public DateTime dateTelemetria { get; set; }
        public DateTime dateNow { get; set; }
        //chiave stringa --> appKey presente nei viewModel della homePage
        public IDictionary<string,bool> listaSemafori { get; set; }
        public List<telemetriaModelLancette> listaRegistrazione { get; set; }

        //passando la lista delle configurazioni flag e l'array di numeri del byte in arrivo ritorno un dizionario <chiave, valore:bool>
        public static IDictionary<string, bool> getListTelemetriaModel(List<TLF_TelemetriaFlag> listFlag, byte[] listByte)
        {
            // Each flag is decoded in turn. TLF_Flag "F1" to "F7" selects listByte[0] to
            // listByte[6], and the selected byte is ANDed with the hexadecimal mask. A nonzero
            // result means true.
            IDictionary<string, bool> flagStates = new Dictionary<string, bool>();
            foreach (var flag in listFlag)
            {
                bool isSet = false;
                // Convert.ToByte with base 16 throws FormatException on non-hex text and
                // OverflowException above FF.
                byte byteToCheckByte = Convert.ToByte(flag.TLF_Byte_To_Check, 16);
                switch (flag.TLF_Flag)
                {
                    case "F1":
                        // For example, mask "0C" (12) against a byte of 0x08 gives 8 AND 12 = 8,
                        // which is nonzero, so the flag is true. The same mask against 0x01 gives
                        // 0, so the flag is false.
                        isSet = Convert.ToBoolean(listByte[0] & byteToCheckByte);
                        break;
                    case "F2":
                        isSet = Convert.ToBoolean(listByte[1] & byteToCheckByte);
                        break;
                    case "F3":
                        isSet = Convert.ToBoolean(listByte[2] & byteToCheckByte);
                        break;
                    case "F4":
                        isSet = Convert.ToBoolean(listByte[3] & byteToCheckByte);
                        break;
                    case "F5":
                        // listByte must be long enough for the highest flag in use, or the access
                        // throws IndexOutOfRangeException. For example, "F5" needs at least 5
                        // bytes.
                        isSet = Convert.ToBoolean(listByte[4] & byteToCheckByte);
                        break;
                    case "F6":
                        isSet = Convert.ToBoolean(listByte[5] & byteToCheckByte);
                        break;
                    case "F7":
                        isSet = Convert.ToBoolean(listByte[6] & byteToCheckByte);
                        break;
                }
                // When two flags share an App_Key, the later one in listFlag overwrites the
                // earlier. A null key throws.
                if (flagStates.ContainsKey(flag.TLF_App_Key))
                {
                    flagStates[flag.TLF_App_Key] = isSet;
                }else
                {
                    flagStates.Add(flag.TLF_App_Key, isSet);
                }
            }
            return flagStates;
        }
    }
}
