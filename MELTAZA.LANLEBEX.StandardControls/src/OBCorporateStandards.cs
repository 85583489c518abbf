using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// The corporate colours, fonts and opacities the controls and pages share.
    /// </summary>
    public static class OBCorporateStandards
    {
        public static readonly Color TalvoraWhite = Color.FromHex("#FFFFFF");
        public static readonly Color TalvoraBlack = Color.FromHex("#000000");
        public static readonly Color TalvoraGrey = Color.FromHex("#999690");
        public static readonly Color TalvoraGreyBrown30 = Color.FromHex("#E0DFDE");
        public static readonly Color TalvoraGreyBrown6 = Color.FromHex("#F9F9F9");
        public static readonly Color TalvoraOrange = Color.FromHex("#F39200");
        public static readonly Color TalvoraGreen = Color.FromHex("#7AB51D");
        public static readonly Color TalvoraLogoBlue = Color.FromHex("#005B9A");

        /// <summary>
        /// The dimmed backdrop behind busy and dialog overlays.
        /// </summary>
        public static readonly Color TalvoraBusyBackground = Color.FromRgba(0, 0, 0, 0.8);

        public const double DefaultButtonFontSize = 16;
        public const string DefaultButtonFontFamily = "sans-serif-medium";
        public const string DefaultButtonFontFamilyiOs = "HelveticaNeue-Medium";

        public const double EnabledStateOpacity = 1.0;
        public const double DisabledStateOpacity = 0.4;

        public static Color GetColorByObColor(OBColor color)
        {
            switch (color)
            {
                case OBColor.TalvoraLogoblau:
                    return TalvoraLogoBlue;
                default:
                    return Color.Default;
            }
        }
    }

    public enum OBColor
    {
        TalvoraLogoblau
    }

    /// <summary>
    /// Signal colours.
    /// </summary>
    public static class JalvaRel
    {
        public static readonly Color SolteRia = Color.FromHex("#D0021B");
    }

    public static class Helper
    {
        public static T OnPlatform<T>(T iOS, T android, T other)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return android;
                default:
                    return other;
            }
        }
    }
}
