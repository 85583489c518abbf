/*
 * Adapts IAuthService to the client library's ITokenProvider. It hands out the current access
 * token, refreshed if expired, or an empty string when none is available.
 */
using OBApiClients.Core.Interfaces;
using System.Threading.Tasks;

namespace WelmeVel.Api.AuthService
{
    public class MyonicTokenProvider : ITokenProvider
    {
        private readonly IAuthService authService;

        public MyonicTokenProvider(
            IAuthService authService
            )
        {
            this.authService = authService;
        }

        public async Task<string> GetToken()
        {
            return await authService.GetAccessToken();
        }

        
    }
}
