using Zennelix.Models;
using Xamarin.Forms;

namespace Zennelix.Calc
{
    public static class GenericCalc
    {

        /// <summary>
        /// Health in percent. Each recharge costs two cycles and a complete one gives one back,
        /// floored at 0. E.g. N 1000, 300 total and 100 complete gives (1000+100-600)/1000 = 50.0.
        /// </summary>
        private static double? getBatteryStatus(double ricaricheTot, double ricaricheComplate, double nCicliTotaliStimati)
        {
           return System.Math.Round(System.Math.Max((nCicliTotaliStimati + ricaricheComplate - 2 * ricaricheTot) / nCicliTotaliStimati, 0) * 100, 1);
        }

        public static double? getBatteryStatus(double ricaricheTot, double ricaricheComplate, double nCicliTotaliStimati, double sumAh, double battCapacity)
        {
            // Average Ah per recharge, scaled by 85 over the capacity. E.g. 6000 Ah over 100
            // recharges at 85 Ah capacity gives 60, which multiplies the cycle estimate by about
            // 1.33. With no recharges yet there is no average, so no value.
            if (ricaricheTot == 0)
                return null;
            double IndUsoAver = (sumAh / ricaricheTot) * 85 / battCapacity;
            double nCicliTotaliStimati2 = nCicliTotaliStimati * 151.43 * System.Math.Pow(IndUsoAver, -1.157);
            return getBatteryStatus(ricaricheTot, ricaricheComplate, nCicliTotaliStimati2);
        }

        public static double getKwhTotali(double AhCensed,int cicliCensed,double cicliRicaricaTotali, double eff_batt)
        {
            // E.g. 500 Ah over 50 censed cycles, 200 total cycles and efficiency 0.9 gives
            // 22.5*500*4/900 = 50.
            return 22.5* AhCensed * (cicliRicaricaTotali / cicliCensed) / (eff_batt * 1000); 
        }
        public static double getCO2Equivalente(double AhCensed, int cicliCensed, double cicliRicaricaTotali, double coeffCO2, double eff_batt)
        {
            return coeffCO2 * getKwhTotali(AhCensed, cicliCensed, cicliRicaricaTotali,eff_batt);
        }

        public static double getC02Stimata(MDL_Modelli modello,double superficie,double coeffCO2)
        {
            // Gives NaN rather than 0 when the model is unknown or has no power meter. E.g. 2 *
            // 1000 * 0.5 / 1000 = 1.
            if (modello?.MDL_Power_meter !=null)
            return modello.MDL_Power_meter.Value * superficie * coeffCO2 / 1000;
            return double.NaN;
        }


    }
}
