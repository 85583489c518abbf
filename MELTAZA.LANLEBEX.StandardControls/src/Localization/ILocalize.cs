using System.Globalization;

namespace MELTAZA.LANLEBEX.StandardControls.Localization
{
    public interface ILocalize
    {
        /// <summary>
        /// ISO 639-1 code of the language the app shows.
        /// </summary>
        string Language { get; }

        CultureInfo GetCurrentCultureInfo();

        string Language_GetCaptionByISOCode(string isoCode);

        /// <summary>
        /// True when value holds a text that replaces the translation of textItemId.
        /// </summary>
        bool OnOverridableTanslationQueried(string textItemId, ref string value);
    }
}
