/*
 * A SQLite-stored image row that points at a file on disk and links to its parent
 * RIM_Registrazione_Intervento_Manutenzione. The parameterless constructor lets the database layer
 * materialize rows. The other constructor turns a downloaded RIA_RIMAttachedDown into a saved file
 * plus a row.
 */
using Zennelix.Interface;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Runtime.Serialization;
using Xamarin.Forms;

namespace Zennelix.Models
{
    public class RII_RIM_Image
    {
        [DataMember]
        [PrimaryKey,AutoIncrement]
        public int RII_Id_Local { get; set; }

        [DataMember]
        public int? RIA_Id { get; set; }

        [DataMember]
        public string RII_Path { get; set; }

        [DataMember]
        public string RIA_Name { get; set; }

        [DataMember]
        public int? RIA_Order { get; set; }

        [DataMember]
        public DateTime? RII_DtUpdate { get; set; }

        /// <summary>
        /// SQLiteNetExtensions resolves this foreign key against the parent's primary key,
        /// RIM_Local, and not against RIM_Id.
        /// </summary>
        [ForeignKey(typeof(RIM_Registrazione_Intervento_Manutenzione))]
        public int? RII_RIM_Id_Local { get; set; }

        [ManyToOne]
        public RIM_Registrazione_Intervento_Manutenzione RIM_Registrazione_Intervento_Manutenzione { get; set; }

        public RII_RIM_Image()
        {

        }
        public RII_RIM_Image(RIA_RIMAttachedDown ria, string directory)
        {
            RIA_Id = ria.RIA_Id;
            RIA_Name = ria.RIA_Name;
            RIA_Order = ria.RIA_Order;
            RII_DtUpdate = ria.RIA_DtUpdate;
            // Decodes the base64 payload and saves the bytes through IFileManager, then keeps the
            // returned path. RII_RIM_Id_Local is not set here, so callers must assign the parent
            // link before relying on the relation.
            RII_Path = DependencyService.Get<IFileManager>().SaveImage(directory,ria.RIA_Name, Convert.FromBase64String(ria.RIA_Attached));
        }

    }
}
