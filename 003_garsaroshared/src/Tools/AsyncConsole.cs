/*
 * Collects console keys into a line until Enter and passes each finished line to gotLine, checking
 * for cancellation instead of blocking inside ReadKey.
 */
using System;
using System.Text;
using System.Threading;

namespace garsaro.shared.Tools
{
    public static class AsyncConsole
    {
        public static void Read(Action<string> gotLine, CancellationToken cancellation)
        {
            var builder = new StringBuilder();
            while (!cancellation.IsCancellationRequested)
            {
                // Polls until either a key is ready or cancellation is requested, so the ReadKey
                // below never waits; on cancellation the loop ends and any partly typed line is
                // dropped.
                SpinWait.SpinUntil(() => cancellation.IsCancellationRequested || Console.KeyAvailable);
                if (cancellation.IsCancellationRequested)
                    break;

                var key = Console.ReadKey(true);
                if (key.Key == ConsoleKey.Enter)
                {
                    Console.WriteLine();
                    if (cancellation.IsCancellationRequested)
                        break;

                    gotLine?.Invoke(builder.ToString());
                    builder = new StringBuilder();
                    continue;
                }
                // Any key other than Enter adds its KeyChar and echoes it here, because
                // ReadKey(true) turned off the console's own echo.
                builder.Append(key.KeyChar);
                Console.Write(key.KeyChar);
            }
        }
    }
}
