using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using WelmeVel.Core.Entities;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Extensions;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.Enumerations;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Security;
using MELTAZA.LANLEBEX.Storage.Core;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using SQLite;
using Vienna.Core.Services;
using System.Globalization;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// The login view model.
    /// </summary>
    public class LoginViewModel : ReconnectionBaseViewModel
    {
        private List<LoginData> allUsers;
        /// <summary>
        /// Passed to unlockPinService.CheckUnlockPin as the application code when computing the
        /// stored user Priority.
        /// </summary>
        private string applicationCode = "MYOP";
        private string userName;
        private string password;
        private bool unlockPinIsValid;
        private ObservableCollection<string> userNameSuggestions = new ObservableCollection<string>();
        private bool userNameIsValid = true;
        private string unlockPinOrPassword;
        private bool unlockPinOrPasswordIsValid = true;
        /// <summary>
        /// The minimum is used only to format UserNameError. CheckIfUserNameIsValid enforces just
        /// null and the maximum.
        /// </summary>
        private const int MIN_USER_NAME_LENGTH = 2;
        private const int MAX_USER_NAME_LENGTH = 25;
        /// <summary>
        /// An entry shorter than 6 characters is rejected before the unlock PIN or login is tried.
        /// </summary>
        private const int MIN_UNLOCK_PIN_OR_PASSWORD_LENGTH = 6;
        bool isPasswordValid = true;
        bool isConfirmedPasswordValid = true;
        bool loginFailed = false;

        /// <summary>
        /// All lookaheads are anchored at the start: at least one lowercase letter, one uppercase
        /// letter, one digit, one listed special character, and 8 or more characters overall. There
        /// is no trailing anchor, so longer input is allowed.
        /// </summary>
        public const string OT_PASSWORD_CRITERIA_REGEX =
            @"^(?=.*[a-z])(?=.*[A-Z])(?=.*[0-9])(?=.*[!§@(=)#{[},;:_'+~\-\.\]\$%\^&\*\?\|<>°])(?=.{8,})";

        /// <summary>
        /// A variant for Japanese UI culture. Any Unicode letter (\p{L}) replaces the separate
        /// lower- and uppercase requirements.
        /// </summary>
        public const string OT_PASSWORD_CRITERIA_REGEX_ANY_LETTER =
            @"^(?=.*\p{L})(?=.*[0-9])(?=.*[!§@(=)#{[},;:_'+~\-\.\]\$%\^&\*\?\|<>°])(?=.{8,})";

        /// <summary>
        /// Gets or sets the device service.
        /// </summary>
        /// <value>
        /// The device service.
        /// </value>
        IMyonicDeviceService deviceService;

        /// <summary>
        /// Gets or sets the database security service.
        /// </summary>
        /// <value>
        /// The security service.
        /// </value>
        IDatabaseSecurityService securityService;

        /// <summary>
        /// Gets or sets the navigation service.
        /// </summary>
        /// <value>
        /// The navigation service.
        /// </value>
        readonly IOBNavigationService navService;

        /// <summary>
        /// Gets or sets the user management.
        /// </summary>
        /// <value>
        /// The user management.
        /// </value>
        IUserManagementService userManagement;

        /// <summary>
        /// Gets or sets the storage service.
        /// </summary>
        /// <value>
        /// The storage service.
        /// </value>
        readonly IStorageService storageService;

        /// <summary>
        /// Gets or sets the dialog service.
        /// </summary>
        /// <value>
        /// The dialog service.
        /// </value>
        readonly IOBDialogService dialogService;

        /// <summary>
        /// Gets or sets the platform service.
        /// </summary>
        /// <value>
        /// The platform service.
        /// </value>
        readonly IPlatformService platformService;

        /// <summary>
        /// Gets or sets the unlock pin service.
        /// </summary>
        /// <value>
        /// The unlock pin service.
        /// </value>
        readonly IUnlockPinService unlockPinService;

        /// <summary>
        /// Gets or sets the translator.
        /// </summary>
        /// <value>
        /// The translator.
        /// </value>
        readonly ITranslationService translator;

        /// <summary>
        /// Gets or sets the text parsing service.
        /// </summary>
        /// <value>
        /// The text parsing service.
        /// </value>
        readonly ITextParsingService textParsingService;
        private readonly IDispatcherService dispatcherService;

        /// <summary>
        /// Gets or sets a value indicating whether this instance can execute next stage.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can execute next stage; otherwise, <c>false</c>.
        /// </value>
        public bool CanExecuteNextStage { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether this instance can execute login.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can execute login; otherwise, <c>false</c>.
        /// </value>
        public bool CanExecuteLogin { get; set; } = true;

        /// <summary>
        /// Gets or sets the security user login management service.
        /// </summary>
        /// <value>
        /// The security user login service.
        /// </value>
        ISecurityUserLoginManagementService securityUserLoginService;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel" /> class.
        /// </summary>
        /// <param name="dispatcherService">The dispatcher service.</param>
        /// <param name="deviceService">The device service.</param>
        /// <param name="securityService">The security service.</param>
        /// <param name="trace">The trace.</param>
        /// <param name="securityUserLoginManagementService">The security user login management service.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="navigationServiceExtension">The navigation service extension.</param>
        /// <param name="userManagementService">The user management service.</param>
        /// <param name="storageService">The storage service.</param>
        /// <param name="platformService">The platform service.</param>
        /// <param name="unlockPinService">The unlock pin service.</param>
        /// <param name="translationService">The translation service.</param>
        /// <param name="textParsingService">The text parsing service.</param>
        /// <param name="dialogService">The dialog service.</param>
        public LoginViewModel(
            IDispatcherService dispatcherService,
            IMyonicDeviceService deviceService,
            IDatabaseSecurityService securityService,
            ITrace trace,
            ISecurityUserLoginManagementService securityUserLoginManagementService,
            IOBNavigationService navigationService,
            INavigationServiceExtension navigationServiceExtension,
            IUserManagementService userManagementService,
            IStorageService storageService,
            IPlatformService platformService,
            IUnlockPinService unlockPinService,
            ITranslationService translationService,
            ITextParsingService textParsingService,
            IOBDialogService dialogService
            )
            : base(
                  navigationServiceExtension,
                  deviceService,
                  dispatcherService,
                  trace,
                  dialogService
            )
        {
            this.navService = navigationService;
            this.userManagement = userManagementService;
            this.storageService = storageService;
            this.dialogService = dialogService;
            this.platformService = platformService;
            this.unlockPinService = unlockPinService;
            this.translator = translationService;
            this.textParsingService = textParsingService;
            this.dispatcherService = dispatcherService;

            // This is the only dependency that is null-checked. Login cannot track failed attempts
            // or lockout without it.
            this.securityUserLoginService = (securityUserLoginManagementService ?? throw new System.ArgumentNullException("ISecurityUserLoginManagementService could not be found!"));
            this.deviceService = deviceService;
            this.securityService = securityService;

            // Rebinds the commands once the driver finishes initializing, because CanLogin depends
            // on Driver.IsInitialized.
            deviceService.Driver.BrivaNexInitialized += Driver_BrivaNexInitialized;
        }

        /// <summary>
        /// Gets or sets all users observable collection.
        /// </summary>
        /// <value>
        /// All users observable collection.
        /// </value>
        public ObservableCollection<LoginData> AllUsersObservableCollection
        {
            get
            {
                // Returns a new empty collection each time, not a stored one, so callers never get
                // null but items they add are lost.
                if (this.allUsersObservableCollection == null)
                    return new ObservableCollection<LoginData>();
                return this.allUsersObservableCollection;
            }
            set
            {
                Set(ref allUsersObservableCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets the confirmed password.
        /// </summary>
        /// <value>
        /// The confirmed password.
        /// </value>
        public string ConfirmedPassword
        {
            get { return this.confirmedPassword; }
            set
            {
                if (Set(ref confirmedPassword, value))
                {
                    // Setting ConfirmedPassword before Password would throw if Password is still
                    // null, because Equals is called on it.
                    IsConfirmedPasswordValid = this.Password.Equals(confirmedPassword);
                    // Re-checks the password too, so both flags are current for
                    // CanExecuteLoginCommand.
                    IsPasswordValid = VerifyOTPasswordCriteria(password);
                    LoginCommand.RaiseCanExecuteChanged();
                } 

            }
        }

        /// <summary>
        /// Gets or sets the custom dialog result.
        /// </summary>
        /// <value>
        /// The custom dialog result.
        /// </value>
        public MELTAZA.LANLEBEX.Core.Services.Dialogs.DialogResult? CustomDialogResult
        {
            get { return this.customDialogResult; }
            set
            {
                Set(ref customDialogResult, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ot mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is ot mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsOTMode
        {
            get
            {
                return this.userManagement.IsOtMode;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is user mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is user mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsUserMode
        {
            get { return !this.userManagement.IsOtMode; }
        }
        
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password
        {
            get { return this.password; }
            set
            {
                if (Set(ref password, value))
                {
                    IsPasswordValid = VerifyOTPasswordCriteria(password);
                    // Symmetric with ConfirmedPassword: changing either field re-evaluates whether
                    // the two match.
                    IsConfirmedPasswordValid = (this.Password.Equals(confirmedPassword));

                    LoginCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the unlock pin or password.
        /// </summary>
        /// <value>
        /// The unlock pin or password.
        /// </value>
        public string UnlockPinOrPassword
        {
            get { return this.unlockPinOrPassword; }
            set
            {
                Set(ref unlockPinOrPassword, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public string UserName
        {
            get { return this.userName; }
            set
            {
                // Any edit to the name clears the failed-login marker, even when the value itself
                // is unchanged.
                this.LoginFailed = false;
                if (Set(ref userName, value))
                {
                    CheckIfUserNameIsValid();
                }
            }
        }

        /// <summary>
        /// Gets the user name error.
        /// </summary>
        /// <value>
        /// The user name error.
        /// </value>
        public string UserNameError
        {
            get
            {
                return this.textParsingService.BuildInvalidStringInputError(MIN_USER_NAME_LENGTH.ToString(), MAX_USER_NAME_LENGTH.ToString());
            }
        }

        /// <summary>
        /// Gets or sets the user name suggestions.
        /// </summary>
        /// <value>
        /// The user name suggestions.
        /// </value>
        public ObservableCollection<string> UserNameSuggestions
        {
            get { return this.userNameSuggestions; }
            set
            {
                Set(ref userNameSuggestions, value);
            }
        }

        /// <summary>
        /// Gets the page title.
        /// </summary>
        /// <value>
        /// The page title.
        /// </value>
        public string PageTitle
        {
            get
            {
                if (this.IsOTMode)
                    return this.translator.Translate("ot_logout_title");
                else
                    return this.translator.Translate("ot_login_title");
            }
        }
            
        public override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Returning true while the countdown dialog is shown consumes the back press, so the
            // lockout wait cannot be skipped.
            return this.isWaitingDialogVisible;
        }

        /// <summary>
        /// Called when [resume].
        /// </summary>
        public override void OnResume()
        {
            UpdateBindings();
            InitPage();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [user name is valid].
        /// </summary>
        /// <value>
        /// <c>true</c> if [user name is valid]; otherwise, <c>false</c>.
        /// </value>
        public bool UserNameIsValid
        {
            get { return this.userNameIsValid; }
            set
            {
                Set(ref userNameIsValid, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [unlock pin or password is valid].
        /// </summary>
        /// <value>
        /// <c>true</c> if [unlock pin or password is valid]; otherwise, <c>false</c>.
        /// </value>
        public bool UnlockPinOrPasswordIsValid
        {
            get { return this.unlockPinOrPasswordIsValid; }
            set
            {
                // Clears the failed marker even when the value is unchanged.
                this.LoginFailed = false;
                Set(ref unlockPinOrPasswordIsValid, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [unlock pin is valid].
        /// </summary>
        /// <value>
        /// <c>true</c> if [unlock pin is valid]; otherwise, <c>false</c>.
        /// </value>
        public bool UnlockPinIsValid
        {
            get { return this.unlockPinIsValid; }
            set
            {
                Set(ref unlockPinIsValid, value);
            }
        }


        /// <summary>
        /// Gets a value indicating whether this instance is password valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is password valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsPasswordValid
        {
            get { return this.isPasswordValid; }
            set
            {
                Set(ref isPasswordValid, value);
            }
        }

        /// <summary>
        /// Gets the password criteria not matched.
        /// </summary>
        /// <value>
        /// The password criteria not matched.
        /// </value>
        public string PasswordError
        {
            get
            {
                return translator.Translate("err_invalid_ot_password criteria");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is password valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is password valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsConfirmedPasswordValid
        {
            get { return this.isConfirmedPasswordValid; }
            set
            {
                Set(ref isConfirmedPasswordValid, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether login credentials are not accepted after transmitted.
        /// </summary>
        /// <value>
        /// <c>true</c> if login was not accepted by server; otherwise, <c>false</c>.
        /// </value>
        public bool LoginFailed
        {
            get { return this.loginFailed; }
            set
            {
                Set(ref loginFailed, value);
            }
        }

        /// <summary>
        /// Inits the page.
        /// </summary>
        private void InitPage()
        {
            InitUserData();
        }

        /// <summary>
        /// Inits the user data.
        /// </summary>
        private async void InitUserData()
        {
            try
            {
                // Reversed so the most recently stored users come first. Only a List result is
                // used, and any other collection type leaves allUsers null and the page unchanged.
                var users = await this.storageService.ReadAllFromDatabaseAsync<LoginData>();

                allUsers = users as List<LoginData>;
                if (allUsers == null)
                    return;

                allUsers.Reverse();
                this.AllUsersObservableCollection = new ObservableCollection<LoginData>(allUsers);

            }
            catch (SQLiteException e)
            {
                Analytics.TrackEvent("InitUserData SQLiteException " + e.Message);
                Crashes.TrackError(e);
                // The exception is logged to App Center and then rethrown. Because this is async
                // void, it surfaces as an unhandled exception.
                throw new NotImplementedException(e.Message);
            }
        }

        /// <summary>
        /// Updates the bindings.
        /// </summary>
        private void UpdateBindings()
        {
            RaisePropertyChanged(() => this.IsOTMode);
            RaisePropertyChanged(() => this.IsUserMode);
            RaisePropertyChanged(() => this.PageTitle);

            this.NextCommand.RaiseCanExecuteChanged();
            this.LoginCommand.RaiseCanExecuteChanged();
            this.LogoutCommand.RaiseCanExecuteChanged();
            this.GoBackCommand.RaiseCanExecuteChanged();
        }



        /// <summary>
        /// Gets the next command.
        /// </summary>
        /// <value>
        /// The next command.
        /// </value>
        public AsyncCommand NextCommand
        {
            get
            {
                return nextCommand ??
                    (nextCommand = new AsyncCommand(
                        async () => await ExecuteNextStage(),
                        (paramenter) => this.CanLogin,
                        WelmeVel.Core.Helper.DebugExceptionHelper.OnException));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can login.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can login; otherwise, <c>false</c>.
        /// </value>
        private bool CanLogin
        {
            get
            {
                // Next is only possible in user mode once the driver is initialized. OT mode
                // offers Logout and GoBack instead.
                return
                    !this.IsOTMode &&
                    deviceService.Driver.IsInitialized;
            }
        }

        /// <summary>
        /// Gets the login command.
        /// </summary>
        /// <value>
        /// The login command.
        /// </value>
        public AsyncCommand LoginCommand
        {
            get
            {
                return loginCommand ??
                    (loginCommand = new AsyncCommand(
                        this.ExecuteLogin,
                        (paramete) => this.CanExecuteLoginCommand,
                        WelmeVel.Core.Helper.DebugExceptionHelper.OnException));
            }
        }

        /// <summary>
        /// Reads the backing fields directly. Both passwords must be non-empty and valid before
        /// Login can execute.
        /// </summary>
        bool CanExecuteLoginCommand { get { return isConfirmedPasswordValid && !string.IsNullOrEmpty(confirmedPassword) && isPasswordValid && !string.IsNullOrEmpty(password); } }

        /// <summary>
        /// Gets the logout command.
        /// </summary>
        /// <value>
        /// The logout command.
        /// </value>
        public AsyncCommand LogoutCommand
        {
            get
            {
                this.logoutCommand = logoutCommand ?? new AsyncCommand(
                    async () =>
                    {
                        this.userManagement.Logout();
                        await this.navService.NavigateTo("User Training");
                    },
                    (parameter) => this.IsOTMode,
                    WelmeVel.Core.Helper.DebugExceptionHelper.OnException);

                return logoutCommand;
            }
        }

        ObservableCollection<LoginData> allUsersObservableCollection;
        string confirmedPassword;
        MELTAZA.LANLEBEX.Core.Services.Dialogs.DialogResult? customDialogResult = null;
        bool isWaitingDialogVisible;

        /// <summary>
        /// Gets or sets the go back command.
        /// </summary>
        /// <value>
        /// The go back command.
        /// </value>
        public AsyncCommand GoBackCommand
        {
            get
            {
                this.goBackCommand = goBackCommand ?? new AsyncCommand(
                    async () => await this.navService.GoBack(),
                    (parameter) => this.IsOTMode,
                    WelmeVel.Core.Helper.DebugExceptionHelper.OnException);

                return goBackCommand;
            }
        }

        AsyncCommand nextCommand;
        AsyncCommand loginCommand;
        AsyncCommand logoutCommand;
        AsyncCommand goBackCommand;

        /// <summary>
        /// Executes the next stage.
        /// </summary>
        /// <returns></returns>
        private async Task ExecuteNextStage()
        {
            this.CanExecuteNextStage = false;

            CheckIfUserNameIsValid();
            // A null entry or one shorter than 6 characters marks the entry invalid. Setting the
            // flag also clears LoginFailed.
            this.UnlockPinOrPasswordIsValid = !(this.UnlockPinOrPassword == null || this.UnlockPinOrPassword.Length < MIN_UNLOCK_PIN_OR_PASSWORD_LENGTH);

            if (this.UserNameIsValid && this.UnlockPinOrPasswordIsValid)
            {
                // The entry is tried first as an unlock PIN. If that fails, it is treated as the
                // password itself.
                this.UnlockPinIsValid = this.userManagement.CheckUnlockPin(this.UserName, this.UnlockPinOrPassword);

                if (this.UnlockPinIsValid)
                {
                    // Clears the result and both password fields before the dialog, so the dialog
                    // opens empty and ExecuteLogin has to set Ok again.
                    CustomDialogResult = null;
                    this.Password = "";
                    this.ConfirmedPassword = "";
                    var result = await this.dialogService.ShowCustomDialog("loginDialog");

                    if (result == MELTAZA.LANLEBEX.Core.Services.Dialogs.DialogResult.Abort)
                    {
                        this.CanExecuteNextStage = true;
                        return;
                    }
                }
                else
                {
                    // With no valid PIN, the typed entry is hashed and sent as the password. This
                    // also re-runs the password validation.
                    this.Password = this.UnlockPinOrPassword;
                }
                // The same database salt is used here and in ExecuteLogin, so stored and entered
                // hashes compare equal.
                var salt = await this.securityService.GetSaltAsync();

                var hashedPassword = this.platformService.Sha512StringHash(this.Password, salt);

                var loginStatus = await this.userManagement.Login(new LoginData() { UserName = this.UserName, Password = hashedPassword });
                
                if (loginStatus.IsLoggedIn()) 
                {
                    // Removes the user's failed-attempt record after a successful login.
                    await this.securityUserLoginService.DeleteUser(this.UserName);
                    this.NavigateToNexPage();
                }
                else if (loginStatus == UserLoginState.Failed)
                {
                    LoginFailed = true;
                    // The counter is raised on every failure. The countdown dialog appears only
                    // when IncreaseUserCounter returns false, and back is blocked while it is
                    // shown.
                    var isBlocked = await this.securityUserLoginService.IncreaseUserCounter(this.UserName);
                    if (!isBlocked)
                    {
                        isWaitingDialogVisible = true;
                        await this.dialogService.ShowCustomDialog("countDownTimerDialog");
                        isWaitingDialogVisible = false;
                    }
                }
            }

            this.CanExecuteNextStage = true;
        }

        /// <summary>
        /// Navigates to nex page.
        /// </summary>
        private void NavigateToNexPage()
        {
            dispatcherService.InvokeOnUiThread(async () =>
            {
                // Navigation happens only for AmputationLevel.None. Every other level stays on
                // this page.
                if (this.deviceService.Driver.Prosthesis.AmputationLevel == AmputationLevel.None)
                {
                    await this.navService.NavigateTo("User Training");
                }
            });
        }

        /// <summary>
        /// Executes the login.
        /// </summary>
        /// <returns></returns>
        private async Task ExecuteLogin()
        {
            this.CanExecuteLogin = false;

            IsPasswordValid = VerifyOTPasswordCriteria(this.Password);
            // An explicit null check is needed because the stored confirmation can still be null
            // here.
            IsConfirmedPasswordValid = (this.ConfirmedPassword != null && this.ConfirmedPassword == this.Password);
            

            if (IsPasswordValid && IsConfirmedPasswordValid)
            {
                var salt = await this.securityService.GetSaltAsync();
                await this.userManagement.CreateOrUpdateUserDataAsync(new LoginData()
                {
                    UserName = this.UserName,
                    Password = this.platformService.Sha512StringHash(this.Password, salt),
                    Priority = this.unlockPinService.CheckUnlockPin(this.applicationCode, this.UserName, this.UnlockPinOrPassword)
                });

                // Ok is set only after the user is stored, so a dialog bound to CustomDialogResult
                // closes only on success.
                this.CustomDialogResult = MELTAZA.LANLEBEX.Core.Services.Dialogs.DialogResult.Ok;
            }
            this.CanExecuteLogin = true;
        }

        /// <summary>
        /// Verifies the ot password criteria.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns>Returns true if the given password meets the criteria for MPL-OT devices</returns>
        bool VerifyOTPasswordCriteria(string password)
        {
            Regex checkNonAscii = new Regex(@"[\/\\\ \u0128-\uFFFF]");
            var checkNoSlashesAndSpacesAndNonAscii = !checkNonAscii.IsMatch(password);

            var passwordRegex = OT_PASSWORD_CRITERIA_REGEX;
            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ja", StringComparison.OrdinalIgnoreCase))
            {
                passwordRegex = OT_PASSWORD_CRITERIA_REGEX_ANY_LETTER;
            }

            Regex regex = new Regex(passwordRegex);
            // The password must match both patterns. A null password would throw in IsMatch.
            return regex.IsMatch(password) && checkNoSlashesAndSpacesAndNonAscii;
        }

        /// <summary>
        /// Checks if user name is valid.
        /// </summary>
        private void CheckIfUserNameIsValid()
        {
            // Only null and the 25-character maximum are checked. Empty or one-character names
            // pass.
            this.UserNameIsValid = !(this.UserName == null || this.UserName.Length > MAX_USER_NAME_LENGTH);
        }

        /// <summary>
        /// Handles the BrivaNexInitialized event of the driver control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void Driver_BrivaNexInitialized(BrivaNex.BrivaNex sender)
        {
            // The driver event may arrive off the UI thread, so the command and property refresh
            // is marshalled to it.
            dispatcherService.InvokeOnUiThread(() => 
            { 
                this.UpdateBindings();
            });
        }
    }
}
