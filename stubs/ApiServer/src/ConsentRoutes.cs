// Stand-in for the backend's consent service: agreement documents with versions and contents,
// their download files, and the users' agreements.
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using OBApiClients.ConsentService.Dtos;
using OBApiClients.ConsentService.Enums;

namespace ApiServer
{
    public sealed partial class BackendServer
    {
        private const string CONTENT_ROUTE = "/api/v1/agreement-documents/{documentId}/versions/{version}/contents/{language}";

        private void MapConsent(WebApplication web)
        {
            // Document texts are public: sign-up and the country check read them before login.
            web.MapGet(CONTENT_ROUTE, (string documentId, string version, string language) =>
            {
                lock (store)
                {
                    var content = Content(documentId, version, language, false);
                    return content == null ? Results.NotFound() : Results.Json(content);
                }
            });

            web.MapGet(CONTENT_ROUTE + "/blob", (string documentId, string version, string language) =>
            {
                lock (store)
                {
                    var content = Content(documentId, version, language, false);
                    if (content == null) return Results.NotFound();
                    return Results.Content($"<html><body><h1>{WebUtility.HtmlEncode(content.Title)}</h1><p>{WebUtility.HtmlEncode(content.AgreementContextText)}</p>"
                        + $"<p>{WebUtility.HtmlEncode(content.ShortText)}</p></body></html>", "text/html");
                }
            });

            // Without partnerExternalId only the user's own agreements (no partner) are listed.
            web.MapGet("/api/v1/users/{userId}/agreements", (HttpContext context, string userId, string agreementDocumentId, string partnerExternalId) =>
                Protected(context, userId, user => Results.Json(store.Agreements
                    .Where(a => a.UserId == user.Id && (agreementDocumentId == null || a.AgreementDocumentId == agreementDocumentId) && a.PartnerExternalId == partnerExternalId)
                    .ToList())));

            web.MapPut("/api/v1/users/{userId}/agreements", async (HttpContext context, string userId) =>
            {
                var agreement = await context.Request.ReadFromJsonAsync<AgreementDto>();
                return Protected(context, userId, user =>
                {
                    if (agreement.UserId != user.Id) return Results.StatusCode(StatusCodes.Status403Forbidden);
                    if (!store.Documents.TryGetValue(agreement.AgreementDocumentId ?? "", out var document)) return Results.NotFound();
                    if (document.Versions.All(v => v.Id != agreement.AgreementDocumentVersionId)) return Errors("Unknown document version.");

                    store.Agreements.RemoveAll(a => a.UserId == user.Id && a.AgreementDocumentId == agreement.AgreementDocumentId && a.PartnerExternalId == agreement.PartnerExternalId);
                    store.Agreements.Add(agreement);
                    return Results.Json(agreement);
                });
            });

            // The current contents of the asked documents that the user has not accepted yet (all of
            // them with includeAccepted); IsUpdate when an older version was accepted.
            web.MapGet("/api/v1/users/{userId}/agreement-contents",
                (HttpContext context, string userId, string language, string documentIds, bool required, bool includeAccepted) =>
                Protected(context, userId, user => Results.Json((documentIds ?? "").Split(',')
                    .Where(id => store.Documents.TryGetValue(id, out var document) && (document.Required || !required))
                    .Select(id =>
                    {
                        var current = store.Documents[id].Versions[^1].Id;
                        var active = store.Agreements.FirstOrDefault(a => a.UserId == user.Id && a.AgreementDocumentId == id && a.PartnerExternalId == null && a.Status == AgreementStatus.Active);
                        return active?.AgreementDocumentVersionId == current && !includeAccepted ? null : Content(id, "current", language, active != null && active.AgreementDocumentVersionId != current);
                    })
                    .Where(c => c != null).ToList())));
        }

        /// <summary>
        /// The content of a document version ("current" for the newest) in the language, or in
        /// English when the language has none; null if unknown.
        /// </summary>
        private AgreementDocumentContentDto Content(string documentId, string version, string language, bool isUpdate)
        {
            if (!store.Documents.TryGetValue(documentId, out var document)) return null;
            var documentVersion = version == "current" ? document.Versions[^1] : document.Versions.FirstOrDefault(v => v.Id.ToString() == version);
            if (documentVersion == null) return null;
            if (language == null || !documentVersion.Contents.ContainsKey(language)) language = "en";
            var content = documentVersion.Contents[language];
            return new AgreementDocumentContentDto
            {
                Id = content.Id, AgreementDocumentId = document.Id, AgreementDocumentVersionId = documentVersion.Id, Language = language,
                PrivacyNoticeDocumentId = document.PrivacyNoticeDocumentId, PrivacyNotice = content.PrivacyNotice, UpdateInformationText = content.UpdateInformationText,
                AgreementContextText = content.AgreementContextText, Title = content.Title, ShortText = content.ShortText, RevokeWarningText = content.RevokeWarningText,
                IsUpdate = isUpdate, Countries = document.Countries,
            };
        }
    }
}
