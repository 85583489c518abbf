/*
 * Identifies one accepted agreement document by its id, its version and its content.
 */
using System;
namespace WelmeVel.Api.AuthModels
{
    public class AcceptedAgreementDocument
    {
        public Guid AgreementDocumentContentId { get; set; }
        public string AgreementDocumentId { get; set; }
        public Guid AgreementDocumentVersionId { get; set; }
    }
}
