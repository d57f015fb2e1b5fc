/*
 * Drives the app through the terminal host against a billing server that each test starts for
 * itself, with data that some tests change through a callback. Run returns the screens as text.
 * Entry 0 is the start screen, and entry i follows the i-th command and begins by echoing it after
 * "> ". LogIn adds four steps that end on Landing, so a test that starts with it finds its own
 * first step at index 5. Steps given as lambdas build their command when Run reaches them, which
 * lets a test read a PIN the server has just texted or stop the server partway through a session.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using BillApp.Views;
using Xunit;
using static BillApp.Tests.HostSession;

namespace BillApp.Tests
{
    /// <summary>The member's jobs, run from the terminal host against the billing server stand-in.</summary>
    public class MemberJobTests
    {
        /// <summary>
        /// Each tap of Login names the first thing wrong. With both fields empty (screen 1) it asks
        /// for the username. With only the username typed (screen 4) it asks for the password. With
        /// both filled in, the server's refusal of the wrong password shows at screen 7.
        /// </summary>
        [Fact]
        public void Login_RefusesEmptyFieldsAndAWrongPassword()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, "tap Login", "answer OK", "type txtUsername ravi01", "tap Login", "answer OK",
                    "type txtPassword wrong", "tap Login");
                Assert.Contains("ALERT Error: Username Required. [OK]", screens[1]);
                Assert.Contains("ALERT Error: Password Required. [OK]", screens[4]);
                Assert.Contains("ALERT Failed: Invalid Password. [OK]", screens[7]);
            }
        }

        /// <summary>
        /// After the login alert, screen 4 opens ChangePassword for meena05 instead of Landing.
        /// Back at screen 5 returns to Login. Screen 6 shows that Login has no Edit Profile to tap,
        /// so the landing page is not kept behind it.
        /// </summary>
        [Fact]
        public void Login_OfAUserWhoMustChangeThePassword_OpensChangePassword_AndBackClearsTheSession()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, "type txtUsername meena05", "type txtPassword Temp@111", "tap Login", "answer OK", "back", "tap Edit Profile");
                Assert.StartsWith("> answer OK\n[ChangePassword]\n  label lblUserID: meena05", screens[4]);
                Assert.StartsWith("> back\n[Login]", screens[5]);
                Assert.Contains("Nothing to tap named Edit Profile.", screens[6]);
            }
        }

        /// <summary>
        /// Takes a new member from registration to login. A taken user ID is refused at screen 5,
        /// and the free ID asha7 gets an SMS at screen 8. A wrong mPIN is refused at screen 11, and
        /// the texted mPIN opens ChangePassword at screen 15. That mPIN then serves as the current
        /// password when setting River9, which reaches Landing at screen 24.
        /// </summary>
        [Fact]
        public void Register_WithTheMpinFromTheSms_ThenAChangedPassword_LogsIn()
        {
            using (var server = new BillingServer())
            {
                // The mPIN steps are lambdas because the PIN exists only after the register step
                // has sent it.
                var screens = Run(server, "tap New User Register", "type txtUsername ravi01", "type txtMobileNumber 91234567890",
                    "type txtEmailID new@example.com", "tap btnRegister", "answer OK",
                    "type txtUsername asha7", "tap btnRegister", "answer OK",
                    "type txtmPIN 0000", "tap btnGo", "answer OK",
                    (Func<string>)(() => "type txtmPIN " + server.Pin("9123456789")), "tap btnGo", "answer OK",
                    (Func<string>)(() => "type txtCurrentPassword " + server.Pin("9123456789")), "type txtNewPassword River9",
                    "type txtConfirmPassword River9", "tap Save", "answer OK",
                    "type txtUsername asha7", "type txtPassword River9", "tap Login", "answer OK");
                // The eleven typed digits 91234567890 come back as 9123456789, so the field keeps
                // only the first ten. That ten-digit form is also the key passed to Pin and Sms.
                Assert.Contains("entry txtMobileNumber: 9123456789\n", screens[3]);
                Assert.Contains("ALERT Failed: User ID ravi01 is already taken. [OK]", screens[5]);
                Assert.Contains("ALERT Success: You will shortly receive mPIN via SMS", screens[8]);
                Assert.Contains("SMS to 9123456789: Your mPIN to register asha7 is ", server.Sms("9123456789"));
                Assert.Contains("button btnGo: Go\n  button btnResendmPIN: Resend mPIN\n", screens[9]);
                Assert.Contains("ALERT Error: Invalid mPIN. [OK]", screens[11]);
                Assert.StartsWith("> answer OK\n[ChangePassword]\n  label lblUserID: asha7", screens[15]);
                Assert.StartsWith("> answer OK\n[Login]", screens[20]);
                Assert.Contains("[Landing]\n  label lblMsg: WELCOME : asha7", screens[24]);
            }
        }

        /// <summary>
        /// A mobile number that does not belong to ravi01 is refused at screen 4. The registered
        /// number gets an mPIN by SMS, entering it reports the reset at screen 10, and screen 11
        /// opens ChangePassword for ravi01.
        /// </summary>
        [Fact]
        public void ForgotPassword_WithTheUsersMobile_SendsAnMpinThatOpensChangePassword()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, "tap Forgot Password", "type txtUsername ravi01", "type txtMobileNumber 9000000000",
                    "tap btnResetmPIN", "answer OK", "type txtMobileNumber 9876543210", "tap btnResetmPIN", "answer OK",
                    (Func<string>)(() => "type txtmPIN " + server.Pin("9876543210")), "tap btnGo", "answer OK");
                Assert.Contains("ALERT Failed: Mobile Number is not registered for ravi01. [OK]", screens[4]);
                Assert.Contains("SMS to 9876543210: Your mPIN to reset the password of ravi01 is ", server.Sms("9876543210"));
                Assert.Contains("ALERT Success: Password reset. Kindly change your password. [OK]", screens[10]);
                Assert.StartsWith("> answer OK\n[ChangePassword]\n  label lblUserID: ravi01", screens[11]);
            }
        }

        /// <summary>
        /// Back from ChangePassword returns to EditProfile (screen 7). With a wrong current
        /// password and a mismatched confirmation, the mismatch is reported first (screen 12). Once
        /// the two match, the server refuses the current password (screen 15) and the page stays
        /// open (screen 16). With Water@123 the change succeeds and leads to Login, where Rain2027
        /// reaches Landing at screen 23.
        /// </summary>
        [Fact]
        public void ChangePassword_FromEditProfile_ChecksBothPasswords_AndTheNewOneLogsIn()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, LogIn.Then("tap Edit Profile", "tap Change Password", "back", "tap Change Password",
                    "type txtCurrentPassword nope", "type txtNewPassword Rain2027", "type txtConfirmPassword Rain2028", "tap Save", "answer OK",
                    "type txtConfirmPassword Rain2027", "tap Save", "answer OK",
                    "type txtCurrentPassword Water@123", "tap Save", "answer OK",
                    "type txtUsername ravi01", "type txtPassword Rain2027", "tap Login", "answer OK"));
                Assert.StartsWith("> back\n[EditProfile]", screens[7]);
                Assert.Contains("ALERT Error: Confirm Password must be same as New Password. [OK]", screens[12]);
                Assert.Contains("ALERT Failed: Current Password is incorrect. [OK]", screens[15]);
                Assert.StartsWith("> answer OK\n[ChangePassword]", screens[16]);
                Assert.Contains("ALERT Success: Password changed successfully. [OK]", screens[18]);
                Assert.StartsWith("> answer OK\n[Login]", screens[19]);
                Assert.Contains("[Landing]\n  label lblMsg: WELCOME : ravi01", screens[23]);
            }
        }

        /// <summary>
        /// Each landing button is tapped and then backed out of, so its page sits at every second
        /// screen from 5 onward. Add Account needs one extra answer for its information alert,
        /// which shifts the later pages by one. Logout asks for confirmation both from its button
        /// and from back on Landing, and only YES returns to Login.
        /// </summary>
        [Fact]
        public void Landing_ButtonsOpenTheirPages_AndLogoutAsksFirst()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, LogIn.Then("tap Edit Profile", "back", "tap Feedback", "back", "tap Add Account", "answer Ok", "back",
                    "tap Bill Payment", "back", "tap History", "back", "tap Register Complaint", "back", "tap Customer Support", "back",
                    "tap Logout", "answer NO", "back", "answer YES"));
                Assert.Contains("label lblECS: Avail Benefits of ECS. To get started click on Register For ECS !!!", screens[4]);
                Assert.StartsWith("> tap Edit Profile\n[EditProfile]", screens[5]);
                Assert.StartsWith("> tap Feedback\n[FeedBack]", screens[7]);
                Assert.StartsWith("> tap Add Account\n[AddExistingAccount]", screens[9]);
                Assert.StartsWith("> tap Bill Payment\n[BillPayment]", screens[12]);
                Assert.StartsWith("> tap History\n[History]", screens[14]);
                Assert.StartsWith("> tap Register Complaint\n[RegisterComplaints]", screens[16]);
                Assert.StartsWith("> tap Customer Support\n[CustomerSupport]", screens[18]);
                Assert.Contains("ALERT Confirm: Do you want to Logout? [YES / NO]", screens[20]);
                Assert.StartsWith("> answer NO\n[Landing]", screens[21]);
                Assert.Contains("ALERT Confirm: Do you want to Logout? [YES / NO]", screens[22]);
                Assert.StartsWith("> answer YES\n[Login]", screens[23]);

                // The flags start opposite to what is asserted, so the asserts pass only if the Do
                // steps ran. While BillPayment covers Landing, TickerRuns must report false, and
                // after back it must report true.
                bool covered = true, uncovered = false;
                Run(server, LogIn.Then("tap Bill Payment").Concat(Wait(9)).Append(Do(() => covered = TickerRuns<Landing>()))
                    .Append("back").Append(Do(() => uncovered = TickerRuns<Landing>())).ToArray());
                Assert.False(covered);
                Assert.True(uncovered);
            }
        }

        /// <summary>
        /// The holiday entry is keyed by today's date in yyyy-MM-dd form, and its text is what
        /// lblMsg shows on Landing at screen 4.
        /// </summary>
        [Fact]
        public void Landing_OnAHolidayInTheData_ShowsTheHolidayText()
        {
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            using (var server = new BillingServer(data => data["Holidays"].AsArray().Add(new JsonObject { ["Date"] = today, ["Text"] = "Closed for the festival." })))
            {
                var screens = Run(server, LogIn);
                Assert.Contains("[Landing]\n  label lblMsg: Closed for the festival.\n", screens[4]);
            }
        }

        /// <summary>
        /// Pay Test opens Websam on an address carrying UserID=USER and the account name Home.
        /// After back, Register For ECS opens ECSRegistration on the portal address.
        /// </summary>
        [Fact]
        public void PayTestAndRegisterForEcs_ShowTheirAddressesInAWebView()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, LogIn.Then("tap Pay Test", "back", "tap Register For ECS"));
                Assert.Contains("[Websam]\n  web view: http://payments.example/BillPayment/Pay.aspx?ProcessType=QP&UserID=USER&AccountName=Home", screens[5]);
                Assert.Contains("[ECSRegistration]\n  web view: https://www.utility-portal.example/ecs-registration\n", screens[7]);
            }
        }

        /// <summary>
        /// Screen 5 shows the stored mobile number and email. A five-digit mobile number is refused
        /// (screen 8). A valid pair saves with one success alert for each (screens 12 and 13) and
        /// then returns to Login. The next login shows the new values in EditProfile at screen 19.
        /// </summary>
        [Fact]
        public void EditProfile_SavesANewMobileAndEmail_ThatTheNextLoginShows_AndRefusesAShortMobile()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, LogIn.Then("tap Edit Profile", "type txtEmailID", "type txtMobileNumber 98765", "tap Save", "answer OK",
                    "type txtMobileNumber 91111222233", "type txtEmailID ravi.k@example.com", "tap Save", "answer OK", "answer OK",
                    "type txtUsername ravi01", "type txtPassword Water@123", "tap Login", "answer OK", "tap Edit Profile"));
                Assert.Contains("label lblUsername: ravi01\n  entry txtMobileNumber: 9876543210\n  entry txtEmailID: ravi@example.com\n", screens[5]);
                Assert.Contains("ALERT Error: Invalid Mobile Number [OK]", screens[8]);
                // 91111222233 is cut to its first ten digits, 9111122223, as on the register page.
                Assert.Contains("entry txtMobileNumber: 9111122223\n", screens[10]);
                Assert.Contains("ALERT Success: Mobile Number updated successfully. [OK]", screens[12]);
                Assert.Contains("ALERT Success: Email ID updated successfully. [OK]", screens[13]);
                Assert.StartsWith("> answer OK\n[Login]", screens[14]);
                Assert.Contains("entry txtMobileNumber: 9111122223\n  entry txtEmailID: ravi.k@example.com\n", screens[19]);
            }
        }

        [Fact]
        public void EditProfile_WithTheServerDown_SaysSoInsteadOfStopping()
        {
            var server = new BillingServer();
            using (server)
            {
                // The server is disposed inside the lambda, right before Save, so the save call
                // finds no server. The page must answer with the connection alert at screen 6, and
                // no screen may carry the host's stop text.
                var screens = Run(server, LogIn.Then("tap Edit Profile", (Func<string>)(() => { server.Dispose(); return "tap Save"; })));
                Assert.Contains("ALERT Error: Please check internet connection [OK]", screens[6]);
                Assert.DoesNotContain("The app stopped", string.Concat(screens));
            }
        }

        /// <summary>
        /// Submit checks the feedback text before the module: empty text fails at screen 6, and
        /// text without a module fails at screen 9. Once a module is picked from the action sheet,
        /// success resets the form to the Select Module Name caption and an empty editor (screen
        /// 13).
        /// </summary>
        [Fact]
        public void Feedback_NeedsAModuleAndText_ThenIsStoredAndTheFormCleared()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, LogIn.Then("tap Feedback", "tap Submit", "answer OK", "type txtFeedback Quick bills", "tap Submit", "answer OK",
                    "tap txtModuleNames", "answer Bill Payment", "tap Submit"));
                Assert.Contains("ALERT Error: Feedback Required. [OK]", screens[6]);
                Assert.Contains("ALERT Error: Select Module Name from List. [OK]", screens[9]);
                Assert.Contains("ACTION SHEET Select Module Name: Login | Bill Payment | Complaints | Customer Support [Cancel]", screens[11]);
                Assert.Contains("button txtModuleNames: Select Module Name\n  editor txtFeedback: \n", screens[13]);
                Assert.Contains("ALERT Success: Thank you for your feedback. [OK]", screens[13]);
            }
        }

        /// <summary>
        /// Add Account opens on the two linked consumers, with counts and an information alert
        /// (screen 5). Picking row 1 and then the number 100200303 both reach the only non-added
        /// consumer. No leaves the count at 1, and Yes adds it, giving Added Count 3. Removing
        /// 100200301 leaves the other two, Remove All then reports 2, and Add All afterwards
        /// reports all 3.
        /// </summary>
        [Fact]
        public void LinkAccounts_ListsAddedAndNotAddedConsumers_AndLinksAndUnlinksThem()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, LogIn.Then("tap Add Account", "answer Ok", "tap btnNonAddedAccount",
                    "pick lstvwNonAddedAccounts 1", "answer No", "pick lstvwNonAddedAccounts 100200303", "answer Yes", "answer OK",
                    "tap btnAddedAccount", "pick lstvwAddedAccounts 100200301", "answer Yes", "answer OK",
                    "tap Remove All", "answer Yes", "answer OK", "tap btnNonAddedAccount", "tap Add All", "answer Yes"));
                Assert.Contains("label lblAddedAccountCount: Added Count : 2\n  label lblNonAddedAccountCount: Non-Added Count : 1\n"
                    + "  label lblTotalAccountCount: Added + Non Added Account Count : 3\n"
                    + "  button btnAddedAccount: Added Accounts (disabled)\n  button btnNonAddedAccount: Non-Added Accounts\n  list lstvwAddedAccounts:\n"
                    + "    1. 100200301 | Ravi Kumar | 12 Lake Road\n    2. 100200302 | Ravi Kumar | Shop 4, Market Lane\n", screens[5]);
                Assert.Contains("ALERT Information: If required Consumer Number is not found in the List", screens[5]);
                Assert.Contains("list lstvwNonAddedAccounts:\n    1. 100200303 | Sita Kumar | 14 Lake Road\n", screens[7]);
                Assert.Contains("ALERT Confirm: Do you want to Add Account: 100200303 ?  [Yes / No]", screens[8]);
                Assert.Contains("Non-Added Count : 1\n", screens[9]);
                Assert.Contains("ALERT Success: Account 100200303 added successfully. [OK]", screens[11]);
                Assert.Contains("Added Count : 3\n", screens[12]);
                Assert.Contains("ALERT Success: Account 100200301 removed successfully. [OK]", screens[15]);
                Assert.Contains("list lstvwAddedAccounts:\n    1. 100200302 | Ravi Kumar | Shop 4, Market Lane\n    2. 100200303 | Sita Kumar | 14 Lake Road\n", screens[16]);
                Assert.Contains("ALERT Success: 2 Accounts Removed Successfully. [OK]", screens[18]);
                Assert.Contains("ALERT Success: 3 Accounts Added Successfully. [OK]", screens[22]);
                Assert.Contains("Added Count : 3\n", screens[22]);
            }

            // With the server down neither list loads, and Remove All and Add All have nothing to do.
            var down = new BillingServer();
            using (down)
            {
                // The server stops inside the lambda before Add Account is tapped, and the three
                // answers that follow are for the alerts that come up. After Remove All and Add
                // All, the page must still be AddExistingAccount at screen 14.
                var screens = Run(down, LogIn.Then((Func<string>)(() => { down.Dispose(); return "tap Add Account"; }), "answer OK", "answer Ok", "answer OK",
                    "tap Remove All", "answer Yes", "answer OK", "tap btnNonAddedAccount", "tap Add All", "answer Yes"));
                Assert.DoesNotContain("The app stopped", string.Concat(screens));
                Assert.Contains("[AddExistingAccount]", screens[14]);
            }
        }

        /// <summary>
        /// Bill Payment opens on the first account, Home, with 100200301 and a bill of 540;
        /// choosing Shop swaps in 100200302 and 1120. Pay Bill puts the payment address in the
        /// disclaimer's label (screen 8), and Agree loads the same address in its web view (screen
        /// 9).
        /// </summary>
        [Fact]
        public void BillPayment_ShowsTheChosenAccountsBill_AndPaysThroughTheDisclaimer()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, LogIn.Then("tap Bill Payment", "tap txtAccount", "answer Shop", "tap btnPayBill", "tap Agree"));
                Assert.Contains("button txtAccount: Home\n  label lblConsumerName: Ravi Kumar\n  label lblAccountNumber: 100200301\n", screens[5]);
                Assert.Contains("label lblBillAmount: 540\n", screens[5]);
                Assert.Contains("ACTION SHEET Select Account: Home | Shop [Cancel]", screens[6]);
                Assert.Contains("label lblAccountNumber: 100200302\n", screens[7]);
                Assert.Contains("label lblBillAmount: 1120\n", screens[7]);
                Assert.Contains("button btnPayBill: Pay Bill\n", screens[7]);
                // The address carries the user ravi01, account 100200302, mobile number 9876543210
                // and amount 1120 from the page, alongside fixed process, payment and vendor
                // fields.
                const string address = "https://billpay.example/Payment/Pay.aspx?ProcessType=BP&UserID=ravi01&AccountName=2611&AccountNo=100200302&MobileNo=9876543210&BillAmount=1120&PaymentType=Debit&VendorName=CCAvenue";
                Assert.Contains("[DisclaimerPopup]\n  label lblLink: " + address + "\n", screens[8]);
                Assert.Contains("[DisclaimerPopup]\n  web view: " + address + "\n", screens[9]);
            }

            // Setting this bill to 540.5 shows that the amount goes into the address with its
            // decimals, for the Home account the page opens on.
            using (var server = new BillingServer(data => data["Bills"][2]["Amount"] = 540.5))
            {
                var screens = Run(server, LogIn.Then("tap Bill Payment", "tap btnPayBill"));
                Assert.Contains("&AccountNo=100200301&MobileNo=9876543210&BillAmount=540.5&", screens[6]);
            }
        }

        /// <summary>
        /// With the user's account list emptied, Pay Bill is disabled, and tapping the account
        /// picker gives an information alert asking for accounts (screen 6).
        /// </summary>
        [Fact]
        public void BillPayment_WithNoLinkedAccount_AsksToAddAccountsFirst()
        {
            using (var server = new BillingServer(data => data["Users"][0]["Accounts"] = new JsonArray()))
            {
                var screens = Run(server, LogIn.Then("tap Bill Payment", "tap txtAccount"));
                Assert.Contains("button btnPayBill: Pay Bill (disabled)", screens[6]);
                Assert.Contains("ALERT Information: No Accounts Added. Kindly Add Accounts First. [Ok]", screens[6]);
            }
        }

        /// <summary>
        /// Bill history lists the newest month first, for Home at screen 6 and for Shop at screen
        /// 8. Payment history lists the oldest first, with status and tracking number. The rows at
        /// screen 10 differ from Shop's, which appear only once Shop is picked again at screen 12.
        /// Back returns to History each time.
        /// </summary>
        [Fact]
        public void History_ShowsTheBillsAndPaymentsOfTheChosenAccount()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, LogIn.Then("tap History", "tap Bill History", "tap txtAccount", "answer Shop", "back",
                    "tap Payment History", "tap txtAccount", "answer Shop", "back"));
                Assert.Contains("label lblConsumer: 100200301\n  label lblName: Ravi Kumar\n  label lblCycle: C1\n  label lblWard: W01\n  list lstvwBillHistory:\n"
                    + "    1. November 2026 | 18 | 540 | 0 | \n    2. October 2026 | 16 | 480 | 480 | 14-10-2026\n", screens[6]);
                Assert.Contains("list lstvwBillHistory:\n    1. November 2026 | 28 | 1120 | 0 | \n    2. October 2026 | 30 | 1200 | 1200 | 20-10-2026\n", screens[8]);
                Assert.StartsWith("> back\n[History]", screens[9]);
                Assert.Contains("list lstvwPayHistory:\n    1. September 2026 | 420 | 420 | Success | TRK26090117 | 12-09-2026\n"
                    + "    2. October 2026 | 480 | 480 | Failure | TRK26100342 | 14-10-2026\n", screens[10]);
                Assert.Contains("label lblConsumer: 100200302\n  label lblName: Ravi Kumar\n  label lblCycle: C1\n  label lblWard: W02\n  list lstvwPayHistory:\n"
                    + "    1. October 2026 | 1200 | 1200 | Success | TRK26100721 | 20-10-2026\n", screens[12]);
                Assert.StartsWith("> back\n[History]", screens[13]);
            }
        }

        /// <summary>
        /// Asking for a subtype before a type gives only an information alert (screen 6). With a
        /// type but no subtype, Submit fails (screen 13), and the subtype list then follows the
        /// Billing type. Success reports complaint number 100001, texts it to ravi01's mobile, and
        /// resets the pickers while lblAccountNumber keeps 100200302. The Farm account from
        /// LinkFarm then gives No Data Found.
        /// </summary>
        [Fact]
        public void RegisterComplaint_NeedsTypeThenSubtype_AndSendsTheComplaintNumber()
        {
            using (var server = new BillingServer(LinkFarm))
            {
                var screens = Run(server, LogIn.Then("tap Register Complaint", "tap txtSelectComplaint", "answer Ok", "tap txtAccount", "answer Shop",
                    "tap txtComplaintType", "answer 1-Billing", "type txtComplaint Bill is too high", "tap Submit", "answer OK",
                    "tap txtSelectComplaint", "answer Wrong Bill Amount", "tap Submit", "answer OK", "tap txtAccount", "answer Farm"));
                Assert.Contains("label lblAccountNumber: 100200301\n", screens[5]);
                Assert.Contains("ALERT Information: Kindly select complaint type. [Ok]", screens[6]);
                Assert.Contains("label lblAccountNumber: 100200302\n", screens[9]);
                Assert.Contains("ACTION SHEET Select Complaint Type: 1-Billing | 2-Water Supply | 3-Meter | 12-Sewerage [Cancel]", screens[10]);
                Assert.Contains("ALERT Error: Complaint SubType is Required. [OK]", screens[13]);
                Assert.Contains("ACTION SHEET Select Complaint: Wrong Bill Amount | Bill Not Received | Payment Not Updated [Cancel]", screens[15]);
                Assert.Contains("button txtAccount: Select Account\n  label lblAccountNumber: 100200302\n  button txtComplaintType: Select Complaint Type\n"
                    + "  button txtSelectComplaint: Select Complaint\n  editor txtComplaint: \n", screens[17]);
                Assert.Contains("ALERT Success: Complaint registered. Your Complaint Number is 100001. [OK]", screens[17]);
                Assert.Equal("SMS to 9876543210: Your complaint is registered. Complaint Number: 100001.", server.Sms("9876543210"));
                Assert.Contains("button txtAccount: Farm\n  button txtComplaintType", screens[20]);
                Assert.Contains("ALERT Success: No Data Found [OK]", screens[20]);
            }
        }

        /// <summary>
        /// The type 12-Sewerage loads the sewerage subtypes, so the whole code before the first
        /// dash is used; taking only the first character would give 1 and Billing's list.
        /// </summary>
        [Fact]
        public void RegisterComplaint_LoadsTheSubtypesOfTheCodeBeforeTheFirstDash()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, LogIn.Then("tap Register Complaint", "tap txtComplaintType", "answer 12-Sewerage", "tap txtSelectComplaint"));
                Assert.Contains("ACTION SHEET Select Complaint: Sewer Overflow | Blocked Drain [Cancel]", screens[8]);
            }
        }

        /// <summary>
        /// Home's ward fills the page at screen 5, and each of the four buttons dials or mails the
        /// value it shows. Shop's ward has no landline, so an alert comes first and its address and
        /// call centre appear once it is answered (screen 12). Farm, with no ward in the data,
        /// gives No Data Found and the call centre button is gone.
        /// </summary>
        [Fact]
        public void CustomerSupport_ShowsTheWardOfTheAccount_AndDialsAndMailsIt()
        {
            using (var server = new BillingServer(LinkFarm))
            {
                var screens = Run(server, LogIn.Then("tap Customer Support", "tap btnDial", "tap btnCallCenterDial", "tap btnEmail", "tap btnSortCodeDial",
                    "tap txtAccount", "answer Shop", "answer OK", "tap txtAccount", "answer Farm"));
                Assert.Contains("label lblWARDNAME: Lake Ward\n  label lblwardaddress: Ward Office, 1 Lake Road\n  button btnDial: 02240001001\n"
                    + "  button btnCallCenterDial: 1800220101\n  button btnEmail: lakeward@utility-portal.example\n  button btnSortCodeDial: 1800\n", screens[5]);
                Assert.StartsWith("> tap btnDial\nDial 02240001001\n", screens[6]);
                Assert.StartsWith("> tap btnCallCenterDial\nDial 1800220101\n", screens[7]);
                Assert.StartsWith("> tap btnEmail\nMail to lakeward@utility-portal.example: ", screens[8]);
                Assert.StartsWith("> tap btnSortCodeDial\nDial 1800\n", screens[9]);
                Assert.Contains("label lblWARDNAME: Market Ward\n", screens[11]);
                Assert.Contains("ALERT Error: Ward LandLine Number is Not available [OK]", screens[11]);
                Assert.Contains("label lblwardaddress: Ward Office, 9 Market Lane\n  button btnCallCenterDial: 1800220102\n", screens[12]);
                Assert.Contains("ALERT Success: No Data Found [OK]", screens[14]);
                Assert.DoesNotContain("button btnCallCenterDial", screens[14]);
            }
        }

        /// <summary>Links to the ready user, as "Farm", a consumer with no bill and no ward in the data.</summary>
        static void LinkFarm(JsonNode data)
        {
            // Account 100200309 must match between the consumer and the link. Users[0] is the user
            // LogIn signs in as, as the emptied account list in the bill payment test shows.
            data["Consumers"].AsArray().Add(new JsonObject { ["AccountNumber"] = "100200309", ["Name"] = "Ravi Kumar", ["Address"] = "Farm Road",
                ["MobileNo"] = "9000000009", ["Cycle"] = "C3", ["Ward"] = "W09" });
            data["Users"][0]["Accounts"].AsArray().Add(new JsonObject { ["AccountName"] = "Farm", ["AccountNumber"] = "100200309" });
        }

        [Fact]
        public void Login_WithTheServerDown_ShowsTheConnectionFailure()
        {
            // Run gets an address on a port from FreePort on which no server was started, so the
            // login call at screen 3 cannot connect.
            var screens = Run("http://127.0.0.1:" + BillingServer.FreePort() + "/billingservice/BillingService.asmx", LogIn);
            Assert.Contains("ALERT Error: Remote Server Connection Failure. Kindly Try after some time. [OK]", screens[3]);
        }
    }
}
