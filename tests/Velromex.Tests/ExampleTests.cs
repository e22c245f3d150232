/*
 * Runs the example program as a child process and drives it through its standard input. The test
 * then checks the text it prints for the last device control page. The paths to the example build
 * and its phone file are derived from where the test assembly sits.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Velromex.Tests
{
    /// <summary>
    /// The start command, scripted: the example reaches the device control page with the headset's values.
    /// </summary>
    public class ExampleTests
    {
        [Fact]
        public void TheExampleShowsTheConnectedHeadset()
        {
            var here = Path.GetDirectoryName(typeof(ExampleTests).Assembly.Location);
            // Five levels up from a test output folder such as
            // tests/Velromex.Tests/bin/Debug/<framework> is the repository root.
            var root = Path.GetFullPath(Path.Combine(here, "../../../../.."));
            // Swapping the test project folder for example keeps the same
            // bin/configuration/framework tail, so the example build must match the test build.
            var dll = here.Replace(Path.Combine(root, "tests", "Velromex.Tests"), Path.Combine(root, "example"));
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(dll, "Velromex.Example.dll")}\" \"{Path.Combine(root, "example", "phone.json")}\" \"{Directory.CreateTempSubdirectory("velromex-example").FullName}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using var process = Process.Start(start);
            // Both commands are queued before any output is read, so the example closes the dialog
            // and then quits without the test replying mid-run.
            process.StandardInput.WriteLine("tap cmn_close");
            process.StandardInput.WriteLine("quit");
            // Reading to the end before WaitForExit keeps a full output pipe from blocking the
            // child.
            var output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(60000));
            // Only the last printed control page is checked. If no such heading is printed,
            // LastIndexOf returns -1 and Substring throws.
            var last = output.Substring(output.LastIndexOf("== DeviceControlPage =="));
            Assert.Contains("80%", last);
            Assert.Contains("AAC", last);
            Assert.Contains("[x] On", last);
        }
    }
}
