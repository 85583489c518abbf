/*
 * Looks up a named color in the application's resource dictionary for use from XAML, giving null
 * when no name is set or no such key exists.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Extensions
{
    [ContentProperty("Color")]
    public class ColorStaticResourceExtension : IMarkupExtension
    {
        public string Color { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Color == null || Application.Current.Resources == null)
            {
                return null;
            }

            return Application.Current.Resources.ContainsKey(Color) ? (Xamarin.Forms.Color)Application.Current.Resources[Color] : null;
        }
    }
}
