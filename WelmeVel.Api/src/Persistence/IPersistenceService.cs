/*
 * Async string key-value store. AuthenticationService keeps tokens and the email here and clears
 * them by saving null.
 */
using System.Threading.Tasks;

namespace WelmeVel.Api.Persistence
{
    public interface IPersistenceService
    {

        Task<string> LoadAsync(string key);

        Task SaveAsync(string key,string value);
        Task InitializeAsync();
    }


}
