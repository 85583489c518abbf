// Stand-in for the app's web backend and its sign-in service: one origin on 127.0.0.1 serves the
// sign-in, account, invitation and organisation routes, device-data upload, activity statistics,
// the consent service and the reminder files, all in memory. Start it in-process with Start, or
// run it as its own program (port from the first argument, default 5000).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using JWT.Algorithms;
using JWT.Builder;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ApiServer
{
    public sealed partial class BackendServer : IDisposable
    {
        private readonly WebApplication app;
        private readonly Store store = new Store();
        private readonly byte[] secret = RandomNumberGenerator.GetBytes(32);
        private readonly int tokenSeconds;

        /// <summary>http://127.0.0.1:port, without a trailing slash.</summary>
        public string BaseUrl { get; }

        private BackendServer(int port, int tokenSeconds, bool log)
        {
            this.tokenSeconds = tokenSeconds;
            store.Seed();

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ApplicationName = typeof(BackendServer).Assembly.GetName().Name });
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            if (!log) builder.Logging.ClearProviders();
            app = builder.Build();

            MapAuth(app);
            MapDeviceData(app);
            MapConsent(app);

            app.StartAsync().GetAwaiter().GetResult();
            BaseUrl = app.Urls.First().TrimEnd('/');
        }

        /// <summary>Starts the server on the port (0: any free one). Access tokens live tokenSeconds.</summary>
        public static BackendServer Start(int port = 0, int tokenSeconds = 3600, bool log = false)
        {
            return new BackendServer(port, tokenSeconds, log);
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        public static void Main(string[] args)
        {
            using var server = Start(args.Length > 0 ? int.Parse(args[0]) : 5000, log: true);
            Console.WriteLine("Backend stand-in at " + server.BaseUrl);
            server.app.WaitForShutdownAsync().GetAwaiter().GetResult();
        }

        /// <summary>A signed access token for the user with a GUID sub and an expiry.</summary>
        private string IssueAccessToken(Guid userId)
        {
            return JwtBuilder.Create()
                .WithAlgorithm(new HMACSHA256Algorithm())
                .WithSecret(secret)
                .AddClaim("sub", userId.ToString())
                .AddClaim("iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                .AddClaim("exp", DateTimeOffset.UtcNow.AddSeconds(tokenSeconds).ToUnixTimeSeconds())
                .Encode();
        }

        /// <summary>
        /// The user of the request's bearer token, if its signature and expiry hold and the user
        /// still exists; else null.
        /// </summary>
        private User Caller(HttpContext context)
        {
            var header = context.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ")) return null;
            try
            {
                var claims = JwtBuilder.Create()
                    .WithAlgorithm(new HMACSHA256Algorithm())
                    .WithSecret(secret)
                    .MustVerifySignature()
                    .Decode<IDictionary<string, object>>(header.Substring(7));
                return store.Users.GetValueOrDefault(Guid.Parse(claims["sub"].ToString()));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs a protected route under the store's lock: 401 without a valid token, 403 when the
        /// path names another user.
        /// </summary>
        private IResult Protected(HttpContext context, string pathUserId, Func<User, IResult> handle)
        {
            lock (store)
            {
                var user = Caller(context);
                if (user == null) return Results.Unauthorized();
                if (pathUserId != null && !string.Equals(pathUserId, user.Id.ToString(), StringComparison.OrdinalIgnoreCase))
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                return handle(user);
            }
        }

        private static IResult Errors(params string[] errors)
        {
            return Results.BadRequest(new { error = errors });
        }
    }
}
