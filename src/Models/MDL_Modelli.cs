/*
 * SQLite row for a machine model with its performance figures, its links to an image and to
 * MCM_MacroModelli, and its macro-type classification. MacroType lists the integer codes, and
 * GetMacroType derives the code from MDL_Brusher. MCC_RGL_Machines relies on that derivation for
 * its own type checks.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Zennelix.Models
{
    [Table("MDL_Modelli")]
    public class MDL_Modelli
    {
        public MDL_Modelli()
        {
        }
        /// <summary>
        /// GetMacroType here never returns UNKNOW; that code is only defined.
        /// </summary>
        public static class MacroType
        {
            public const int  UNKNOW = -1; 

            public const int WASHER_DRYER = 0;

            public const int BRUSHER = 1;

            public const int COMBINED = 2;
        }
        [PrimaryKey]
        public int MDL_Id { get; set; }
        public int MDL_Id_Macchina { get; set; }
        public string MDL_Modello { get; set; }
        
        /// <summary>
        /// The database column is named MDI_Id even though the property is MDL_MDI_Id.
        /// </summary>
        [Column("MDI_Id"),ForeignKey(typeof(MDI_ModelImage))]
        public int? MDL_MDI_Id { get; set; }

        public double? MDL_Clean_Track { get; set; }

        public double? MDL_Speed { get; set; }

        public double? MDL_Power_meter { get; set; }

        public int? MDL_Traction { get; set; }

        public int? MDL_Brusher { get; set; }

        public bool MDL_Sanitizer { get; set; }

        public DateTime? MDL_DtUpdate { get; set; }

        public bool? MDL_Plus { get; set; }


        public string Alias { get; set; }

        /// <summary>
        /// As with the image link, the column is named MCM_Id and the property MDL_MCM_Id.
        /// </summary>
        [Column("MCM_Id"),ForeignKey(typeof(MCM_MacroModelli))]
        public int? MDL_MCM_Id { get; set; }

        /// <summary>
        /// Filled by SQLiteNetExtensions from MDL_MCM_Id when children are loaded.
        /// </summary>
        [ManyToOne]
        public MCM_MacroModelli MCM_MacroModelli { get; set; }

        [ManyToOne]
        public MDI_ModelImage MDI_ModelImage { get; set; }

        /// <summary>
        /// MDL_Brusher is returned as the macro-type code unchanged, and null means WASHER_DRYER.
        /// For example, 2 gives COMBINED, while a value such as 5 leaves all three Is flags false.
        /// </summary>
        public int GetMacroType
        {
           get
            {
                if (MDL_Brusher.HasValue)
                {
                    return MDL_Brusher.Value;
                }
                else
                    return MacroType.WASHER_DRYER;
            }
          }
        public bool IsWasherDryer => GetMacroType == MacroType.WASHER_DRYER;
        public bool IsSpazzatrice => GetMacroType == MacroType.BRUSHER;
        public bool IsCombined => GetMacroType == MacroType.COMBINED;


    }
}
