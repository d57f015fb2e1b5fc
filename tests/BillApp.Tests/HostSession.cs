using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Xamarin.Forms;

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

        /// <summary>A command that runs the action when the host reads it, then lets a second pass.</summary>
        public static Func<string> Do(Action action) => () => { action(); return ""; };

        /// <summary>The empty commands that let the given number of seconds pass.</summary>
        public static string[] Wait(int seconds) => Enumerable.Repeat("", seconds).ToArray();

        /// <summary>The pages on the app's modal stack, the bottom one first.</summary>
        public static IReadOnlyList<Page> Modals => Application.Current.MainPage.Navigation.ModalStack;

        /// <summary>Whether the ECS ticker of the top page of this type on the modal stack moves.</summary>
        public static bool TickerRuns<T>() where T : Page => Modals.OfType<T>().Last().FindByName<Label>("lblECS").AnimationIsRunning("TranslateTo");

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
