/*
 * Builds an upload form of an image attachment by copying metadata from a local RII_RIM_Image and
 * reading its file bytes into a base64 string.
 */
using Zennelix.Interface;
using System;
using Xamarin.Forms;

namespace Zennelix.Models
{
    public class RIA_RIMAttached
    {
        public int RIA_Id { get; set; }

        public int RIA_RIM_Id { get; set; }

        public string RIA_Attached { get; set; }

        public string RIA_Name { get; set; }

        public string RIA_MimeType { get; set; }

        public int? RIA_Order { get; set; }
        
        public DateTime? RIA_DtUpdate { get; set; }
        public RIA_RIMAttached(RII_RIM_Image image, int rimId)
        {
            RIA_RIM_Id = rimId;
            RIA_Name = image.RIA_Name;
            RIA_MimeType = "image/png";
            RIA_Order = image.RIA_Order;
            RIA_DtUpdate = image.RII_DtUpdate;
            // This step needs an IFileManager registered with Xamarin.Forms DependencyService. It
            // reads the bytes stored at RII_Path and base64-encodes them, which RII_RIM_Image's
            // constructor reverses with Convert.FromBase64String. RIA_Id is left at 0 by this
            // constructor.
            RIA_Attached = Convert.ToBase64String(DependencyService.Get<IFileManager>().getByteImage(image.RII_Path));
        }
    }
}
