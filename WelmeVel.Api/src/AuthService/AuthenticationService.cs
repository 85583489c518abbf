/*
 * Talks to the identity service through one rest client. It signs users in with the password grant
 * and renews access tokens with the refresh grant. It also registers accounts, changes and resets
 * passwords, and manages invitations, organisation links and account deletion. Tokens and the
 * signed-in email are cached in memory and mirrored through the persistence service under fixed
 * keys. A sign-in takes two calls: Login only holds the new tokens in memory, and SaveToken then
 * persists them and raises OnUserLogin. Every authorised call first goes through GetAccessToken,
 * which may refresh and re-save expired tokens.
 */
using Newtonsoft.Json;
using OBApiClients.Core;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using WelmeVel.Api.AuthModels;
using WelmeVel.Api.Persistence;
using WelmeVel.Api.RestService;
using WelmeVel.Api.Utility;
using JWT;
using System.Linq;

namespace WelmeVel.Api.AuthService
{
    public class AuthenticationService : BaseApiClient, IAuthService
    {
        /// <summary>
        /// Storage keys for the email, the previously-logged-in flag and the serialized token
        /// model.
        /// </summary>
        private const string EMAIL_PERSISTENCE_KEY = "Email";
        private const string PREVIOUSLY_LOGGED_IN_KEY = "PreviouslyLoggedIn";
        private const string TOKEN_PERSISTENCE_KEY = "AuthToken";

        /// <summary>
        /// In-memory token cache, where null means nothing is loaded or the user is signed out.
        /// LoadTokens reads storage only while this is null. Login, the refresh in GetAccessToken,
        /// and Logout replace it.
        /// </summary>
        private TokenModel tokens ;
        private readonly IPersistenceService persistenceService;
        private readonly IAuthenticationConfig authenticationConfig;

        public AuthenticationService(IRestClientFactory restClientFactory, IPersistenceService persistenceService, IAuthenticationConfig authenticationConfig) : base(restClientFactory)
        {
            // restClient comes from BaseApiClient. This service creates its own client and points
            // it at the identity base URL before any request.
            restClient=restClientFactory.CreateRestClient();
            restClient.SetUp(authenticationConfig.BaseUrl);

            this.persistenceService = persistenceService;
            this.authenticationConfig = authenticationConfig;
        }

        private async Task LoadEmail ()
        {
            Email = await persistenceService.LoadAsync(EMAIL_PERSISTENCE_KEY);
        }

        private async Task LoadTokens ()
        {
            // Returns at once when tokens are already cached. Storage is therefore read at most
            // once until Logout clears the cache.
            if (tokens != null) return;
            var jsonString = await persistenceService.LoadAsync(TOKEN_PERSISTENCE_KEY);
            // A null or empty stored value, which Logout leaves behind, means no tokens.
            if (string.IsNullOrEmpty(jsonString))
                tokens = null;
            else tokens = JsonConvert.DeserializeObject <TokenModel>(jsonString);
        }

        private async Task SaveEmail ()
        {
            await persistenceService.SaveAsync(EMAIL_PERSISTENCE_KEY, Email);
        }

        private async Task SaveTokens()
        {
            var jsonString = JsonConvert.SerializeObject(tokens);
            await persistenceService.SaveAsync(TOKEN_PERSISTENCE_KEY, jsonString);
        }

        public async Task<bool> CheckIsLoggedIn()
        {
            // Email is restored from storage only while it is unset in memory.
            if (string.IsNullOrEmpty(Email))
            {
                await LoadEmail();
            }
            if (tokens == null)
                await LoadTokens();

            if (tokens == null) return false;

            // An unexpired token counts as logged in without any network call. Otherwise
            // GetAccessToken tries a refresh, and a non-empty result counts as logged in. For
            // example, when ExpireDate has passed and the refresh POST fails, this returns false.
            return !tokens.IsExpired() || !string.IsNullOrEmpty(await this.GetAccessToken());
        }

        public async Task<bool> WasPreviouslyLoggedIn()
        {
            var wasPreviouslyLoggedIn = await persistenceService.LoadAsync(PREVIOUSLY_LOGGED_IN_KEY);
            // A missing or non-boolean value fails TryParse and leaves false. SaveToken stores
            // "True", which parses. Logout does not clear this key, so it stays true afterwards.
            bool.TryParse(wasPreviouslyLoggedIn, out var parsedResult);

            return parsedResult;
        }

