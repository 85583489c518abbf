/*
 * A Xamarin.Forms content view whose border color follows a bindable motion-class index. The
 * constructor paints the border white, and each later change to MotionClassIndex goes through
 * OnPropertyChanged, which looks the index up in a color resource from the application's
 * resources. IsBeBionic and IsRightHand are exposed as bindable properties alongside the index.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotionClassBorderView : ContentView
    {
        /// <summary>
        /// Two-way binding lets the view write the index back to its source; the default 0 falls to
        /// the white branch of the color mapping.
        /// </summary>
        public static readonly BindableProperty MotionClassIndexProperty = BindableProperty.Create(nameof(MotionClassIndex), typeof(int), typeof(MotionClassBorderView), 0, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty IsBeBionicProperty = BindableProperty.Create(nameof(IsBeBionic), typeof(bool), typeof(MotionClassBorderView), false, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty IsRightHandProperty = BindableProperty.Create(nameof(IsRightHand), typeof(bool), typeof(MotionClassBorderView), true, defaultBindingMode: BindingMode.OneWay);

        public MotionClassBorderView()
        {
            InitializeComponent();
            // Starts the border at white, the same color the default index 0 maps to, so the look
            // matches before any index is set.
            border.BorderColor = Color.White;
        }

        public int MotionClassIndex
        {
            get => (int)GetValue(MotionClassIndexProperty);
            set => SetValue(MotionClassIndexProperty, value);
        }

        public bool IsBeBionic
        {
            get => (bool)GetValue(IsBeBionicProperty);
            set => SetValue(IsBeBionicProperty, value);
        }

        public bool IsRightHand
        {
            get => (bool)GetValue(IsRightHandProperty);
            set => SetValue(IsRightHandProperty, value);
        }

        /// <summary>
        /// Indexes 2 through 9 each pick a named application resource, and every other value,
        /// including 0, 1 and negatives, gives white; each named key must exist in
        /// Application.Current.Resources for the lookup and cast to succeed.
        /// </summary>
        Color GetBackGroundColorFromMotionClass(int motionClass)
        {
            switch (motionClass)
            {
                case 2:
                    return (Color)Application.Current.Resources["ColorOpen60"];
                case 3:
                    return (Color)Application.Current.Resources["ColorTripod60"];
                case 4:
                    return (Color)Application.Current.Resources["ColorPower60"];
                case 5:
                    return (Color)Application.Current.Resources["ColorActiveFinger60"];
                case 6:
                    return (Color)Application.Current.Resources["ColorPrecisionOpen60"];
                case 7:
                    return (Color)Application.Current.Resources["ColorPrecisionClose30"];
                case 8:
                    return (Color)Application.Current.Resources["ColorPronation60"];
                case 9:
                    return (Color)Application.Current.Resources["ColorSupination60"];
                default:
                    return Color.White;
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // The base call runs first so normal property-change handling still happens before the
            // border is recolored.
            base.OnPropertyChanged(propertyName);
            // Only index changes recolor the border; for example, setting MotionClassIndex to 4
            // makes the border ColorPower60.
            if (propertyName == MotionClassIndexProperty.PropertyName)
            {
                border.BorderColor = GetBackGroundColorFromMotionClass(MotionClassIndex);
            }
        }
    }
}
