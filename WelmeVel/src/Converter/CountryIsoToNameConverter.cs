using System;
using System.Globalization;
using GalaSoft.MvvmLight.Ioc;
using Vienna.Core.Services;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// ISO 3166-1 alpha-2 code to the country name of the translation service; an unknown code is
    /// shown as it is.
    /// </summary>
    public class CountryIsoToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var code = value as string;
            if (string.IsNullOrEmpty(code))
            {
                return string.Empty;
            }

            var countries = SimpleIoc.Default.GetInstance<ITranslationService>().GetCountryList();
            return countries.TryGetValue(code.ToUpperInvariant(), out var name) ? name : code;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
