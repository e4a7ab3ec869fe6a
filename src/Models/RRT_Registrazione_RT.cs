/*
 * Holds one timestamped sample of numeric readings for a machine serial, with no behaviour. Most
 * readings are ints. RRT_Velocita, RRT_Riferimento_Pedale and RRT_Tensione_Motore_Trazione are
 * doubles, so values assigned to the int readings must already be whole numbers.
 */
namespace Zennelix.Models
{
    public class RRT_Registrazione_RT
    {
        public int RRT_Id { get; set; }

        public System.DateTime RRT_DateTime { get; set; }

        public int RRT_MCC_Numero_Serie_MS { get; set; }

        public int RRT_Volt_Batteria { get; set; }

        public int RRT_Amp_Trazione { get; set; }

        public int RRT_Volt_Trazione { get; set; }

        public int RRT_Perc_Trazione { get; set; }

        public int RRT_Amp_Spazzola { get; set; }

        public int RRT_Amp_Spazzola_2 { get; set; }

        public int RRT_Amp_Aspirazione { get; set; }

        public int RRT_Temp_Trazione { get; set; }

        public int RRT_Temp_Funzioni { get; set; }

        public double RRT_Velocita { get; set; }

        public int RRT_Volt_Pedale { get; set; }

        public double RRT_Riferimento_Pedale { get; set; }

        public int RRT_TensioneAspirazione1 { get; set; }

        public int RRT_TensioneAspirazione2 { get; set; }

        public int RRT_Amp_Aspirazione_2 { get; set; }

        public int RRT_StatoLogico1 { get; set; }

        public int RRT_StatoLogico2 { get; set; }

        public int RRT_StatoLogico3 { get; set; }

        public int RRT_StatoLogico4 { get; set; }

        public double RRT_Tensione_Motore_Trazione { get; set; }

        /// <summary>
        /// This is a single int despite the compound name; the class itself does not split it into
        /// parts.
        /// </summary>
        public int RRT_Amp_Spaz_Lat_Volt_Asp { get; set; }

        public int RRT_Vel_StatoLogico5 { get; set; }

        /// <summary>
        /// This is one int holding whatever the caller stores, with no unpacking performed by the
        /// class.
        /// </summary>
        public int RRT_StatoLogico6_StatoLogico7 { get; set; }

        public int RRT_Libero { get; set; }

        

    }
}
