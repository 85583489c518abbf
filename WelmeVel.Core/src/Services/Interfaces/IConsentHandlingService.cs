using System.Threading.Tasks;
using WelmeVel.Api.AuthModels;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.ViewModels;
using OBApiClients.ConsentService.Dtos;

namespace WelmeVel.Core.Services.Interfaces
{
    public interface IConsentHandlingService
    {
        Task<ConsentUpdateResults> HandleConsentAsync(AgreementDocumentContentDto consent, bool isUpdate, bool optional = false);

        Task HandleInvitationsAsync(InvitationDto invitation, AgreementDocumentContentDto currentConsent, OrganisationConsentLayoutViewModel vm);

        Task<(OrganisationConsentLayoutViewModel viewModel, AgreementDocumentContentDto currentConsent)> GetOrganisationConsentLayoutViewModelAsync(string language);

        Task<bool> RevokeOrganisationConsent(AgreementDocumentContentDto content, InvitationDto invitation);

        Task<(ConsentLayoutViewModel layoutViewModel, AgreementDocumentContentDto consent)?> GetConsentLayoutViewModelForAcceptedConsent(AgreementDto agreement, string language);

        Task<ConsentUpdateResults> RevokeConsent(AgreementDto agreement);
    }
}
