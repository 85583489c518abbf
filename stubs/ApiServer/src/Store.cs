// Stand-in for the backend's database: users, tokens, organisations, invitations, uploads,
// agreement documents and agreements, held in memory for the life of the server.
using System;
using System.Collections.Generic;
using OBApiClients.ConsentService.Dtos;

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

    public class Organisation
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string CountryIsoCode { get; set; }
        public string Region { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string OwnerName { get; set; }
        public string OwnerUserId { get; set; }
        public bool PublicConnectEnabled { get; set; }
    }

    /// <summary>InvitationType 1 member, 2 patient; InvitationState 1 pending, 2 accepted, 3 rejected.</summary>
    public class Invitation
    {
        public Guid Id { get; set; }
        public string RecipientUserId { get; set; }
        public string RecipientName { get; set; }
        public string RecipientEmail { get; set; }
        public int InvitationType { get; set; }
        public int InvitationState { get; set; }
        public string Text { get; set; }
        public Guid? OrganisationId { get; set; }
        public Organisation Organisation { get; set; }
        public DateTime Created { get; set; }
        public string CreatedByName { get; set; }
        public bool Dismissed { get; set; }
        public Dictionary<string, string> Payload { get; set; } = new Dictionary<string, string>();
        public bool CanBeDismissed { get; set; }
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
        public readonly Dictionary<Guid, Organisation> Organisations = new Dictionary<Guid, Organisation>();
        /// <summary>(organisation, user, connection type 1 member / 2 patient)</summary>
        public readonly HashSet<(Guid, Guid, int)> Connections = new HashSet<(Guid, Guid, int)>();
        public readonly List<Invitation> Invitations = new List<Invitation>();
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
