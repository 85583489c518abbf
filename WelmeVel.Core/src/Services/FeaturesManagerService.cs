/*
 * Answers two feature questions for the app. The first is whether a country may use consent-based
 * features, read from the consent API's agreement document. The second is which reminder HTML to
 * show, found through a file-metadata endpoint and then downloaded over plain HTTP. The country
 * check throws on an unsuccessful response, while the reminder lookup turns every failure into an
 * empty string.
 */
using System;
using Newtonsoft.Json.Linq;
using WelmeVel.Api.RestService;
using WelmeVel.Core.Models;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using OBApiClients.ConsentService;
using OBApiClients.ConsentService.Dtos;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using WelmeVel.Core.Services.Interfaces;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Storage.Core;
using WelmeVel.Api.Utility;

namespace WelmeVel.Core.Services
{
    public class FeaturesManagerService : BaseApiClient, IFeaturesManagerService
    {
        private readonly IConsentApiClient consentApiClient;
        private readonly ILocalize localize;
        private readonly IRestClient metadataClient;

        public FeaturesManagerService(IConsentApiClient consentApiClient, ILocalize localize,
            IRestClientFactory restClientFactory) : base(restClientFactory)
        {
            this.consentApiClient = consentApiClient;
            this.localize = localize;
            // A separate REST client is created from the factory and prepared with SetUp here, so
            // it is ready before GetMyEvvodorReminderDescriptionHtml posts through it.
            metadataClient = restClientFactory.CreateRestClient();
            metadataClient.SetUp();
        }

        /// <summary>
        /// Determines whether the specified country code can use features that require agreeing with data privacy consents.
        /// </summary>
        /// <returns><c>true</c> if the specified country cod is acceptable for consent data sharing; otherwise, <c>false</c>.</returns>
        /// <param name="countryCode">Country code.</param>
        public async Task<bool> GetMyEvvodorFeaturesCountryAvailability(string countryCode)
        {
            // The agreement document is requested in the current UI language, with a fixed
            // identifier and the "current" version. Only its Countries list is used.
            var lang = localize.Language;
            var response =
                await consentApiClient.GetAgreementDocumentContentAsync("CA_MYO_PLUS", "current", lang, false);

            if (response.IsSuccessStatusCode)
            {
                // The argument is lowercased before the lookup, so the list is matched in
                // lowercase form. A null countryCode throws.
                return response.Content.Countries.Contains(countryCode.ToLower());
            }

            // An unsuccessful response is not mapped to false but raised as AspException carrying
            // the status code, so callers must handle it.
            throw new AspException(response.StatusCode);
        }

        public async Task<string> GetMyEvvodorReminderDescriptionHtml(string lang)
        {
            var htmlString = "";
            // Both Norwegian codes, nb and nn, are sent as no.
            if (lang == "nb" || lang == "nn") { lang = "no"; }
            try
            {
                var myJObj = JObject.FromObject(new
                {
                    type = "myo-connect",
                    file = "registration-reminder",
                    lang
                });
                var content = new StringContent(myJObj.ToString(), Encoding.UTF8, "application/json");

                var metadataResponse =
                    await this.metadataClient.PostAsync(
                        WelmeVel.Api.ApiOrigin.Apply("https://files.example/api/files?code=YOUR_FUNCTION_KEY"),
                        content);
                // A null response, a failed status or an empty body skips the download and returns
                // the empty string.
                if (metadataResponse?.IsSuccessStatusCode == true && !string.IsNullOrEmpty(metadataResponse.Body))
                {

                    var metadata = JsonConvert.DeserializeObject<List<ReminderResponeModel>>(metadataResponse.Body);
                    // The last metadata entry is used. An empty list makes Last throw, which the
                    // catch turns into an empty string.
                    var currMeta = metadata?.Last();
                    
                    if (currMeta != null)
                    {
                        var httpClient = new HttpClient();
                        htmlString = await httpClient.GetStringAsync(currMeta.Uri);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including the HTML download, is written to the console and yields
                // an empty string.
                Console.WriteLine(e);
                htmlString = "";
            }

            
            return htmlString;
        }
    }
}
