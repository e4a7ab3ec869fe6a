/*
 * Shows the detail screen for the one machine whose ZENNELIX serial number is passed in. The
 * constructor finds the machine and its model in DataFile's cached lists, falling back to matching
 * the macro-model name if the id lookup throws. It decodes the model photo, fills the labels,
 * loads the site from the local database and hides cards that the user's claims switch off. It
 * then wires the tap handlers for the map, positioning, settings and back icons, and calls SetData
 * last, once all the lookups are done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zennelix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zennelix.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DetailPage : GenericPage
{
    public long SerialNumberZennelix;
    public double lunghezzaScreen;
    Dictionary<int, double> userSurface;
    Dictionary<int, double> userSurfaceDisinfection;
    double surface;
    double surfaceDisinfected;
    private List<MCC_RGL_Machines> MCC_RGL_Machines = new List<MCC_RGL_Machines>();
    private List<CustomCell> myCarousel = new List<CustomCell>();
    private caricaBatterieView caricaBatteriaList = new caricaBatterieView();
    double kWTotali;
    DateTime? prossimaManutenzione;
    MDL_Modelli modello;
    public DetailPage(long serialNumberZennelix)
    {
        SerialNumberZennelix = serialNumberZennelix;
        InitializeComponent();

        // The cards that SetData builds are drawn by the template loader CardTemplate.
        var cardLoader = new CardTemplate { root = this };
        // The template is assigned before parentValues is built, so the array holds this same
        // DataTemplate instance along with the carousel and the page.
        carouselView.ItemTemplate = new DataTemplate(cardLoader.LoadDataTemplate);
        cardLoader.parentValues = new object[] { carouselView.ItemTemplate, carouselView, this };

        // This is the main page width read once at construction and not updated later.
        lunghezzaScreen = Application.Current.MainPage.Width;

        // Settings shows for every non-commercial build, and in commercial builds only when the
        // logged user has AUS_AdvanceApp.
        settingsImage.IsVisible = !App.IsCommercial || DataFile.Instance.userLogged.AUS_AdvanceApp;

        bottoneTextDatiUltimoIntervento.Text = LOC_Localizations.getLabel("datiUltimoInterventoString").ToUpper();

        loading.IsVisible = true;

        var tmpMacchina = DataFile.Instance.machinesLists.Where(x => x.MCC_Numero_Serie_ZENNELIX == SerialNumberZennelix).FirstOrDefault();
        try
        {
            modello = DataFile.Instance.modelliBase64Lists.Where(x => x.MDL_Id == tmpMacchina.MCC_MDL_Id_Macchina).FirstOrDefault();
        }
        catch
        {
            modello = DataFile.Instance.modelliBase64Lists.Where(x => x.MCM_MacroModelli.MCM_Name == tmpMacchina.MCC_Modello).FirstOrDefault();
        }

        byte[] ImageFotoBase64;

        try
        {
            // A model with no image, or with text that is not valid Base64, ends in the catch and
            // gets an empty byte array in place of a photo.
            ImageFotoBase64 = Convert.FromBase64String(modello.MDI_ModelImage.MDI_Image);
        }
        catch
        {
            ImageFotoBase64 = new byte[0];
        }
        // Only this Image's Source is used below, so its size and background colour never reach
        // the screen. The stream factory builds a new MemoryStream over the same bytes each time
        // the source is read.
        var imageModello = new Image()
        {
            Source = ImageSource.FromStream(() => new MemoryStream(ImageFotoBase64)),
            WidthRequest = 350,
            HeightRequest = 350,
            BackgroundColor = Color.Aqua
        };

        fotoMachine.Source = imageModello.Source;

        matricolaSerialeLabel.Text = tmpMacchina.NumeroSerieAlias;

        // The site is loaded only when the machine has a site id. Without one, CAN_Cantiere keeps
        // whatever it held before.
        if (tmpMacchina.MCC_CAN_Id != null)
        {
            tmpMacchina.CAN_Cantiere = App.database.Table<CAN_Cantiere>().Where(X => X.CAN_ID == tmpMacchina.MCC_CAN_Id).FirstOrDefault();
        }
        cantiereSetLabel.Text = tmpMacchina.CAN_Cantiere != null ? tmpMacchina.CAN_Cantiere.CAN_Nome : "-";
        positioningImage.IsVisible = tmpMacchina.CAN_Cantiere != null ? tmpMacchina.CAN_Cantiere.CAN_BeaconPositioning : false;

        // bool.Parse reads the claim's string value. These checks can only hide the cards, so
        // positioning shows only when the site uses beacon positioning and the claim is true.
        if (!bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardPositioning").FirstOrDefault().value))
        {
            positioningImage.IsVisible = false;
        }
        if (!bool.Parse(DataFile.Instance.listClaims.Where(x => x.type == "ShowCardGeolocalizzazione").FirstOrDefault().value))
        {
            mapsImage.IsVisible = false;
        }

        modelloSetLabel.Text = modello?.Alias ?? tmpMacchina.MCC_Modello;

        mapsImage.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(async () =>
            {
                await Navigation.PushModalAsync(new DetailMapsPage(tmpMacchina, modello));
            }),
            NumberOfTapsRequired = 1
        });

        positioningImage.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(async () =>
            {
                await Navigation.PushModalAsync(new DetailPositioningPage(tmpMacchina, modello));
            }),
            NumberOfTapsRequired = 1
        });

        backArrow.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() =>
            {
                // With a modal stack, this page is popped and a "StartTimer" message is sent.
                // Otherwise the whole main page is replaced with the fleet page for the commercial
                // or technician build.
                if (Navigation.ModalStack.Count > 0)
                {
                    Navigation.PopModalAsync();
                    MessagingCenter.Send<object>(this, "StartTimer");
                }
                else
                {
                    if (App.IsCommercial)
                        Application.Current.MainPage = new FlottaPage();
                    else
                        Application.Current.MainPage = new Zennelix.Views.BravaTecPages.FlottaPageTech();
                }
            }),
            NumberOfTapsRequired = 1
        });

        settingsImage.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(async () =>
            {
                await Navigation.PushModalAsync(new Zennelix.Views.BravaTecPages.MenuMainBravaTec(tmpMacchina, modello, "Detail"));
            }),
            NumberOfTapsRequired = 1
        });

        SetData();

    }

}
