namespace WelmeVel.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Replaces only the first occurrence of search; a text without it is returned unchanged.
        /// </summary>
        public static string ReplaceFirstOccurrence(this string text, string search, string replace)
        {
            var index = text.IndexOf(search, System.StringComparison.Ordinal);
            return index < 0 ? text : text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }
    }
}
