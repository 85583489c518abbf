using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using OBApiClients.ConsentService;
using OBApiClients.ConsentService.Dtos;
using OBApiClients.ConsentService.Enums;
using Vienna.Core.Services;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Helper;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Account settings: delete the account, and the account's terms of use and data sharing
    /// consent with their state.
    /// </summary>
    public class AccountSettingsViewModel : WebApiViewModelBase
    {
        readonly IAuthService authService;
        readonly IConsentApiClient consentApiClient;
        readonly IOBNavigationService navigationService;
        readonly ITranslationService translationService;
        ICommand deleteAccountCommand;
        ICommand showCaMyoPlusCommand;
        ICommand showMyObToUCommand;
        AgreementDto dataSharingAgreement;
        string dataSharingDetailText;
        string myObDetailText;
        AgreementDto touAgreement;

        public AccountSettingsViewModel(IAuthService authService, IConsentApiClient consentApiClient,
            IOBNavigationService navigationService, ITranslationService translationService,
            IOBDialogService dialogService, ITrace trace) : base(dialogService, trace)
        {
            this.authService = authService;
            this.consentApiClient = consentApiClient;
            this.navigationService = navigationService;
            this.translationService = translationService;
        }

        public string MyObDetailText
        {
            get => myObDetailText;
            set => Set(ref myObDetailText, value);
        }

        public string DataSharingDetailText
        {
            get => dataSharingDetailText;
            set => Set(ref dataSharingDetailText, value);
        }

        public ICommand DeleteAccountCommand => deleteAccountCommand ??= new AsyncCommand(() => navigationService.NavigateTo("Delete Account Page"),
            onException: DebugExceptionHelper.OnException);

        public ICommand ShowMyObToUCommand => showMyObToUCommand ??= new AsyncCommand(() => ShowAgreementAsync(touAgreement),
            onException: DebugExceptionHelper.OnException);

        public ICommand ShowCaMyoPlusCommand => showCaMyoPlusCommand ??= new AsyncCommand(() => ShowAgreementAsync(dataSharingAgreement),
            onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Reads the user's agreements each time the page is shown.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            try
            {
                var userId = await authService.GetCurrentUserId();
                touAgreement = await GetAgreementAsync(userId, AppConstant.ConsentIdTou);
                dataSharingAgreement = await GetAgreementAsync(userId, AppConstant.ConsentIdMyo);
            }
            catch (System.Exception e)
            {
                trace.LogException(e);
            }

            MyObDetailText = GetStateText(touAgreement);
            DataSharingDetailText = GetStateText(dataSharingAgreement);
        }

        private async Task<AgreementDto> GetAgreementAsync(string userId, string documentId)
        {
            var response = await consentApiClient.GetAgreementsAsync(userId, documentId);
            return response.IsSuccessStatusCode ? response.Content?.FirstOrDefault() : null;
        }

        private string GetStateText(AgreementDto agreement)
        {
            return translationService.Translate(agreement?.Status == AgreementStatus.Active ? "lbl_consent_given" : "lbl_consent_not_given");
        }

        private async Task ShowAgreementAsync(AgreementDto agreement)
        {
            if (agreement?.Status == AgreementStatus.Active)
            {
                await navigationService.NavigateTo("Generic Consent Page", agreement);
            }
        }
    }
}
