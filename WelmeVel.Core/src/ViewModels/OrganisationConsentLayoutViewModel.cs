/*
 * Extends the consent layout view model with an organisation that can be bound to and raises
 * change notification when set.
 */
using WelmeVel.Api.AuthModels;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    public class OrganisationConsentLayoutViewModel : ConsentLayoutViewModel
    {
        private OrganisationDto organisation;

        public OrganisationConsentLayoutViewModel(ISystemService systemService) : base(systemService)
        {
        }

        public OrganisationDto Organisation
        {
            get => organisation;
            set => Set(ref organisation, value);
        }
    }
}
