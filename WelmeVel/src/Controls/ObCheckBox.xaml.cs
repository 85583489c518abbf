/*
 * A tappable checkbox whose icon glyph, icon color and label text are pushed from bindable
 * properties by static change callbacks into the controlFontImageSource and controlLabel elements.
 * A tap does not toggle IsChecked. It only runs Command with CommandParameter, and only while
 * IsCheckboxEnabled is true, so the command or a binding must write IsChecked back for the icon to
 * change. The icon color depends on both IsChecked and IsCheckboxEnabled, so each of their
 * callbacks recomputes it.
 */
using System;
using System.Windows.Input;
using WelmeVel.Resources.Fonts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ObCheckBox : ContentView
    {
        /// <summary>
        /// Text reaches the label only through TextPropertyChanged, which copies each new value
        /// into controlLabel.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(ObCheckBox), string.Empty, BindingMode.TwoWay, null,
            TextPropertyChanged);

        /// <summary>
        /// The default is true, and the change callback runs only when the value actually changes,
        /// so a control that is never set to false keeps the glyph its XAML gives it.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked),
            typeof(bool), typeof(ObCheckBox), true,
            BindingMode.TwoWay, null, IsCheckedPropertyChanged);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
            typeof(ICommand), typeof(ObCheckBox), null, BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter),
            typeof(object), typeof(ObCheckBox), null, BindingMode.TwoWay);

        /// <summary>
        /// Besides gating taps, this flag picks the icon color: the ObPrimary resource when true
        /// and ObGray when false.
        /// </summary>
        public static readonly BindableProperty IsCheckboxEnabledProperty = BindableProperty.Create(nameof(IsCheckboxEnabled),
            typeof(bool), typeof(ObCheckBox), true,
            BindingMode.TwoWay, null, IsCheckboxEnabledPropertyChanged);


        public ObCheckBox()
        {
            InitializeComponent();
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool IsChecked
        {
            get => (bool) GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public bool IsCheckboxEnabled
        {
            get => (bool) GetValue(IsCheckboxEnabledProperty);
            set => SetValue(IsCheckboxEnabledProperty, value);
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Recolors the icon only and leaves the glyph as it is; both colors are looked up in the
        /// application resources by key on every change.
        /// </summary>
        private static void IsCheckboxEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var that = (ObCheckBox) bindable;
            var isEnabled = (bool) newValue;
            that.controlFontImageSource.Color = isEnabled
                ? (Color) Application.Current.Resources["ObPrimary"]
                : (Color) Application.Current.Resources["ObGray"];
        }

        /// <summary>
        /// Picks CheckInCircle for true and EmptyCircle for false, then reapplies the color from
        /// the instance's current IsCheckboxEnabled. Without that, the color would only follow the
        /// enabled flag when the flag itself changes.
        /// </summary>
        private static void IsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var that = (ObCheckBox) bindable;
            that.controlFontImageSource.Glyph = (bool) newValue
                ? TalvoraIcons.CheckInCircle
                : TalvoraIcons.EmptyCircle;

            // enable color
            that.controlFontImageSource.Color = that.IsCheckboxEnabled
                ? (Color) Application.Current.Resources["ObPrimary"]
                : (Color) Application.Current.Resources["ObGray"];
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var that = (ObCheckBox) bindable;
            that.controlLabel.Text = (string) newValue;
        }

        /// <summary>
        /// While the control is disabled, taps are dropped. When Command is null, nothing happens.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (IsCheckboxEnabled)
            {
                Command?.Execute(CommandParameter);
            }
        }
    }
}
