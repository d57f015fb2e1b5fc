using System.Text.Json.Nodes;
using Xunit;

namespace BillApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsLoginWithItsVersion_AndTheReadyUserReachesLanding()
        {
            using (var server = new BillingServer())
            {
                var screens = HostSession.Run(server, HostSession.LogIn);
                Assert.StartsWith("[Login]", screens[0]);
                Assert.Contains("label VersionFooter: version " + App.Vers, screens[0]);
                Assert.DoesNotContain("ALERT", screens[0]);
                Assert.StartsWith("> answer OK\n[Landing]", screens[4]);
                Assert.Contains("label lblMsg: WELCOME : ravi01", screens[4]);
            }
        }

        [Fact]
        public void Start_WithAnOlderVersion_ShowsTheServersMessage()
        {
            using (var server = new BillingServer(data => data["Versions"]["Android"] = "2.0.0.0"))
            {
                // Run with no commands returns only the start screen, at index 0.
                var screens = HostSession.Run(server);
                Assert.Contains("ALERT INFO: Version 2.0.0.0 of the app is available. Kindly update the app. [OK]", screens[0]);
            }
        }
    }
}
