using System;
using System.Linq;
using BillApp.Views;
using Xunit;
using static BillApp.Tests.HostSession;

namespace BillApp.Tests
{
    /// <summary>The guest's jobs, run from the terminal host against the billing server stand-in.</summary>
    public class GuestJobTests
    {
        [Fact]
        public void GuestLogin_OpensGuestLanding_AndBackReturnsToLogin()
        {
            using (var server = new BillingServer())
            {
                // covered starts true and uncovered starts false, so the test fails unless both Do
                // commands really ran.
                bool covered = true, uncovered = false;
                // Guest Login is command 1 and About Us is 2. The nine waits are 3 to 11, the
                // first Do is 12, back is 13, the second Do is 14 and the last back is 15. That
                // last back goes from GuestLanding to Login.
                var screens = Run(server, new object[] { "tap Guest Login", "tap About Us" }.Concat(Wait(9))
                    .Append(Do(() => covered = TickerRuns<GuestLanding>())).Append("back").Append(Do(() => uncovered = TickerRuns<GuestLanding>())).Append("back").ToArray());
                Assert.StartsWith("> tap Guest Login\n[GuestLanding]\n  label lblMsg: WELCOME : GUEST\n"
                    + "  label lblECS: Avail Benefits of ECS. To get started Register in App FIRST !!!\n", screens[1]);
                // The ticker is checked nine seconds after About Us covers GuestLanding, and again
                // after back uncovers it; the host sends Disappearing and Appearing at those
                // points.
                Assert.False(covered);
                Assert.True(uncovered);
                Assert.StartsWith("> back\n[Login]", screens[15]);
            }
        }

        [Fact]
        public void QuickPay_ShowsAKnownConsumersBill_AndPaysWithAMobileNumber()
        {
            using (var server = new BillingServer())
            {
                // View Details is tapped three times: at 3 with no consumer number, at 6 with an
                // unknown one and at 9 with a known one. Pay Bill is tapped at 10 with no mobile
                // number and at 13 with one, and 14 agrees to the disclaimer.
                var screens = Run(server, "tap Guest Login", "tap Quick Pay", "tap View Details", "answer OK", "type txtConsumerNumber 999999999",
                    "tap View Details", "answer OK", "type txtConsumerNumber 100200304", "tap View Details", "tap btnPayBill", "answer OK",
                    "type txtMobileNumber 91234567890", "tap btnPayBill", "tap Agree");
                Assert.Contains("ALERT Error: Consumer Number Required. [OK]", screens[3]);
                Assert.Contains("ALERT Success: No Data Found [OK]", screens[6]);
                Assert.Contains("label lblConsumerName: Anil Shah\n  label lblAccountNumber: 100200304\n", screens[9]);
                Assert.Contains("label lblBillAmount: 360\n", screens[9]);
                Assert.Contains("button btnPayBill: Pay Bill\n", screens[9]);
                Assert.Contains("ALERT Error: User Mobile Number Required. [OK]", screens[10]);
                // Eleven digits are typed one at a time, yet the entry holds the first ten,
                // 9123456789, so the eleventh keystroke was dropped.
                Assert.Contains("entry txtMobileNumber: 9123456789\n", screens[12]);
                // The address carries the shown account number, the ten-digit mobile number and
                // the amount 360. It appears first as a link, and after Agree it is opened in the
                // web view.
                const string address = "https://www.billing.example/Payment/Pay.aspx?ProcessType=QP&UserID=Guest&AccountName=2611&AccountNo=100200304&MobileNo=9123456789&BillAmount=360&PaymentType=Guest&VendorName=CCAvenue";
                Assert.Contains("[DisclaimerPopup]\n  label lblLink: " + address + "\n", screens[13]);
                Assert.Contains("[DisclaimerPopup]\n  web view: " + address + "\n", screens[14]);
            }

            // The eleventh bill's amount is changed to 360.75, and the address then carries it as
            // written, with its decimals.
            using (var server = new BillingServer(data => data["Bills"][10]["Amount"] = 360.75))
            {
                var screens = Run(server, "tap Guest Login", "tap Quick Pay", "type txtConsumerNumber 100200304", "tap View Details",
                    "type txtMobileNumber 9123456789", "tap btnPayBill");
                Assert.Contains("&AccountNo=100200304&MobileNo=9123456789&BillAmount=360.75&", screens[6]);
            }
        }

