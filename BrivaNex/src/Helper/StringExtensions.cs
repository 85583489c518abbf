/*
 * Truncates a string to at most maxLength characters, and returns an empty string for null or
 * empty input.
 */
using System;

namespace BrivaNex.Helper
{
    public static class StringExtensions
    {
        public static string RestrictStringLength(this string value, int maxLength)
        {            
            if (String.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return value.Substring(0, Math.Min(value.Length, maxLength));
        }
    }
}
