/*
 * Shows the latest bill for one of the signed-in user's accounts and starts a payment for it. On
 * construction it reads the user name and mobile number from Application.Current.Properties,
 * fetches the user's account names with request type "UA", and loads the bill of the first one
 * with request type "BP". Picking another account from the action sheet reloads the bill for that
 * account. Paying checks the displayed fields, builds a payment link from them, stores it under
 * "paylinkUrl" in the application properties and opens a disclaimer popup. stk1 and act1 act as a
 * busy indicator around each server call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BillApp.Helpers;
using Plugin.Messaging;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using BillApp.Data;
using Newtonsoft.Json.Linq;


namespace BillApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillPayment : ContentPage
    {

        /// <summary>
        /// Supplies the connectivity check made before every server call on this page.
        /// </summary>
        Util util = new Util();
        public BillPayment()
        {  
            InitializeComponent();
            // getAccountDetails is async void, so the constructor does not wait for the accounts,
            // and the removal below runs at once.
            getAccountDetails();
            // Clears any payment link stored on an earlier visit, so none is present until
            // onPayBill stores a new one.
            if (Application.Current.Properties.ContainsKey("paylinkUrl"))
            {
                Application.Current.Properties.Remove("paylinkUrl");
            }
        }

        /// <summary>
        /// Account names from the "UA" response; as a set, a name returned twice appears once in
        /// the picker.
        /// </summary>
        HashSet<string> ActNames = new HashSet<string>();
        public async void getAccountDetails()
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                // Both keys are needed; if either is missing, only the session timeout alert is
                // shown and nothing is loaded.
                if (Application.Current.Properties.ContainsKey("userName") && Application.Current.Properties.ContainsKey("userMobileNo"))
                {
                    var user = Application.Current.Properties["userName"] as string;
                    var mobileno = Application.Current.Properties["userMobileNo"] as string;

                    lblUserID.Text = user.ToString();
                    lblUserMobileNo.Text = mobileno.ToString();
                    // The response is a JSON array string whose items each carry an "AccountName"
                    // field.
                    var accountNames = await App.TodoManager.GetUserDetailsAsync("UA", lblUserID.Text, "", "", "", "0");
                    // A null or empty response is reported as a server failure rather than as
                    // having no accounts.
                    if (accountNames != null && accountNames != "")
                    {
                        JArray AccTemp = JArray.Parse(Convert.ToString(accountNames));
                        if (AccTemp.Count > 0)
                        {
                            for (int cc = 0; cc < AccTemp.Count; cc++)
                            {
                                ActNames.Add(AccTemp[cc]["AccountName"].ToString());
                            }
                            // Shows the first name the set yields and loads its bill; with
                            // accounts "Home" and "Shop" returned in that order, "Home" is
                            // selected and billed.
                            txtAccount.Text = ActNames.ElementAt(0).ToString();
                            showBillData();
                        }
                        else
                        {
                            // Leaves the set empty, so focusing the account field later shows the
                            // "No Accounts Added" alert.
                            ActNames = new HashSet<string>();
                        }
                    }
                    else {
                        await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Failed", "Session TimeOut", "OK");
                }
                // Reached after every outcome of the connected branch, including the alerts, so
                // the indicator never stays on.
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }
        private void onBack(object sender, EventArgs e)
        {
            // Pops this page to return to the one that opened it.
            Navigation.PopModalAsync();
        }
        /// <summary>
        /// Returning true marks the hardware back press as handled, so the default navigation does
        /// not also run; onBack pops the modal instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }
        
        protected async void ontxtAccountFocused(object sender, EventArgs e)
        {
            if (ActNames.Count > 0)
            {
                // The sheet returns the chosen name, "Cancel", or null when dismissed; only a real
                // name changes the account.
                string action = await DisplayActionSheet("Select Account", "Cancel", null, ActNames.ToArray());
                switch (action)
                {
                    case null:
                    case "Cancel":
                        break;
                    default:
                        txtAccount.Text = action.ToString().Trim();
                        showBillData();
                        break;

                }
            }
            else
            {
                await DisplayAlert("Information", "No Accounts Added. Kindly Add Accounts First.", "Ok");
            }
        }
        public async void showBillData()
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                // The button is re-enabled only once a bill row has been shown, so a failed or
                // empty lookup leaves paying blocked.
                btnPayBill.IsEnabled = false;
                // Asks for the bill of the account name currently in txtAccount, trimmed.
                var billData = await App.TodoManager.GetUserDetailsAsync("BP", lblUserID.Text, "", txtAccount.Text.ToString().Trim(), "", "0");
                if (billData != null && billData != "")
                {
                    JArray b = JArray.Parse(Convert.ToString(billData));
                    if (b.Count > 0)
                    {
                        // Only the first row of the response is used; each label is filled from
                        // the field of that row named here.
                        lblConsumerName.Text = b[0]["CUSTNAME"].ToString().Trim();
                        lblAccountNumber.Text = b[0]["ACCNO"].ToString();
                        lblCycle.Text = b[0]["CYCLE"].ToString();
                        lblWard.Text = b[0]["WARD"].ToString();
                        lblConsumption.Text = b[0]["CONSUMPTION"].ToString();
                        lblMonthYear.Text = b[0]["BILLMONTH"].ToString();
                        lblBillingMonth.Text = b[0]["BILLINGMONTH"].ToString();
                        lblBillDate.Text = b[0]["BILLDATE"].ToString();
                        lblPPIDate.Text = b[0]["PPIDATE"].ToString();
                        lblBillAmount.Text = b[0]["BILLAMOUNT"].ToString();
                        lblBillDueDate.Text = b[0]["DUEDATE"].ToString();
                        lblBillAmountAfterDueDate.Text = b[0]["BILLAMOUNTAFTERDUE"].ToString();
                        btnPayBill.IsEnabled = true;
                    }
                    else
                    {
                        await DisplayAlert("Success", "No Data Found", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }
        protected async void onPayBill(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                // The checks run in order and only the first failing one is reported.
                if (lblAccountNumber.Text == null || lblAccountNumber.Text == "")
                {
                    await DisplayAlert("Error", "Consumer Number Required.", "OK");
                }
                else if (lblUserID.Text == null || lblUserID.Text == "")
                {
                    await DisplayAlert("Error", "UserID Required.", "OK");
                }
                else if (lblUserMobileNo.Text == null || lblUserMobileNo.Text == "")
                {
                    await DisplayAlert("Error", "User Mobile Number Required.", "OK");
                }
                else if (lblBillAmount.Text == null || lblBillAmount.Text == "" || Convert.ToDecimal(lblBillAmount.Text, CultureInfo.InvariantCulture) <= 0)
                {
                    await DisplayAlert("Error", "Bill Amount Required.", "OK");
                }
                else if (txtAccount.Text == null || txtAccount.Text.Trim() == "" || txtAccount.Text.Trim() == "Select Account")
                {
                    await DisplayAlert("Error", "Account Name Required.", "OK");
                }
                else
                {
                    // Each value is escaped with Uri.EscapeDataString so that spaces or "&" in it
                    // cannot break the query; for example "A&B" becomes "A%26B".
                    string payment1 = "https://billpay.example/Payment/Pay.aspx?ProcessType=BP&UserID=" + Uri.EscapeDataString(lblUserID.Text) + "&AccountName=" + Uri.EscapeDataString(lblBillingMonth.Text.ToString().Trim()) + "&AccountNo=" + Uri.EscapeDataString(lblAccountNumber.Text) + "&MobileNo=" + Uri.EscapeDataString(lblUserMobileNo.Text) + "&BillAmount=" + Uri.EscapeDataString(lblBillAmount.Text) + "&PaymentType=Debit&VendorName=CCAvenue";
                    // Dictionary Add throws on an existing key, so any earlier link is removed
                    // first.
                    if (Application.Current.Properties.ContainsKey("paylinkUrl"))
                    {
                        Application.Current.Properties.Remove("paylinkUrl");
                    }
                    Application.Current.Properties.Add("paylinkUrl", payment1.ToString());
                    // The popup is pushed without animation.
                    await PopupNavigation.PushAsync(new DisclaimerPopup(), false);

                }
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }
    }
}
