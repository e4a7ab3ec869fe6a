/*
 * Shows one machine's details and a carousel of cards that sum up its last intervention. The
 * constructor finds the machine by serial number in the cached DataFile lists and fills the
 * labels, photo and site name. It wires taps to the map, positioning, settings and back actions,
 * then starts setUltimoEvento without awaiting it. setUltimoEvento fetches the last intervention,
 * builds the cards that the claims and the commercial flag allow, binds them to carouselView and
 * hides the loading indicator. clickmeNext and clickmePrev move through the cards with wraparound,
 * using the myCarousel count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Zennelix.Models;
using Zennelix.Views.BravaTecPages;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPageUltimoIntervento : GenericPage
    {
        /// <summary>
        /// Set once in the constructor from the serial number; the tap commands that open other
        /// pages and setUltimoEvento all read it.
        /// </summary>
        MCC_RGL_Machines tmpMacchina;
        List<MCC_RGL_Machines> MCC_RGL_Machines = new List<MCC_RGL_Machines>();
        /// <summary>
        /// Cards in display order; the arrow handlers use its Count to wrap around.
        /// </summary>
        List<CustomCell> myCarousel = new List<CustomCell>();
        /// <summary>
        /// width picks the card image size at a 600 threshold; surface and kWTotali scale the CO2
        /// figure.
        /// </summary>
        double width, height, surface, kWTotali;
        DateTime? prossimaManutenzione;
        MDL_Modelli modello;

        /// <summary>
        /// serialNumber selects the machine; surface and kWTotali feed the CO2 card,
        /// prossimaManutenzione the date label; modello is passed on to the pages opened from here.
        /// </summary>
        public DetailPageUltimoIntervento(long serialNumber, double surface, DateTime? prossimaManutenzione, double kWTotali, MDL_Modelli modello)
        {
            InitializeComponent();
            this.modello = modello;
            this.kWTotali = kWTotali;
            this.surface = surface;
            this.prossimaManutenzione = prossimaManutenzione;

            cantiereLabel.Text = LOC_Localizations.getLabel("cantiereString");
            prossimaManutenzioneLabel.Text = LOC_Localizations.getLabel("prossimaDataManutenzioneString");
            numeroMatricolaLabel.Text = LOC_Localizations.getLabel("numeroMatricolaString");
            // FirstOrDefault gives null when no cached machine has this serial number.
            tmpMacchina = DataFile.Instance.machinesLists.Where(x => x.MCC_Numero_Serie_ZENNELIX == serialNumber).FirstOrDefault();

            var ImageFotoBase64 = new byte[] {};
            // Any failure here (model not cached, no image, bad base64) empties the photo bytes
            // and drops to the fallbacks below.
            try
            {
                var model = DataFile.Instance.modelliBase64Lists.Where(x => x.MDL_Id == tmpMacchina.MCC_MDL_Id_Macchina).FirstOrDefault();
                ImageFotoBase64 = Convert.FromBase64String(model.MDI_ModelImage.MDI_Image);
                modelloSetLabel.Text = model.Alias;
            }
            catch
            {
                ImageFotoBase64 = new byte[] { };
                // Second fallback for the label is the macro model name; if that also fails, the
                // machine's own model text is used.
                try
                {
                    modelloSetLabel.Text = DataFile.Instance.modelliBase64Lists.Where(x => x.MDL_Id == tmpMacchina.MCC_MDL_Id_Macchina).FirstOrDefault().MCM_MacroModelli.MCM_Name;
                }
                catch
                {
                    modelloSetLabel.Text = tmpMacchina.MCC_Modello;
                }
            }
            // Built only for its Source; the stream factory wraps the same byte array in a new
            // MemoryStream on each call, and empty bytes give an empty image.
            Image imagHedFotoMachine = new Image
            {
                Source = ImageSource.FromStream(() => new MemoryStream(ImageFotoBase64)),
                WidthRequest = 350,
                HeightRequest = 350,
                BackgroundColor = Color.Aqua
            };


            fotoMachine.Source = imagHedFotoMachine.Source;

            matricolaSerialeLabel.Text = tmpMacchina.NumeroSerieAlias;


            // The site is loaded from the local database only when the machine has a site id;
            // otherwise any CAN_Cantiere already on it is kept.
            if (tmpMacchina.MCC_CAN_Id != null)
            {
                tmpMacchina.CAN_Cantiere = App.database.Table<CAN_Cantiere>().Where(X => X.CAN_ID == tmpMacchina.MCC_CAN_Id).FirstOrDefault();
            }
            cantiereSetLabel.Text = tmpMacchina.CAN_Cantiere == null ? "-" : tmpMacchina.CAN_Cantiere.CAN_Nome;

            mapsImage.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushModalAsync(new DetailMapsPage(tmpMacchina, modello));
                }),
                NumberOfTapsRequired = 1,
            });
            //maps imagge visibilità
            var isShowCardGeo = bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardGeolocalizzazione").FirstOrDefault().value);
            // The claim value goes through bool.Parse, so it must read "True" or "False"; false
            // hides the map icon.
            if (!isShowCardGeo)
            {
                mapsImage.IsVisible = false;
            }

            positioningImage.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushModalAsync(new DetailPositioningUltimoIntPage(tmpMacchina, modello));
                }),
                NumberOfTapsRequired = 1,
            });

            // The icon shows only when the machine has a site with beacon positioning on; the
            // claim below can only hide it further, never show it.
            positioningImage.IsVisible = tmpMacchina.CAN_Cantiere != null ? tmpMacchina.CAN_Cantiere.CAN_BeaconPositioning : false;
            //positioning imagge visibilità
            var isShowCardPositioning = bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardPositioning").FirstOrDefault().value);
            if (!isShowCardPositioning)
            {
                positioningImage.IsVisible = false;
            }

            backArrow.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The pop is not awaited.
                    Navigation.PopModalAsync();
                }),
                NumberOfTapsRequired = 1,
            });

            // Every non-commercial build shows settings; commercial builds show it only to users
            // with AUS_AdvanceApp.
            settingsImage.IsVisible = !App.IsCommercial || DataFile.Instance.userLogged.AUS_AdvanceApp;
            settingsImage.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushModalAsync(new MenuMainBravaTec(tmpMacchina, modello, "Detail"));
                }),
                NumberOfTapsRequired = 1,
            });

            // The size is read before setUltimoEvento starts, because every card's image size
            // depends on width.
            width = Application.Current.MainPage.Width;
            height = Application.Current.MainPage.Height;

            // An async void call: the constructor returns while the API request is pending, and
            // the cards appear later when the method finishes.
            setUltimoEvento();
        }

        private async void setUltimoEvento()
        {
            // Stays an empty instance when the machine has no MS serial number and becomes null if
            // the API call throws; the cards below check both cases.
            INT_Interventi ultimoIntervento = new INT_Interventi();
            try
            {
                if (tmpMacchina.MCC_Numero_Serie_MS.HasValue)
                {
                    ultimoIntervento = await API.Instance.GetInterventionsLast(tmpMacchina.MCC_Numero_Serie_MS.Value);
                }
            }
            catch
            {
                ultimoIntervento = null;
            }

            //start ora 

            var isShowCardTempoDiUt = bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardTempoDiUtilizzo").FirstOrDefault().value);
            if (isShowCardTempoDiUt)
            {
                // The date is converted to local time and printed with the "g" pattern of the app
                // language; MinValue prints a dash.
                if (ultimoIntervento != null)
                    ultimoInterventoLabel.Text = LOC_Localizations.getLabel("ultimoInterventoString").ToUpper() + (ultimoIntervento.dateStart == DateTime.MinValue ? " -" : " " + Convert.ToDateTime(ultimoIntervento.dateStart).ToLocalTime().ToString("g", new CultureInfo(DataFile.Instance.settings.Language)));
                else
                    ultimoInterventoLabel.Text = LOC_Localizations.getLabel("ultimoInterventoString").ToUpper() + " - ";

                var customCellOre = new CustomCell();
                customCellOre.Immagine = "clock.png";
                // A width of 600 or more gives 205, less gives 115; the other cards use the same
                // rule.
                customCellOre.DimensioneImmagine = (width >= 600 ? 205 : 115);

                var dueDigits = "00";
                // The value is built from the Hours and Minutes components, with minutes padded to
                // two digits: Hours 3 and Minutes 7 give "3:07 h:m". A null intervention throws
                // here and the catch shows "-".
                try { customCellOre.Valore = ultimoIntervento.dateStart != DateTime.MinValue ? ultimoIntervento.interval.Hours.ToString() + ":" + ultimoIntervento.interval.Minutes.ToString(dueDigits) + " h:m": "-"; }
                catch { customCellOre.Valore = "-"; }

                // Only this card sets IsNotFirst to false; all others keep the default true.
                customCellOre.IsNotFirst = false;

                myCarousel.Add(customCellOre);
            }


            // Stays 0 in non-commercial builds, where neither the area card nor the CO2 card is
            // built.
            double superficieLavata = 0;
            if (App.IsCommercial)
            {
                // The area is read whether or not its card shows, as the CO2 card uses it too.
                // The catch covers a null ultimoIntervento, so the area, and the CO2 value
                // computed from it, fall back to 0.
                try { superficieLavata = ultimoIntervento.areaMq; }
                catch { superficieLavata = 0; }

                //start superficie lavata
                var isShowCardSuperficieLavata = bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardSuperficieLavata").FirstOrDefault().value);
                if (isShowCardSuperficieLavata)
                {
                    var customCellArea = new CustomCell();
                    customCellArea.Immagine = "superficie.png";
                    customCellArea.DimensioneImmagine = (width >= 600 ? 205 : 115);
                    // A true unitaDiMisura shows square metres as stored; otherwise the area is
                    // scaled by the SqFeet constant and rounded to a whole number.
                    if (DataFile.Instance.settings.unitaDiMisura)
                    {
                        customCellArea.Valore = ultimoIntervento != null && ultimoIntervento.dateStart != DateTime.MinValue ? superficieLavata + " m²" : "-";
                    }
                    else
                    {
                        customCellArea.Valore = ultimoIntervento != null && ultimoIntervento.dateStart != DateTime.MinValue ? Math.Round(superficieLavata * Constants.EnumUnitaDiMisura.SqFeet) + " ft²" : "-";
                    }

                    myCarousel.Add(customCellArea);
                }
            }

            //start parco batterie
            var isShowCardParcoBatterie = bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardParcoBatterie").FirstOrDefault().value);

            // The CO2 card follows the key card only in commercial builds with its claim.
            var isShowCardCO2 = App.IsCommercial && bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardCO2").FirstOrDefault().value);

            //start chiavi
            var isShowCardChiavi = bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardChiavi").FirstOrDefault().value);
            if (isShowCardChiavi)
            {
                var customCellChiavi = new CustomCell();
                customCellChiavi.Immagine = "man.png";
                customCellChiavi.DimensioneImmagine = (width >= 600 ? 205 : 115);
                // Without the CO2 card the key card is the last one.
                customCellChiavi.IsNotLast = isShowCardCO2;
                // Shows the card reader value of the intervention, or "-" when there is no dated
                // intervention.
                customCellChiavi.Valore = ultimoIntervento != null && ultimoIntervento.dateStart != DateTime.MinValue ? ultimoIntervento.cardReader.ToString() : "-";
                
                myCarousel.Add(customCellChiavi);
            }

            if (App.IsCommercial)
            {
                // Gives the share of kWTotali that matches the washed share of the total surface:
                // 50 kW, 200 washed and 1000 total give 10. It is computed even when the CO2 card
                // is hidden. A surface of 0 gives Infinity, or NaN when the washed area is also 0,
                // and the card then shows "-".
                double consumoSuperficie = kWTotali * superficieLavata / surface;
                if (isShowCardCO2) 
                {
                    var customCellCO = new CustomCell();
                    customCellCO.Immagine = "coDue.png";
                    customCellCO.DimensioneImmagine = (width >= 600 ? 205 : 115);
                    if (DataFile.Instance.settings.unitaDiMisura)
                    {

                        // Grams are the coefficient times the energy share, to one decimal: a
                        // coefficient of 400 and a share of 10 give 4000 g.
                        customCellCO.Valore = double.IsNaN(consumoSuperficie) || double.IsInfinity(consumoSuperficie) ? "-" : Math.Round(tmpMacchina.CoefficienteCO2 * consumoSuperficie,1) + " g";
                    }
                    else 
                    {
                        // The imperial branch divides by 1000 to reach kilograms, then scales by
                        // the Libbre constant and rounds to three decimals.
                        customCellCO.Valore = double.IsNaN(consumoSuperficie) || double.IsInfinity(consumoSuperficie) ? "-" : Math.Round((tmpMacchina.CoefficienteCO2 * consumoSuperficie) / 1000 * Constants.EnumUnitaDiMisura.Libbre, 3) + " lb";
                    }
                    // When present, the CO2 card is always the last one.
                    customCellCO.IsNotLast = false;

                    myCarousel.Add(customCellCO);
                }
            }


            //start prossima manutenzione
            if (prossimaManutenzione != null)
            {
                // Printed with the short date pattern "d" of the app language, or "-" when no date
                // was passed.
                prossimaManutenzioneDateTrue.Text = prossimaManutenzione.Value.ToString("d", new CultureInfo(DataFile.Instance.settings.Language));
            }
            else
            {
                prossimaManutenzioneDateTrue.Text = "-";
            }
            

            // Bound once, after every card has been added; later changes to the list are not
            // rebound here.
            carouselView.ItemsSource = myCarousel;

            loading.IsVisible = (false);
        }

        /// <summary>
        /// The data behind each carousel item. IsNotFirst and IsNotLast default to true and are
        /// cleared only on the cards the page marks as first or last.
        /// </summary>
        public class CustomCell
        {
            public string Immagine { get; set; }
            public double DimensioneImmagine { get; set; }
            public string Valore { get; set; }
            public bool IsNotFirst { get; set; } = true;
            public bool IsNotLast { get; set; } = true;
        }

        void clickmeNext(Object sender, EventArgs e)
        {
            // Moves to the next card, or back to 0 from the last one: with 4 cards, position 3
            // goes to 0.
            if (carouselView.Position < myCarousel.Count - 1)
            {
                carouselView.Position = carouselView.Position + 1;
            }
            else
            {
                carouselView.Position = 0;
            }
        }
        void clickmePrev(Object sender, EventArgs e)
        {
            // Moves back one card, or from the first card to the last: with 4 cards, position 0
            // goes to 3.
            if (carouselView.Position > 0)
            {
                carouselView.Position = carouselView.Position - 1;
            }
            else
            {
                carouselView.Position = myCarousel.Count - 1;
            }
        }
    }
}
