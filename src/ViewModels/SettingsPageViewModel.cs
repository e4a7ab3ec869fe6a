/*
 * Settings page that switches the unit label between decimal and imperial and keeps the choice in
 * the stored settings. Both back navigation and page loading return to the main menu.
 */
using Zennelix.Models;
using Zennelix.Views;
using Xamarin.Forms;

namespace Zennelix.ViewModels
{
    public class SettingsPageViewModel : LanguagePageViewModel
    {
        private string unitOfMeasure = LOC_Localizations.getLabel("imperialeLabel");
        public SettingsPageViewModel()
        {
            // The field starts false, so a stored false leaves the initial imperial label and
            // writes nothing. A stored true sets the decimal label and saves the settings straight
            // away.
            Toogle = DataFile.Instance.settings.unitaDiMisura;
        }
        public string UnitOfMeasure
        {
            get => unitOfMeasure; set
            {
                if (unitOfMeasure != value)
                {
                    unitOfMeasure = value;
                    OnPropertyChanged("UnitOfMeasure");
                }
            }
        }
        private bool toogle = false;
        public bool Toogle
        {
            get => toogle; set
            {
                if (toogle != value)
                {
                    toogle = value;
                    if(toogle) {
                        UnitOfMeasure = LOC_Localizations.getLabel("decimalLabel");
                        DataFile.Instance.settings.unitaDiMisura = true;
                    }
                    else {
                        UnitOfMeasure = LOC_Localizations.getLabel("imperialeLabel");
                        DataFile.Instance.settings.unitaDiMisura = false;
                    }
                    // Each change is written to the local database at once.
                    App.database.Update(DataFile.Instance.settings);
                    OnPropertyChanged("Toogle");
                }
            }
        }

        protected override void ExecuteBackCmd()
        {
            Application.Current.MainPage = new MainMenu();
        }

        /// <summary>
        /// Like back navigation, this replaces the main page with a new main menu.
        /// </summary>
        protected override void LoadPage()
        {
            Application.Current.MainPage = new MainMenu();
        }

    }
}
