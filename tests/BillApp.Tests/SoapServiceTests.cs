/*
 * Calls the SOAP client directly, without the host, after pointing the static Constants.SoapUrl at
 * the server for the test. ProcessAsync in mode L returns JSON text whose first row carries the
 * flag, the mobile number and the email, or null when nothing answers.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BillApp.Tests
{
    public class SoapServiceTests
    {
        [Fact]
        public async Task Login_AnswersTheUsersMobileAndEmail_AndAWrongPasswordFails()
        {
            using (var server = new BillingServer())
            {
                Constants.SoapUrl = server.SoapUrl;
                var manager = new TodoItemManager(new SoapService());

                // A MessageFlag of S marks success; F marks failure, with the reason in
                // MessageDes.
                var row = JArray.Parse(await manager.ProcessAsync("L", "ravi01", "Water@123", "", "", ""))[0];
                Assert.Equal("S", (string)row["MessageFlag"]);
                Assert.Equal("0", (string)row["MessageOutput"]);
                Assert.Equal("9876543210", (string)row["MessageOutput2"]);
                Assert.Equal("ravi@example.com", (string)row["MessageOutput3"]);

                row = JArray.Parse(await manager.ProcessAsync("L", "ravi01", "wrong", "", "", ""))[0];
                Assert.Equal("F", (string)row["MessageFlag"]);
                Assert.Equal("Invalid Password.", (string)row["MessageDes"]);
            }
        }

        [Fact]
        public async Task WithNothingListening_ACallGivesNull()
        {
            Constants.SoapUrl = "http://127.0.0.1:" + BillingServer.FreePort() + "/billingservice/BillingService.asmx";
            Assert.Null(await new TodoItemManager(new SoapService()).ProcessAsync("L", "ravi01", "Water@123", "", "", ""));
        }
    }
}
