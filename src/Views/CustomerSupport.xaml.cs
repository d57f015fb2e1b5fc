/*
 * Shows the support contacts for the ward of a signed-in user's account and opens the phone dialer
 * or mail app on them. The constructor reads the user name from the session and starts
 * getAccountDetails, which loads the account names, takes the first as the default and calls
 * showCustomerSupportData. That method fetches the account's ward row, fills the labels and shows
 * each contact button only when its value is usable; a later pick from the account sheet repeats
 * the fetch. The dial and e-mail handlers act on the text those buttons carry.
 */
using BillApp.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Messaging;

namespace BillApp.Views
{
    public partial class CustomerSupport : ContentPage
    {
        #region Initialize


        /// <summary>
        /// Used only for the connection check before each server request.
        /// </summary>
        Util util = new Data.Util();    
        /// <summary>
        /// Names from the "UA" reply; as a set, a repeated name appears once in the picker.
        /// </summary>
        private HashSet<string> ActNames = new HashSet<string>();
        public CustomerSupport()
		{
			InitializeComponent ();

            // Without a userName key only the alert is raised, without being awaited, and
            // getAccountDetails still runs with lblUserID as it stands.
            if (Application.Current.Properties.ContainsKey("userName"))
            {
                string uname = Application.Current.Properties["userName"] as string;
                lblUserID.Text = uname.ToString();
                
            }
            else
            {
                DisplayAlert("Failed", "Session TimeOut", "OK");
                
            }
            
            
            // async void, so the constructor returns at once and the labels fill in when the
            // replies arrive.
            getAccountDetails();
        }
        #endregion

        #region UI Navigation Methods
        public async void getAccountDetails()
        {

            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                String s;


                    // No session check here; the user name was copied into lblUserID by the
                    // constructor.
                    string responseData = await App.TodoManager.GetUserDetailsAsync("UA", lblUserID.Text, "", "", "", "0");


                    s = responseData;


                    // Null or empty text is treated as a connection failure; a nonempty reply must
                    // parse as a JSON array.
                    if (s != null && s != "")
                    {
                        var jResults = JArray.Parse(Convert.ToString(s)); //Parse the result
                        if (jResults.Count > 0)
                        {
                           


                            for (int cc = 0; cc < jResults.Count; cc++)
                            {
                                ActNames.Add(jResults[cc]["AccountName"].ToString());
                            }

                            txtAccount.Text = ActNames.ElementAt(0).ToString();
                            // Loads the ward data for the default account straight away, so the
                            // page is filled without a pick; the call is not awaited.
                            showCustomerSupportData();


                        }
                        else
                        {
                             // Leaves the set empty, which makes ontxtAccountFocused show its "No
                             // Accounts Added" notice.
                             ActNames = new HashSet<string>();
                           
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");

                    }
                


                // Hidden once the "UA" reply is handled; showCustomerSupportData, started above
                // and not awaited, shows and hides the indicator on its own.
                stk1.IsVisible = false;
                act1.IsRunning = false;


            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }



        }
        #endregion

        #region Button Events
        
        /// <summary>
        /// Dials the ward landline that showCustomerSupportData wrote into btnDial; the call is
        /// placed only if the device reports it can make calls, otherwise the tap does nothing.
        /// </summary>
        public void onDial(object sender, EventArgs e)
        {
            var phoneCallTask = MessagingPlugin.PhoneDialer;
            var dialnumber = btnDial.Text.Trim();

            if (phoneCallTask.CanMakePhoneCall)
                phoneCallTask.MakePhoneCall(dialnumber);
        }

        /// <summary>
        /// Same pattern for btnSortCodeDial, whose text showCustomerSupportData does not set.
        /// </summary>
        public void onShortCodeDial(object sender, EventArgs e)
        {
            var phoneCallTask = MessagingPlugin.PhoneDialer;
            var dialnumber = btnSortCodeDial.Text.Trim();

            if (phoneCallTask.CanMakePhoneCall)
                phoneCallTask.MakePhoneCall(dialnumber);
        }

        /// <summary>
        /// Dials the number taken from WardCallCenterNumber, with the same CanMakePhoneCall check.
        /// </summary>
        public void onCallCenterDial(object sender, EventArgs e)
        {
            var phoneCallTask = MessagingPlugin.PhoneDialer;
            var dialnumber = btnCallCenterDial.Text.Trim();

            if (phoneCallTask.CanMakePhoneCall)
                phoneCallTask.MakePhoneCall(dialnumber);
        }

        /// <summary>
        /// Opens a mail to the address held in btnEmail with a fixed subject and body; nothing
        /// happens when the device cannot send mail.
        /// </summary>
        public void onEmail(object sender, EventArgs e)
        {
            var emailTask = MessagingPlugin.EmailMessenger;
            var emailid = btnEmail.Text.Trim();
            var emailsubject = "Customer Support Test";
            var emailmessage = "Testing For Email";


            if (emailTask.CanSendEmail)
                emailTask.SendEmail(emailid, emailsubject, emailmessage);

        }
        #endregion

