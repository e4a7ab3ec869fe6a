/*
 * Describes one map of a site, whose image is held in a separate CMI record and which carries a
 * set of beacons. Width and Height decode that image on every read and report its size through the
 * platform IImageManager service.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Zennelix.Interface;

namespace Zennelix.Models
{
    public class CMA_CantiereMappe
    {
        /// <summary>
        /// Zoom defaults to true. When it is false, Width and Height return -1 without touching the
        /// image.
        /// </summary>
        public CMA_CantiereMappe(bool zoom = true) { 
            Zoom = zoom;
            this.BEA_Beacon = new HashSet<BEA_Beacon>();
        }

        public bool Zoom { get; set; }

        public int CMA_Id { get; set; }

        public int CMA_CAN_Id { get; set; }

        public string CMA_Description { get; set; }

        public string CMA_MimeType { get; set; }

        public int? CMA_Index { get; set; }

        /// <summary>
        /// This is the key of the image record, and beacons are attached to the map through this
        /// value rather than through CMA_Id.
        /// </summary>
        public int CMA_CMI_Id { get; set; }

        public virtual CAN_Cantiere CMA_CAN { get; set; }

        public virtual CMI_CantiereMappeImmagini CMA_CMI{ get; set; }

        public virtual ICollection<Models.BEA_Beacon> BEA_Beacon { get; set; }

        /// <summary>
        /// Each read decodes the full Base64 string again and asks the DependencyService for its
        /// dimensions. With no image record it returns 0, which is distinct from the -1 returned
        /// when zoom is off, and Convert.FromBase64String throws on a null or malformed string.
        /// </summary>
        public int Width
        {
            get
            {
                if (!Zoom)
                {
                    return -1;
                }

                if(CMA_CMI != null)
                {
                    byte[] imageBytes = Convert.FromBase64String(CMA_CMI.CMI_ImageBase64);
                    return DependencyService.Get<IImageManager>().GetDimensionsFrom(imageBytes).Width;
                }
                return 0;
            }
        }
        public int Height
        {
            get
            {
                if (!Zoom)
                {
                    return -1;
                }

                if (CMA_CMI != null)
                {
                    byte[] imageBytes = Convert.FromBase64String(CMA_CMI.CMI_ImageBase64);
                    return DependencyService.Get<IImageManager>().GetDimensionsFrom(imageBytes).Height;
                }
                return 0;
            }
        }
    }
}
