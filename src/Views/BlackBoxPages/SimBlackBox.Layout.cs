/*
 * Builds the SIM card page's view tree in code: a four-row star grid holding a header with a
 * hidden loading image and logout, a title bar with back navigation, model and serial number, a
 * list of five value rows plus a send button, and a hidden edit panel laid over the same grid row
 * as the list. Colors, commands and texts come from bindings on the page's binding context.
 * Translated texts bind the whole context through the language converter, with the text key as
 * parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Zennelix.Views.BlackBoxPages {

    public partial class SimBlackBox : GenericPage {

        private Grid griglia;
        private Image loading;
        private ImageButton logoutIcon;
        private Label logoutLabel;
        private ImageButton backArrow;
        private Label backToText;
        private Label titlePage;
        private Grid apnGRID;
        private Label urlAPNLabel;
        private Grid usernameGRID;
        private Label usernameTraduzione;
        private Label usernameAPNLabel;
        private Grid passwordGRID;
        private Label passwordTraduzione;
        private Label passwordAPNLabel;
        private Grid statosimGRID;
        private Label statoSIMCardTraduzione;
        private Label statoSIMLabel;
        private Grid ICCIDsimGRID;
        private Label ICCIDLabel;
        private Button bottoneInvia;
        private Grid CustomPicker;
        private Button modificaButton;
        private Button chiudiButton;
        private Editor customEntry;

        /// <summary>
        /// At the end each named field is registered in the page's name scope, so FindByName finds
        /// it, and it gets its name as StyleId unless it already has one.
        /// </summary>
        private void InitializeComponent() {
            var langConverter = new Converter.LanguageConverter();
            Resources = new ResourceDictionary();
            Resources.Add("langConverter", langConverter);
            SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColorBackground"));

            griglia = new Grid();
            griglia.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            griglia.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8, GridUnitType.Star) });
            griglia.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15, GridUnitType.Star) });
            griglia.RowDefinitions.Add(new RowDefinition { Height = new GridLength(57, GridUnitType.Star) });
            griglia.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Star) });

            // Header: loading indicator and logout
            var header = new Grid { Padding = new Thickness(7) };
            Grid.SetRow(header, 0);
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(54, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(26, GridUnitType.Star) });
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            loading = new Image { IsVisible = false, WidthRequest = 25, AutomationId = "loadingIcon" };
            Grid.SetColumn(loading, 0);
            Grid.SetRow(loading, 0);
            loading.SetBinding(Image.SourceProperty, new Binding("Icon"));
            header.Children.Add(loading);

            var logoutGrid = new Grid();
            Grid.SetRow(logoutGrid, 0);
            Grid.SetColumn(logoutGrid, 2);
            logoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
            logoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(18, GridUnitType.Star) });
            logoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var logoutIconStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(logoutIconStack, 0);
            Grid.SetColumn(logoutIconStack, 0);
            logoutIcon = new ImageButton {
                CornerRadius = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 20,
                Aspect = Aspect.AspectFit,
                Source = "littleMen.png",
                AutomationId = "logoutBtn"
            };
            logoutIcon.SetBinding(ImageButton.CommandProperty, new Binding("LogoutCommand"));
            logoutIconStack.Children.Add(logoutIcon);
            logoutGrid.Children.Add(logoutIconStack);

            logoutLabel = new Label { Text = "Logout" };
            Grid.SetRow(logoutLabel, 0);
            Grid.SetColumn(logoutLabel, 1);
            StyleLabel(logoutLabel, NamedSize.Medium, TextAlignment.Start, "ColorTesto");
            var logoutTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            logoutTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("LogoutCommand"));
            logoutLabel.GestureRecognizers.Add(logoutTap);
            logoutGrid.Children.Add(logoutLabel);

            header.Children.Add(logoutGrid);
            griglia.Children.Add(header);

            // Title bar: back navigation, page title and device info
            var titleBar = new Grid { Padding = new Thickness(7) };
            Grid.SetRow(titleBar, 1);
            titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) });
            titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
            titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) });
            titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
            titleBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });
            titleBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });

            var backArrowStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(backArrowStack, 0);
            Grid.SetColumn(backArrowStack, 0);
            backArrow = new ImageButton {
                CornerRadius = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 35,
                Source = "backArrow.png",
                Aspect = Aspect.AspectFit,
                AutomationId = "backBtn"
            };
            backArrow.SetBinding(ImageButton.CommandProperty, new Binding("BackCommand"));
            backArrowStack.Children.Add(backArrow);
            titleBar.Children.Add(backArrowStack);

            backToText = new Label();
            Grid.SetRow(backToText, 0);
            Grid.SetColumn(backToText, 1);
            backToText.SetBinding(Label.TextProperty, Translated(langConverter, "Indietro"));
            StyleLabel(backToText, NamedSize.Medium, TextAlignment.Start, "ColorBack");
            titleBar.Children.Add(backToText);

            titlePage = new Label();
            Grid.SetRow(titlePage, 0);
            Grid.SetColumn(titlePage, 3);
            titlePage.SetBinding(Label.TextProperty, Translated(langConverter, "SIMCard"));
            StyleLabel(titlePage, NamedSize.Medium, TextAlignment.Center, "ColorTesto");
            titleBar.Children.Add(titlePage);

            var modelLabel = new Label();
            Grid.SetRow(modelLabel, 1);
            Grid.SetColumn(modelLabel, 0);
            modelLabel.SetBinding(Label.TextProperty, new Binding("Model"));
            StyleLabel(modelLabel, NamedSize.Small, TextAlignment.Center, "ColorBack");
            titleBar.Children.Add(modelLabel);

            var serialNumberLabel = new Label();
            Grid.SetRow(serialNumberLabel, 1);
            Grid.SetColumn(serialNumberLabel, 1);
            serialNumberLabel.SetBinding(Label.TextProperty, new Binding("SerialNumber"));
            StyleLabel(serialNumberLabel, NamedSize.Small, TextAlignment.Start, "ColorSemiTrasp");
            titleBar.Children.Add(serialNumberLabel);

            griglia.Children.Add(titleBar);

            // Parameter list
            var parametersGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            Grid.SetRow(parametersGrid, 2);
            parametersGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int i = 0; i < 6; i++) {
                parametersGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55) });
            }

            apnGRID = new Grid();
            var apnTitleLabel = new Label { Text = "APN" };
            StyleLabel(apnTitleLabel, NamedSize.Large, TextAlignment.Center, "ColorBack");
            urlAPNLabel = new Label { Text = "-", AutomationId = "APNVal" };
            StyleLabel(urlAPNLabel, NamedSize.Medium, TextAlignment.Center, "ColorTestoGrey");
            BuildInfoRow(apnGRID, 0, apnTitleLabel, urlAPNLabel);
            parametersGrid.Children.Add(apnGRID);

            usernameGRID = new Grid();
            usernameTraduzione = new Label();
            usernameTraduzione.SetBinding(Label.TextProperty, Translated(langConverter, "Username"));
            StyleLabel(usernameTraduzione, NamedSize.Large, TextAlignment.Center, "ColorBack");
            usernameAPNLabel = new Label { Text = "-", AutomationId = "usernameVal" };
            StyleLabel(usernameAPNLabel, NamedSize.Medium, TextAlignment.Center, "ColorTestoGrey");
            BuildInfoRow(usernameGRID, 1, usernameTraduzione, usernameAPNLabel);
            parametersGrid.Children.Add(usernameGRID);

            passwordGRID = new Grid();
            passwordTraduzione = new Label();
            passwordTraduzione.SetBinding(Label.TextProperty, Translated(langConverter, "Password"));
            StyleLabel(passwordTraduzione, NamedSize.Large, TextAlignment.Center, "ColorBack");
            passwordAPNLabel = new Label { Text = "-", AutomationId = "passwordVal" };
            StyleLabel(passwordAPNLabel, NamedSize.Medium, TextAlignment.Center, "ColorTestoGrey");
            BuildInfoRow(passwordGRID, 2, passwordTraduzione, passwordAPNLabel);
            parametersGrid.Children.Add(passwordGRID);

            statosimGRID = new Grid();
            statoSIMCardTraduzione = new Label();
            statoSIMCardTraduzione.SetBinding(Label.TextProperty, Translated(langConverter, "statoSIMCard"));
            StyleLabel(statoSIMCardTraduzione, NamedSize.Large, TextAlignment.Center, "ColorBack");
            statoSIMLabel = new Label { Text = "OK" };
            StyleLabel(statoSIMLabel, NamedSize.Medium, TextAlignment.Center, "ColorTestoGrey");
            BuildInfoRow(statosimGRID, 3, statoSIMCardTraduzione, statoSIMLabel);
            parametersGrid.Children.Add(statosimGRID);

            ICCIDsimGRID = new Grid();
            var iccidTitleLabel = new Label();
            iccidTitleLabel.SetBinding(Label.TextProperty, Translated(langConverter, "ICCID"));
            StyleLabel(iccidTitleLabel, NamedSize.Large, TextAlignment.Center, "ColorBack");
            ICCIDLabel = new Label { Text = "-" };
            StyleLabel(ICCIDLabel, NamedSize.Medium, TextAlignment.Center, "ColorTestoGrey");
            BuildInfoRow(ICCIDsimGRID, 4, iccidTitleLabel, ICCIDLabel);
            parametersGrid.Children.Add(ICCIDsimGRID);

            bottoneInvia = new Button { BackgroundColor = Color.Gray, AutomationId = "" };
            bottoneInvia.SetBinding(Button.TextProperty, Translated(langConverter, "salveEInviaParametriLabel"));
            bottoneInvia.SetBinding(Button.TextColorProperty, new Binding("ColorTesto"));
            Grid.SetRow(bottoneInvia, 5);
            bottoneInvia.Clicked += BottoneInvia_Clicked;
            parametersGrid.Children.Add(bottoneInvia);

            griglia.Children.Add(parametersGrid);

            // Editing panel
            CustomPicker = new Grid {
                Padding = new Thickness(10),
                Margin = new Thickness(10),
                IsVisible = false,
                BackgroundColor = new Color(0.5686274766921997, 0.5686274766921997, 0.5686274766921997, 1)
            };
            Grid.SetRow(CustomPicker, 2);
            CustomPicker.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            CustomPicker.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15, GridUnitType.Star) });
            CustomPicker.RowDefinitions.Add(new RowDefinition { Height = new GridLength(85, GridUnitType.Star) });

            modificaButton = new Button {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                AutomationId = "modifyBtn"
            };
            Grid.SetRow(modificaButton, 0);
            modificaButton.Clicked += ModificaButton_Clicked;
            modificaButton.SetBinding(Button.TextProperty, Translated(langConverter, "modifyParameter"));
            CustomPicker.Children.Add(modificaButton);

            chiudiButton = new Button {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                AutomationId = "closeBtn"
            };
            Grid.SetRow(chiudiButton, 0);
            chiudiButton.Clicked += ChiudiButton_Clicked;
            chiudiButton.SetBinding(Button.TextProperty, Translated(langConverter, "chiudiLabel"));
            CustomPicker.Children.Add(chiudiButton);

            customEntry = new Editor { BackgroundColor = Color.White, AutomationId = "editField" };
            Grid.SetRow(customEntry, 1);
            customEntry.SetBinding(Editor.TextColorProperty, new Binding("ColorSuperTitle"));
            CustomPicker.Children.Add(customEntry);

            griglia.Children.Add(CustomPicker);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterNamedElement(nameScope, "griglia", griglia);
            RegisterNamedElement(nameScope, "loading", loading);
            RegisterNamedElement(nameScope, "logoutIcon", logoutIcon);
            RegisterNamedElement(nameScope, "logoutLabel", logoutLabel);
            RegisterNamedElement(nameScope, "backArrow", backArrow);
            RegisterNamedElement(nameScope, "backToText", backToText);
            RegisterNamedElement(nameScope, "titlePage", titlePage);
            RegisterNamedElement(nameScope, "apnGRID", apnGRID);
            RegisterNamedElement(nameScope, "urlAPNLabel", urlAPNLabel);
            RegisterNamedElement(nameScope, "usernameGRID", usernameGRID);
            RegisterNamedElement(nameScope, "usernameTraduzione", usernameTraduzione);
            RegisterNamedElement(nameScope, "usernameAPNLabel", usernameAPNLabel);
            RegisterNamedElement(nameScope, "passwordGRID", passwordGRID);
            RegisterNamedElement(nameScope, "passwordTraduzione", passwordTraduzione);
            RegisterNamedElement(nameScope, "passwordAPNLabel", passwordAPNLabel);
            RegisterNamedElement(nameScope, "statosimGRID", statosimGRID);
            RegisterNamedElement(nameScope, "statoSIMCardTraduzione", statoSIMCardTraduzione);
            RegisterNamedElement(nameScope, "statoSIMLabel", statoSIMLabel);
            RegisterNamedElement(nameScope, "ICCIDsimGRID", ICCIDsimGRID);
            RegisterNamedElement(nameScope, "ICCIDLabel", ICCIDLabel);
            RegisterNamedElement(nameScope, "bottoneInvia", bottoneInvia);
            RegisterNamedElement(nameScope, "CustomPicker", CustomPicker);
            RegisterNamedElement(nameScope, "modificaButton", modificaButton);
            RegisterNamedElement(nameScope, "chiudiButton", chiudiButton);
            RegisterNamedElement(nameScope, "customEntry", customEntry);

            Content = griglia;
        }

        /// <summary>
        /// Puts the row grid at the given row of its parent and stacks a stretched background
        /// image, the title pinned left and the value pinned right in one cell, so all three
        /// overlap.
        /// </summary>
        private static void BuildInfoRow(Grid rowGrid, int row, Label titleLabel, Label valueLabel) {
            rowGrid.RowSpacing = 0;
            rowGrid.ColumnSpacing = 0;
            Grid.SetRow(rowGrid, row);
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rowGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var background = new Image { Source = "backgroundListView.png", Aspect = Aspect.Fill };
            Grid.SetRow(background, 0);
            rowGrid.Children.Add(background);

            var titleStack = new StackLayout {
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(titleStack, 0);
            titleStack.Children.Add(titleLabel);
            rowGrid.Children.Add(titleStack);

            var valueStack = new StackLayout {
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(valueStack, 0);
            valueStack.Children.Add(valueLabel);
            rowGrid.Children.Add(valueStack);
        }

        private static void StyleLabel(Label label, NamedSize size, TextAlignment horizontalAlignment, string textColorPath) {
            label.FontSize = Device.GetNamedSize(size, typeof(Label));
            label.HorizontalTextAlignment = horizontalAlignment;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.SetBinding(Label.TextColorProperty, new Binding(textColorPath));
        }

        /// <summary>
        /// The path "." binds the whole binding context, so the converter receives that object
        /// together with the key.
        /// </summary>
        private static Binding Translated(IValueConverter converter, string key) {
            return new Binding(".", converter: converter, converterParameter: key);
        }

        private static void RegisterNamedElement(INameScope nameScope, string name, Element element) {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null) {
                element.StyleId = name;
            }
        }
    }
}
