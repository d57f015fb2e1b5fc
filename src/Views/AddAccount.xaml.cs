using System;
using System.Collections.Generic;
using Xamarin.Forms;
using BillApp.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BillApp.Views
{
    public partial class AddAccount : ContentPage
    {
        /// <summary>
        /// Supplies the connectivity check used before every service call and the filter applied to
        /// nick name input.
        /// </summary>
        private BillApp.Data.Util util = new BillApp.Data.Util();
        public AddAccount ()
        {
            InitializeComponent ();
            if (Application.Current.Properties.ContainsKey("userName"))
            {
                String UserID = Application.Current.Properties["userName"] as String;
                lblUserID.Text = UserID.ToString();
            }
            else
            {
                DisplayAlert ("Failed","Session TimeOut","OK");
            }
            // Runs after lblUserID is filled because the list request sends that text; the method
            // is async void, so the constructor returns before the list arrives.
            fillListViewAccount ();
        }
        private void onBack(object sender,EventArgs e)
        {
            // Goes back by pushing a fresh Landing page modally rather than popping this one; the
            // hardware back button is routed here too.
            Navigation.PushModalAsync (new Landing());
        }
        private async void onAddAccount(object sender, System.EventArgs e)
        {
            if (util.CheckInternetConnection ())
            {
                // The indicator is shown before validation and hidden again below on every path of
                // the connected branch, including the validation alerts.
                stk1.IsVisible = true;
                act1.IsRunning = true;
                if (txtNickName.Text == null || txtNickName.Text == "")
                {
                    await this.DisplayAlert ("Error", "Nick Name Required.", "OK");
                } 
                else if (txtAccountNumber.Text == null || txtAccountNumber.Text == "")
                {
                    await this.DisplayAlert ("Error", "Consumer Number Required.", "OK");
                } 
                else 
                {
                    // Process type "A" adds the account; nick name and number are sent trimmed, so
                    // "  Home " goes out as "Home".
                    String ReplyString = await App.TodoManager.ProcessAccountAsync ("A",
                    lblUserID.Text, 
                    txtNickName.Text.Trim(),
                    txtAccountNumber.Text.Trim());
                                    
                        string Reply = ReplyString;
                    if (Reply != null && Reply != "")
                        {
                            // Only the first element decides the outcome. A reply like
                            // [{"MessageFlag":"S","MessageDes":"Added"}] shows Success with
                            // "Added" and then reloads the list; any other flag shows Failed with
                            // the message.
                            var Response = JArray.Parse(Convert.ToString(Reply));
                            string MessageFlag = Response [0] ["MessageFlag"].ToString ();
                            string MessageDes = Response[0]["MessageDes"].ToString();
                            string MessageOutput = Response[0]["MessageOutput"].ToString();
                            if (MessageFlag=="S")
                            {
                                    await this.DisplayAlert ("Success", MessageDes, "OK");
                                    fillListViewAccount ();
                            }
                            else
                            {
                                    await this.DisplayAlert ("Failed", MessageDes, "OK");
                            }
                     }
                     else
                     {
                            await this.DisplayAlert ("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                     }
                }                    
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert ("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }
        protected async void fillListViewAccount()
        {
            if (util.CheckInternetConnection ())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                List<Accounts> Accounts = new List<Accounts>();                    
                // Process type "UA", with an empty month, name and number and IsDeleted "0", asks
                // for the user's accounts.
                String ReplyString = await App.TodoManager.GetUserDetailsAsync ("UA",
                    lblUserID.Text, 
                    "", 
                    "",
                    "",
                    "0");
                string Reply = ReplyString;
                if (Reply != null && Reply != "")
                {
                    var Response = JArray.Parse (Convert.ToString (Reply));
                    // Both branches assign the list, so an empty array clears the rows instead of
                    // leaving the previous ones.
                    if (Response.Count > 0)
                    {
                        for (int i = 0; i < Response.Count; i++)
                        {
                            // Each element's AccountName becomes a row's NickName and its
                            // AccountNumber the ConsumerNumber; a two-element reply gives two rows
                            // in reply order.
                            Accounts.Add (new Accounts { NickName = Response[i]["AccountName"].ToString(),ConsumerNumber = Response[i]["AccountNumber"].ToString()});
                        }
                        lstvwAccount.ItemsSource = Accounts;
                    }
                    else
                    {
                        lstvwAccount.ItemsSource = Accounts;
                    }
                }
                else
                {
                    await this.DisplayAlert ("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert ("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }
        protected void onlstvwAccount_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                // SelectedItem becomes null when the selection is cleared or the list is reloaded,
                // and then there is nothing to cancel or delete.
                btnCancel.IsEnabled = false;
                btnDelete.IsEnabled = false;
                return; //Needed for Lists on Windows Platform
            }
            btnCancel.IsEnabled = true;
            btnDelete.IsEnabled = true;
        }
        protected void onCancel(object sender,EventArgs e)
        {
            lstvwAccount.SelectedItem = -1;
            btnCancel.IsEnabled = false;
            btnDelete.IsEnabled = false;
        }
        protected async void onDelete(object sender,EventArgs e)
        {
            if (util.CheckInternetConnection ())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                // Both buttons are enabled only while an account is selected.
                String NickName = (lstvwAccount.SelectedItem as Accounts).NickName;
                String ConsumerNumber = (lstvwAccount.SelectedItem as Accounts).ConsumerNumber;

                // Process type "D" deletes the account identified by the selected row's nick name
                // and consumer number, both trimmed.
                String ReplyString = await App.TodoManager.ProcessAccountAsync ("D",
                        lblUserID.Text, 
                        NickName.Trim(),
                        ConsumerNumber.Trim());
                string Reply = ReplyString;
                if (Reply != null && Reply != "")
                {
                    var Response = JArray.Parse(Convert.ToString(Reply));
                    string MessageFlag = Response [0] ["MessageFlag"].ToString();
                    string MessageDes=Response [0] ["MessageDes"].ToString();
                    string MessageOutput=Response [0] ["MessageOutput"].ToString();
                    if (MessageFlag=="S")
                    {
                        // The reload is not awaited, so the success alert appears while the list
                        // is being fetched again.
                        fillListViewAccount();
                        await this.DisplayAlert ("Success", MessageDes, "OK");
                    }
                    else
                    {
                        await this.DisplayAlert ("Failed", MessageDes, "OK");
                    }
                }
                else
                {
                    await this.DisplayAlert ("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }  
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await this.DisplayAlert ("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }
        private void OntxtNickNameTextChanged(object sender, EventArgs e)
        {
            // Every text change replaces the entry's text with what util.ValidateOnlyAlphNum
            // returns for it, given 15 and an empty string as further arguments.
            txtNickName.Text = util.ValidateOnlyAlphNum (txtNickName.Text, 15, "");
        }
        protected override bool OnBackButtonPressed()
        {
            onBack (null, null);
            // Returning true stops the default back navigation, leaving onBack's push of Landing
            // as the only effect.
            return true;
        }
    }
}
