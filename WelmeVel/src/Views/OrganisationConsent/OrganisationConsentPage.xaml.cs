/*
 * Builds a status page whose main content is an organisation consent view, with its view model
 * taken from the app's view model locator. The invitation-taking constructor runs the
 * parameterless one first, then hands the invitation to that view model, which is notified each
 * time the page appears.
 */
using WelmeVel.Api.AuthModels;
using WelmeVel.Core.ViewModels;
using MELTAZA.LANLEBEX.StandardControls.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.OrganisationConsent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganisationConsentPage : BasicStatusPage
    {
        private readonly OrganisationConsentViewModel organisationConsentViewModel;

        public OrganisationConsentPage()
        {
            Title = string.Empty;

            organisationConsentViewModel = App.ViewModelLocator.OrganisationConsentViewModel;
            TransitionType = TransitionType.Push;
            MainContentView = new OrganisationConsentPageView();
        }

        /// <summary>
        /// The as cast means any argument that is not an InvitationDto, including null, sets
        /// Invitation to null instead of throwing.
        /// </summary>
        public OrganisationConsentPage(object invitation) : this()
        {
            organisationConsentViewModel.Invitation = (invitation as InvitationDto);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs after the base page's appearing logic.
            organisationConsentViewModel.OnAppearing();
        }
    }
}
