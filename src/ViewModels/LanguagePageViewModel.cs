using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;
using Zennelix.Language;
using Zennelix.Models;
using Zennelix.Views;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// The list of languages. Picking one stores it in the settings, downloads the server's labels
    /// for it into LOC_Localizations and then opens the next page (LoadPage).
    /// </summary>
    public class LanguagePageViewModel : GenericViewModel
    {
        #region Variabili classe
        private ObservableCollection<LanguageItem> listLang = new ObservableCollection<LanguageItem>();
        public ObservableCollection<LanguageItem> ListLang
        {
            get { return listLang; }
            set
            {
                if (listLang != value)
                {
                    listLang = value;
                    OnPropertyChanged("ListLang");
                }
            }
        }

        private LanguageItem selectedLang;
        public LanguageItem SelectedLang
        {
            get { return selectedLang; }
            set
            {
                if (selectedLang != value)
                {
                    selectedLang = value;
                    OnPropertyChanged("SelectedLang");
                    if (selectedLang != null)
                    {
                        SelezionaLingua(selectedLang);
                    }
                }
            }
        }
        #endregion

        #region Costruttori
        public LanguagePageViewModel()
        {
            // The same languages and flags as the login page's picker.
            if (App.typeApp != Constants.AppType.Telvolor)
            {
                AggiungiLingua(LOCAL_Language.IT.Value, "ita.png", Constants.Language.IT);
                AggiungiLingua(LOCAL_Language.UK.Value, "eng.png", Constants.Language.GB);
                AggiungiLingua(LOCAL_Language.US.Value, "usa.png", Constants.Language.US);
                AggiungiLingua(LOCAL_Language.ES.Value, "esp.png", Constants.Language.ES);
                AggiungiLingua(LOCAL_Language.FR.Value, "fra.png", Constants.Language.FR);
                AggiungiLingua(LOCAL_Language.DE.Value, "deu.png", Constants.Language.DE);
                AggiungiLingua(LOCAL_Language.NL.Value, "ned.png", Constants.Language.NL);
                AggiungiLingua(LOCAL_Language.PL.Value, "pol.png", Constants.Language.PL);
                AggiungiLingua(LOCAL_Language.RU.Value, "rus.png", Constants.Language.RU);
                AggiungiLingua(LOCAL_Language.JP.Value, "jap.png", Constants.Language.JP);
                AggiungiLingua(LOCAL_Language.LT.Value, "ltu.png", Constants.Language.LT);
            }
            else
            {
                AggiungiLingua(LOCAL_Language.US.Value, "usa.png", Constants.Language.US);
                AggiungiLingua(LOCAL_Language.ES.Value, "esp.png", Constants.Language.ES);
                AggiungiLingua(LOCAL_Language.FR.Value, "fra.png", Constants.Language.FR);
            }
        }
        #endregion

        /// <summary>
        /// The language in use is written in the text colour, the others in the button colour.
        /// </summary>
        private void AggiungiLingua(string value, string icon, string text)
        {
            ListLang.Add(new LanguageItem()
            {
                Value = value,
                Icon = icon,
                Text = text,
                ColorButton = DataFile.Instance.settings.Language == value ? ColorTesto : ColorButton
            });
        }

        /// <summary>
        /// An empty table gets the first labels too; the chosen language's labels are always
        /// downloaded.
        /// </summary>
        private async void SelezionaLingua(LanguageItem lingua)
        {
            DataFile.Instance.settings.Language = lingua.Value;
            AppResources.Culture = new CultureInfo(lingua.Value);

            App.database.CreateTable<LOC_Localizations>();
            if (App.database.Table<LOC_Localizations>().Count() == 0)
            {
                App.database.InsertAll(await API.Instance.GetLabelsFirst(), "OR REPLACE");
            }
            App.database.InsertAll(await API.Instance.GetLabelsCulture(null), "OR REPLACE");

            DataFile.Instance.settings.FirstLoginFatto = true;
            App.database.Update(DataFile.Instance.settings);

            LoadPage();
        }

        /// <summary>
        /// After the first choice the labels are synchronised and the login page follows.
        /// </summary>
        protected virtual void LoadPage()
        {
            Application.Current.MainPage = new LoadingPage();
        }
    }

    /// <summary>
    /// A row of the language list: flag, name and text colour, with the locale code it stands for.
    /// </summary>
    public class LanguageItem
    {
        public string Value { get; set; }
        public string Icon { get; set; }
        public string Text { get; set; }
        public Color ColorButton { get; set; }
    }
}
