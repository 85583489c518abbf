/*
 * Kinds of organisation invitation. Values start at 1, so zero is unnamed.
 */
namespace WelmeVel.Api.AuthModels
{
    public enum InvitationType
    {
        OrganisationMember = 1,
        OrganisationPatient = 2
    }

}