        public async Task<LoginResult> Login(string username, string password)
        {   

            // OAuth password grant sent as form-encoded fields, with the client credentials taken
            // from config.
            var formContent = new Dictionary<string, string>
            {
                {"grant_type", "password"},
                {"client_id", authenticationConfig.ClientId},
                {"client_secret", authenticationConfig.ClientSecret},
                {"username", username},
                {"password", password},
             
            };

            var response = await this.restClient.PostAsync(authenticationConfig.SignInPath, new FormUrlEncodedContent(formContent));

            if (response.IsSuccessStatusCode)
            {
                var tokenModel = JsonConvert.DeserializeObject<TokenModel>(response.Body);
                if (tokenModel != null)
                {
                // Expiry is absolute and uses the local clock: expires_in 3600 sets ExpireDate one
                // hour from now. Tokens are only held in memory here; SaveToken persists them.
                tokenModel.ExpireDate = DateTime.Now.AddSeconds(tokenModel.Expires);
                tokens = tokenModel;
  
                return LoginResult.Success;
                }
                // A successful response whose body deserializes to null is treated as an identity
                // failure.
                throw new IdentityException(response.StatusCode, response.Body);
            }

            // A 503 raises AspException. Any other failure raises IdentityException with the
            // response body.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
                throw new AspException(response.StatusCode);

            throw new IdentityException(response.StatusCode, response.Body);
        }

        public async Task SaveToken (string username)
        {
            // Call this after a successful Login. It writes whatever tokens are cached, then the
            // email and the previously-logged-in flag, and raises OnUserLogin only after all three
            // are saved.
            await SaveTokens();
            Email = username;
            await SaveEmail();

            await persistenceService.SaveAsync(PREVIOUSLY_LOGGED_IN_KEY, true.ToString());
            OnUserLogin?.Invoke();
        }


        public async Task<RegisterResult> Register(string username, string password, string firstname, string lastname, string language, string country, string clientName,List<AcceptedAgreementDocument> acceptedAgreementDocuments)
        {
            // CheckIsLoggedIn may itself refresh tokens over the network.
            if (await this.CheckIsLoggedIn()) return RegisterResult.AlreadyLoggedIn;

            var request = new RegisterRequest(username, password, clientName, firstname, lastname, language, country, acceptedAgreementDocuments);
            var jsonString = JsonConvert.SerializeObject(request);
            var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
            
            var result = await restClient.PostAsync(authenticationConfig.RegisterPath, content);

            if (result.IsSuccessStatusCode)
            {
                // Registration sets Email in memory only. It neither signs the user in nor
                // persists anything.
                Email = username;
                return RegisterResult.Success;
            }

            // A duplicate account is detected by a case-insensitive text match on a 400 body. Any
            // other 400 falls through to UnknownError.
            if (result.StatusCode == HttpStatusCode.BadRequest &&
                !string.IsNullOrEmpty(result.Body) && 
                result.Body.ToLower().Contains("user name is already taken"))
            {
                return RegisterResult.EmailAlreadyInUse;
            }

            if (result.StatusCode == HttpStatusCode.ServiceUnavailable) 
                return RegisterResult.ServiceUnavailable;

            return RegisterResult.UnknownError;
        }

