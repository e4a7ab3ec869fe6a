/*
 * Mirrors RIA_RIMAttached with plain properties and no constructor logic. RII_RIM_Image's
 * constructor reads this shape to rebuild a local image record.
 */
using System;
using System.Runtime.Serialization;

namespace Zennelix.Models
{
    public class RIA_RIMAttachedDown
    {
        [DataMember]
        public int RIA_Id { get; set; }

        [DataMember]
        public int RIA_RIM_Id { get; set; }

        /// <summary>
        /// The content is base64 text. RII_RIM_Image decodes it with Convert.FromBase64String,
        /// which throws on null or malformed input.
        /// </summary>
        [DataMember]
        public string RIA_Attached { get; set; }

        [DataMember]
        public string RIA_Name { get; set; }

        [DataMember]
        public string RIA_MimeType { get; set; }

        [DataMember]
        public int? RIA_Order { get; set; }

        [DataMember]
        public DateTime? RIA_DtUpdate { get; set; }

    }
}
