/*
 * Lists past bills for one of the signed-in user's accounts. The constructor starts
 * getAccountDetails, which reads the session user name, loads the account names, pre-selects the
 * first one and calls showBillData. showBillData requests the history for the account in
 * txtAccount, fills the header labels from the first row, and binds one Models.BillHistory item
 * per row to lstvwBillHistory. Picking another account from the action sheet reloads the list, and
 * ActNames is the state shared by all of these paths.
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
    public partial class BillHistory : ContentPage
    {
        /// <summary>
        /// Used only for the connection check that runs before each server request.
        /// </summary>
        Util util = new Util();
        /// <summary>
        /// Filled once by getAccountDetails. It stays empty until that request returns, and during
        /// that time the account handler shows its "No Accounts Added" alert.
        /// </summary>
        private HashSet<string> ActNames = new HashSet<string>();

        public BillHistory()
        {
            InitializeComponent();
            getAccountDetails();
        }

        /// <summary>
        /// Back opens a new History page modally on top of this one.
        /// </summary>
        void onBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new History());
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so only onBack's navigation
        /// runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }

        /// <summary>
        /// The session check sits inside the connection check, so an offline device gets the
        /// connection alert and not the session alert. showBillData is called only when at least
        /// one account came back, and it is not awaited.
        /// </summary>
        public async void getAccountDetails()
        {
            if (util.CheckInternetConnection() == true)
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;

                if (Application.Current.Properties.ContainsKey("userName"))
                {
                    string userName = Application.Current.Properties["userName"] as string;
                    lblUserID.Text = userName.ToString();
                    var userData = await App.TodoManager.GetUserDetailsAsync("UA", lblUserID.Text, "", "", "", "0");
                    if (userData != null && userData != String.Empty)
                    {
                        var jsndata = JArray.Parse(Convert.ToString(userData));
                        if (jsndata.Count > 0)
                        {
                            for (int i = 0; i < jsndata.Count; i++)
                            {
                                ActNames.Add(jsndata[i]["AccountName"].ToString());
                            }
                            txtAccount.Text = ActNames.ElementAt(0).ToString();
                            // Loads the pre-selected account straight away, so the page opens with
                            // its history shown.
                            showBillData();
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
                }
                else
                {
                    await DisplayAlert("Failed", "Session TimeOut", "OK");
                }

                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }

        protected async void ontxtAccountFocused(object sender, EventArgs e)
        {
            // Guarding on Count avoids an action sheet that has nothing but Cancel in it.
            if (ActNames.Count > 0)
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
                        // Every selection reloads the history, even when the same account is
                        // picked again.
                        showBillData();
                        break;
                }
            }
            else
            {
                await DisplayAlert("Information", "No Accounts Added. Kindly Add Accounts First.", "Ok");
            }
        }

        /// <summary>
        /// Sends the "BH" request with the user id and the trimmed account name and an empty month
        /// argument. Because it calls txtAccount.Text.ToString(), it needs txtAccount to hold text.
        /// </summary>
        public async void showBillData()
        {
            if (util.CheckInternetConnection() == true)
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;

                var userData = await App.TodoManager.GetUserDetailsAsync("BH", lblUserID.Text, "", txtAccount.Text.ToString().Trim(), "", "0");
                if (userData != null && userData != String.Empty)
                {
                    var jsndata = JArray.Parse(Convert.ToString(userData));
                    if (jsndata.Count > 0)
                    {
                        // The header is taken from the first row only, and the loop below repeats
                        // for every row, including the first.
                        lblConsumer.Text = jsndata[0]["ACCNO"].ToString();
                        lblName.Text = jsndata[0]["CUSTNAME"].ToString();
                        lblCycle.Text = jsndata[0]["CYCLE"].ToString();
                        lblWard.Text = jsndata[0]["WARD"].ToString();
                        List<Models.BillHistory> items = new List<Models.BillHistory>();
                        for (int i = 0; i < jsndata.Count; i++)
                        {
                            // Values are kept as the raw strings returned. LastReceiptDate comes
                            // from the LastPMTDate field.
                            items.Add(new Models.BillHistory
                            {
                                MonthYear = jsndata[i]["BILLMONTH"].ToString(),
                                Consumption = jsndata[i]["CONSUMPTION"].ToString(),
                                BillAmount = jsndata[i]["BILLAMOUNT"].ToString(),
                                LastReceiptAmount = jsndata[i]["PAIDAMOUNT"].ToString(),
                                LastReceiptDate = jsndata[i]["LastPMTDate"].ToString()
                            });
                        }
                        // A plain List raises no change notifications, so a new list is assigned
                        // on each load to make the view redraw.
                        this.lstvwBillHistory.ItemsSource = items;
                    }
                    else
                    {
                        // On no data the previous account's header and rows are cleared.
                        lblConsumer.Text = lblName.Text = lblCycle.Text = lblWard.Text = "";
                        this.lstvwBillHistory.ItemsSource = null;
                        await DisplayAlert("Success", "No Data Found", "OK");
                    }
                }
                else
                {
                    // On a failed request the previous account's header and rows stay on screen.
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
    }
}
