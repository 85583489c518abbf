using System.Threading.Tasks;
using Xunit;

namespace WelmeVel.Tests.Jobs
{
    /// <summary>Issue 11: first run, pairing a prosthesis, connection and reconnection.</summary>
    [Collection("Android")]
    public class Issue11Tests
    {
        [Fact]
        public async Task StartUpShowsEulaOnFreshData()
        {
            using var app = await JobApp.StartAsync();
            var printed = app.Run("menu");
            Assert.StartsWith("== AcceptEulaPage ==", printed);
            Assert.Contains("Manage devices", JobApp.LastScreen(printed));
        }

        [Fact]
        public async Task SeededEulaSkipsToDevices()
        {
            using var app = await JobApp.StartAsync(async a =>
            {
                var settings = a.Get<WelmeVel.Core.Services.Interfaces.ISettingsService>();
                settings.EulaAccepted = true;
                await settings.SaveChangesAsync();
            });
            var printed = app.Run();
            Assert.StartsWith("== Devices ==", printed);
        }
    }
}
