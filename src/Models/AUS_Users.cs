/*
 * Holds one user row, stored in a SQLite table keyed by AUS_Id and exchanged through data-contract
 * serialization, together with checks that sort the user's role into admin, technical or
 * commercial groups.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using SQLite;
using Newtonsoft.Json;
using SQLiteNetExtensions.Attributes;

namespace Zennelix.Models
{
    [DataContract]
    public class AUS_Users
    {
        [DataMember]
        [PrimaryKey]
        public int AUS_Id { get; set; }
        [DataMember]
        public string AUS_Username { get; set; }

        /// <summary>
        /// This property has no DataMember, so data-contract serialization leaves it out, while
        /// SQLite still maps it to a column.
        /// </summary>
        public string AUS_Password_Hash { get; set; }

        [DataMember]
        public string AUS_Name { get; set; }
        [DataMember]
        public string AUS_Surname { get; set; }
        [DataMember]
        public string AUS_Company { get; set; }
        [DataMember]
        public int AUS_Qualified { get; set; }
        [DataMember]
        public string AUS_RegisteredOffice { get; set; }
        [DataMember]
        public string AUS_VAT { get; set; }
        [DataMember]
        public string AUS_EmailContract { get; set; }
        [DataMember]
        public string AUS_Attorney { get; set; }
        [DataMember]
        public bool AUS_Contract { get; set; }
        [DataMember]
        public string AUS_Role { get; set; }
        [DataMember]
        public bool AUS_AdvanceApp { get; set; }
        [DataMember]
        public bool AUS_Monitor { get; set; }
        [DataMember]
        public bool AUS_Mainteinance { get; set; }
        [DataMember]
        public bool AUS_LangMan { get; set; }

        /// <summary>
        /// The role checks compare AUS_Role by exact, case-sensitive text. A null or unknown role
        /// makes all three checks false, and "Admin" appears in neither list below.
        /// </summary>
        public bool IsAdmin => this.AUS_Role == "Admin";
        /// <summary>
        /// A new array is built on each read, and Contains uses ordinal string equality, so
        /// "dealer" does not match.
        /// </summary>
        public bool HasTechRole => new string[] { "Dealer", "Technical", "ServiceCenter", "SuperDealer", "DealerAdmin" }.Contains(this.AUS_Role);
        public bool HasCommercialRole => new string[] { "Customer", "SiteResponsible", "Buyer", "SuperClient" }.Contains(this.AUS_Role);

    }
}
