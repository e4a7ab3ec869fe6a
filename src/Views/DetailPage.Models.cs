/*
 * Item models for the detail page's carousel: CustomCell holds a card's title, image, colours,
 * margins and main value, CustomCellValue adds two labelled sub-values, and CustomCellList adds a
 * header line and per-operator rows made of UserIntCell. SetData builds and fills them.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Zennelix.Views
{
    public partial class DetailPage : GenericPage
    {
        #region Models

        #region Class
        /// <summary>
        /// Header line of a list card, which SetData uses for the average per intervention.
        /// </summary>
        public class HeaderCell
        {
            #region Properties
            public string? Testo { get; set; }
            public string? Valore { get; set; }
            /// <summary>
            /// 5 when the header has a text or a value, 0 otherwise, so an empty header takes no
            /// space.
            /// </summary>
            public int Padding
            {
                get 
                {
                    if(Visible)
                    {
                        return 5;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            public bool Visible
            {
                get
                {
                    return !string.IsNullOrEmpty(Testo) || !string.IsNullOrEmpty(Valore);
                }
            }
            #endregion
        }

        /// <summary>
        /// One operator row: SetData puts the card-reader id in Testo, the share in Percentuale and
        /// its text in PercentualeString, the count or surface in Valore, and the operator's colour
        /// in ColorRandom.
        /// </summary>
        public class UserIntCell
        {
            #region Properties
            public string? Testo { get; set; }
            public double Percentuale { get; set; }
            public string? PercentualeString { get; set; }
            public string? Valore { get; set; }
            public Color ColorRandom { get; set; }
            #endregion
        }

        public class CustomCell
        {
            #region Properties
            public string Descrizione { get; set; }
            public string? Immagine { get; set; }
            /// <summary>
            /// Defaults: white text, and every card neither first nor last until SetData clears
            /// IsNotFirst on the hours card and IsNotLast on the battery card.
            /// </summary>
            public string ColorFont { get; set; } = "#FFF";
            public bool IsNotFirst { get; set; } = true;
            public bool IsNotLast { get; set; } = true;
            public Thickness Margine { get; set; }
            public Thickness MargineImmagine { get; set; }
            public string? ImmagineBatteriaEmoticon { get; set; }
            public string? Valore { get; set; }
            /// <summary>
            /// SetData sets this to true on list cards and to false on value cards.
            /// </summary>
            public bool StackLayout { get; set; }
            #endregion
        }

        public class CustomCellValue : CustomCell
        {
            #region Properties
            public string? Testo1 { get; set; }
            public string? Valore1 { get; set; }
            public string? Testo2 { get; set; }
            public string? Valore2 { get; set; }
            #endregion
        }

        public class CustomCellList : CustomCell
        {
            #region Properties

            /// <summary>
            /// Created here so that SetData's object initialisers can set Header.Testo without
            /// creating a header.
            /// </summary>
            public HeaderCell Header { get; set; } =new HeaderCell();
            public List<UserIntCell> ListUserInt { get; set; } = new List<UserIntCell>();
            #endregion
        }
        #endregion
        #endregion
    }
}
