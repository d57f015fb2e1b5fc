/*
 * Starts the billing server as a separate dotnet process on a loopback port, feeding it a
 * temporary copy of its data.json that a test may first alter through a callback. The constructor
 * blocks until the server prints its listening line, and it keeps every stdout line in a locked
 * list. Output takes a snapshot of that list, Sms polls it for gateway lines, and Pin takes the
 * last word of one of them. Dispose kills the process and deletes the data file, so every instance
 * belongs in a using block. The assembly attribute makes tests run one at a time, because
 * HostSession changes process-wide state: an environment variable, Console.Out and the app's
 * static fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BillApp.Tests
{
    /// <summary>
    /// The billing server stand-in, started on a free loopback port with a fresh copy of its data
    /// (changed by the test where it needs to), and stopped on Dispose.
    /// </summary>
    public sealed class BillingServer : IDisposable
    {
        readonly Process process;
        readonly List<string> output = new List<string>();
        readonly string dataFile = Path.GetTempFileName();

        public string SoapUrl { get; }

        public BillingServer(Action<JsonNode> change = null)
        {
            // Trimming the trailing '/' makes bin name the framework folder, and five Parent steps
            // reach the root: framework folder, configuration folder, bin, BillApp.Tests, tests.
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            var root = bin.Parent.Parent.Parent.Parent.Parent.FullName;
            // The server is looked for under the same configuration and framework folder names as
            // this test build.
            var serverDir = Path.Combine(root, "stubs", "BillingService", "bin", bin.Parent.Name, bin.Name);
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(serverDir, "data.json")));
            // The test's change edits the parsed JSON before it is written, so only this
            // instance's copy of the data differs.
            change?.Invoke(data);
            File.WriteAllText(dataFile, data.ToJsonString());

            var url = "http://127.0.0.1:" + FreePort();
            SoapUrl = url + "/billingservice/BillingService.asmx";
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { Path.Combine(serverDir, "BillingService.dll"), "--urls", url, "--data", dataFile })
                start.ArgumentList.Add(arg);
            // This is set by the output handler once the listening line appears, and the
            // constructor blocks on it.
            var ready = new ManualResetEventSlim();
            process = new Process { StartInfo = start };
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null) return;
                // The lock is needed because lines arrive on a reader thread while Output and Sms
                // read the list from the test thread.
                lock (output) output.Add(e.Data);
                if (e.Data.StartsWith("Billing server listening on")) ready.Set();
            };
            process.Start();
            process.BeginOutputReadLine();
            // Standard error has no handler; reading it only keeps its pipe drained.
            process.BeginErrorReadLine();
            // If no listening line arrives within two minutes, the exception carries all the
            // output so far.
            if (!ready.Wait(TimeSpan.FromMinutes(2)))
                throw new InvalidOperationException("The billing server did not start: " + string.Join("\n", Output));
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and released so the
            // server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public string[] Output
        {
            get { lock (output) return output.ToArray(); }
        }

        /// <summary>
        /// The count-th SMS that the gateway stand-in printed for this mobile number, waiting for
        /// the server's output to arrive.
        /// </summary>
        public string Sms(string mobile, int count = 1)
        {
            // It polls up to 600 times, 100 ms apart, which is about a minute, before giving up.
            for (var tries = 0; tries < 600; tries++)
            {
                var messages = Output.Where(line => line.StartsWith("SMS to " + mobile + ": ")).ToArray();
                // count is 1-based: count 2 needs two matching lines and returns the second.
                if (messages.Length >= count)
                    return messages[count - 1];
                Thread.Sleep(100);
            }
            throw new InvalidOperationException("No SMS to " + mobile + " in: " + string.Join("\n", Output));
        }

        /// <summary>The mPIN of the count-th SMS to this mobile number, as the user reads it.</summary>
        public string Pin(string mobile, int count = 1) => Sms(mobile, count).Split(' ').Last().TrimEnd('.');

        public void Dispose()
        {
            // Kill(true) ends the whole tree started by dotnet, and the wait for exit comes before
            // the data file is deleted.
            process.Kill(true);
            process.WaitForExit();
            File.Delete(dataFile);
        }
    }
}
