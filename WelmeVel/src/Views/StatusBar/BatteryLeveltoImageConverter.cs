/*
 * Turns an integer battery level into one of six battery images stored as Image resources in the
 * application resources. Levels are checked against descending thresholds, and the binding works
 * one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelmeVel.Views.StatusBar
{
    public class BatteryLevelToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing needs a boxed int: null throws NullReferenceException and any other type
            // throws InvalidCastException.
            var level = (int)value;
            ImageSource resultImage = null;

            // The first threshold that matches wins; for example, 85 fails 95 and passes 80,
            // giving SOC_80. Negative values fall through to SOC_0.
            if (level >= 95)
            {
                // If the resource is not an Image, the as-cast yields null and reading Source
                // throws.
                resultImage = (Application.Current.Resources["SOC_100"] as Image).Source;
            }
            else if (level >= 80)
            {
                resultImage = (Application.Current.Resources["SOC_80"] as Image).Source;
            }
            else if (level >= 60)
            {
                resultImage = (Application.Current.Resources["SOC_60"] as Image).Source;
            }
            else if (level >= 40)
            {
                resultImage = (Application.Current.Resources["SOC_40"] as Image).Source;
            }
            else if (level >= 20)
            {
                resultImage = (Application.Current.Resources["SOC_20"] as Image).Source;
            }
            else
            {
                resultImage = (Application.Current.Resources["SOC_0"] as Image).Source;
            }

            return resultImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
