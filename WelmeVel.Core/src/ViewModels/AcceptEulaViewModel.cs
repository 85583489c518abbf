using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using MELTAZA.LANLEBEX.Core.Services;
using Vienna.Core.Services;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// The start page until the terms of use of the app are accepted: the consent layout for the
    /// app's own terms, then the country selection.
    /// </summary>
    public class AcceptEulaViewModel : ConsentLayoutViewModel
    {
        private readonly ISettingsService settingsService;
        private readonly IOBNavigationService navigationService;
        private ICommand acceptEulaCommand;

        public AcceptEulaViewModel(ISystemService systemService, ISettingsService settingsService,
            IOBNavigationService navigationService, ITranslationService translationService)
            : base(systemService)
        {
            this.settingsService = settingsService;
            this.navigationService = navigationService;

            // The documents are the PDFs shipped with the app.
            FullContentUri = "T_MyoPlus_App";
            PrivacyNoticeUri = "PN_MyoPlus_App";
            Title = translationService.Translate("eula_title");
            Description = translationService.Translate("eula_description");
            ShowContentText = translationService.Translate("lbl_display_full_text");
            OpenPrivacyNoticeText = translationService.Translate("eula_privacy_notice");
            AcceptConsentText = translationService.Translate("eula_accept_text");
            // The button's command decides whether it is enabled, so it follows the tick.
            PropertyChanged += (s, e) => { if (e.PropertyName == nameof(IsConsentAccepted)) ((AsyncCommand)AcceptEulaCommand).RaiseCanExecuteChanged(); };
        }

        public ICommand AcceptEulaCommand => acceptEulaCommand ??= new AsyncCommand(async () =>
        {
            settingsService.EulaAccepted = true;
            await settingsService.SaveChangesAsync();
            await navigationService.NavigateTo("SelectCountryPage");
        }, _ => IsConsentAccepted, DebugExceptionHelper.OnException);
    }
}
