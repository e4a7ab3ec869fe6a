/*
 * Supplies change notification, a fixed colour palette chosen once per app type in the
 * constructor, and an overridable back command. Subclasses raise OnPropertyChanged for their own
 * properties and usually also for dependent computed ones.
 */
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using Zennelix.Models;

namespace Zennelix.ViewModels
{
    /// <summary>
    /// Base of every view model: change notification, the brand palette (the same colours that
    /// Views/GenericPage sets per App.typeApp) and the back command, which pops the top modal page.
    /// </summary>
    public class GenericViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no binding is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // COLORI NECESSARI

        public Color ColorBackground { get; set; }
        /// <summary>
        /// Plain auto-properties with no notification. They are set once in the constructor, so
        /// later changes would not reach bindings.
        /// </summary>
        public Color ColorTesto { get; set; }
        public Color ColorButton { get; set; }
        public Color ColorSecondPart { get; set; }
        public Color ColorBack { get; set; }
        public Color ColorSemiTrasp { get; set; }
        public Color ColorDescrizione { get; set; }
        public Color ColorTestoGrey { get; set; }
        public Color ColorSuperTitle { get; set; }
        public Color ColorTextInput { get; set; }
        public Color ColorBackInput { get; set; }

        public ICommand BackCommand { get; protected set; }

        /// <summary>
        /// Zennelix and Telvolor share the dark palette; Drarevex gets the light palette with red.
        /// Any other app type leaves every colour unset.
        /// </summary>
        public GenericViewModel()
        {
            switch (App.typeApp)
            {
                case Constants.AppType.Zennelix:
                case Constants.AppType.Telvolor:
                    ColorBackground = Color.FromHex("#000000");
                    ColorTesto = Color.FromHex("#FFFFFF");
                    ColorButton = Color.FromHex("#1D8FCE");
                    ColorSecondPart = Color.FromHex("#000000");
                    ColorBack = Color.FromHex("#FFFFFF");
                    ColorDescrizione = Color.FromHex("#B8B8B8");
                    ColorSemiTrasp = Color.FromHex("#253039");
                    ColorTestoGrey = Color.FromHex("#787878");
                    ColorSuperTitle = Color.FromHex("#1D8FCE");
                    ColorTextInput = Color.FromHex("#FFFFFF");
                    ColorBackInput = Color.FromHex("#253039");
                    break;
                case Constants.AppType.Drarevex:
                    ColorBackground = Color.FromHex("#FFFFFF");
                    ColorTesto = Color.FromHex("#E40000");
                    ColorButton = Color.FromHex("#E40000");
                    ColorSecondPart = Color.FromHex("#303E48");
                    ColorBack = Color.FromHex("#303E48");
                    ColorDescrizione = Color.FromHex("#253039");
                    ColorSemiTrasp = Color.FromHex("#B8B8B8");
                    ColorTestoGrey = Color.FromHex("#787878");
                    ColorSuperTitle = Color.FromHex("#303E48");
                    ColorTextInput = Color.FromHex("#253039");
                    ColorBackInput = Color.FromHex("#B8B8B8");
                    break;
            }

            // Created here so every subclass has it. Subclasses change its behaviour by overriding
            // the two virtual methods.
            BackCommand = new Command(() => ExecuteBackCmd(), () => CanExecuteBackCmd());
        }

        #region BackCommand

        /// <summary>
        /// Always true here, so back is always enabled unless a subclass overrides it.
        /// </summary>
        protected virtual bool CanExecuteBackCmd()
        {
            return true;
        }

        protected virtual void ExecuteBackCmd()
        {
            // With no modal page open, back does nothing. The pop is not awaited.
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }

        #endregion
    }
}
