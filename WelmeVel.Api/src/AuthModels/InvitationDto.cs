/*
 * An invitation to join an organisation as a member or as a patient. It holds its state, sender,
 * text and optional organisation details, and is both read from and written back to the identity
 * service.
 */
using System;
using System.Collections.Generic;

namespace WelmeVel.Api.AuthModels
{
    public class InvitationDto
    {
        public Guid Id { get; set; }
        public string RecipientUserId { get; set; }
        public string RecipientName { get; set; }
        public string RecipientEmail { get; set; }
        public InvitationType InvitationType { get; set; }
        public InvitationState InvitationState { get; set; }
        public string Text { get; set; }
        public Guid? OrganisationId { get; set; }
        public OrganisationDto Organisation { get; set; }
        public DateTime Created { get; set; }
        public string CreatedByName { get; set; }
        public bool Dismissed { get; set; }
        /// <summary>
        /// Starts as an empty dictionary, so a new instance can be filled without a null check.
        /// </summary>
        public Dictionary<string, string> Payload { get; set; } = new Dictionary<string, string>();

        public bool CanBeDismissed { get; set; }
    }

}
