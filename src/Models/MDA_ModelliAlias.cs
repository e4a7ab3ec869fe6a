/*
 * Alias row that links a model id and a user id to an alias string, with an optional update time.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace Zennelix.Models
{
    /// <summary>
    /// Unlike most models here, this class has no Table or PrimaryKey attributes.
    /// </summary>
    public class MDA_ModelliAlias
    {

        public MDA_ModelliAlias()
        {
        }


        public int MDA_Id { get; set; }
        public int MDA_MDL_Id { get; set; }
        public int MDA_AUS_Id { get; set; }
        public string MDA_Alias { get; set; }
        public DateTime? MDA_DtUpdate { get; set; }



    }
}
