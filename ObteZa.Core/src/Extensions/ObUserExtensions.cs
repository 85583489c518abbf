/*
 * Turns a user's language and country into a CultureInfo, using en-US when either is empty or
 * building the culture throws.
 */
using System;
using System.Globalization;
using ObteZa.Core.Models;

namespace ObteZa.Core.Extensions
{
    public static class ObUserExtensions
    {
        public static CultureInfo GetCultureInfo(this IOBUser user)
        {
            try
            {
                if (string.IsNullOrEmpty(user.Language) || string.IsNullOrEmpty(user.Country)) return new CultureInfo("en-US");
                // Lowercases the language and uppercases the country, so "EN" and "gb" give
                // "en-GB".
                return new CultureInfo(user.Language.ToLower() + "-" + user.Country.ToUpper());
            }
            catch (Exception)
            {
                return new CultureInfo("en-US");
            }
        }
    }
}
