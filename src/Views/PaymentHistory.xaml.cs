/*
 * Shows a signed-in user's payment history for one of their accounts. On construction the page
 * reads the stored user name, fetches that user's account rows, collects the distinct account
 * names into ActNames and loads history for the first one. Focusing the account field lets the
 * user pick another name, which reloads the history. Both loads toggle the stk1/act1 busy
 * indicator around the remote call and report offline, failed or empty results with alerts. The
 * hardware back button and onBack both open the History page modally.
 */
using BillApp.Data;
using BillApp.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BillApp.Views
{
    public partial class PaymentHistory : ContentPage
    {
        Util util = new Util();
        /// <summary>
        /// Holds the distinct account names from the account lookup; the HashSet collapses repeated
        /// names, and an empty set tells ontxtAccountFocused that there is nothing to choose from.
        /// </summary>
        HashSet<string> ActNames = new HashSet<string>();
        public PaymentHistory()
        {
            InitializeComponent();
            // Loading starts without being awaited, because the constructor cannot await, so the
            // page appears while the lookup is still running.
            getAccountDetails();
        }

        void onBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new History());
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press so the default pop does not happen;
            // onBack opens History instead.
            onBack(null, null);
            return true;
        }

        public async void getAccountDetails()
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                if (Application.Current.Properties.ContainsKey("userName"))
                {
                    var UserID = Application.Current.Properties["userName"] as string;
                    lblUserID.Text = "" + UserID;
                    // Lookup type "UA" with the user id returns the user's account rows. The id is
                    // read back from the label so it matches what showBillData later sends.
                    var UserResult = await App.TodoManager.GetUserDetailsAsync("UA", lblUserID.Text, "", "", "", "0");
                    if (UserResult != null && UserResult != "")
                    {
                        var UserArray = JArray.Parse(Convert.ToString(UserResult));
                        if (UserArray.Count > 0)
                        {
                            for (int i = 0; i < UserArray.Count; i++)
                            {
                                // Example: rows named "Home", "Shop", "Home" leave two names in
                                // the set.
                                ActNames.Add("" + UserArray[i]["AccountName"]);
                            }
                            // The first name preselects an account, so history shows without the
                            // user having to pick one.
                            txtAccount.Text = "" + ActNames.ElementAt(0);
                            showBillData();
                        }
                        else
                        {
                            // The set is reset so that a later focus on the account field shows
                            // the no-accounts alert.
                            ActNames = new HashSet<string>();
                        }
                    }
                    else
                    {
                        await this.DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                    }
                }
                else
                {
                    await this.DisplayAlert("Failed", "Session TimeOut", "OK");
                }
                // The indicator is hidden only inside the connected branch, because it was shown
                // only there.
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }

        }

        protected async void ontxtAccountFocused(object sender, EventArgs e)
        {
            if (ActNames.Count > 0)
            {
                // The sheet returns the cancel text when Cancel is pressed and null when it is
                // dismissed; both leave the current account and list unchanged.
                var answertemp = await this.DisplayActionSheet("Select Account", "Cancel", null, ActNames.ToArray());
                switch (answertemp)
                {
                    case "Cancel":
                        break;
                    case null:
                        break;
                    default:
                        // The choice is trimmed before showBillData sends it to the server.
                        txtAccount.Text = "" + answertemp.ToString().Trim();
                        showBillData();
                        break;
                }
            }
            else
            {
                await this.DisplayAlert("Information", "No Accounts Added. Kindly Add Accounts First.", "Ok");
            }
        }

        public async void showBillData()
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                // Lookup type "PH" sends the trimmed account name in two parameter slots along
                // with the user id.
                var UserResult = await App.TodoManager.GetUserDetailsAsync("PH", lblUserID.Text, "", "" + txtAccount.Text.ToString().Trim(), "" + txtAccount.Text.ToString().Trim(), "0");
                if (UserResult != null && UserResult != "")
                {
                    var UserArray = JArray.Parse(Convert.ToString(UserResult));
                    if (UserArray.Count > 0)
                    {
                        // The header labels come from row 0 alone, while every row, row 0
                        // included, becomes a list item; for three rows the list shows three
                        // entries.
                        lblConsumer.Text = "" + UserArray[0]["AccountNo"];
                        lblName.Text = "" + UserArray[0]["CustName"];
                        lblCycle.Text = "" + UserArray[0]["Cycle"];
                        lblWard.Text = "" + UserArray[0]["Ward"];
                        var subitemlist = new List<PayHistory>();
                        for (int j = 0; j < UserArray.Count; j++)
                        {
                            subitemlist.Add(new PayHistory()
                            {
                                MonthYear = "" + UserArray[j]["BillMonth"].ToString().Trim(),
                                ActualBillAmount = "" + UserArray[j]["BillAmount"],
                                PaidAmount = "" + UserArray[j]["BillAmountPaid"],
                                OrderStatus = "" + UserArray[j]["OrderStatus"],
                                TrackingID = "" + UserArray[j]["TrackingID"],
                                CreatedOn = "" + UserArray[j]["CreatedOn"]
                            });
                        }
                        lstvwPayHistory.ItemsSource = subitemlist;
                    }
                    else
                    {
                        // Clearing the previous account's header and list keeps them from showing
                        // under the newly selected account.
                        lblConsumer.Text = lblName.Text = lblCycle.Text = lblWard.Text = "";
                        lstvwPayHistory.ItemsSource = null;
                        await this.DisplayAlert("Success", "No Data Found", "OK");
                    }
                }
                else
                {
                    await this.DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }
    }
}
