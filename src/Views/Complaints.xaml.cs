/*
 * Lets a signed-in user file a complaint against one of their accounts. The constructor starts
 * fillList, which loads complaint types as "code-description" strings, and getAccountDetails,
 * which loads the user's account names and the number of the default account; neither is awaited,
 * so both run on after the constructor returns. Focus handlers on txtAccount and txtComplaintType
 * offer those sets as action sheets, and picking an account fetches lblAccountNumber again.
 * onSubmit checks the three inputs, sends the complaint with the numeric code taken out by sep,
 * sends an SMS when the server reports success, and resets the form through ClearAll.
 */
using BillApp.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace BillApp.Views
{
    public partial class Complaints : ContentPage
    {
       
         /// <summary>
         /// Only CheckInternetConnection is used from this helper, as the gate in front of every
         /// server request.
         /// </summary>
         Util util = new Data.Util();
        /// <summary>
        /// Account names for the current user, filled by getAccountDetails; as a set it drops
        /// repeated names, so two rows with the same name give one choice in the picker.
        /// </summary>
        private HashSet<string> ActNames = new HashSet<string>();
        /// <summary>
        /// Static, so it is shared by every Complaints page and keeps its entries when the page is
        /// opened again; being a HashSet, it does not grow with duplicates when fillList reloads
        /// the same types.
        /// </summary>
        private static HashSet<string> ComplaintType = new HashSet<string>();
        /// <summary>
        /// Both loaders are async void, so the constructor returns before either reply arrives and
        /// the pickers stay empty until they do.
        /// </summary>
        public Complaints()
		{
			InitializeComponent ();
            fillList();
            getAccountDetails();
		}

        public async void getAccountDetails()
        {

            // Offline, nothing is requested and only the alert is shown; stk1 and act1 are never
            // made visible.
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                String s;


                // Both session keys must be present; the user name is sent to the server and the
                // mobile number is later passed to ProcessComplaintAsync and SendSMSAsync.
                if (Application.Current.Properties.ContainsKey("userName") && Application.Current.Properties.ContainsKey("userMobileNo"))
                {
                    string uname = Application.Current.Properties["userName"] as string;
                    string uMobNo = Application.Current.Properties["userMobileNo"] as string;
                    lblUserID.Text = uname.ToString();
                    lblUserMobileNo.Text = uMobNo.ToString();
                    // The "UA" request returns a JSON array with one row per account; only each
                    // row's AccountName is read.
                    string responseData = await App.TodoManager.GetUserDetailsAsync("UA", lblUserID.Text, "", "", "", "0");


                    s = responseData;


                    // Null or empty text counts as a server failure; a nonempty reply must be a
                    // JSON array, or JArray.Parse throws.
                    if (s != null && s != "")
                    {
                        var jResults = JArray.Parse(Convert.ToString(s)); //Parse the result
                        if (jResults.Count > 0)
                        {



                            for (int cc = 0; cc < jResults.Count; cc++)
                            {
                                ActNames.Add(jResults[cc]["AccountName"].ToString());
                            }

                            // Shows the first loaded name as the default account and fetches its
                            // account number, as a pick does.
                            txtAccount.Text = ActNames.ElementAt(0).ToString();
                            // The same "BP" lookup that ontxtAccountFocused makes, keyed by the
                            // trimmed account name; only ACCNO of the first row is kept.
                            string accountData = await App.TodoManager.GetUserDetailsAsync("BP", lblUserID.Text, "", txtAccount.Text.ToString().Trim(), "", "0");
                            if (accountData != null && accountData != "")
                            {
                                var jAccount = JArray.Parse(Convert.ToString(accountData));
                                if (jAccount.Count > 0)
                                {
                                    lblAccountNumber.Text = jAccount[0]["ACCNO"].ToString();
                                }
                            }


                        }
                        else
                        {
                            // With no rows the set is replaced by an empty one, so the account
                            // picker offers only Cancel.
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

                // Reached after every branch of the connected case, so the busy indicator is
                // cleared once the requests and any alert are done.
                stk1.IsVisible = false;
                act1.IsRunning = false;


            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }



        }

        /// <summary>
        /// Runs when txtAccount gains focus. DisplayActionSheet yields "Cancel" for the cancel
        /// button and null when dismissed another way; both leave the current account and number
        /// unchanged.
        /// </summary>
        protected async void ontxtAccountFocused(object sender, EventArgs e)
        {
            var result = await DisplayActionSheet("Select Account", "Cancel", null, ActNames.ToArray());
            if (result != "Cancel" && result != null)
            {
                txtAccount.Text = result.ToString().Trim();
                // The earlier account's number goes, so it is never sent with this account.
                lblAccountNumber.Text = "";


                if (util.CheckInternetConnection())
                {
                    stk1.IsVisible = true;
                    act1.IsRunning = true;
                    String s;


                    string responseData = await App.TodoManager.GetUserDetailsAsync("BP", lblUserID.Text, "", txtAccount.Text.ToString().Trim(), "", "0");


                    s = responseData;


                    if (s != null && s != "")
                    {
                        var jResults = JArray.Parse(Convert.ToString(s)); //Parse the result
                        if (jResults.Count > 0)
                        {



                            // On an empty array the number stays blank after the "No Data Found"
                            // alert, and onSubmit would send it blank.
                            lblAccountNumber.Text = jResults[0]["ACCNO"].ToString();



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


        }
        void onBack(object sender, EventArgs e)
        {

            // Pushes Landing as a new modal page rather than popping this one.
            Navigation.PushModalAsync(new Landing());
        }

        /// <summary>
        /// Checks run in the order account, type, text and stop at the first that is missing; the
        /// placeholder texts written by ClearAll count as missing.
        /// </summary>
        protected async void onSubmit(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
            {
                // Shown before validation; the lines at the end of the connected branch hide it
                // again whichever branch runs.
                stk1.IsVisible = true;
                act1.IsRunning = true;
                String s;

                if (txtAccount.Text == null || txtAccount.Text.Trim() == "" || txtAccount.Text.Trim() == "Select Account")
                {
                    await DisplayAlert("Error", "Account Name Required.", "OK");
                }

                else if (txtComplaintType.Text == null || txtComplaintType.Text.Trim() == "" || txtComplaintType.Text.Trim() == "Select Complaint Type")
                {
                    await DisplayAlert("Error", "Complaint Type is Required.", "OK");
                }

                else if (txtComplaint.Text == null || txtComplaint.Text.Trim() == "")
                {
                    await DisplayAlert("Error", "Complaint is Required.", "OK");
                }

                else
                {

                    // sep turns the chosen "code-description" text into the code alone; account
                    // name, number and mobile number come from the fields filled on load or on a
                    // pick.
                    string responseData = await App.TodoManager.ProcessComplaintAsync(sep(txtComplaintType.Text), lblUserID.Text, txtAccount.Text.Trim(), lblAccountNumber.Text, lblUserMobileNo.Text, txtComplaint.Text);


                    s = responseData;


                    if (s != null && s != "")
                    {
                        var jResults = JArray.Parse(Convert.ToString(s)); //Parse the result

                        // The first row of the reply carries MessageFlag ("S" on success),
                        // MessageDes, shown in the alert, and MessageOutput, which is forwarded as
                        // the SMS text.
                        var messageFlag = jResults[0]["MessageFlag"].ToString();
                        var messageDes = jResults[0]["MessageDes"].ToString();
                        var messageOutput = jResults[0]["MessageOutput"].ToString();


                        if (messageFlag == "S")
                        {

                            // A failed SMS only raises its own alert; the form is still cleared
                            // and the success alert still follows, since the complaint was already
                            // accepted.
                            try
                            {
                                string responseDataSMS = await App.TodoManager.SendSMSAsync("PC", lblAccountNumber.Text, messageOutput.ToString(), lblUserMobileNo.Text);
                            }
                            catch (Exception exo)
                            {
                                await DisplayAlert("Failed", "Server Time Out Error.", "OK");
                                stk1.IsVisible = false;
                                act1.IsRunning = false;
                            }
                            
                            ClearAll();
                            await DisplayAlert("Success", messageDes, "OK");
                        }
                        else
                        {
                            await DisplayAlert("Failed", messageDes, "OK");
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
        /// <summary>
        /// Keeps the text before the first "-" as a number, e.g. "12-Water leak" gives 12 and
        /// returns "12"; a code of zero or less returns "". Entries from ComplaintType always
        /// contain "-", as fillList builds them; text with no "-" or a non-numeric prefix makes
        /// Substring or Convert.ToInt32 throw.
        /// </summary>
        protected String sep(String s)
        {


            int t = Convert.ToInt32(s.Substring(0, s.IndexOf("-")));
            if (t > 0)
            {
                return t.ToString().Trim();
            }

            return "";

        }

        protected async void fillList()
        {


            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                String s;


                // The "RD" request is not tied to a user, so every argument but the type code is
                // blank.
                string responseData = await App.TodoManager.GetUserDetailsAsync("RD", "", "", "", "", "0");


                s = responseData;


                if (s != null && s != "")
                {
                    var jResults = JArray.Parse(Convert.ToString(s)); //Parse the result
                    if (jResults.Count > 0)
                    {
                        for (int cc = 0; cc < jResults.Count; cc++)
                        {
                            // Joins code and description with "-", the format sep relies on to
                            // recover the code.
                            string ff = (jResults[cc]["ComplaintCd"]).ToString() + "-" + (jResults[cc]["ComplaintDesp"]).ToString();
                            ComplaintType.Add(ff);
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
        /// Writes back the placeholder texts that onSubmit rejects, so a cleared form cannot be
        /// sent again unchanged; lblAccountNumber keeps its value.
        /// </summary>
        protected void ClearAll()
        {
            txtAccount.Text = "Select Account";
            txtComplaintType.Text = "Select Complaint Type";
            txtComplaint.Text = "";
            txtAccount.Focus();
        }

        /// <summary>
        /// Runs when txtComplaintType gains focus; cancel or dismissal keeps the previous type.
        /// </summary>
        protected async void ontxtComplaintTypeFocused(object sender, EventArgs e)
        {
            var result = await DisplayActionSheet("Select Complaint Type", "Cancel", null, ComplaintType.ToArray());
            if (result != "Cancel" && result != null)
            {
                txtComplaintType.Text = result.ToString().Trim();
            }
            // Focus moves on to the complaint text whether or not a type was picked.
            txtComplaint.Focus();
        }

        /// <summary>
        /// Consumes the hardware back press and sends the user to Landing through onBack instead of
        /// the default pop.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Begin asynchronous call, but return immediately.

            onBack(null,null);
            // Return true because we're handling this ourselves.
            return true;
        }

    }
}
