using System;
using OBApiClients.ConsentService.Enums;

namespace OBApiClients.ConsentService.Dtos
{
    /// <summary>
    /// A user's decision on one agreement document, per partner if PartnerExternalId is set.
    /// </summary>
    public class AgreementDto
    {
        public string AgreementDocumentId { get; set; }
        public Guid UserId { get; set; }
        public Guid AgreementDocumentContentId { get; set; }
        public Guid AgreementDocumentVersionId { get; set; }
        public string AgreementDocumentContentLanguage { get; set; }
        public AgreementStatus Status { get; set; }
        public string PartnerExternalId { get; set; }
        public string PartnerName { get; set; }
        public PartnerType PartnerType { get; set; }
    }
}
