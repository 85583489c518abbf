// Stand-in for the backend's sign-in service and its account, invitation and organisation routes.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using OBApiClients.ConsentService.Dtos;
using WelmeVel.Api.AuthModels;

namespace ApiServer
{
    public sealed partial class BackendServer
    {
        private class AcceptedDocument
        {
            public Guid AgreementDocumentContentId { get; set; }
            public string AgreementDocumentId { get; set; }
            public Guid AgreementDocumentVersionId { get; set; }
        }

        private class RegisterBody : User
        {
            public List<AcceptedDocument> AcceptedAgreementDocuments { get; set; }
        }

        private class PasswordBody
        {
            public string Email { get; set; }
            public string Password { get; set; }
            public string CurrentPassword { get; set; }
            public string NewPassword { get; set; }
        }

        private class InviteBody
        {
            public string RecipientEmail { get; set; }
            public string Text { get; set; }
            public InvitationType InvitationType { get; set; } = InvitationType.OrganisationPatient;
        }

        private void MapAuth(WebApplication web)
        {
            web.MapPost("/connect/token", async (HttpContext context) =>
            {
                var form = await context.Request.ReadFormAsync();
                lock (store)
                {
                    User user = null;
                    switch (form["grant_type"].ToString())
                    {
                        case "password":
                            user = store.FindUser(form["username"]);
                            if (user == null || user.Password != form["password"]) user = null;
                            break;
                        case "refresh_token":
                            // Each refresh token is good for one exchange.
                            if (store.RefreshTokens.Remove(form["refresh_token"].ToString(), out var userId))
                                user = store.Users.GetValueOrDefault(userId);
                            break;
                        default:
                            return Results.BadRequest(new { error = "unsupported_grant_type" });
                    }
                    if (user == null)
                        return Results.BadRequest(new { error = "invalid_grant", error_description = "The email address or password is incorrect." });

                    var refreshToken = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
                    store.RefreshTokens[refreshToken] = user.Id;
                    return Results.Json(new Dictionary<string, object>
                    {
                        ["access_token"] = IssueAccessToken(user.Id),
                        ["token_type"] = "Bearer",
                        ["expires_in"] = tokenSeconds,
                        ["refresh_token"] = refreshToken,
                    });
                }
            });

            web.MapPost("/api/v2/Account/register", async (HttpContext context) =>
            {
                var body = await context.Request.ReadFromJsonAsync<RegisterBody>();
                lock (store)
                {
                    if (string.IsNullOrWhiteSpace(body.Email) || !body.Email.Contains('@'))
                        return Errors($"Email '{body.Email}' is invalid.");
                    if (store.FindUser(body.Email) != null)
                        return Errors("User name is already taken.");
                    if (body.Password == null || body.Password.Length < 6)
                        return Errors("Passwords must be at least 6 characters.");

                    User user = body;
                    user.Id = Guid.NewGuid();
                    store.Users[user.Id] = user;

                    foreach (var accepted in body.AcceptedAgreementDocuments ?? new List<AcceptedDocument>())
                    {
                        var language = store.Documents.GetValueOrDefault(accepted.AgreementDocumentId)?.Versions
                            .FirstOrDefault(v => v.Id == accepted.AgreementDocumentVersionId)?.Contents
                            .FirstOrDefault(c => c.Value.Id == accepted.AgreementDocumentContentId).Key;
                        if (language == null) continue;
                        store.Agreements.Add(new AgreementDto
                        {
                            AgreementDocumentId = accepted.AgreementDocumentId, UserId = user.Id, AgreementDocumentContentId = accepted.AgreementDocumentContentId,
                            AgreementDocumentVersionId = accepted.AgreementDocumentVersionId, AgreementDocumentContentLanguage = language,
                        });
                    }
                    return Results.Ok();
                }
            });

            web.MapPost("/api/v2/Account/forgetpassword", async (HttpContext context) =>
            {
                var body = await context.Request.ReadFromJsonAsync<PasswordBody>();
                lock (store)
                {
                    // The answer does not tell whether the address is known.
                    var user = store.FindUser(body.Email);
                    if (user != null) store.ResetTokens[Guid.NewGuid().ToString("N")] = user.Id;
                    return Results.Ok();
                }
            });

            web.MapPut("/api/v2/Account/changepassword", async (HttpContext context) =>
            {
                var body = await context.Request.ReadFromJsonAsync<PasswordBody>();
                return Protected(context, null, user =>
                {
                    if (user.Password != body.CurrentPassword) return Errors("Incorrect password.");
                    if (body.NewPassword == null || body.NewPassword.Length < 6) return Errors("Passwords must be at least 6 characters.");
                    user.Password = body.NewPassword;
                    return Results.Ok();
                });
            });

            web.MapDelete("/api/v2/Account/{userId}", async (HttpContext context, string userId) =>
            {
                var body = await context.Request.ReadFromJsonAsync<PasswordBody>();
                return Protected(context, userId, user =>
                {
                    if (user.Password != body?.Password) return Errors("Incorrect password.");
                    store.Users.Remove(user.Id);
                    foreach (var token in store.RefreshTokens.Where(t => t.Value == user.Id).ToList()) store.RefreshTokens.Remove(token.Key);
                    store.Connections.RemoveWhere(c => c.Item2 == user.Id);
                    store.Invitations.RemoveAll(i => IsFor(i, user));
                    store.Agreements.RemoveAll(a => a.UserId == user.Id);
                    store.Uploads.RemoveAll(u => u.UserId == user.Id.ToString());
                    return Results.Ok();
                });
            });

            // Open invitations of the caller; on request also the answered and dismissed ones.
            web.MapGet("/api/v2/Invitations", (HttpContext context, bool includeDismissed) =>
                Protected(context, null, user => Results.Json(store.Invitations
                    .Where(i => IsFor(i, user) && (includeDismissed || (i.InvitationState == InvitationState.Pending && !i.Dismissed))).ToList())));

            web.MapPut("/api/v2/Invitations/action/{userId}", async (HttpContext context, string userId) =>
            {
                var body = await context.Request.ReadFromJsonAsync<InvitationDto>();
                return Protected(context, userId, user =>
                {
                    var invitation = store.Invitations.FirstOrDefault(i => i.Id == body.Id && IsFor(i, user));
                    if (invitation == null) return Results.NotFound();
                    if (body.InvitationState == InvitationState.Accepted && invitation.OrganisationId != null)
                        store.Connections.Add((invitation.OrganisationId.Value, user.Id, invitation.InvitationType));
                    invitation.InvitationState = body.InvitationState;
                    invitation.Dismissed = body.Dismissed;
                    invitation.RecipientUserId = user.Id.ToString();
                    return Results.Ok();
                });
            });

            web.MapGet("/api/v2/Organisations", (HttpContext context, int connectionType) =>
                Protected(context, null, user => Results.Json(store.Connections
                    .Where(c => c.Item2 == user.Id && (int)c.Item3 == connectionType).Select(c => store.Organisations[c.Item1]).ToList())));

            web.MapDelete("/api/v2/Organisations/{id}/patients/{patientId}", (HttpContext context, Guid id, string patientId) =>
                Protected(context, patientId, user => store.Connections.Remove((id, user.Id, InvitationType.OrganisationPatient)) ? Results.Ok() : Results.NotFound()));

            // Admin routes: what the organisations' own client does on the real backend.
            web.MapPost("/admin/organisations", async (HttpContext context) =>
            {
                var organisation = await context.Request.ReadFromJsonAsync<OrganisationDto>();
                lock (store)
                {
                    organisation.Id = Guid.NewGuid();
                    store.Organisations[organisation.Id] = organisation;
                    return Results.Json(organisation);
                }
            });

            web.MapPost("/admin/organisations/{id}/invitations", async (HttpContext context, Guid id) =>
            {
                var body = await context.Request.ReadFromJsonAsync<InviteBody>();
                lock (store)
                {
                    if (!store.Organisations.TryGetValue(id, out var organisation)) return Results.NotFound();
                    var recipient = store.FindUser(body.RecipientEmail);
                    var invitation = new InvitationDto
                    {
                        Id = Guid.NewGuid(), RecipientUserId = recipient?.Id.ToString(), RecipientEmail = body.RecipientEmail,
                        RecipientName = recipient == null ? null : recipient.FirstName + " " + recipient.LastName,
                        InvitationType = body.InvitationType, InvitationState = InvitationState.Pending, Text = body.Text, OrganisationId = id,
                        Organisation = organisation, Created = DateTime.UtcNow, CreatedByName = organisation.OwnerName, CanBeDismissed = true,
                    };
                    store.Invitations.Add(invitation);
                    return Results.Json(invitation);
                }
            });
        }

        /// <summary>An invitation goes to a user by id, or by email before the user had an account.</summary>
        private static bool IsFor(InvitationDto invitation, User user)
        {
            return invitation.RecipientUserId == user.Id.ToString()
                || (invitation.RecipientUserId == null && string.Equals(invitation.RecipientEmail, user.Email, StringComparison.OrdinalIgnoreCase));
        }
    }
}
