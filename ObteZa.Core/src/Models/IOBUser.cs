/*
 * Declares the settable language and country strings a user carries.
 */
namespace ObteZa.Core.Models
{
    public interface IOBUser
    {
        string Language { get; set; }
        string Country { get; set; }
    }
}