        public async Task<bool> ResetPassword(string email)
        {
            // The anonymous object becomes {"email": ...}, with the key taken from the variable
            // name.
            var json = Newtonsoft.Json.Linq.JObject.FromObject(
                new
                {
                    email,
                });
            var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
            var response = await restClient.PostAsync(authenticationConfig.ResetPasswordPath, content);

            // Returns true or throws, never false. A 503 throws without the body; other failures
            // include it.
            if (response.IsSuccessStatusCode) return true;

            if (response.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                throw new AspException(response.StatusCode);

            throw new AspException(response.StatusCode, response.Body );
        }

        public async Task<bool> ChangePassword(string currentPassword, string newPassword)
        {
            // Uses the current token, refreshed if needed, and sends currentPassword and
            // newPassword as JSON with PUT. Like ResetPassword, it returns true or throws.
            var accessToken = await GetAccessToken();
            var headers = HttpUtility.BuildAuthHeader(accessToken);
            var json = Newtonsoft.Json.Linq.JObject.FromObject(
                new
                {
                    currentPassword,
                    newPassword,
                });

            var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
            var result = await restClient.PutAsync(authenticationConfig.ChangePasswordPath, content, headers);
            if (result.IsSuccessStatusCode) return true;

            if (result.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                throw new AspException(result.StatusCode);

            throw new AspException(result.StatusCode, result.Body);
        }

        /// <summary>
        /// Raised only by SaveToken, after the tokens, email and flag are saved.
        /// </summary>
        public event Action OnUserLogin;

        /// <summary>
        /// Set by LoadEmail, SaveToken and Register. Logout sets it to an empty string rather than
        /// null.
        /// </summary>
        public string Email { get; private set; }

        /// <summary>
        /// Returns the JWT "sub" claim of the current access token, or an empty string when there
        /// is no token or anything goes wrong.
        /// </summary>
        public async Task<string> GetCurrentUserId()
        {
            try
            {
                var token = await GetAccessToken();
                if (token == "") return "";
                // Decodes only the payload. The false argument turns off signature checking, so no
                // key is needed.
                var jsonObject = new JwtDecoder(new JWT.Serializers.JsonNetSerializer(), new JwtBase64UrlEncoder()).DecodeToObject(token, "", false);
                if (jsonObject == null) return "";
                return jsonObject["sub"].ToString();
            }
            catch (Exception)
            {
                // Any exception, whether from the refresh call or from decoding, collapses to an
                // empty string.
                return "";
            }
        }

        /// <summary>
        /// Returns the cached token while it is unexpired. Otherwise it exchanges the refresh token
        /// at the sign-in path, then caches and persists the new pair. It returns an empty string
        /// when no tokens are stored or the refresh fails. A failed refresh leaves the expired
        /// tokens cached, so the next call tries again.
        /// </summary>
        public async Task<string> GetAccessToken()
        {
            await LoadTokens();
            if (tokens == null) return string.Empty;

            if (!tokens.IsExpired()) return tokens.AccessToken;

            var formContent = new Dictionary<string, string>
            {
                {"grant_type", "refresh_token"},
                {"client_id", authenticationConfig.ClientId},
                {"client_secret", authenticationConfig.ClientSecret},
                {"refresh_token", tokens.RefreshToken },
            };

            var result = await restClient.PostAsync(authenticationConfig.SignInPath, new FormUrlEncodedContent(formContent));
            if (result.IsSuccessStatusCode)
            {
                var tokenModel = JsonConvert.DeserializeObject<TokenModel>(result.Body);
                if (tokenModel != null)
                {
                    // Same expiry rule as Login, but here the new tokens are persisted at once.
                    tokenModel.ExpireDate = DateTime.Now.AddSeconds(tokenModel.Expires);
                    tokens = tokenModel;
                    await SaveTokens();
                    return tokens.AccessToken;
                }
            }

            return string.Empty;
        }

        public async Task Logout()
        {
            // Writing null clears the stored token and email. Clearing the in-memory cache
            // afterwards makes the next GetAccessToken consult storage, where it finds nothing.
            await persistenceService.SaveAsync(TOKEN_PERSISTENCE_KEY, null);
            await persistenceService.SaveAsync(EMAIL_PERSISTENCE_KEY, null);
            tokens = null;
            Email = string.Empty;
        }

        public async Task<List<InvitationDto>> GetInvitationsAsync(bool includeDismissed = false)
        {
            var accessToken = await GetAccessToken();
            var headers = HttpUtility.BuildAuthHeader(accessToken);
            var urlParameters = new Dictionary<string, string>
            {
                {"includeDismissed", includeDismissed.ToString() },
            };
            var result = await restClient.GetAsync(authenticationConfig.GetInvitationsPath + ApiClientUtility.BuildQueryString(urlParameters), headers);
            if (result.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<List<InvitationDto>>(result.Body);
            }
            // Non-success throws AspException with only the status code, as in
            // GetAssignedOrganisationsAsync.
            throw new AspException( result.StatusCode );
        }

        public async Task<List<OrganisationDto>> GetAssignedOrganisationsAsync()
        {
            var accessToken = await GetAccessToken();
            var headers = HttpUtility.BuildAuthHeader(accessToken);
            var urlParameters = new Dictionary<string, string>
            {
                {"connectionType", ((int) OrganisationConnectType.Patient).ToString() },
            };
            var result = await restClient.GetAsync(authenticationConfig.AssignedOrganisationsPath + ApiClientUtility.BuildQueryString(urlParameters), headers);
            if (result.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<List<OrganisationDto>>(result.Body);
            }
            throw new AspException(result.StatusCode);
        }

        public async Task<bool> UpdateInvitationAsync(string userId, InvitationDto dto)
        {
            try
            {
                var accessToken = await GetAccessToken();
                var headers = HttpUtility.BuildAuthHeader(accessToken);
                var content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
                // The {userId} placeholder in the configured path is replaced by the argument.
                var result = await restClient.PutAsync(authenticationConfig.UpdateInvitationsPath.Replace("{userId}", userId), content, headers);
                if (result.IsSuccessStatusCode)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Any exception is written to the console and reported as false, the same as a
                // non-success status.
                Console.WriteLine( e );
                return false;
            }
        }

        public async Task<bool> RemovePatientFromOrganisationsAsync(string organisationId,string patientId)
        {
            try
            {
                var accessToken = await GetAccessToken();
                var headers = HttpUtility.BuildAuthHeader(accessToken);
                // Fills {id} with the organisation and {patientId} with the patient, and sends
                // DELETE with no body. Failures log and return false as in UpdateInvitationAsync.
                var result = await restClient.DeleteAsync(authenticationConfig.RemovePatientFromOrganisationsPath.Replace("{id}", organisationId).Replace("{patientId}", patientId), null, headers);
                if (result.IsSuccessStatusCode)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Uses the token the caller passes in rather than GetAccessToken, and sends the password
        /// as JSON in the DELETE body. Returns true or throws AspException.
        /// </summary>
        public async Task<bool> Delete(string userId, string password, string accessToken)
        {
            var headers = HttpUtility.BuildAuthHeader(accessToken);

            var url = authenticationConfig.DeleteAccountPath.Replace("{userId}", userId);

            var json = Newtonsoft.Json.Linq.JObject.FromObject(
               new
               {
                   password,
               });
            var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");

            var result = await restClient.DeleteAsync(url,content, headers);

            if (result.IsSuccessStatusCode) return true;

            throw new AspException(result.StatusCode);
        }
    }
}
