/*
 * Builds an image source from an embedded resource named in XAML by prefixing the given file name
 * with a fixed images namespace.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Extensions
{
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        /// <summary>
        /// The trailing dot is needed because Source is concatenated directly, with no separator
        /// added.
        /// </summary>
        private const string imagesResourceNamespace = "WelmeVel.Resources.Images.";

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }

            // Source is appended to the images namespace, so "logo.png" loads embedded resource
            // "WelmeVel.Resources.Images.logo.png".
            return ImageSource.FromResource(imagesResourceNamespace + Source);
        }

        public string Source { get; set; }
    }
}
