/*
 * Internal JSON body for account registration, built by AuthenticationService.Register and
 * serialized with Newtonsoft. The JsonProperty names fix the wire format, including the
 * all-lowercase "firstname" and "lastname" keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelmeVel.Api.AuthModels
{
    internal class RegisterRequest
    {
        /// <summary>
        /// Argument order differs from property order: clientName comes third, right after
        /// password. The list argument replaces the property initializer, so passing null leaves
        /// the list null and it is serialized as null.
        /// </summary>
        public RegisterRequest(string email, string password,string clientName, string firstName, string lastName, string language, string country, List<AcceptedAgreementDocument> acceptedAgreementDocuments)
        {
            Email = email;
            Password = password;
            FirstName = firstName;
            LastName = lastName;
            Language = language;
            Country = country;
            ClientName = clientName;
            AcceptedAgreementDocuments = acceptedAgreementDocuments;
        }

        [JsonProperty("acceptedAgreementDocuments")]
        public List<AcceptedAgreementDocument> AcceptedAgreementDocuments { get; set; } = new List<AcceptedAgreementDocument>();

        [JsonProperty("clientName")]
        public string ClientName { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("firstname")]
        public string FirstName { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("lastname")]
        public string LastName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
