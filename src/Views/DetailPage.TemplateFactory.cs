/*
 * Builds, in code, two row templates for the detail page. One is a summary row with a text/value
 * pair. The other is a list cell with text, value, a colored bar and a percentage. Each
 * LoadDataTemplate call creates a fresh view tree and binds it by property name to the row's
 * binding context, so the item type must expose those names. SummaryRowTemplate returns a bare
 * StackLayout. DetailCellTemplate wraps its grid in a ViewCell, the cell type that list and table
 * views take.
 */
using Xamarin.Forms;

namespace Zennelix.Views {
    public partial class DetailPage {
        
        private sealed partial class TemplateFactory
        {
            
            internal sealed class SummaryRowTemplate
            {
                internal object[] parentValues;

                internal DetailPage root;

                public SummaryRowTemplate()
                {
                }

                /// <summary>
                /// Returns a new StackLayout on every call, so each row gets its own views. The
                /// bindings have no source set and resolve against the binding context that the row
                /// inherits.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var row = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        MinimumHeightRequest = 0d,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    // Padding comes from each item, so every row's inset can differ instead of
                    // being fixed in the template.
                    row.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "Padding");

                    var grid = new Grid
                    {
                        RowSpacing = 2d,
                        ColumnSpacing = 2d,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    // Visible hides only the inner grid. The outer StackLayout stays in the
                    // layout, so its bound padding still applies to a hidden row.
                    grid.SetBinding(VisualElement.IsVisibleProperty, "Visible");
                    // Two equal star columns split the width after spacing in half. For example, a
                    // grid 302 units wide loses 2 to column spacing and gives each column 150.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    var textLabel = new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Start,
                        TextColor = Color.White
                    };
                    textLabel.SetBinding(Label.TextProperty, "Testo");
                    Grid.SetRow(textLabel, 0);
                    Grid.SetColumn(textLabel, 0);
                    grid.Children.Add(textLabel);

                    // End alignment on both axes pins the value to the bottom-right of its half,
                    // while the text sits top-left in the other half.
                    var valueLabel = new Label
                    {
                        HorizontalTextAlignment = TextAlignment.End,
                        VerticalTextAlignment = TextAlignment.End,
                        TextColor = Color.White
                    };
                    valueLabel.SetBinding(Label.TextProperty, "Valore");
                    Grid.SetRow(valueLabel, 0);
                    Grid.SetColumn(valueLabel, 1);
                    grid.Children.Add(valueLabel);

                    row.Children.Add(grid);
                    return row;
                }
            }
            
            internal sealed class DetailCellTemplate
            {
                internal object[] parentValues;

                internal DetailPage root;

                public DetailCellTemplate()
                {
                }

                internal object LoadDataTemplate()
                {
                    // The fixed 5-unit padding on every side, plus three 2-unit column gaps, comes
                    // off the width before the star columns are sized.
                    var grid = new Grid
                    {
                        Padding = new Thickness(5d),
                        RowSpacing = 2d,
                        ColumnSpacing = 2d
                    };
                    // The star weights 25, 45, 14 and 16 add up to 100, so each one is a
                    // percentage of the remaining width. For example, 300 wide minus 10 padding
                    // minus 6 spacing leaves 284, so column 2 gets about 39.8.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16, GridUnitType.Star) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    var textLabel = new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    // No row is set, so the label stays in the default row 0, the grid's only row.
                    Grid.SetColumn(textLabel, 0);
                    textLabel.SetBinding(Label.TextColorProperty, "ColorRandom");
                    textLabel.SetBinding(Label.TextProperty, "Testo");
                    grid.Children.Add(textLabel);

                    var valueLabel = new Label
                    {
                        HorizontalTextAlignment = TextAlignment.End,
                        VerticalTextAlignment = TextAlignment.End
                    };
                    Grid.SetRow(valueLabel, 0);
                    Grid.SetColumn(valueLabel, 1);
                    valueLabel.SetBinding(Label.TextColorProperty, "ColorRandom");
                    valueLabel.SetBinding(Label.TextProperty, "Valore");
                    grid.Children.Add(valueLabel);

                    // WidthRequest takes Percentuale as is, in layout units rather than as a
                    // fraction of column 2. End alignment makes the bar grow leftward from the
                    // column's right edge, next to the percentage text.
                    var bar = new BoxView
                    {
                        HorizontalOptions = LayoutOptions.End
                    };
                    Grid.SetColumn(bar, 2);
                    Grid.SetRow(bar, 0);
                    bar.SetBinding(VisualElement.BackgroundColorProperty, "ColorRandom");
                    bar.SetBinding(VisualElement.WidthRequestProperty, "Percentuale");
                    grid.Children.Add(bar);

                    var percentLabel = new Label
                    {
                        HorizontalTextAlignment = TextAlignment.End,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    Grid.SetRow(percentLabel, 0);
                    Grid.SetColumn(percentLabel, 3);
                    percentLabel.SetBinding(Label.TextColorProperty, "ColorRandom");
                    percentLabel.SetBinding(Label.TextProperty, "PercentualeString");
                    grid.Children.Add(percentLabel);

                    // The grid is wrapped in a ViewCell, so this template yields a cell, not a
                    // plain view like the summary row.
                    return new ViewCell { View = grid };
                }
            }
        }
    }
}
