/*
 * Runs the built program as a child process and waits up to two minutes for ten output lines
 * ending in "Done". It then sends Enter, expects the program to exit within ten seconds, and
 * counts producer lines, "Done" markers and dots in the output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace RpiConcurrency.Tests
{
    public class ProgramTests
    {
        [Fact]
        public async Task EveryActorReceivesItsMillionMessagesAndEnterEndsTheProgram()
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "RpiConcurrency.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using var process = Process.Start(start);
            try
            {
                var reading = Task.Run(() =>
                {
                    var text = new StringBuilder();
                    for (var done = 0; done < 10;)
                    {
                        // If the stream closes before ten "Done" lines arrive, this throws with
                        // the output read so far as the message.
                        var line = process.StandardOutput.ReadLine() ?? throw new EndOfStreamException(text.ToString());
                        text.AppendLine(line);
                        if (line.EndsWith("Done")) done++;
                    }
                    return text.ToString();
                });
                var output = await reading.WaitAsync(TimeSpan.FromMinutes(2));

                process.StandardInput.WriteLine();
                await process.WaitForExitAsync().WaitAsync(TimeSpan.FromSeconds(10));

                var producers = output.Split('\n').Count(line => line.TrimEnd() == "Starting producer..");
                Assert.Equal(100, producers);
                Assert.Equal(10, output.Split("Done").Length - 1);
                // Each "Starting producer.." line holds two dots, so for 100 producers 200 dots
                // are subtracted, leaving 1000 dots from the rest of the output.
                Assert.Equal(1000, output.Count(c => c == '.') - 2 * producers);
            }
            finally
            {
                // Kills the child if a timeout or failed assertion left it running.
                if (!process.HasExited) process.Kill();
            }
        }
    }
}
