using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace WelmeVel.Tests.Droid
{
    [Collection("Android")]
    public class StartTests
    {
        [Fact]
        public void StartShowsTheEulaOnAFreshDataFolderAndTheDevicesPageOnceItIsAccepted()
        {
            var data = Path.Combine(Path.GetTempPath(), "welmevel-start-" + Guid.NewGuid().ToString("N"));

            var first = Start(data, "quit");
            Assert.StartsWith("== AcceptEulaPage ==", first);

            var accept = Start(data, "tap " + Number(first, "I have read and accept the terms of use.") + "\ntap " + Number(first, "Button: Accept (disabled)") + "\nquit");
            Assert.DoesNotContain("== AcceptEulaPage ==", accept.Substring(accept.LastIndexOf("> tap", StringComparison.Ordinal)));

            Assert.StartsWith("== Devices ==", Start(data, "quit"));
        }

        /// <summary>The number of the screen line that ends with the text.</summary>
        private static string Number(string screen, string text)
        {
            var line = screen.Split('\n').First(l => l.StartsWith("[") && l.TrimEnd().EndsWith(text, StringComparison.Ordinal));
            return line.Substring(1, line.IndexOf(']') - 1);
        }

        /// <summary>Runs the start as `dotnet run --project stubs/AndroidHost` does, with the script on stdin.</summary>
        private static string Start(string dataDir, string script)
        {
            var config = AppContext.BaseDirectory.Contains($"{Path.DirectorySeparatorChar}Release{Path.DirectorySeparatorChar}") ? "Release" : "Debug";
            var host = Path.Combine(AndroidApp.RepoRoot, "stubs", "AndroidHost", "bin", config, "net10.0", "AndroidHost.dll");
            var start = new ProcessStartInfo("dotnet", "\"" + host + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.Environment["WELMEVEL_DATA_DIR"] = dataDir;
            using var process = Process.Start(start);
            process.StandardInput.Write(script + "\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            Assert.True(process.WaitForExit(120000), "the start did not end");
            return output.Result;
        }
    }
}
