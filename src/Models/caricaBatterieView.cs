/*
 * Shapes battery-charge data for a view: counts of total and complete charges and a list of rows.
 * Each row picks its display colours from the app type when it is built.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Zennelix.Models
{
    public class caricaBatterieView
    {
        public int ricaricheTotali { get; set; }
        public int ricaricheComplete { get; set; }
        public List<caricaBatteriaTableObject> batteriaGrid { get; set; }
    }

    public class caricaBatteriaTableObject {
        public DateTime date { get; set; }
        public string ampereOra { get; set; }
        public string durata { get; set; }
        public string esito { get; set; }
        public int NumeroSerieMS { get; set; }

        public Color ColorTestoGrey { get; set; }
        public Color ColorBack { get; set; }

        /// <summary>
        /// The grey text colour is fixed, while the background follows App.typeApp: white for
        /// Zennelix and Telvolor, dark for Drarevex. Any other app type leaves ColorBack at
        /// default(Color).
        /// </summary>
        public caricaBatteriaTableObject()
        {
            ColorTestoGrey = Color.FromHex("#787878");
            switch (App.typeApp)
            {
                case Constants.AppType.Zennelix:
                case Constants.AppType.Telvolor:
                    ColorBack = Color.FromHex("#FFFFFF");
                    break;
                case Constants.AppType.Drarevex:
                    ColorBack = Color.FromHex("#303E48");
                    break;
            }
        }
    }
}
