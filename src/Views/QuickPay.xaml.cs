/*
 * Lets a guest look up a bill by consumer number and start paying it without signing in. A scanned
 * number stored under ScanResult prefills the field, and any old paylinkUrl entry is removed on
 * construction. onViewDetails fetches the bill, fills the labels and enables the pay button only
 * after a bill row arrives. onPayBill then checks those labels and the mobile number, builds a
 * payment link from them, stores it under paylinkUrl and shows a disclaimer popup. Leaving the
 * page clears ScanResult and opens GuestLanding modally.
 */
using BillApp.Data;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BillApp.Views
{
    public partial class QuickPay : ContentPage
    {
        Util util = new Util();
        public QuickPay()
        {
            InitializeComponent();
            if (Application.Current.Properties.ContainsKey("ScanResult"))
            {
                var ScanData = Application.Current.Properties["ScanResult"] as string;
                // Prefilling from a scan means the guest only needs to press view details.
                txtConsumerNumber.Text = "" + ScanData;
            }
            if (Application.Current.Properties.ContainsKey("paylinkUrl"))
            {
                // This drops a link left from an earlier payment attempt; onPayBill stores a fresh
                // one.
                Application.Current.Properties.Remove("paylinkUrl");
            }
        }

        void onBack(object sender, EventArgs e)
        {
            if (Application.Current.Properties.ContainsKey("ScanResult"))
            {
                // Clearing the scan means the next QuickPay page does not prefill the old number.
                Application.Current.Properties.Remove("ScanResult");
            }
            Navigation.PushModalAsync(new GuestLanding());
        }

        private async void onViewDetails(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                // Pay stays disabled during the lookup and is re-enabled only when a bill row is
                // found, so a missing number, a failed lookup or an empty lookup leaves it off.
                btnPayBill.IsEnabled = false;
                if (txtConsumerNumber.Text == null || txtConsumerNumber.Text == "")
                {
                    await this.DisplayAlert("Error", "Consumer Number Required.", "OK");
                }
                else
                {
                    // Lookup type "QP" sends only the consumer number; the user id slot is blank
                    // for a guest.
                    var QPResult = await App.TodoManager.GetUserDetailsAsync("QP", "", "", "", "" + txtConsumerNumber.Text, "0");
                    if (QPResult != null && QPResult != "")
                    {
                        var QPArray = JArray.Parse(Convert.ToString(QPResult));
                        if (QPArray.Count > 0)
                        {
                            // Only row 0 is shown. The labels it fills are what onPayBill later
                            // validates and puts into the link.
                            lblConsumerName.Text = "" + QPArray[0]["CUSTNAME"].ToString().Trim();
                            lblAccountNumber.Text = "" + QPArray[0]["ACCNO"];
                            lblCycle.Text = "" + QPArray[0]["CYCLE"];
                            lblWard.Text = "" + QPArray[0]["WARD"];
                            lblConsumption.Text = "" + QPArray[0]["CONSUMPTION"];
                            lblMonthYear.Text = "" + QPArray[0]["BILLMONTH"];
                            lblBillingMonth.Text = "" + QPArray[0]["BILLINGMONTH"];
                            lblBillDate.Text = "" + QPArray[0]["BILLDATE"];
                            lblPPIDate.Text = "" + QPArray[0]["PPIDATE"];
                            lblBillAmount.Text = "" + QPArray[0]["BILLAMOUNT"];
                            lblBillDueDate.Text = "" + QPArray[0]["DUEDATE"];
                            lblBillAmountAfterDueDate.Text = "" + QPArray[0]["BILLAMOUNTAFTERDUE"];
                            btnPayBill.IsEnabled = true;
                        }
                        else
                        {
                            await this.DisplayAlert("Success", "No Data Found", "OK");
                        }
                    }
                    else
                    {
                        await this.DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                    }
                }
                // This is also reached after the empty-number alert, so the indicator stops on
                // every connected path.
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }

        void OntxtMobileNumberTextChanged(Object sender, System.EventArgs e)
        {
            // The mobile number field is capped at ten characters.
            int count = 10;
            Entry entry = sender as Entry;
            string val = entry.Text;

            // Example: typing an eleventh digit after "9876543210" gives length 11, so the last
            // character is removed and the field is set back to the ten digits.
            if (val.Length > count)
            {
                val = val.Remove(val.Length - 1);
                entry.Text = val;
            }
        }
        protected async void onPayBill(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                if (lblAccountNumber.Text == null || lblAccountNumber.Text == "")
                {
                    await this.DisplayAlert("Error", "Consumer Number Required.", "OK");
                }
                else if (txtMobileNumber.Text == null || txtMobileNumber.Text == "")
                {
                    await this.DisplayAlert("Error", "User Mobile Number Required.", "OK");
                }
                else if (lblBillAmount.Text == null || lblBillAmount.Text == "" || Convert.ToDecimal(lblBillAmount.Text, CultureInfo.InvariantCulture) <= 0)
                {
                    await this.DisplayAlert("Error", "Bill Amount Required.", "OK");
                }
                else
                {
                    // Each value is escaped with Uri.EscapeDataString so spaces, ampersands or
                    // plus signs cannot split the query string. The AccountName parameter is
                    // filled from the billing month label.
                    var URL = "https://www.billing.example/Payment/Pay.aspx?ProcessType=QP&UserID=Guest&AccountName=" + Uri.EscapeDataString(lblBillingMonth.Text.Trim()) + "&AccountNo=" + Uri.EscapeDataString(lblAccountNumber.Text) + "&MobileNo=" + Uri.EscapeDataString(txtMobileNumber.Text) + "&BillAmount=" + Uri.EscapeDataString(lblBillAmount.Text) + "&PaymentType=Guest&VendorName=CCAvenue";

                    // Properties.Add throws on an existing key, so any earlier link is removed
                    // first.
                    if (Application.Current.Properties.ContainsKey("paylinkUrl"))
                    {
                        Application.Current.Properties.Remove("paylinkUrl");
                    }
                    Application.Current.Properties.Add("paylinkUrl", "" + URL);

                    // The disclaimer popup is pushed without animation, after the link has been
                    // stored.
                    await PopupNavigation.PushAsync(new DisclaimerPopup(), false);
                }
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (Application.Current.Properties.ContainsKey("ScanResult"))
            {
                Application.Current.Properties.Remove("ScanResult");
            }
            // onBack also clears ScanResult and opens GuestLanding; returning true stops the
            // default back navigation.
            onBack(null, null);
            return true;
        }
    }
}
