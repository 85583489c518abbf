using System.Collections.Generic;
using System.Threading.Tasks;
using OBApiClients.ConsentService.Dtos;
using OBApiClients.Core;

namespace OBApiClients.ConsentService
{
    /// <summary>
    /// Agreement documents and the user's agreements on the consent service.
    /// </summary>
    public interface IConsentApiClient
    {
        /// <summary>
        /// version is a version id or "current". With authorize false the call goes out anonymous.
        /// </summary>
        Task<ApiResponse<AgreementDocumentContentDto>> GetAgreementDocumentContentAsync(string agreementDocumentId, string version, string language, bool authorize = true);

        /// <summary>
        /// The service-relative path of the document file; the caller puts the host in front.
        /// </summary>
        string GetAgreementDocumentContentBlobDownloadLinkAsync(string agreementDocumentId, string versionId, string language);

        Task<ApiResponse<List<AgreementDto>>> GetAgreementsAsync(string userId, string agreementDocumentId, string partnerExternalId = null);

        Task<ApiResponse<AgreementDto>> AddOrUpdateAgreementAsync(string userId, AgreementDto agreement);

        /// <summary>
        /// The contents of the given comma separated documents the user has still to accept (all of
        /// them with includeAccepted). required leaves out documents that are optional.
        /// </summary>
        Task<ApiResponse<List<AgreementDocumentContentDto>>> GetAgreementContentsForUserAsync(string userId, string language, string agreementDocumentIds, bool required = true, bool includeAccepted = false);
    }
}
