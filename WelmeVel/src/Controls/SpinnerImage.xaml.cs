/*
 * Spins an image in full turns while Animate is true, and holds back Source change notifications
 * that arrive mid-spin. Setting Animate starts a loop of one-second 360-degree rotations. A Source
 * change during that loop only sets a flag. Once Animate turns false, the loop ends and replays
 * the withheld Source notification to the base class.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class SpinnerImage : Image
    {
        public static BindableProperty AnimateProperty = BindableProperty.Create(nameof(Animate),
                                                                                 typeof(bool),
                                                                                 typeof(SpinnerImage),
                                                                                 false,
                                                                                 BindingMode.OneWay);

        public bool Animate
        {
            get => (bool)GetValue(AnimateProperty);
            set => SetValue(AnimateProperty, value);
        }

        /// <summary>
        /// Set when a Source change was swallowed during rotation; cleared after the notification
        /// is replayed.
        /// </summary>
        bool delayImageUpdate;
        bool isRotating;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            switch (propertyName)
            {
                case nameof(Source):
                    if (isRotating)
                    {
                        delayImageUpdate = true;
                        return;
                    }
                    break;
                case nameof(Animate):
                    RotateImage();
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        async void RotateImage()
        {
            // Prevents a second loop from starting; turning Animate off is handled by the running
            // loop's while check.
            if (!Animate || this.Source == null || isRotating)
            {
                return;
            }

            isRotating = true;
            while (Animate)
            {
                await this.RotateTo(360, 1000);
                // Resetting to 0 lets the next RotateTo(360) make a full turn instead of finishing
                // at once.
                Rotation = 0;
            }
            isRotating = false;
            UpdateImage();
        }

        void UpdateImage()
        {
            if (!delayImageUpdate)
            {
                return;
            }

            base.OnPropertyChanged(nameof(Source));
            delayImageUpdate = false;
        }
    }
}
