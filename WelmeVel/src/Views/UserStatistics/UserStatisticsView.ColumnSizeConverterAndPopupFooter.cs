/*
 * Sizes bound elements to a fraction of a referenced Grid's current width, and builds the footer
 * template for the statistics popup. The converter divides that grid's width by the integer given
 * as the converter parameter. The footer holds a single translated OK button, placed at the bottom
 * end and wired to the view's click handler.
 */
namespace WelmeVel.Views.UserStatistics {
    using Controls;
    using Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    #region ValueConverter
    public class ColumnSizeConverter : BindableObject, IValueConverter {
        /// <summary>
        /// A bindable property, so the reference grid can be supplied by a binding rather than only
        /// by code.
        /// </summary>
        public static readonly BindableProperty ReferenceProperty = BindableProperty.Create(
          propertyName: "Reference",
          returnType: typeof(Grid),
          declaringType: typeof(ColumnSizeConverter),
          defaultValue: default(Grid));

        public Grid Reference {
            get { return (Grid) GetValue(ReferenceProperty); }
            set { SetValue(ReferenceProperty, value); }
        }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The bound value is ignored. For a width of 300 and parameter "3", the result is
            // 100.0. A missing or non-numeric parameter makes int.Parse throw.
            return GetWidth(Reference) / int.Parse(parameter as string);

        }

        /// <summary>
        /// One-way only: target changes are never converted back.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) { return null; }

        private double GetWidth(Grid grid) {
            return grid.Width;
        }
    }
    #endregion

    /// <summary>
    /// My statistics view
    /// </summary>
    public partial class UserStatisticsView: BasicView {
        private DataTemplate CreatePopupFooterTemplate() {
            return
                new DataTemplate(() => {
                    // Each time the template is instantiated, a new button is created.
                    var closeButton = new AlterableSolidityStateButton {
                        Text = (string) ((IMarkupExtension) new AppTranslate { Text = "bt_okay" }).ProvideValue(null),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Style = (Style) Application.Current.Resources["SelectedButton"],
                        Margin = 10,
                        Padding = new Thickness(20,5)
                    };
                    // Every button created from this template shares the view's single click
                    // handler.
                    closeButton.Clicked += AlterableSolidityStateButton_Clicked;
                    return
                        new StackLayout {
                            Orientation = StackOrientation.Vertical,
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Children = { closeButton }
                        };
                });
        }
    }


}
