using System.Collections.Generic;

namespace WelmeVel.Api.SharedModels
{
    public class ErrorModel
    {
        public List<string> Error { get; set; }
    }

    public class IdentityErrorModel
    {
        public string Error { get; set; }

        [Newtonsoft.Json.JsonProperty("error_description")]
        public string ErrorDescription { get; set; }
    }
}
