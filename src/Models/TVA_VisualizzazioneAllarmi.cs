namespace Zennelix.Models
{
    /// <summary>
    /// Alarm view entry that ties a machine serial number to a user and a dealer.
    /// </summary>
    public class TVA_VisualizzazioneAllarmi
    {
        /// <summary>
        /// Id prefix is IVA while the other fields use TVA.
        /// </summary>
        public int IVA_Id { get; set; }

        public System.DateTime TVA_DateTime { get; set; }

        public int TVA_MCC_Numero_Serie_MS { get; set; }

        public int TVA_USR_Id { get; set; }

        public int TVA_DLR_Id { get; set; }
    }
}
