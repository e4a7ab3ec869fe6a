/*
 * Holds a map image as a Base64 string, which the map records that point to it can share. The
 * constructor starts that set of maps empty rather than null.
 */
using System.Collections.Generic;

namespace Zennelix.Models
{
    public class CMI_CantiereMappeImmagini
    {
        public CMI_CantiereMappeImmagini()
        {
            this.CMA_CantiereMappe = new HashSet<Models.CMA_CantiereMappe>();
        }

        public int CMI_Id { get; set; }

        public string CMI_ImageBase64 { get; set; }

        public virtual ICollection<Models.CMA_CantiereMappe> CMA_CantiereMappe { get; set; }
    }
}
