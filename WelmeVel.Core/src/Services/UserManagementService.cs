/*
 * Tracks which locally stored user is logged in. Credentials are saved as LoginData rows, and
 * Login matches a name and password against all stored rows, then ProcessLoginResult maps the
 * match to a UserLoginState. Every assignment to LoginState raises LoginStateChanged with
 * IsLoggedIn() of the new state. The app's sleep event triggers Logout while IsOtMode holds.
 * CheckUnlockPin does not touch this state and only reports whether a PIN or password is accepted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelmeVel.Core.Entities;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Extensions;
using WelmeVel.Core.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Security;
using MELTAZA.LANLEBEX.Storage.Core;
using Vienna.Core.Services;

namespace WelmeVel.Core.Services
{
    public class UserManagementService : IUserManagementService
    {
        private readonly ITranslationService translationService;
        private readonly IStorageService storageService;
        private readonly IUnlockPinService unlockPinService;
        private UserLoginState loginState;

        public string CurrentUserName { get; set; } = string.Empty;

        public UserManagementService(IUnlockPinService unlockPinService,
            IStorageService storageService,
            IAppLifeCycleService appLifeCycleService,
            ITranslationService translationService)
        {
            this.translationService = translationService;
            this.storageService = storageService;
            this.unlockPinService = unlockPinService;
            // Goes through the setter and so raises LoginStateChanged, but no outside handler can
            // be attached yet inside the constructor.
            LoginState = UserLoginState.None;
            appLifeCycleService.AppEnteringModeSleep += AppLifeCycleService_OnAppEnteringModeSleep;
        }

        private void AppLifeCycleService_OnAppEnteringModeSleep(object sender, EventArgs e)
        {
            if (IsOtMode)
            {
                Logout();                
            }
        }

        public UserLoginState LoginState
        {
            get => loginState;
            private set
            {
                loginState = value;
                OnLoginStateChanged(loginState.IsLoggedIn());
            }
        }

        public event LoginStateChangedEventHandler LoginStateChanged;

        /// <summary>
        /// An empty name or password throws ArgumentException. An existing row with the same name
        /// keeps its identity and takes the new Password and Priority; otherwise the given object
        /// is inserted.
        /// </summary>
        public async Task CreateOrUpdateUserDataAsync(LoginData currentUser)
        {
            if (string.IsNullOrEmpty(currentUser.UserName) || string.IsNullOrEmpty(currentUser.Password))
            {
                throw new ArgumentException("currentUser");
            }

            var registeredUser = await storageService.ReadFromDatabaseAsync<LoginData>(_ => _.UserName == currentUser.UserName);

            if (registeredUser == null)
            {
                await storageService.WriteToDatabaseAsync(currentUser);
            }
            else
            {
                registeredUser.Password = currentUser.Password;
                registeredUser.Priority = currentUser.Priority;
                await storageService.WriteToDatabaseAsync(registeredUser);
            }
        }

        /// <summary>
        /// Only OTMode and UMode count as success, and any other result returns false. Any
        /// exception is reported to App Center as an event and an error, then rethrown as
        /// NotImplementedException carrying only the original message.
        /// </summary>
        public bool CheckUnlockPin(string userName, string unlockPinOrPassword)
        {
            try
            {
                var unlockPinResult = unlockPinService.CheckUnlockPin("MYOP", userName, unlockPinOrPassword);
                if (unlockPinResult == UnlockPinResult.OTMode || unlockPinResult == UnlockPinResult.UMode)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Analytics.TrackEvent($"CheckUnlockPin {e.Message}");
                Crashes.TrackError(e);

                throw new NotImplementedException(e.Message);
            }

            return false;
        }

        /// <summary>
        /// When the storage result is not a List&lt;LoginData&gt;, including null, this returns
        /// Failed without touching LoginState, so no event fires. Matching uses exact string
        /// equality on both name and password and takes the first hit.
        /// </summary>
        public async Task<UserLoginState> Login(LoginData currentUser)
        {
            var data = await storageService.ReadAllFromDatabaseAsync<LoginData>();

            if (!(data is List<LoginData> userList))
            {
                return UserLoginState.Failed;
            }

            var matchingUser = userList.Find(user =>
                currentUser.UserName == user.UserName && currentUser.Password == user.Password);

            return ProcessLoginResult(matchingUser);
        }

        public UserLoginState Logout()
        {
            this.LoginState = UserLoginState.None;
            this.CurrentUserName = string.Empty;
            return this.LoginState;
        }

        /// <summary>
        /// Only a Priority of OTMode yields LoggedInTr; a null user and every other priority, UMode
        /// included, yield Failed. A failed result leaves CurrentUserName as it was.
        /// </summary>
        public UserLoginState ProcessLoginResult(LoginData registeredUser)
        {
            if (registeredUser == null)
            {
                LoginState = UserLoginState.Failed;
                return LoginState;
            }

            UserLoginState loginState = UserLoginState.Failed;

            if (registeredUser.Priority == UnlockPinResult.OTMode) loginState = UserLoginState.LoggedInTr;

            LoginState = loginState;
            if (loginState != UserLoginState.Failed)
            {
                CurrentUserName = registeredUser.UserName;
            }
            return LoginState;
        }

        public bool IsOtMode => LoginState.IsLoggedIn();
        
        protected virtual void OnLoginStateChanged(bool isLoggedIn)
        {
            LoginStateChanged?.Invoke(this, isLoggedIn);
        }
    }
}
