using System.Text.RegularExpressions;

namespace WelmeVel.Core.Helper
{
    public static class MailHelper
    {
        static readonly Regex EmailAddress = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsValidEmailAddress(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && EmailAddress.IsMatch(email.Trim());
        }
    }
}
