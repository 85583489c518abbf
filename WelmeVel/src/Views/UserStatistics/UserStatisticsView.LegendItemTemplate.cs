/*
 * Builds the data template a chart uses to draw each legend entry. The factory lambda runs per
 * entry, so each entry gets its own grid and child views. The top row is a delimiter across the
 * full width. The second row holds a coloured marker, a wrapping name and a right-aligned number,
 * all bound to the entry's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;
using Syncfusion.XForms.Border;

namespace WelmeVel.Views.UserStatistics
{
    public partial class UserStatisticsView : BasicView
    {        
        private DataTemplate CreateLegendItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // The entry is 270 units wide on phones and 500 on other idioms, and the star
                // columns below split that width.
                var grid = new Grid
                {
                    WidthRequest = Device.Idiom == TargetIdiom.Phone ? 270d : 500d
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The columns share the width 1:6:2 out of nine parts, so a 270-unit phone entry
                // gives 30, 180 and 60 units to the marker, name and number.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

                var delimiter = new BoxView
                {
                    Margin = new Thickness(0, 10, 0, 10)
                };
                // A dynamic resource looks up "DelimiterStyle" at runtime and picks up later
                // changes to that key.
                delimiter.SetDynamicResource(VisualElement.StyleProperty, "DelimiterStyle");
                Grid.SetRow(delimiter, 0);
                Grid.SetColumn(delimiter, 0);
                // Spanning all three columns makes the delimiter run across the whole entry above
                // the marker row.
                Grid.SetColumnSpan(delimiter, 3);
                grid.Children.Add(delimiter);

                var marker = new SfBorder
                {
                    HeightRequest = 14,
                    WidthRequest = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    CornerRadius = new Thickness(50)
                };
                // Border and fill bind to the same IconColor, so the marker is a solid
                // single-colour shape.
                marker.SetBinding(SfBorder.BorderColorProperty, "IconColor");
                marker.SetBinding(SfBorder.BackgroundColorProperty, "IconColor");
                Grid.SetRow(marker, 1);
                Grid.SetColumn(marker, 0);
                grid.Children.Add(marker);

                var nameLabel = new Label
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "PlainText");
                // The path resolves against each legend item's binding context, whose DataPoint
                // supplies Name here and Number below.
                nameLabel.SetBinding(Label.TextProperty, "DataPoint.Name");
                Grid.SetRow(nameLabel, 1);
                Grid.SetColumn(nameLabel, 1);
                grid.Children.Add(nameLabel);

                var numberLabel = new Label
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.End
                };
                numberLabel.SetDynamicResource(VisualElement.StyleProperty, "PlainText");
                numberLabel.SetBinding(Label.TextProperty, "DataPoint.Number");
                Grid.SetRow(numberLabel, 1);
                Grid.SetColumn(numberLabel, 2);
                grid.Children.Add(numberLabel);

                return grid;
            });
        }
    }
}
