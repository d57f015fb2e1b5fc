/*
 * Lets a signed-in user see the accounts linked to their profile and the accounts mapped to their
 * mobile number but not yet linked, and move accounts between the two lists. The constructor
 * copies the user name and mobile number from Application.Current.Properties into labels, and
 * every later request reads them back from those labels. Two loader methods each fetch one JSON
 * array, turn its elements into Accounts and bind the result to a ListView. Row taps and the
 * add-all and remove-all buttons send one request per account and then reload both lists. A shared
 * busy panel (stk1, act1) shows while requests run, and two handlers switch which list is visible.
 */
using BillApp.Data;
using BillApp.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace BillApp.Views
{
    public partial class AddExistingAccount : ContentPage
    {
        /// <summary>
        /// Counts from the latest total-count requests. Each field starts at 0 and keeps its
        /// previous value when its request returns null or an empty string.
        /// </summary>
        int AddedCnt;
        int NonAddedCnt;
        Util util = new Util();
        public AddExistingAccount()
        {
            InitializeComponent();

            // If a session key is missing, the page says so and loads nothing.
            if (Application.Current.Properties.ContainsKey("userName"))
            {
                var userName = Application.Current.Properties["userName"] as String;
                // The labels act as the page's session state: every request below passes
                // lblUserID.Text and lblUserMobileNo.Text, not the stored properties.
                lblUserID.Text = userName.ToString();
            }
            else
            {
                // A constructor cannot await the alert, so it returns before the requests.
                DisplayAlert("Failed", "Session TimeOut", "OK");
                return;
            }

            if (Application.Current.Properties.ContainsKey("userMobileNo"))
            {
                var userMobileNo = Application.Current.Properties["userMobileNo"] as String;
                lblUserMobileNo.Text = userMobileNo.ToString();
            }
            else
            {
                DisplayAlert("Failed", "Session TimeOut", "OK");
                return;
            }

            // None of these async void calls is awaited. The constructor returns while their
            // requests are still pending, and they may finish in any order. Each one shows the
            // busy panel when it starts and hides it when it ends.
            fillListViewAddedAccount();
            fillListViewNonAddedAccount();
            setTotalAccountCount();
            // Called directly with null arguments, which the handler does not read, so the page
            // opens on the added-accounts list.
            OnAddedAccount(null, null);
        }

        /// <summary>
        /// Loads the "UA" list into lstvwAddedAccounts and its count label. An empty array binds an
        /// empty list and shows a count of 0. A null or empty response shows a server-failure alert
        /// and leaves the previous rows and count in place.
        /// </summary>
        protected async void fillListViewAddedAccount()
        {
            if (util.CheckInternetConnection())
            {
                this.stk1.IsVisible = true;
                act1.IsRunning = true;

                List<Accounts> Accounts = new List<Accounts>();

                var vstrData = await App.TodoManager.GetUserDetailsAsync("UA", lblUserID.Text, "", lblUserMobileNo.Text, "", "0");
                if (vstrData != null && vstrData != "")
                {
                    // The response must be a JSON array whose elements carry AccountNumber,
                    // CUSTNAME and CUSTADDR. The label shows the array length; two elements give
                    // "Added Count : 2".
                    JArray json = JArray.Parse(Convert.ToString(vstrData));
                    lblAddedAccountCount.Text = "Added Count : " + json.Count.ToString();
                    if (json.Count > 0)
                    {
                        for (int i = 0; i < json.Count; i++)
                        {
                            Accounts.Add(new Accounts
                            {
                                ConsumerNumber = json[i]["AccountNumber"].ToString(),
                                CustName = json[i]["CUSTNAME"].ToString(),
                                CustAddress = json[i]["CUSTADDR"].ToString(),
                            });
                        }
                        lstvwAddedAccounts.ItemsSource = Accounts;
                    }
                    else
                    {
                        // Binding the empty list clears any rows left from an earlier load.
                        lstvwAddedAccounts.ItemsSource = Accounts;
                    }
                }
                else
                {
                    await this.DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }
                this.stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                return;
            }
        }

        /// <summary>
        /// Loads the "LN" list into lstvwNonAddedAccounts the same way as the added loader. Unlike
        /// that loader, a null or empty response raises no alert: it leaves the rows and count
        /// label unchanged and only hides the busy panel.
        /// </summary>
        protected async void fillListViewNonAddedAccount()
        {
            if (util.CheckInternetConnection())
            {
                this.stk1.IsVisible = true;
                act1.IsRunning = true;

                List<Accounts> Accounts = new List<Accounts>();

                var vstrData = await App.TodoManager.GetUserDetailsAsync("LN", lblUserID.Text, "", lblUserMobileNo.Text, "", "0");
                if (vstrData != null && vstrData != "")
                {
                    JArray json = JArray.Parse(Convert.ToString(vstrData));
                    lblNonAddedAccountCount.Text = "Non-Added Count : " + json.Count.ToString();
                    if (json.Count > 0)
                    {
                        for (int i = 0; i < json.Count; i++)
                        {
                            Accounts.Add(new Accounts
                            {
                                ConsumerNumber = json[i]["AccountNumber"].ToString(),
                                CustName = json[i]["CUSTNAME"].ToString(),
                                CustAddress = json[i]["CUSTADDR"].ToString(),
                            });
                        }
                        lstvwNonAddedAccounts.ItemsSource = Accounts;
                    }
                    else
                    {
                        lstvwNonAddedAccounts.ItemsSource = Accounts;
                    }
                }
                this.stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                return;
            }
        }

        /// <summary>
        /// Requests both lists again only to count them, then shows one information alert chosen by
        /// the total. The busy panel stays up until that alert is dismissed, because the alert is
        /// awaited before the panel is hidden.
        /// </summary>
        protected async void setTotalAccountCount()
        {
            if (util.CheckInternetConnection())
            {
                this.stk1.IsVisible = true;
                act1.IsRunning = true;

                var vstrData = await App.TodoManager.GetUserDetailsAsync("UA", lblUserID.Text, "", lblUserMobileNo.Text, "", "0");
                if (vstrData != null && vstrData != "")
                {
                    JArray json = JArray.Parse(Convert.ToString(vstrData));
                    AddedCnt = json.Count;
                }

                vstrData = await App.TodoManager.GetUserDetailsAsync("LN", lblUserID.Text, "", lblUserMobileNo.Text, "", "0");
                if (vstrData != null && vstrData != "")
                {
                    JArray json = JArray.Parse(Convert.ToString(vstrData));
                    NonAddedCnt = json.Count;
                }

                int TotalCount;
                // For example, 3 added plus 2 non-added gives 5, so the first message below is
                // chosen. With 0 plus 0, the message saying that no numbers are mapped is shown
                // instead.
                TotalCount = AddedCnt + NonAddedCnt;
                lblTotalAccountCount.Text = "Added + Non Added Account Count : " + TotalCount.ToString();

                lblNoAccountMsg.Text = "";

                string strAlert = "";
                if (TotalCount > 0)
                {
                    strAlert = "If required Consumer Number is not found in the List, Kindly Register your Mobile Number with Consumer Number on https://www.utility-portal.example.";
                }
                else
                {
                    strAlert = "No Consumer Numbers are Mapped with your registered Mobile Number. Kindly Register your Mobile Number with Consumer Number on https://www.utility-portal.example.";
                }

                await this.DisplayAlert("Information", strAlert, "Ok");

                this.stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                return;
            }
        }

        /// <summary>
        /// Removes the tapped linked account after a Yes confirmation. The account number is sent
        /// as both of the last two arguments. On success both lists are reloaded, so the account
        /// moves to the non-added list.
        /// </summary>
        protected async void OnAddedAccountsSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null further down raises this event again with a null item.
            // This return keeps that second call from prompting again.
            if (e.SelectedItem == null)
            {
                return;
            }

            if (util.CheckInternetConnection())
            {
                this.stk1.IsVisible = true;
                act1.IsRunning = true;

                // Reads the selection from the ListView rather than from e.SelectedItem. Both
                // refer to the same item while this handler runs.
                string strAccountNumber = (lstvwAddedAccounts.SelectedItem as Accounts).ConsumerNumber;

                var answer = await this.DisplayAlert("Confirm", "Do you want to Remove Account: " + strAccountNumber + " ? ", "Yes", "No");
                // DisplayAlert with two buttons returns a bool. Its ToString gives "True" or
                // "False", so this test passes only when Yes is tapped.
                if (answer.ToString().ToUpper() == "TRUE")
                {
                    var vstrData = await App.TodoManager.ProcessAccountAsync("D", lblUserID.Text, strAccountNumber.Trim(), strAccountNumber.Trim());
                    if (vstrData != null)
                    {
                        JArray json = JArray.Parse(Convert.ToString(vstrData));
                        // Only the first element of the reply is read. A MessageFlag of "S" counts
                        // as success; any other value shows MessageDes as a failure.
                        string messageFlag = json[0]["MessageFlag"].ToString();
                        string messageDes = json[0]["MessageDes"].ToString();
                        string messageOutput = json[0]["MessageOutput"].ToString();

                        if (messageFlag == "S")
                        {
                            await this.DisplayAlert("Success", messageDes, "OK");
                            // These reloads are not awaited. They run while this handler clears
                            // the selection and hides the busy panel, so the panel can close
                            // before the new rows arrive.
                            fillListViewAddedAccount();
                            fillListViewNonAddedAccount();
                        }
                        else
                        {
                            await this.DisplayAlert("Failed", messageDes, "OK");
                        }
                    }
                    // Cleared after a failure too, so the row can be tapped again to retry.
                    lstvwAddedAccounts.SelectedItem = null;
                }
                else
                {
                    // Clearing the selection on No as well lets the same row be tapped again
                    // later.
                    lstvwAddedAccounts.SelectedItem = null;
                }
                this.stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                return;
            }
        }

        /// <summary>
        /// Links the tapped account after a Yes confirmation, following the same steps as removal
        /// but sending "A". On success the reload moves the account into the added list.
        /// </summary>
        protected async void OnNonAddedAccountsSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            if (util.CheckInternetConnection())
            {
                this.stk1.IsVisible = true;
                act1.IsRunning = true;

                // Reads the selection from this list's own ListView, so a tap here can only ever
                // send "A".
                string strAccountNumber = (lstvwNonAddedAccounts.SelectedItem as Accounts).ConsumerNumber;

                var answer = await this.DisplayAlert("Confirm", "Do you want to Add Account: " + strAccountNumber + " ? ", "Yes", "No");
                if (answer.ToString().ToUpper() == "TRUE")
                {
                    var vstrData = await App.TodoManager.ProcessAccountAsync("A", lblUserID.Text, strAccountNumber.Trim(), strAccountNumber.Trim());
                    if (vstrData != null)
                    {
                        JArray json = JArray.Parse(Convert.ToString(vstrData));
                        string messageFlag = json[0]["MessageFlag"].ToString();
                        string messageDes = json[0]["MessageDes"].ToString();
                        string messageOutput = json[0]["MessageOutput"].ToString();

                        if (messageFlag == "S")
                        {
                            await this.DisplayAlert("Success", messageDes, "OK");
                            fillListViewAddedAccount();
                            fillListViewNonAddedAccount();
                        }
                        else
                        {
                            await this.DisplayAlert("Failed", messageDes, "OK");
                        }
                    }
                    lstvwNonAddedAccounts.SelectedItem = null;
                }
                else
                {
                    lstvwNonAddedAccounts.SelectedItem = null;
                }
                this.stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                return;
            }
        }

        protected async void OnRemoveAllClicked(object sender, EventArgs e)
        {
            // Unlike the row handlers, this asks for confirmation before checking the connection.
            // A No answer does nothing more.
            var answer = await this.DisplayAlert("Confirm", "Do you want to Remove All Accounts ? ", "Yes", "No");
            if (answer.ToString().ToUpper() == "TRUE")
            {
                if (util.CheckInternetConnection())
                {
                    this.stk1.IsVisible = true;
                    act1.IsRunning = true;

                    int cnt = 0;

                    var data = new List<Accounts>();
                    // This works on the list object currently bound, or on the empty list when none
                    // is bound yet. The reloads below assign a new list rather than changing this
                    // one, so the loop is not disturbed by them.
                    data = lstvwAddedAccounts.ItemsSource as List<Accounts> ?? data;
                    foreach (var record in data)
                    {
                        string acc = record.ConsumerNumber;
                        var vstrData = await App.TodoManager.ProcessAccountAsync("D", lblUserID.Text, acc.Trim(), acc.Trim());
                        if (vstrData != null)
                        {
                            JArray json = JArray.Parse(Convert.ToString(vstrData));
                            string messageFlag = json[0]["MessageFlag"].ToString();
                            string messageDes = json[0]["MessageDes"].ToString();
                            string messageOutput = json[0]["MessageOutput"].ToString();

                            if (messageFlag == "S")
                            {
                                cnt = cnt + 1;
                            }
                        }
                    }
                    // Reloading only after the loop means the lists reflect every request that was
                    // sent.
                    fillListViewAddedAccount();
                    fillListViewNonAddedAccount();

                    // For example, with four bound accounts of which three replies carry "S", the
                    // alert reads "3 Accounts Removed Successfully." If no reply succeeds, no
                    // alert is shown at all.
                    if (cnt > 0)
                    {
                        await this.DisplayAlert("Success", cnt + " Accounts Removed Successfully.", "OK");
                    }

                    this.stk1.IsVisible = false;
                    act1.IsRunning = false;
                }
                else
                {
                    await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                    return;
                }
            }
        }

        /// <summary>
        /// Links every account currently bound to the non-added list, one awaited request each, and
        /// counts replies flagged "S" exactly as remove-all does.
        /// </summary>
        protected async void OnAddAllClicked(object sender, EventArgs e)
        {
            var answer = await this.DisplayAlert("Confirm", "Do you want to Add All Accounts ? ", "Yes", "No");
            if (answer.ToString().ToUpper() == "TRUE")
            {
                if (util.CheckInternetConnection())
                {
                    this.stk1.IsVisible = true;
                    act1.IsRunning = true;

                    int cnt = 0;

                    var data = new List<Accounts>();
                    // Falls back to the empty list when nothing is bound yet, so the loop sends no
                    // requests.
                    data = lstvwNonAddedAccounts.ItemsSource as List<Accounts> ?? data;
                    foreach (var record in data)
                    {
                        string acc = record.ConsumerNumber;
                        var vstrData = await App.TodoManager.ProcessAccountAsync("A", lblUserID.Text, acc.Trim(), acc.Trim());
                        if (vstrData != null)
                        {
                            JArray json = JArray.Parse(Convert.ToString(vstrData));
                            string messageFlag = json[0]["MessageFlag"].ToString();
                            string messageDes = json[0]["MessageDes"].ToString();
                            string messageOutput = json[0]["MessageOutput"].ToString();

                            if (messageFlag == "S")
                            {
                                cnt = cnt + 1;
                            }
                        }
                    }
                    fillListViewAddedAccount();
                    fillListViewNonAddedAccount();

                    if (cnt > 0)
                    {
                        // Only successful replies are counted. Two of five succeeding shows "2
                        // Accounts Added Successfully.", and the others are dropped without a
                        // message.
                        await this.DisplayAlert("Success", cnt + " Accounts Added Successfully.", "OK");
                    }

                    this.stk1.IsVisible = false;
                    act1.IsRunning = false;
                }
                else
                {
                    await this.DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                    return;
                }
            }
        }

        /// <summary>
        /// Shows only the added list and disables its own button, so the active tab cannot be
        /// selected again while the other button stays enabled.
        /// </summary>
        protected void OnAddedAccount(object sender, EventArgs e)
        {
            this.gvAddedAccount.IsVisible = true;
            this.gvNonAddedAccount.IsVisible = false;
            this.btnAddedAccount.IsEnabled = false;
            this.btnNonAddedAccount.IsEnabled = true;
        }

        /// <summary>
        /// The mirror of OnAddedAccount: shows only the non-added list and disables its button.
        /// </summary>
        protected void OnNonAddedAccount(object sender, EventArgs e)
        {
            this.gvAddedAccount.IsVisible = false;
            this.gvNonAddedAccount.IsVisible = true;
            this.btnAddedAccount.IsEnabled = true;
            this.btnNonAddedAccount.IsEnabled = false;
        }

        private void onBack(object sender, EventArgs e)
        {
            // Landing opened this page, so popping it returns there.
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Returning true tells Xamarin.Forms the back press has been handled, so its default
        /// navigation does not also run. The page closes through onBack instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }
    }
}