        [Fact]
        public void ScanningABill_TakesTheNumberAndAmountFromTheirPlaces_IntoQuickPay()
        {
            using (var server = new BillingServer())
            {
                // Command 5 captures a barcode in the BILLNO-consumer-amount form, 6 answers its
                // alert and lands on QuickPay, and 7 views the bill. After back, 12 captures a
                // barcode without that form and 15 captures another BILLNO one.
                var screens = Run(server, "tap Guest Login", "tap Scan", "tap Scan with Default Overlay",
                    "type barcode BILLNO-100200304-0000000360", "tap Capture", "answer OK", "tap View Details",
                    "back", "tap Scan", "tap Scan with Default Overlay", "type barcode 4006381333931", "tap Capture",
                    "tap Scan with Default Overlay", "type barcode BILLNO-100200304-0000040000", "tap Capture");
                Assert.StartsWith("> tap Scan with Default Overlay\n[ZXingScannerPage]", screens[3]);
                // The zero-padded 0000000360 shows as 360, and 0000040000 at screen 15 shows as
                // 40000.
                Assert.Contains("ALERT BillResult: ConsumerNo : 100200304 ,BillAmt : 360 [OK]", screens[5]);
                Assert.Contains("[QuickPay]\n  entry txtConsumerNumber: 100200304\n", screens[6]);
                Assert.Contains("label lblConsumerName: Anil Shah\n", screens[7]);
                // A barcode without the BILLNO form raises no alert, and Scanning is the top page
                // again.
                Assert.StartsWith("> tap Capture\n[Scanning]\n", screens[12]);
                Assert.Contains("ALERT BillResult: ConsumerNo : 100200304 ,BillAmt : 40000 [OK]", screens[15]);
            }
        }

        [Fact]
        public void UsefulLinks_OpensThePickedLinkInAWebView()
        {
            using (var server = new BillingServer())
            {
                // Open is tapped at 3 before any row is picked. Command 5 picks the row whose
                // template labels include FAQ, and 6 opens it.
                var screens = Run(server, "tap Guest Login", "tap Useful Links", "tap Open", "answer OK", "pick lstvwUrl FAQ", "tap Open", "back");
                // A row prints as its labels' texts joined by " | ", here a title and its address.
                Assert.Contains("list lstvwUrl:\n    1. Water Tariff | https://www.utility-portal.example/tariff\n", screens[2]);
                Assert.Contains("ALERT Error: No Link is Selected. [OK]", screens[3]);
                Assert.StartsWith("> tap Open\n[myWebView]\n  web view: https://www.utility-portal.example/faq\n", screens[6]);
                Assert.StartsWith("> back\n[UsefulLinks]", screens[7]);
            }
        }

        [Fact]
        public void AboutUs_ShowsTheVersion_AndOpensTermsAndDisclaimer()
        {
            using (var server = new BillingServer())
            {
                var depth = 0;
                // The Do runs after three backs. A depth of 1 means only GuestLanding is left on
                // the modal stack, so Terms, Disclaimer and About Us were each popped.
                var screens = Run(server, "tap Guest Login", "tap About Us", "tap Terms", "back", "tap Disclaimer", "back", "back", Do(() => depth = Modals.Count));
                // App.Vers is set by the host from its IVersion service.
                Assert.Contains("[AboutUs]\n  label lblAppVersion: App Version : " + App.Vers + "\n", screens[2]);
                Assert.StartsWith("> tap Terms\n[Terms]", screens[3]);
                Assert.StartsWith("> back\n[AboutUs]", screens[4]);
                Assert.StartsWith("> tap Disclaimer\n[Disclaimer]", screens[5]);
                Assert.StartsWith("> back\n[AboutUs]", screens[6]);
                Assert.StartsWith("> back\n[GuestLanding]", screens[7]);
                Assert.Equal(1, depth);
            }
        }

