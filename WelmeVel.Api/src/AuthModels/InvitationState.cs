/*
 * Invitation lifecycle states. Numbering starts at 1, so the default value zero names no state.
 */
namespace WelmeVel.Api.AuthModels
{
    public enum InvitationState
    {
        Pending = 1,
        Accepted = 2,
        Rejected = 3
    }

}
