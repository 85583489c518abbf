using System;
using System.Globalization;
using System.Linq;

namespace MELTAZA.LANLEBEX.StandardControls.Localization
{
    /// <summary>
    /// Picks the device language when the app supports it, else English (or the first supported language).
    /// </summary>
    public class Localizer : ILocalize
    {
        private const string FallbackLanguage = "en";

        private string[] languages = { FallbackLanguage };

        public string Language
        {
            get
            {
                var deviceLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                if (languages.Contains(deviceLanguage, StringComparer.OrdinalIgnoreCase))
                {
                    return deviceLanguage;
                }

                return languages.Contains(FallbackLanguage) ? FallbackLanguage : languages[0];
            }
        }

        public void LanguagListSet(string[] isoCodes)
        {
            languages = isoCodes;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            return new CultureInfo(Language);
        }

        public string Language_GetCaptionByISOCode(string isoCode)
        {
            return new CultureInfo(isoCode).NativeName;
        }

        public bool OnOverridableTanslationQueried(string textItemId, ref string value)
        {
            return false;
        }
    }
}
