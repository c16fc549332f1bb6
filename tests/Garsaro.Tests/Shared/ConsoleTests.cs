using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Garsaro.Tests.Shared
{
    public class S26_ConsoleInput
    {
        [Fact]
        public void S26_ReadsTypedLinesUntilCancelled()
        {
            var probe = Path.Combine(AppContext.BaseDirectory, "ConsoleProbe.dll");
            var psi = new ProcessStartInfo("script", "-qec \"dotnet " + probe + "\" /dev/null")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using var p = Process.Start(psi);
            Thread.Sleep(1500);
            p.StandardInput.Write("tag 42\r");
            p.StandardInput.Flush();
            Thread.Sleep(300);
            p.StandardInput.Write("quit\r");
            p.StandardInput.Flush();
            Assert.True(p.WaitForExit(20000));
            var output = p.StandardOutput.ReadToEnd();
            Assert.Contains("line:tag 42", output);
            Assert.Contains("line:quit", output);
            Assert.EndsWith("done", output.TrimEnd());
        }
    }
}
