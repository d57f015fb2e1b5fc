using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;

namespace BillApp.Tests
{
    /// <summary>
    /// Runs the app in the terminal host, in this process, against the given server. A command is
    /// a string, or a Func&lt;string&gt; worked out when the host reads it (after the previous
    /// command settled). Gives the screens the host printed: [0] at the start, [n] after command n.
    /// </summary>
    public static class HostSession
    {
        public static string[] Run(BillingServer server, params object[] commands) => Run(server.SoapUrl, commands);

        public static string[] Run(string soapUrl, params object[] commands)
        {
            Environment.SetEnvironmentVariable("BILLAPP_SOAP_URL", soapUrl);
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                new Terminal().Run(new Script(commands));
            }
            finally
            {
                Console.SetOut(console);
            }
            var screens = new List<string> { "" };
            foreach (var line in output.ToString().Split('\n'))
            {
                if (line.StartsWith("> "))
                    screens.Add("");
                screens[screens.Count - 1] += line + "\n";
            }
            return screens.ToArray();
        }

        /// <summary>The commands that log the ready user in and reach Landing.</summary>
        public static readonly string[] LogIn = { "type txtUsername ravi01", "type txtPassword Water@123", "tap Login", "answer OK" };

        public static object[] Then(this string[] first, params object[] more) => first.Cast<object>().Concat(more).ToArray();

        sealed class Script : TextReader
        {
            readonly Queue<object> commands;

            public Script(object[] commands) => this.commands = new Queue<object>(commands);

            public override string ReadLine()
            {
                if (commands.Count == 0)
                    return null;
                var next = commands.Dequeue();
                return next is Func<string> later ? later() : (string)next;
            }
        }
    }
}