        #region Data Filling Methods
        /// <summary>
        /// Runs when txtAccount gains focus; with no accounts loaded it shows a notice instead of
        /// an empty sheet.
        /// </summary>
        protected async void ontxtAccountFocused(object sender, EventArgs e)
        {
            if (ActNames.Count > 0)
            {
                var result = await DisplayActionSheet("Select Account", "Cancel", null, ActNames.ToArray());
                // "Cancel" or a dismissal, which yields null, keeps the current account and its
                // displayed data.
                if (result != "Cancel" && result != null)
                {
                    txtAccount.Text = result.ToString().Trim();
                    showCustomerSupportData();

                }
            }
            
            else
            {
                await DisplayAlert("Information", "No Accounts Added. Kindly Add Accounts First.", "Ok");
             
            }
        
        }





        /// <summary>
        /// The "WD" request is keyed by the trimmed account name and returns the ward row; only the
        /// first row is read.
        /// </summary>
        public async void showCustomerSupportData()
        {

            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                String s;


                string responseData = await App.TodoManager.GetUserDetailsAsync("WD", lblUserID.Text, "", txtAccount.Text.ToString().Trim(), "", "0");


                s = responseData;


                if (s != null && s != "")
                {
                    var jResults = JArray.Parse(Convert.ToString(s)); //Parse the result
                    if (jResults.Count > 0)
                    {

                        
                        // Field names are read exactly as the reply spells them, including
                        // lowercase wardaddress; a missing field makes the indexer return null and
                        // the ToString call throw.
                        lblConsumerName.Text =  (jResults[0]["CUSTNAME"]).ToString().Trim();
                        lblAccountNumber.Text =  (jResults[0]["ACCNO"]).ToString();
                        lblCycle.Text =  (jResults[0]["CYCLE"]).ToString();
                        lblWard.Text =  (jResults[0]["WARD"]).ToString();
                        lblWARDNAME.Text =   (jResults[0]["WARDNAME"]).ToString();
                        lblwardaddress.Text =  (jResults[0]["wardaddress"]).ToString();
                        


                        // A blank number hides the dial button and raises an alert. The button is
                        // shown only when a number is present.
                        if ((jResults[0]["WardLandLineNumber"]).ToString().Trim() == "")
                        {
                            btnDial.IsVisible = false;
                            await DisplayAlert("Error", "Ward LandLine Number is Not available", "OK");
                            
                        }
                        else
                        {
                            btnDial.IsVisible = true;
                            btnDial.Text = (jResults[0]["WardLandLineNumber"]).ToString().Trim();
                        }
                        


                       // Checked separately from the landline, so each missing contact raises its
                       // own alert, one after another.
                       if ((jResults[0]["WardCallCenterNumber"]).ToString().Trim() == "")
                        {
                            btnCallCenterDial.IsVisible = false;
                            await DisplayAlert("Error", "Call Center Number is Not available", "OK");
                            
                        }
                        else
                        {
                            btnCallCenterDial.IsVisible = true;
                            btnCallCenterDial.Text = (jResults[0]["WardCallCenterNumber"]).ToString().Trim();
                        }
                   
                       // An empty value, or one without '@', hides the button and raises the alert.
                       if ((jResults[0]["WardEmailID"]).ToString().Trim() == "" || (!(jResults[0]["WardEmailID"]).ToString().Trim().Contains("@")))
                        {
                            btnEmail.IsVisible = false;
                            await DisplayAlert("Error", "Ward Email ID is Not available", "OK");
                            
                        }
                        else
                        {
                            btnEmail.IsVisible = true;
                            btnEmail.Text = (jResults[0]["WardEmailID"]).ToString().Trim();
                        }
                     

                        

                    }
                    else
                    {
                        // No row for the account clears the labels and hides the dial, call-centre
                        // and e-mail buttons.
                        lblConsumerName.Text = "";
                        lblAccountNumber.Text = "";
                        lblCycle.Text = "";
                        lblWard.Text = "";
                        lblWARDNAME.Text = "";
                        lblwardaddress.Text = "";
                        btnDial.IsVisible = false;
                        btnCallCenterDial.IsVisible = false;
                        btnEmail.IsVisible = false;
                        await DisplayAlert("Success", "No Data Found", "OK");

                    }
                }
                else
                {
                    await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");

                }

                // Runs for both a filled and an empty reply, after any alerts above have been
                // closed.
                stk1.IsVisible = false;
                act1.IsRunning = false;


            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }

        }
        #endregion


        /// <summary>
        /// Pushes Landing as a new modal page rather than popping this one.
        /// </summary>
        void onBack(object sender, EventArgs e)
        {

            Navigation.PushModalAsync(new Landing());
        }

        /// <summary>
        /// Consumes the hardware back press and routes it to Landing through onBack.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Begin asynchronous call, but return immediately.

            onBack(null, null);
            // Return true because we're handling this ourselves.
            return true;
        }

    }
}
