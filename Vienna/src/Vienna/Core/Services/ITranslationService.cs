/*
 * Looks up translated text by item id, reports the current language and lists countries.
 */
using System.Collections.Generic;

namespace Vienna.Core.Services
{
    public interface ITranslationService
    {
        string Translate(string textItemId);
        string CurrentLanguage { get; }
        Dictionary<string, string> GetCountryList();
    }
}
