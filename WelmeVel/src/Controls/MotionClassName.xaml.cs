/*
 * Displays a translated name for the current motion class index. A change to the bindable
 * MotionClassIndex reaches OnPropertyChanged, which calls a handler. The handler asks the device
 * service whether the connected hand is a BebionicHand, maps the index to a resource key,
 * translates that key through the translation service and writes the result into
 * MotionClassNameLabel.
 */
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.Prosthesis.Hand;
using Vienna.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Ioc;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotionClassName : ContentView
    {
        public static readonly BindableProperty IsBeBionicProperty =
            BindableProperty.Create("IsBeBionic", typeof(bool), typeof(MotionClassName), false, BindingMode.TwoWay);
        
        public static readonly BindableProperty MotionClassIndexProperty =
            BindableProperty.Create("MotionClassIndex", typeof(int), typeof(MotionClassName), 0, BindingMode.TwoWay);

        public MotionClassName()
        {
            InitializeComponent();
        }

        public bool IsBeBionic
        {
            get => (bool)GetValue(IsBeBionicProperty);
            set => SetValue(IsBeBionicProperty, value);
        }

        public int MotionClassIndex
        {
            get => (int)GetValue(MotionClassIndexProperty);
            set => SetValue(MotionClassIndexProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only changes to the index refresh the label; other properties, including IsBeBionic,
            // only go through the base handler.
            if (propertyName == MotionClassIndexProperty.PropertyName)
                MotionClassIndexPropertyChanged(MotionClassIndex);
        }

        /// <summary>
        /// Indexes 0 and 1 and any value outside 2–9 give an empty key. Only index 4 depends on the
        /// hand type: with a BebionicHand it gives "powerslider_txt", otherwise "handClose_txt".
        /// </summary>
        private string GetTextItemForId(int id, bool isBeBionic)
        {
            switch (id)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return string.Empty;
                case 2:
                    return "handOpen_txt";
                case 3:
                    return "tripodslider_txt";
                case 4:
                    return isBeBionic ? "powerslider_txt" : "handClose_txt";
                case 5:
                    return "activeindexslider_txt";
                case 6:
                    return "precisionOpenSlider_txt";
                case 7:
                    return "precisionCloseSlider_txt";
                case 8:
                    return "rotationDown_txt";
                case 9:
                    return "rotationUp_txt";
                default:
                    return string.Empty;
            }
        }

        private void MotionClassIndexPropertyChanged(int index)
        {
            // The null-conditional chain makes a missing service, driver, prosthesis or hand count
            // as false, so the non-Bebionic key is chosen.
            var isBeBionic = SimpleIoc.Default.GetInstance<IMyonicDeviceService>()?.Driver?.Prosthesis?.ProstheticHand is BebionicHand;
            var resourceId = GetTextItemForId(index, isBeBionic);
            // Empty keys are still passed to Translate, and the label shows whatever the service
            // returns for them.
            var localizedText = SimpleIoc.Default.GetInstance<ITranslationService>().Translate(resourceId);
            MotionClassNameLabel.Text = localizedText;
        }
    }
}
