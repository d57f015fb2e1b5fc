/*
 * Shows one bill for an account and month the user picks. The constructor puts the stored session
 * user name into lblUserID and then starts two loads without awaiting them: getAccountDetails
 * fills ActNames and pre-fills txtAccount, and fillListViewBillMonthYear fills the shared month
 * set. The two focus handlers offer those sets as action sheets. onView checks both choices, turns
 * the month text into a year-month code with getMonth, requests the bill, and copies the first
 * returned row into the labels. Every server call is wrapped by showing stk1 and starting act1,
 * then hiding and stopping them.
 */
using BillApp.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BillApp.Views
{
    public partial class BillDetails : ContentPage
    {
        /// <summary>
        /// Used only for the connection check that runs before each server request.
        /// </summary>
        Util util = new Util();
        /// <summary>
        /// The account names of the user of this page. Duplicates collapse.
        /// </summary>
        private HashSet<string> ActNames = new HashSet<string>();
        /// <summary>
        /// Static, so month entries accumulate across page instances.
        /// </summary>
        private static HashSet<string> BillMthYrNames = new HashSet<string>();

        /// <summary>
        /// lblUserID must be filled before getAccountDetails runs, because that request sends
        /// lblUserID.Text as the user id. Without the session key, the alert is started but not
        /// awaited, and the constructor returns before either load starts.
        /// </summary>
        public BillDetails()
        {
            InitializeComponent();
            if (Application.Current.Properties.ContainsKey("userName"))
            {
                string userName = Application.Current.Properties["userName"] as string;
                lblUserID.Text = userName.ToString();
            }
            else
            {
                DisplayAlert("Failed", "Session TimeOut", "OK");
                return;
            }
            getAccountDetails();
            fillListViewBillMonthYear();
        }

        /// <summary>
        /// Sends the "UA" request for the current user and adds each row's AccountName to ActNames.
        /// It then writes the first name the set enumerates into txtAccount, so the account field
        /// opens pre-filled. An empty array replaces ActNames with a new empty set. A null or empty
        /// response gives a server alert. When offline, only the connection alert shows and the
        /// busy indicator is never touched.
        /// </summary>
        public async void getAccountDetails()
        {
            if (util.CheckInternetConnection() == true)
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;

                var userData = await App.TodoManager.GetUserDetailsAsync("UA", lblUserID.Text, "", "", "", "0");
                if (userData != null && userData != String.Empty)
                {
                    // The response is read as a JSON array string, and JArray.Parse throws if it
                    // is not an array.
                    var jsndata = JArray.Parse(Convert.ToString(userData));
                    if (jsndata.Count > 0)
                    {
                        for (int i = 0; i < jsndata.Count; i++)
                        {
                            ActNames.Add(jsndata[i]["AccountName"].ToString());
                        }
                        // ElementAt(0) cannot fail here, because Count > 0 means the loop added at
                        // least one name.
                        txtAccount.Text = ActNames.ElementAt(0).ToString();
                    }
                    else
                    {
                        ActNames = new HashSet<string>();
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

        /// <summary>
        /// Sends the "MN" request with no user id and adds each row's StartMonth to the static set.
        /// Nothing is pre-selected, so txtBillMonthYear keeps its current text. An empty array
        /// leaves the set as it was, including entries added earlier.
        /// </summary>
        protected async void fillListViewBillMonthYear()
        {
            if (util.CheckInternetConnection() == true)
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                var userData = await App.TodoManager.GetUserDetailsAsync("MN", "", "", "", "", "0");
                if (userData != null && userData != String.Empty)
                {
                    var jsndata = JArray.Parse(Convert.ToString(userData));
                    if (jsndata.Count > 0)
                    {
                        for (int i = 0; i < jsndata.Count; i++)
                        {
                            BillMthYrNames.Add(jsndata[i]["StartMonth"].ToString());
                        }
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

        /// <summary>
        /// The month is checked before the account. Null, blank and the placeholder texts "Select
        /// Bill Month And Year" and "Select Account" all count as no selection. The indicator is
        /// turned on before these checks and off after them, so it also covers the alert-only
        /// paths.
        /// </summary>
        protected async void onView(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection() == true)
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;

                if (txtBillMonthYear.Text == null || txtBillMonthYear.Text.Trim() == "" || txtBillMonthYear.Text.Trim() == "Select Bill Month And Year")
                {
                    await DisplayAlert("Error", "No Bill Month selected.", "OK");
                }
                else if (txtAccount.Text == null || txtAccount.Text.Trim() == "" || txtAccount.Text.Trim() == "Select Account")
                {
                    await DisplayAlert("Error", "No Account selected.", "OK");
                }
                else
                {
                    // The "BD" request sends the user id, the year-month code and the trimmed
                    // account name. For example, "March 2024" becomes "2403". If the text does not
                    // start with a month abbreviation, getMonth returns "" and that is sent
                    // unchanged.
                    var userData = await App.TodoManager.GetUserDetailsAsync("BD", lblUserID.Text, getMonth(txtBillMonthYear.Text.ToString()), txtAccount.Text.ToString().Trim(), "", "0");
                    if (userData != null && userData != String.Empty)
                    {
                        var jsndata = JArray.Parse(Convert.ToString(userData));
                        if (jsndata.Count > 0)
                        {
                            // Only the first row is read and any further rows are ignored. When no
                            // data or a failure comes back, the labels keep the previous bill's
                            // values.
                            lblConsumerName.Text = jsndata[0]["CUSTNAME"].ToString().Trim();
                            lblAccountNumber.Text = jsndata[0]["ACCNO"].ToString();
                            lblCycle.Text = jsndata[0]["CYCLE"].ToString();
                            lblWard.Text = jsndata[0]["WARD"].ToString();
                            lblConsumption.Text = jsndata[0]["CONSUMPTION"].ToString();
                            lblMonthYear.Text = jsndata[0]["BILLMONTH"].ToString();
                            lblBillDate.Text = jsndata[0]["BILLDATE"].ToString();
                            lblPPIDate.Text = jsndata[0]["PPIDATE"].ToString();
                            lblBillAmount.Text = jsndata[0]["BILLAMOUNT"].ToString();
                            lblBillDueDate.Text = jsndata[0]["DUEDATE"].ToString();
                            lblBillAmountAfterDueDate.Text = jsndata[0]["BILLAMOUNTAFTERDUE"].ToString();
                            lblAmountPaid.Text = jsndata[0]["PAIDAMOUNT"].ToString();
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
                }
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }

        private string getMonth(string Month)
        {
            // The year is the last two digits of the selected text, so "December 2024" gives
            // "2412". Of the month only the first three letters are read. Input shorter than three
            // characters throws from Substring.
            Month = Month.ToString().Trim();
            string yr = Month.Substring(Month.Length - 2);
            Month = Month.Substring(0, 3).ToUpper();
            // The prefix is upper-cased before the switch, so "mar 2024" and "MARCH 2024" both
            // reach case "MAR" and give "2403".
            switch (Month)
            {
                case "JAN":
                    return yr + "01";
                case "FEB":
                    return yr + "02";
                case "MAR":
                    return yr + "03";
                case "APR":
                    return yr + "04";
                case "MAY":
                    return yr + "05";
                case "JUN":
                    return yr + "06";
                case "JUL":
                    return yr + "07";
                case "AUG":
                    return yr + "08";
                case "SEP":
                    return yr + "09";
                case "OCT":
                    return yr + "10";
                case "NOV":
                    return yr + "11";
                case "DEC":
                    return yr + "12";
                default:
                    return "";
            }
        }

        protected async void ontxtBillMonthYearFocused(object sender, EventArgs e)
        {
            // The sheet lists every entry in BillMthYrNames. "Cancel" or a dismissed sheet (null)
            // leaves the current text unchanged. With an empty set, only Cancel is offered.
            string selSrc = await DisplayActionSheet("Select Bill Month And Year", "Cancel", null, BillMthYrNames.ToArray());
            switch (selSrc)
            {
                case "Cancel":
                    break;
                case null:
                    break;
                default:
                    txtBillMonthYear.Text = selSrc.ToString().Trim();
                    break;
            }
        }

        /// <summary>
        /// Choosing an account only sets txtAccount. No bill is fetched until onView runs.
        /// </summary>
        protected async void ontxtAccountFocused(object sender, EventArgs e)
        {
            string selSrc = await DisplayActionSheet("Select Account", "Cancel", null, ActNames.ToArray());
            switch (selSrc)
            {
                case "Cancel":
                    break;
                case null:
                    break;
                default:
                    txtAccount.Text = selSrc.ToString().Trim();
                    break;
            }
        }

        void onBack(object sender, EventArgs e)
        {
            // Pops this page to return to the one that opened it.
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Opens a new BillPayment page modally on top of this one. No account or bill data is
        /// passed to it.
        /// </summary>
        void onPayBill(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new BillPayment());
        }

        /// <summary>
        /// Sends the hardware back button through onBack. Returning true tells Xamarin.Forms the
        /// press is handled, so its default navigation does not also run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }
    }
}
