/*
 * Localized text rows keyed by resource id and locale, plus a lookup that resolves a tag to text
 * for the current settings language. getLabel tries the current language, then the default row
 * with an empty LocaleId, and finally returns the tag itself.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Linq;
using SQLite;
using System.Runtime.Serialization;

namespace Zennelix.Models
{
    [DataContract]
    public class LOC_Localizations
    {
        /// <summary>
        /// DataMember is on the pk field, while the PrimaryKey attribute is on the PK property that
        /// wraps it.
        /// </summary>
        [DataMember]
        public int pk;
        [PrimaryKey]
        public int PK
        {
            get { return pk; }
            set { pk = value; }
        }
        [DataMember]
        public string ResourceId { get; set; }
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public string LocaleId { get; set; }
        [DataMember]
        public DateTime? Updated { get; set; }


        public static string getLabel(string tag)
        {
            // "en-GB" is mapped to the empty LocaleId, so British English is served by the default
            // rows rather than by rows tagged "en-GB".
            string lang = DataFile.Instance.settings.Language == "en-GB" ? "" : DataFile.Instance.settings.Language;
            // Each call runs a database query; for example, Language "it" and tag "X" first look
            // for the row with ResourceId "X" and LocaleId "it".
            LOC_Localizations lab = App.database.Table<LOC_Localizations>().Where(x => x.ResourceId == tag && x.LocaleId == lang).FirstOrDefault();
            if (lab == null)
            {
                // Fallback to the default-locale row when the current language has no entry for
                // this tag.
                lab = App.database.Table<LOC_Localizations>().Where(x => x.ResourceId == tag && x.LocaleId == "").FirstOrDefault();
            }
            // With no row in either locale, the tag itself is shown, so a missing translation
            // shows as its resource id.
            if (lab == null)
                return tag;
            else
                return lab.Value;
        }

    }


}
