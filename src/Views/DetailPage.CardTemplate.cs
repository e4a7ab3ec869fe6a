/*
 * Builds the visual tree for one card of a Xamarin.Forms data template: a white rule, a
 * four-column row with previous and next arrow buttons around an image and a two-line text block,
 * a second rule, then a list and a scroll view that take turns being visible. The buttons are
 * wired to handlers on the page held in root, and the list's header and item templates come from
 * nested loaders that inherit this loader's parent chain. Both root and parentValues must
 * therefore be set before LoadDataTemplate runs, because neither is checked for null.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Zennelix.Views {
    public partial class DetailPage {
        private sealed partial class CardTemplate {
            /// <summary>
            /// Chain of enclosing objects passed down from the outer template; WithParents appends
            /// it after the nearer owners, so it must be non-null before the first load.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Page that supplies the arrow click handlers and the Resources searched for the
            /// converter; it is dereferenced without a check.
            /// </summary>
            internal DetailPage root;

            /// <summary>
            /// Creates a fresh StackLayout on every call, so each card gets its own controls; no
            /// binding sets a Source, so all paths resolve against the BindingContext the card
            /// inherits from its item.
            /// </summary>
            internal object LoadDataTemplate() {
                var layout = new StackLayout();
                // The scope attached to this card's layout lets "emoticonBattery" be registered
                // once per card, so repeated cards never collide on the name.
                var nameScope = new NameScope();
                NameScope.SetNameScope(layout, nameScope);

                var topLine = new BoxView { BackgroundColor = Color.White, HeightRequest = 1 };
                layout.Children.Add(topLine);

                // Star widths 10:35:45:10 share the row width in proportion; on a 400-unit-wide
                // card the columns get 40, 140, 180 and 40 units.
                var gridFrecciaNotifica = new Grid { HeightRequest = 80 };
                gridFrecciaNotifica.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
                gridFrecciaNotifica.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
                gridFrecciaNotifica.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Star) });
                gridFrecciaNotifica.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
                gridFrecciaNotifica.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var btnPrevious = new Button {
                    ImageSource = "backBlueArrow.png",
                    BorderColor = Color.Transparent,
                    BackgroundColor = Color.Transparent,
                    AutomationId = "previousBtn"
                };
                // The button holds a delegate to the page's handler, so every card's previous
                // arrow reaches the same page method.
                btnPrevious.Clicked += root.clickmePrev;
                Grid.SetColumn(btnPrevious, 0);
                gridFrecciaNotifica.Children.Add(btnPrevious);

                // End alignment plus a right margin of 10 pushes the image against the text block
                // in the next column.
                var stackAttivita = new StackLayout {
                    Margin = new Thickness(0, 0, 10, 0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetColumn(stackAttivita, 1);
                var img = new Image { HeightRequest = 70, Aspect = Aspect.AspectFit };
                img.SetBinding(Image.SourceProperty, "Immagine");
                stackAttivita.Children.Add(img);
                gridFrecciaNotifica.Children.Add(stackAttivita);

                // Two equal rows meet at the middle: the description is aligned to the bottom of
                // the upper row and the value to the top of the lower row.
                var gridNotifica = new Grid();
                Grid.SetRow(gridNotifica, 0);
                Grid.SetColumn(gridNotifica, 2);
                gridNotifica.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                gridNotifica.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });
                gridNotifica.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });

                var lblDescrizioneAttivita = new Label {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.Start,
                    AutomationId = "description"
                };
                lblDescrizioneAttivita.SetBinding(Label.TextProperty, "Descrizione");
                // The margin comes from the item, which lets it move the text, for instance clear
                // of the emoticon that overlaps both rows.
                lblDescrizioneAttivita.SetBinding(View.MarginProperty, "Margine");
                lblDescrizioneAttivita.SetBinding(Label.TextColorProperty, "ColorFont");
                Grid.SetRow(lblDescrizioneAttivita, 0);
                gridNotifica.Children.Add(lblDescrizioneAttivita);

                var lblContenutoAttivita = new Label {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                lblContenutoAttivita.SetBinding(Label.TextProperty, "Valore");
                lblContenutoAttivita.SetBinding(Label.TextColorProperty, "ColorFont");
                Grid.SetRow(lblContenutoAttivita, 1);
                gridNotifica.Children.Add(lblContenutoAttivita);

                var emoticonBattery = new Image {
                    HeightRequest = 50,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start
                };
                ((INameScope)nameScope).RegisterName("emoticonBattery", emoticonBattery);
                // The name doubles as StyleId only when nothing has assigned one yet.
                if (emoticonBattery.StyleId == null)
                    emoticonBattery.StyleId = "emoticonBattery";
                emoticonBattery.SetBinding(View.MarginProperty, "MargineImmagine");
                // Spanning both rows of the same single column, the emoticon sits over both
                // labels; its position is controlled only by the bound "MargineImmagine" margin.
                Grid.SetRowSpan(emoticonBattery, 2);
                emoticonBattery.SetBinding(Image.SourceProperty, "ImmagineBatteriaEmoticon");
                Grid.SetRow(emoticonBattery, 0);
                gridNotifica.Children.Add(emoticonBattery);
                gridFrecciaNotifica.Children.Add(gridNotifica);

                var btnNext = new Button {
                    ImageSource = "nextBlueArrow.png",
                    BorderColor = Color.Transparent,
                    BackgroundColor = Color.Transparent,
                    AutomationId = "nextBtn"
                };
                btnNext.Clicked += root.clickmeNext;
                Grid.SetColumn(btnNext, 3);
                gridFrecciaNotifica.Children.Add(btnNext);
                layout.Children.Add(gridFrecciaNotifica);

                var bottomLine = new BoxView { BackgroundColor = Color.White, HeightRequest = 1 };
                layout.Children.Add(bottomLine);

                // The list and the scroll view below share the "StackLayout" flag: the list shows
                // when it is true, the scroll view when it is false.
                var lstView_RispostaAttivita = new ListView {
                    HeightRequest = 100,
                    SeparatorVisibility = SeparatorVisibility.None,
                    RowHeight = 30,
                    BackgroundColor = Color.Transparent
                };
                lstView_RispostaAttivita.SetBinding(ListView.ItemsSourceProperty, "ListUserInt");
                lstView_RispostaAttivita.SetBinding(ListView.HeaderProperty, "Header");
                Grid.SetRow(lstView_RispostaAttivita, 3);
                Grid.SetColumn(lstView_RispostaAttivita, 0);
                lstView_RispostaAttivita.SetBinding(VisualElement.IsVisibleProperty, "StackLayout");

                // The header loader gets the chain [headerTemplate, list, layout, then this
                // loader's parentValues], nearest owner first.
                var headerLoader = new TemplateFactory.SummaryRowTemplate { root = root };
                var headerTemplate = new DataTemplate(headerLoader.LoadDataTemplate);
                // Assigning the chain after constructing the DataTemplate is enough, because the
                // loader method runs only when the list creates its header.
                headerLoader.parentValues = WithParents(headerTemplate, lstView_RispostaAttivita, layout);
                lstView_RispostaAttivita.HeaderTemplate = headerTemplate;

                var itemLoader = new TemplateFactory.DetailCellTemplate { root = root };
                var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
                itemLoader.parentValues = WithParents(itemTemplate, lstView_RispostaAttivita, layout);
                lstView_RispostaAttivita.ItemTemplate = itemTemplate;
                layout.Children.Add(lstView_RispostaAttivita);

                // Page resources are searched first, then the application's; a key missing from
                // both makes the ResourceDictionary indexer throw, and a value that is not an
                // IValueConverter fails the cast.
                object converter;
                if (!root.Resources.TryGetValue("inverseBool", out converter))
                    converter = Application.Current.Resources["inverseBool"];
                var inverseBool = (IValueConverter)converter;

                var scroll = new ScrollView { HeightRequest = 100 };
                scroll.SetBinding(VisualElement.IsVisibleProperty, new Binding("StackLayout", converter: inverseBool));

                var gridAttivita = new Grid { Padding = new Thickness(5) };
                Grid.SetRow(gridAttivita, 2);
                gridAttivita.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) });
                gridAttivita.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });
                // Eight equal rows are created while only the first two receive labels.
                for (int row = 0; row < 8; row++)
                    gridAttivita.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                // Each label repeats the inverted "StackLayout" binding, so it hides together with
                // the scroll view that holds it.
                void AddValueLabel(TextAlignment alignment, int column, int row, string path) {
                    var label = new Label { HorizontalTextAlignment = alignment };
                    label.SetBinding(VisualElement.IsVisibleProperty, new Binding("StackLayout", converter: inverseBool));
                    label.TextColor = Color.White;
                    Grid.SetColumn(label, column);
                    Grid.SetRow(label, row);
                    label.SetBinding(Label.TextProperty, path);
                    gridAttivita.Children.Add(label);
                }

                // Each row pairs a start-aligned caption in column 0 with an end-aligned value in
                // column 1.
                AddValueLabel(TextAlignment.Start, 0, 0, "Testo1");
                AddValueLabel(TextAlignment.End, 1, 0, "Valore1");
                AddValueLabel(TextAlignment.Start, 0, 1, "Testo2");
                AddValueLabel(TextAlignment.End, 1, 1, "Valore2");

                scroll.Content = gridAttivita;
                layout.Children.Add(scroll);
                return layout;
            }

            /// <summary>
            /// Copies owners first, then parentValues; with three owners and two inherited entries
            /// the result has five items, owners at indexes 0 to 2 and inherited entries at 3 and
            /// 4.
            /// </summary>
            private object[] WithParents(params object[] owners) {
                var values = new object[owners.Length + parentValues.Length];
                owners.CopyTo(values, 0);
                parentValues.CopyTo(values, owners.Length);
                return values;
            }
        }
    }
}
