using System.Threading.Tasks;

namespace OBApiClients.Core.Interfaces
{
    /// <summary>
    /// Hands the bearer token to an API client. An empty token means the call goes out anonymous.
    /// </summary>
    public interface ITokenProvider
    {
        Task<string> GetToken();
    }
}
