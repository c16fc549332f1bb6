using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Garsaro.Tests
{
    public class E1_Example
    {
        static (int, string) RunExample(string server)
        {
            var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Garsaro.Example.dll") + " " + server)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using var p = Process.Start(psi);
            var output = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(60000));
            return (p.ExitCode, output);
        }

        [Fact]
        public void E1_ExampleUploadsThroughAllThreeLibrariesToTheServer()
        {
            Platform.Ensure();
            int before = Platform.Server.Reports.Count;
            var (code, output) = RunExample(Platform.Server.Address);
            Assert.Equal(0, code);
            Assert.Contains("Language: Scanning for GarsaRos in the background.", output);
            Assert.Contains("Report: Google Pixel 4, WIFI, 3 GarsaRos found", output);
            Assert.Contains("Server answered: {\"stored\":1,\"garsaros\":3,", output);
            var stored = Platform.Server.Reports.Skip(before).Single();
            Assert.Equal("Pixel 4", stored.PhoneModel);
            Assert.Equal(55.6761, stored.Location.Latitude);
        }

        [Fact]
        public void E1_ExampleReportsAServerThatIsDown()
        {
            var (code, output) = RunExample("http://127.0.0.1:" + Platform.FreePort());
            Assert.Equal(1, code);
            Assert.Contains("failed", output);
        }
    }
}
