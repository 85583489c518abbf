using System;
using System.Collections.Generic;

namespace OBApiClients.ConsentService.Dtos
{
    /// <summary>
    /// The texts of one version of an agreement document in one language.
    /// </summary>
    public class AgreementDocumentContentDto
    {
        public Guid Id { get; set; }
        public string AgreementDocumentId { get; set; }
        public Guid AgreementDocumentVersionId { get; set; }
        public string Language { get; set; }
        public string PrivacyNoticeDocumentId { get; set; }
        public string PrivacyNotice { get; set; }
        public string UpdateInformationText { get; set; }
        public string AgreementContextText { get; set; }
        public string Title { get; set; }
        public string ShortText { get; set; }
        public string RevokeWarningText { get; set; }

        /// <summary>
        /// True when the user accepted an older version of this document.
        /// </summary>
        public bool IsUpdate { get; set; }

        /// <summary>
        /// Lower-case ISO country codes the document applies to.
        /// </summary>
        public List<string> Countries { get; set; }
    }
}
