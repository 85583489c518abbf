/*
 * Builds localized validation messages: each method fetches a translated template by key and
 * substitutes the caller's values for its %name% placeholders.
 */
using Vienna.Core.Services;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Core.Services
{
    public class TextParsingService : ITextParsingService
    {
        private readonly ITranslationService translator;

        public TextParsingService(ITranslationService translator)
        {
            this.translator = translator;
        }

        /// <summary>
        /// Replace is ordinal and case-sensitive, so a token that differs in case stays in the text
        /// as written, and a null argument removes the token because string.Replace treats null as
        /// empty.
        /// </summary>
        public string BuildRangeErrorString(string rangeMin, string rangeMax)
        {
            string error = translator.Translate("err_user_parameter");
            error = error.Replace("%rangeMin%", rangeMin);
            error = error.Replace("%rangeMax%", rangeMax);
            return error;
        }

        public string BuildInvalidInputErrorString(string limitParam)
        {
            string error = translator.Translate("err_invalid_input");
            error = error.Replace("%characters%", limitParam);
            return error;
        }

        public string BuildInvalidPasswordErrorString(string minPasswordLen)
        {
            string error = translator.Translate("err_invalid_password");
            error = error.Replace("%pwdminlength%", minPasswordLen);
            return error;
        }

        /// <summary>
        /// Same substitution as the other builders, chained; a template without these placeholders
        /// comes back unchanged.
        /// </summary>
        public string BuildInvalidStringInputError(string minLimit, string maxLimit)
        {
            var error = translator.Translate("err_invalid_string_input")
                .Replace("%minLimit%", minLimit)
                .Replace("%maxLimit%", maxLimit);

            return error;
        }
    }
}
