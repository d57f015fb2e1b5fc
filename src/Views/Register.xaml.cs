using System;
using System.Collections.Generic;
using Xamarin.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BillApp.Data;


namespace BillApp.Views
{
	public partial class Register : ContentPage
	{
        /// <summary>
        /// Shared by the connectivity checks in both submit handlers and by the username filter.
        /// </summary>
        private Util util = new Util();

        public Register()
		{
			InitializeComponent();
        }

        /// <summary>
        /// Also reached from onResendmPIN, so each run asks for a fresh mPIN and overwrites
        /// lblmPIN. Validation stops at the first empty field, in the order username, mobile
        /// number, email. The spinner is shown before validation and hidden at the end of every
        /// online path.
        /// </summary>
        protected async void onRegister(object sender, EventArgs e)
        {
            bool CheckInternet = util.CheckInternetConnection();

            if (CheckInternet == true)
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;

                if (txtUsername.Text == null || txtUsername.Text == "")
                {
                    await DisplayAlert("Error", "Username Required.", "OK");
                }
                else if (txtMobileNumber.Text == null || txtMobileNumber.Text == "")
                {
                    await DisplayAlert("Error", "Mobile Number Required.", "OK");
                }
                else if (txtEmailID.Text == null || txtEmailID.Text == "")
                {
                    await DisplayAlert("Error", "Email ID Required.", "OK");
                }
                else
                {
                    // The "AV" request sends an empty value in the mPIN position; the issued mPIN
                    // comes back in MessageOutput.
                    var responseString = await App.TodoManager.ProcessAsync("AV", txtUsername.Text, "", txtMobileNumber.Text, txtEmailID.Text, "");

                    if (responseString != null && responseString != "")
                    {
                        // The reply must be a JSON array. Only its first element's MessageFlag,
                        // MessageDes and MessageOutput are read, and "S" marks success.
                        JArray responseStr = JArray.Parse(System.Convert.ToString(responseString));

                        string messageFlag = responseStr[0]["MessageFlag"].ToString();
                        string messageDes = responseStr[0]["MessageDes"].ToString();
                        string messageOutput = responseStr[0]["MessageOutput"].ToString();

                        if (messageFlag == "S")
                        {
                            await DisplayAlert("Success", "You will shortly receive mPIN via SMS on your registered Mobile Number. Kindly enter the same mPIN below and click on GO button.", "OK");
                            // Stored trimmed because onGo compares it with the trimmed user entry.
                            lblmPIN.Text = messageOutput.ToString().Trim();

                            // An SMS failure only shows a timeout alert. The SMS reply is not
                            // inspected, and the mPIN controls below are unlocked either way.
                            try
                            {
                                var responseString2 = await App.TodoManager.SendSMSAsync("A", txtUsername.Text, messageOutput.ToString(), txtMobileNumber.Text);
                            }
                            catch (Exception)
                            {
                                await DisplayAlert("Failed", "Server Time Out Error.", "OK");

                                stk1.IsVisible = false;
                                act1.IsRunning = false;
                            }

                            // Register is disabled, so further requests go through Resend, which
                            // calls onRegister directly.
                            btnRegister.IsEnabled = false;
                            txtmPIN.IsEnabled = true;
                            btnGo.IsEnabled = true;
                            btnResendmPIN.IsEnabled = true;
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
                return;
            }
        }

        /// <summary>
        /// Repeats the Register field checks, then requires the typed mPIN to equal lblmPIN after
        /// trimming both, so " 1234 " matches "1234". The confirming "A" request sends the stored
        /// mPIN, not the typed text.
        /// </summary>
        protected async void onGo(object sender, EventArgs e)
        {
            bool CheckInternet = util.CheckInternetConnection();

            if (CheckInternet == true)
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;

                if (txtUsername.Text == null || txtUsername.Text == "")
                {
                    await DisplayAlert("Error", "Username Required.", "OK");
                }
                else if (txtMobileNumber.Text == null || txtMobileNumber.Text == "")
                {
                    await DisplayAlert("Error", "Mobile Number Required.", "OK");
                }
                else if (txtEmailID.Text == null || txtEmailID.Text == "")
                {
                    await DisplayAlert("Error", "Email ID Required.", "OK");
                }
                else if (txtmPIN.Text == null || txtmPIN.Text == "")
                {
                    await DisplayAlert("Error", "Kindly enter mPIN received on your registered Mobile Number.", "OK");
                }
                else if (lblmPIN.Text.Trim() == txtmPIN.Text.Trim())
                {
                    var responseString = await App.TodoManager.ProcessAsync("A", txtUsername.Text, lblmPIN.Text.Trim(), txtMobileNumber.Text, txtEmailID.Text, "");

                    if (responseString != null && responseString != "")
                    {
                        JArray responseStr = JArray.Parse(System.Convert.ToString(responseString));

                        string messageFlag = responseStr[0]["MessageFlag"].ToString();
                        string messageDes = responseStr[0]["MessageDes"].ToString();
                        string messageOutput = responseStr[0]["MessageOutput"].ToString();

                        if (messageFlag == "S")
                        {
                            await DisplayAlert("Success", messageDes, "OK");

                            // Dictionary Add throws on an existing key, so an earlier userName is
                            // overwritten instead of added again.
                            if (Application.Current.Properties.ContainsKey("userName"))
                            {
                                Application.Current.Properties["userName"] = txtUsername.Text.Trim();
                            }
                            else
                            {
                                Application.Current.Properties.Add("userName", txtUsername.Text.Trim());
                            }

                            // The same set-or-add pattern stores the "fromLogin" marker before
                            // ChangePassword is pushed.
                            if (Application.Current.Properties.ContainsKey("changePassword"))
                            {
                                Application.Current.Properties["changePassword"] = "fromLogin";
                            }
                            else
                            {
                                Application.Current.Properties.Add("changePassword", "fromLogin");
                            }

                            await Navigation.PushModalAsync(new ChangePassword());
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
                else
                {
                    await DisplayAlert("Error", "Invalid mPIN.", "OK");
                }

                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                return;
            }
        }

        protected void onResendmPIN(object sender, EventArgs e)
        {
            // onRegister never reads its arguments, so passing nulls is harmless. It runs even
            // though btnRegister is disabled.
            onRegister(null, null);
        }

        void onBack(object sender, EventArgs e)
        {
            // Not awaited; Login is pushed as a new modal page on top of this one.
            Navigation.PushModalAsync(new Login());
        }

        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);

            // Returning true tells Xamarin.Forms the back press is handled, so the default back
            // navigation does not run.
            return true;
        }

        void OntxtMobileNumberTextChanged(object sender, EventArgs e)
        {
            int maxLength = 10;

            Entry entry = sender as Entry;
            String val = entry.Text;   //get the current text

            // Only the final character is removed. Setting Text raises TextChanged again, so a
            // 12-character paste is trimmed twice, down to 10.
            if (val.Length > maxLength)
            {
                val = val.Remove(val.Length - 1);  //remove the newest char
                entry.Text = val; //set the new "current" text
            }
        }

        void OntxtmPINTextChanged(object sender, EventArgs e)
        {
            int maxLength = 4;

            Entry entry = sender as Entry;
            String val = entry.Text;   //get the current text

            // Same trimming as the mobile number, with a limit of 4: a 6-digit paste loses its
            // last two digits over two events.
            if (val.Length > maxLength)
            {
                val = val.Remove(val.Length - 1);  //remove the newest char
                entry.Text = val; //set the new "current" text
            }
        }

        void OntxtUsernameTextChanged(object sender, EventArgs e)
        {
            // Writing the result back raises this handler again with the returned text.
            txtUsername.Text = util.ValidateOnlyAlphNum(txtUsername.Text, 15,"");
        }
    }
}
