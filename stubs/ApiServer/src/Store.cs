// Stand-in for the backend's database: users, tokens, organisations, invitations, uploads,
// agreement documents and agreements, held in memory for the life of the server.
using System;
using System.Collections.Generic;
using OBApiClients.ConsentService.Dtos;
using WelmeVel.Api.AuthModels;

namespace ApiServer
{
    public class User
    {
        public Guid Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Language { get; set; }
        public string Country { get; set; }
        public string ClientName { get; set; }
    }

    /// <summary>The fields of an uploaded device-data set that the activity statistics read.</summary>
    public class DeviceUpload
    {
        public Guid Id { get; set; }
        public string UserId { get; set; }
        public string DeviceId { get; set; }
        public string DeviceIdMaster { get; set; }
        public string SerialNumberMaster { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime UploadDate { get; set; }
        public Dictionary<string, long> ActivityCounter { get; set; }
    }

    public class DocumentContent
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string ShortText { get; set; }
        public string AgreementContextText { get; set; }
        public string UpdateInformationText { get; set; }
        public string PrivacyNotice { get; set; }
        public string RevokeWarningText { get; set; }
    }

    public class DocumentVersion
    {
        public Guid Id { get; set; }
        public Dictionary<string, DocumentContent> Contents { get; } = new Dictionary<string, DocumentContent>();
    }

    public class AgreementDocument
    {
        public string Id { get; set; }
        public bool Required { get; set; }
        public string PrivacyNoticeDocumentId { get; set; }
        public List<string> Countries { get; set; } = new List<string>();
        /// <summary>Oldest first; the last one is "current".</summary>
        public List<DocumentVersion> Versions { get; } = new List<DocumentVersion>();
    }

    public class Store
    {
        public readonly Dictionary<Guid, User> Users = new Dictionary<Guid, User>();
        public readonly Dictionary<string, Guid> RefreshTokens = new Dictionary<string, Guid>();
        public readonly Dictionary<string, Guid> ResetTokens = new Dictionary<string, Guid>();
        public readonly Dictionary<Guid, OrganisationDto> Organisations = new Dictionary<Guid, OrganisationDto>();
        /// <summary>(organisation, user, connection type)</summary>
        public readonly HashSet<(Guid, Guid, InvitationType)> Connections = new HashSet<(Guid, Guid, InvitationType)>();
        public readonly List<InvitationDto> Invitations = new List<InvitationDto>();
        public readonly List<DeviceUpload> Uploads = new List<DeviceUpload>();
        public readonly Dictionary<string, AgreementDocument> Documents = new Dictionary<string, AgreementDocument>();
        public readonly List<AgreementDto> Agreements = new List<AgreementDto>();
        /// <summary>Reminder files by "type/file-lang.html".</summary>
        public readonly Dictionary<string, string> Files = new Dictionary<string, string>();

        public User FindUser(string email)
        {
            foreach (var user in Users.Values)
                if (string.Equals(user.Email, email, StringComparison.OrdinalIgnoreCase)) return user;
            return null;
        }

        /// <summary>The documents and the reminder the backend publishes, in English.</summary>
        public void Seed()
        {
            AddDocument("PN_MYOB", false, null, "Privacy notice", "How we process your personal data.");
            AddDocument("T_MYOB", true, "PN_MYOB", "Terms of use", "I accept the terms of use.");
            AddDocument("CA_MYO_PLUS", true, "PN_MYOB", "Data sharing", "I agree that the usage data of my prosthesis is uploaded and analysed.",
                "at", "be", "ch", "de", "dk", "es", "fi", "fr", "gb", "ie", "it", "nl", "no", "se", "us");
            AddDocument("CU_MYOB_ORGA", false, "PN_MYOB", "Sharing with an organisation", "I agree to share my prosthesis data with this organisation.");

            Files["myo-connect/registration-reminder-en.html"] =
                "<html><body><h1>Register your account</h1><p>Sign up in the app to see your activity statistics and share them with your clinic.</p></body></html>";
        }

        private void AddDocument(string id, bool required, string privacyNoticeId, string title, string shortText, params string[] countries)
        {
            var version = new DocumentVersion { Id = Guid.NewGuid() };
            version.Contents["en"] = new DocumentContent
            {
                Id = Guid.NewGuid(),
                Title = title,
                ShortText = shortText,
                AgreementContextText = title + ": please read the document and confirm.",
                UpdateInformationText = title + " have changed: please read the new version and confirm.",
                PrivacyNotice = "Privacy notice",
                RevokeWarningText = "If you revoke this consent, the features that need it stop working.",
            };
            var document = new AgreementDocument { Id = id, Required = required, PrivacyNoticeDocumentId = privacyNoticeId, Countries = new List<string>(countries) };
            document.Versions.Add(version);
            Documents[id] = document;
        }
    }
}