        [Fact]
        public void NewConnectionAndCashCentres_OpenTheirLinks()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, "tap Guest Login", "tap New Connection", "back", "tap Cash Centres");
                Assert.StartsWith("> tap New Connection\n[NewConnection]\n  web view: https://www.utility-portal.example/new-connection\n", screens[2]);
                // The host's Open line comes straight after the command, before any page name, so
                // this address is opened outside the app. New Connection instead shows its address
                // in a web view.
                Assert.StartsWith("> tap Cash Centres\nOpen https://www.utility-portal.example/cash-centres\n", screens[4]);
            }
        }

        [Fact]
        public void GuestComplaint_NeedsAValidMobileAndText_AndTextsTheComplaintNumber()
        {
            using (var server = new BillingServer())
            {
                // The six-digit 912345 fails the mobile check at 6. Command 8 types eleven digits,
                // of which ten are kept, 9 fails on the empty complaint and 12 submits the full
                // form.
                var screens = Run(server, "tap Guest Login", "tap Complaints", "tap txtSelectComplaint", "answer Pipe Leakage",
                    "type txtMobileNumber 912345", "tap Submit", "answer OK", "type txtMobileNumber 91234567890", "tap Submit", "answer OK",
                    "type txtComplaint Leak near the gate", "tap Submit");
                Assert.Contains("ACTION SHEET Select Complaint: Pipe Leakage | Road Digging | Illegal Connection [Cancel]", screens[3]);
                Assert.Contains("ALERT Error: Valid Mobile Number is Required. [OK]", screens[6]);
                Assert.Contains("entry txtMobileNumber: 9123456789\n", screens[8]);
                Assert.Contains("ALERT Error: Complaint is Required. [OK]", screens[9]);
                // After the submit, the complaint button reads Select Complaint again and both
                // fields are empty, while the success alert still waits.
                Assert.Contains("button txtSelectComplaint: Select Complaint\n  entry txtMobileNumber: \n  editor txtComplaint: \n", screens[12]);
                Assert.Contains("ALERT Success: Complaint registered. Your Complaint Number is 100001. [OK]", screens[12]);
                // Sms waits for the gateway line, so the check holds even if the server prints it
                // after the screen.
                Assert.Equal("SMS to 9123456789: Your complaint is registered. Complaint Number: 100001.", server.Sms("9123456789"));
            }
        }

        [Fact]
        public void GuestCustomerSupport_DialsTheCallCentreAndTheShortCode()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, "tap Guest Login", "tap Customer Support", "tap btnCallCenterDial", "tap btnSortCodeDial");
                Assert.Contains("button btnCallCenterDial: 1800220100\n", screens[2]);
                Assert.StartsWith("> tap btnCallCenterDial\nDial 1800220100\n", screens[3]);
                Assert.StartsWith("> tap btnSortCodeDial\nDial 1800\n", screens[4]);
            }
        }

        [Fact]
        public void LoginSlides_ChangeOnEachTap_AndEveryFiveSeconds()
        {
            using (var server = new BillingServer())
            {
                // Each command lets one second pass, so five seconds have passed after the fifth,
                // empty command.
                var screens = Run(server, "tap imgGesture", "tap imgGesture", "tap imgGesture", "tap imgGesture", "");
                // The four taps step the image from sl1 to sl2, sl3, sl4 and back round to sl1.
                // The timer's change at five seconds then moves it to sl2.
                Assert.Contains("image imgGesture: sl1.jpg", screens[0]);
                Assert.Contains("image imgGesture: sl2.jpg", screens[1]);
                Assert.Contains("image imgGesture: sl3.jpg", screens[2]);
                Assert.Contains("image imgGesture: sl4.jpg", screens[3]);
                Assert.Contains("image imgGesture: sl1.jpg", screens[4]);
                Assert.Contains("image imgGesture: sl2.jpg", screens[5]);
            }
        }

        [Fact]
        public void Back_OnEachGuestPage_GoesWhereItsOnBackSays()
        {
            using (var server = new BillingServer())
            {
                var screens = Run(server, "tap Guest Login", "tap Quick Pay", "back", "tap Scan", "back", "tap Complaints", "back",
                    "tap Customer Support", "back", "tap Useful Links", "back", "tap New Connection", "back");
                // Every odd command from 3 to 13 is a back from one guest page.
                foreach (var i in new[] { 3, 5, 7, 9, 11, 13 })
                    Assert.StartsWith("> back\n[GuestLanding]", screens[i]);
            }
        }
    }
}
