/*
 * Shows a hand image chosen from three bindable properties: a motion class index, a BeBionic flag
 * and a right-hand flag. All three share one change callback, which rereads their current values,
 * builds a PNG file name and assigns it to the image element declared in the XAML. Because the
 * callback reads the current values rather than the changed one, the order in which the properties
 * are set does not matter. Load errors are reported to App Center instead of being thrown to the
 * caller.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotionClassView : ContentView
    {
        public static readonly BindableProperty MotionClassIndexProperty =
            BindableProperty.Create(nameof(MotionClassIndex), typeof(int), typeof(MotionClassView),
                0, BindingMode.OneWay, null, OnMotionClassInfoChanged);

        public static readonly BindableProperty IsBeBionicProperty =
            BindableProperty.Create("IsBeBionic", typeof(bool), typeof(MotionClassView), false, BindingMode.OneWay, null,
                OnMotionClassInfoChanged);

        /// <summary>
        /// Defaults to true, so a view whose hand side is never set shows right-hand images; unlike
        /// the other two properties it binds two-way.
        /// </summary>
        public static readonly BindableProperty IsRightHandProperty =
            BindableProperty.Create("IsRightHand", typeof(bool), typeof(MotionClassView), true, BindingMode.TwoWay, null,
                OnMotionClassInfoChanged);


        public MotionClassView()
        {
            InitializeComponent();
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
        /// Ignores oldValue and newValue and recomputes the whole file name from the control's
        /// current property values, so it behaves the same whichever of the three properties
        /// changed.
        /// </summary>
        static void OnMotionClassInfoChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (MotionClassView)bindable;
            if (control != null)
            {
                var imageFilename = string.Empty;

                // This fallback stays for index 1, zero, negative values and any index above 9,
                // since no case below replaces it.
                imageFilename = "Unknown";

                // Example: index 3 with IsBeBionic true gives "Tripod", and with it false
                // "HandClose"; indices 4 to 7 also map to "HandClose" when the flag is false.
                if (control.MotionClassIndex > 0)
                    switch (control.MotionClassIndex)
                    {
                        case 1:
                            break;
                        case 2:
                            imageFilename = control.IsBeBionic ? "HandOpenBebionic" : "HandOpen";

                            break;
                        case 3:
                            imageFilename = control.IsBeBionic ? "Tripod" : "HandClose";

                            break;
                        case 4:
                            imageFilename = control.IsBeBionic ? "PowerGrip" : "HandClose";

                            break;
                        case 5:
                            imageFilename = control.IsBeBionic ? "BebiIndex" : "HandClose";

                            break;
                        case 6:
                            imageFilename = control.IsBeBionic ? "PrecisionOpen" : "HandClose";

                            break;
                        case 7:
                            imageFilename = control.IsBeBionic ? "PrecisionClose" : "HandClose";

                            break;
                        case 8:
                            imageFilename = control.IsBeBionic ? "RotationDownBebionic" : "RotationDown";

                            break;
                        case 9:
                            imageFilename = control.IsBeBionic ? "RotationUpBebionic" : "RotationUp";

                            break;
                    }

                // Left-hand images carry a "_Left" suffix, but indices 0 and 1 keep the plain
                // fallback; an index above 9 still gets the suffix, so 10 on the left hand gives
                // "Unknown_Left.png".
                if (!control.IsRightHand && control.MotionClassIndex > 1)
                    imageFilename += "_Left";

                try
                {
                    // The extension is added after the switch so that every branch, including the
                    // fallback, ends in ".png".
                    imageFilename += ".png";

                    control.controlImageContainer.Source = ImageSource.FromFile(imageFilename);
                }
                catch (Exception e)
                {
                    // A failure is logged both as an analytics event with the exception message
                    // and as a tracked error, and the image keeps its previous source.
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent(
                        $"PercentChanged MotionClassView Error while loading static resource {e.Message}");
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                }
            }
        }
    }
}
