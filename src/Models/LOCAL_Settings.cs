/*
 * Row type for locally stored app settings: language, login and remember-me values, flags, the
 * user id and a set of version strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace Zennelix.Models
{
    public class LOCAL_Settings
    {
        public LOCAL_Settings()
        {
        }

        /// <summary>
        /// Public backing field for ID; it is read and written directly alongside the property.
        /// </summary>
        public int id;
        /// <summary>
        /// With AutoIncrement, SQLite chooses the key on insert, so a new row can leave ID at zero
        /// before saving.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Defaults to empty rather than null; LOC_Localizations.getLabel reads this value and
        /// treats "en-GB" specially.
        /// </summary>
        public string Language { get; set; } = string.Empty;
        public bool WiFiMode { get; set; }
        public bool RememberAccountAtLogin { get; set; }
        public bool FirstLoginFatto { get; set; }
        public bool PrivacyAccettata { get; set; }
        public int UserID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Both remember fields start empty rather than null.
        /// </summary>
        public string UsernameRemember { get; set; } = string.Empty;
        public string PasswordRemember { get; set; } = string.Empty;
        public bool unitaDiMisura { get; set;}
        public string PMCversion { get; set; }
        public string PMDversion { get; set; }
        public string PMVversion { get; set; }
        public string PGRversion { get; set; }
        public string PGVversion { get; set; }
    }
}
