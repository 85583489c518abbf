using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using Vienna.Core.Services;
using WelmeVel.Api.AuthModels;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// The signed-in cloud account: its address, the organisations' invitations and logout.
    /// </summary>
    public class AccountManagementViewModel : WebApiViewModelBase
    {
        readonly IAuthService authService;
        readonly IConsentHandlingService consentHandlingService;
        readonly ILocalize localize;
        readonly IOBNavigationService navigationService;
        readonly ITranslationService translationService;
        ICommand logoutCommand;
        ICommand settingsCommand;
        ICommand showInviteCommand;
        string email;
        ObservableCollection<InvitationDto> invites = new ObservableCollection<InvitationDto>();
        string invitesError;
        bool invitesFailed;
        bool isViewVisible;

        public AccountManagementViewModel(IAuthService authService, IConsentHandlingService consentHandlingService,
            IOBNavigationService navigationService, ITranslationService translationService, ILocalize localize,
            IOBDialogService dialogService, ITrace trace) : base(dialogService, trace)
        {
            this.authService = authService;
            this.consentHandlingService = consentHandlingService;
            this.navigationService = navigationService;
            this.translationService = translationService;
            this.localize = localize;
        }

        public bool IsViewVisible
        {
            get => isViewVisible;
            set => Set(ref isViewVisible, value);
        }

        public string Email
        {
            get => email;
            set => Set(ref email, value);
        }

        public ObservableCollection<InvitationDto> Invites
        {
            get => invites;
            set
            {
                Set(ref invites, value);
                RaisePropertyChanged(nameof(IsInvited));
            }
        }

        public bool IsInvited => Invites.Any();

        public string InvitesError
        {
            get => invitesError;
            set => Set(ref invitesError, value);
        }

        public bool InvitesFailed
        {
            get => invitesFailed;
            set => Set(ref invitesFailed, value);
        }

        public ICommand SettingsCommand => settingsCommand ??= new AsyncCommand(() => navigationService.NavigateTo("Account Settings Page"),
            onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// An accepted invitation opens its data sharing agreement; a pending one asks for the consent.
        /// </summary>
        public ICommand ShowInviteCommand => showInviteCommand ??= new AsyncCommand<InvitationDto>(async invitation =>
        {
            if (invitation == null || invitation.Dismissed)
            {
                return;
            }

            if (invitation.InvitationState == InvitationState.Accepted)
            {
                await navigationService.NavigateTo("Data Sharing Agreement Page", invitation);
                return;
            }

            var (vm, currentConsent) = await consentHandlingService.GetOrganisationConsentLayoutViewModelAsync(localize.Language);
            if (vm != null && currentConsent != null)
            {
                await consentHandlingService.HandleInvitationsAsync(invitation, currentConsent, vm);
                await LoadInvitesAsync();
            }
        }, onException: DebugExceptionHelper.OnException);

        public ICommand LogoutCommand => logoutCommand ??= new AsyncCommand(async () =>
        {
            await authService.Logout();
            await navigationService.NavigateTo("MyEvvodor Login");
        }, onException: DebugExceptionHelper.OnException);

        public async void OnAppearing()
        {
            Email = authService.Email;
            await LoadInvitesAsync();
            IsViewVisible = true;
        }

        public void OnDisappearing()
        {
            IsViewVisible = false;
        }

        private async Task LoadInvitesAsync()
        {
            InvitesFailed = false;
            try
            {
                Invites = new ObservableCollection<InvitationDto>(await authService.GetInvitationsAsync(true));
            }
            catch (Exception e)
            {
                trace.LogException(e);
                InvitesError = translationService.Translate("msg_internal_error");
                InvitesFailed = true;
            }
        }
    }
}
