/*
 * Gives names to single-character strings from the Unicode private-use area, so views can show
 * icon-font glyphs by name instead of by code point.
 */
namespace WelmeVel.Resources.Fonts
{
    public static class TalvoraIcons
    {
        public static string CheckInCircle = "\ue946";
        public static string Plus = "\ue964";
        public static string Star = "\ue95f";
        public static string StarEmpty = "\ue97e";
        public static string Info = "\ue985";
        public static string Check = "\ue93a";
        public static string EmptyCircle = "\ue98d";
        public static string WarningSymbol = "\ue970";
        public static string SettingsSymbol = "\ue918";
        public static string Cross = "\ue948";
        public static string ExternalLink = "\ue94d";
        public static string Trash = "\ue980";
        /// <summary>
        /// Arrow holds the same character as SettingsSymbol, so both names render the identical
        /// glyph.
        /// </summary>
        public static string Arrow = "\ue918";
        public static string Calendar = "\ue98b";
        public static string VideoCamera = "\ue98e";
        public static string PhotoCamera = "\ue978";
        public static string Refresh = "\ue926";
        public static string Play = "\ue945";
        /// <summary>
        /// Ring holds the same character as EmptyCircle, so either name gives the same glyph.
        /// </summary>
        public static string Ring = "\ue98d";
        public static string Pause = "\ue93f";
        public static string Lock = "\ue90a";
        public static string Unlock = "\ue961";
        public static string ShareAndroid = "\ue991";
        public static string ShareIos = "\ue990";
    }
}
