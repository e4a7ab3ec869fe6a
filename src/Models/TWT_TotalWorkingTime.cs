/*
 * Stores a machine's working-time counters as whole seconds and derives durations from them. Each
 * read-only property sums a fixed subset of counters and converts the total with
 * TimeSpan.FromSeconds, so results always reflect the current counter values. TWT_Code0, TWT_Code1
 * and TWT_KD_Inattivo feed none of the sums.
 */
using System;

namespace Zennelix.Models
{
    public class TWT_TotalWorkingTime
    {
        public int TWT_Id { get; set; }

        public int TWT_MCC_Id { get; set; }

        public int TWT_Code0 { get; set; }
        public int TWT_Code1 { get; set; }
        public int TWT_Code2 { get; set; }
        public int TWT_Code3 { get; set; }
        public int TWT_Code4 { get; set; }
        public int TWT_Code5 { get; set; }
        public int TWT_Code6 { get; set; }
        public int TWT_Code7 { get; set; }

        public int TWT_KD_Inattivo { get; set; }
        public int TWT_KD_DisPar { get; set; }
        public int TWT_KD_DisPav { get; set; }
        public int TWT_KD_DisParPav { get; set; }
        public int TWT_KD_LavDisPar { get; set; }
        public int TWT_KD_LavDisPav { get; set; }
        public int TWT_KD_LavDisParPav { get; set; }

        /// <summary>
        /// Sums codes 2 through 7; for example, Code2=60 and Code4=30 with the rest zero gives 90
        /// seconds.
        /// </summary>
        public TimeSpan timeMotoreTrazione{
            get{
                return (TimeSpan.FromSeconds(TWT_Code2 + TWT_Code3 + TWT_Code4 + TWT_Code5 + TWT_Code6 + TWT_Code7));
            }
        }

        /// <summary>
        /// Codes 4 to 7 are a subset of the traction codes, so this never exceeds
        /// timeMotoreTrazione when the counters are non-negative.
        /// </summary>
        public TimeSpan timeMotoreSpazzola{
            get{
                return (TimeSpan.FromSeconds(TWT_Code4+ TWT_Code5+ TWT_Code6+ TWT_Code7));
            }
        }

        /// <summary>
        /// Uses only codes 3, 5 and 6, so codes 4 and 7 count toward brush time but not toward this
        /// time.
        /// </summary>
        public TimeSpan timeMotoreAspirazione{

            get{
                return (TimeSpan.FromSeconds(TWT_Code3+ TWT_Code5+ TWT_Code6));
            }
        }

        /// <summary>
        /// Totals all six disinfection counters, including the washing-and-disinfection ones.
        /// </summary>
        public TimeSpan timeDisinfezione{

            get{
                return (TimeSpan.FromSeconds(TWT_KD_DisPar + TWT_KD_DisParPav + TWT_KD_DisPav + TWT_KD_LavDisPar + TWT_KD_LavDisParPav + TWT_KD_LavDisPav));
            }
        }

        public TimeSpan timeLavaggioDisinfezione{

            get{
                return (TimeSpan.FromSeconds(TWT_KD_LavDisPar + TWT_KD_LavDisParPav + TWT_KD_LavDisPav));
            }
        }  
        /// <summary>
        /// The ParPav counters appear in both this sum and the floor sum, so the walls time plus
        /// the floor time can exceed timeDisinfezione.
        /// </summary>
        public TimeSpan timeDisinfezionePareti{

            get{
                return (TimeSpan.FromSeconds(TWT_KD_DisPar + TWT_KD_DisParPav + TWT_KD_LavDisPar + TWT_KD_LavDisParPav));
            }
        }

        public TimeSpan timeDisinfezionePavimento{

            get{
                return (TimeSpan.FromSeconds(TWT_KD_DisPav + TWT_KD_DisParPav + TWT_KD_LavDisPav + TWT_KD_LavDisParPav));
            }
        }

        /// <summary>
        /// Same overlap rule as above, limited to the washing counters.
        /// </summary>
        public TimeSpan timeLavaggioDisinfezionePareti{

            get{
                return (TimeSpan.FromSeconds(TWT_KD_LavDisPar + TWT_KD_LavDisParPav));
            }
        }

        public TimeSpan timeLavaggioDisinfezionePavimento{

            get{
                return (TimeSpan.FromSeconds(TWT_KD_LavDisPav + TWT_KD_LavDisParPav));
            }
        }
    }
}
