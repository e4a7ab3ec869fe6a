/*
 * Groups four counter readings, each kept as a string rather than a number.
 */
namespace Zennelix.Models
{
    public class ContatoriMelriTra
    {
        public string ContatoreChiave { get; set; }
        public string ContatoreTrazione { get; set; }
        public string ContatoreSpazzole { get; set; }
        public string ContatoreAspirazione { get; set; }
    }
}
