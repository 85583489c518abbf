namespace WelmeVel.Views.UserStatistics {
    using CommonServiceLocator;
    using Controls;
    using Core;
    using Extensions;
    using Syncfusion.SfChart.XForms;
    using Syncfusion.XForms.Buttons;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.Xaml;
    using ChartSeries = Core.ChartSeries;
    using static StrengthEstimation.Functions.LanguageConstants;

    #region ValueConverter
    public class ColumnSizeConverter : BindableObject, IValueConverter {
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
            // The parameter must be a string holding an integer: a null or non-numeric parameter
            // makes int.Parse throw. Example: a reference grid 300 wide with parameter "3" gives
            // 100.
            return GetWidth(Reference) / int.Parse(parameter as string);

        }

        /// <summary>
        /// Only one-way bindings are supported; a value written back is discarded.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) { return null; }

        /// <summary>
        /// Width is -1 until the grid has been laid out, so a conversion run before layout yields a
        /// negative size.
        /// </summary>
        private double GetWidth(Grid grid) {
            return grid.Width;
        }
    }
    #endregion

    /// <summary>
    /// My statistics view
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserStatisticsView: BasicView {
        public UserStatisticsView() {
            _viewModel = ServiceLocator.Current.GetInstance<UserStatistics>();
            InitializeComponent();
            //data binding
            BindingContext = _viewModel;
            // The title is copied once here, so a later change of the view model title does not
            // reach the header.
            CustomTitle.Text = _viewModel.Title;
            _viewModel.PropertyChanged += ViewModelChange;
            // The segmented time filter reuses the view model handler, so a change of either one
            // runs the same refresh.
            TimeFilter.SegmentedControl.PropertyChanged += ViewModelChange;
        }

        public DataTemplate LoadDataTemplate() {
            return
                new DataTemplate(() => {
                    var closeButton = new AlterableSolidityStateButton {
                        Text = (string) ((IMarkupExtension) new AppTranslate { Text = "bt_okay" }).ProvideValue(null),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Style = (Style) Resources["SelectedButton"],
                        Margin = 10,
                        Padding = new Thickness(20,5)
                    };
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
        

        void Interval_Toggled(object sender, ToggledEventArgs e)
        {
            _viewModel.IsDaily = IntervalToggle.IsToggled;
            
        }


    }


}
