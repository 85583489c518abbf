/*
 * Translates a XAML text item id through the translation service, resolved from SimpleIoc on each
 * call; the static members give code the same lookup and the current language.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using Vienna.Core.Services;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Extensions
{
    public class AppTranslate : TranslateExtensionBase, IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // With no id set, an empty string is returned instead of asking the service.
            if (Text == null)
            {
                return string.Empty;
            }

            return Translate(Text);
        }

        public static string Translate(string textItemId)
        {
            return SimpleIoc.Default.GetInstance<ITranslationService>()
                .Translate(textItemId);
        }

        public static string CurrentLanguage => SimpleIoc.Default.GetInstance<ITranslationService>()?.CurrentLanguage;
    }
}
