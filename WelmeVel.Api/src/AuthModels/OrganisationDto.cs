/*
 * Organisation details that come with invitations and from the assigned-organisations query. They
 * cover identity, postal address, contact data, owner, and whether public connect is enabled.
 */
using System;

namespace WelmeVel.Api.AuthModels
{
    public class OrganisationDto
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
}
