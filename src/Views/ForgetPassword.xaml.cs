using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Plugin.Messaging;

namespace BillApp.Views
{
    public partial class ForgetPassword : ContentPage
    {
        /// <summary>
        /// Used only for the connectivity check at the start of each server-calling handler.
        /// </summary>
        Data.Util util = new Data.Util();
        public ForgetPassword()
        {
            InitializeComponent();
 
        }

        /// <summary>
        /// First step. The busy indicator is shown before input validation, so it is up while a
        /// missing-field alert is on screen, and it is hidden again after whichever branch ran.
        /// </summary>
        protected async void onResetPassword(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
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
                else
                {
                    // Sends code "FV" with the username and mobile number, leaving the other slots
                    // empty; a null or empty reply is treated as a connection failure.
                    var bsm_list = await App.TodoManager.ProcessAsync("FV", txtUsername.Text, "", txtMobileNumber.Text, "", "");
                    if (bsm_list != null && bsm_list != "")
                    {
                        // Only the first array element is read; Flag "S" counts as success and any
                        // other flag shows MessageDes.
                        JArray jObjArray = JArray.Parse(Convert.ToString(bsm_list));
                        string Flag = jObjArray[0]["MessageFlag"].ToString();
                        string message = jObjArray[0]["MessageDes"].ToString();
                        string Output = jObjArray[0]["MessageOutput"].ToString();
                        if (Flag == "S")
                        {
                            await DisplayAlert("Success", "You will shortly receive mPIN via SMS on your registered Mobile Number. Kindly enter the same mPIN below and click on GO button.", "OK");
                            // MessageOutput is kept in this label because onGo compares the typed
                            // mPIN against it rather than asking the server.
                            lblmPIN.Text = Output.ToString().Trim();
                            // A failed SMS send is reported, but execution continues, so the mPIN
                            // step below is still unlocked.
                            try
                            {
                                var actstatus = await App.TodoManager.SendSMSAsync("FP", txtUsername.Text, Output.ToString(), txtMobileNumber.Text);
                            }
                            catch (Exception ex)
                            {
                                await DisplayAlert("Failed", "Server Time Out Error.", "OK");
                                stk1.IsVisible = false;
                                act1.IsRunning = false;
                            }
                            // Moves the page into the mPIN step; Resend reruns this whole method
                            // and refreshes lblmPIN.
                            btnResetmPIN.IsEnabled = false;
                            txtmPIN.IsEnabled = true;
                            btnGo.IsEnabled = true;
                            btnResendmPIN.IsEnabled = true;
                        }
                        else
                        {
                            await DisplayAlert("Failed", message, "OK");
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
        /// Second step. Checks run in order: username, mobile number, mPIN present, then mPIN equal
        /// to lblmPIN; the first failing check shows its alert. Both sides are trimmed, so with
        /// lblmPIN "1234" a typed " 1234 " passes.
        /// </summary>
        protected async void onGo(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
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
                else if (txtmPIN.Text == null || txtmPIN.Text == "")
                {
                    await DisplayAlert("Error", "Kindly enter mPIN received on your registered Mobile Number.", "OK");
                }
                else if (lblmPIN.Text.Trim() == txtmPIN.Text.Trim())
                {

                    // Sends code "FP" with the stored mPIN as the third argument.
                    var bsm_list = await App.TodoManager.ProcessAsync("FP", txtUsername.Text, lblmPIN.Text.Trim(), txtMobileNumber.Text, "", "");
                    if (bsm_list != null && bsm_list != "")
                    {
                        JArray jObjArray = JArray.Parse(Convert.ToString(bsm_list));
                        string Flag = jObjArray[0]["MessageFlag"].ToString();
                        string message = jObjArray[0]["MessageDes"].ToString();
                        string Output = jObjArray[0]["MessageOutput"].ToString();
                        if (Flag == "S")
                        {
                            await DisplayAlert("Success", message, "OK");
       
                            // Properties behaves as a dictionary whose Add throws on an existing
                            // key, so each value is overwritten when present and added otherwise.
                            if (Application.Current.Properties.ContainsKey("userName"))
                            {
                                Application.Current.Properties["userName"] = txtUsername.Text.Trim();
                            }
                            else
                            {
                                Application.Current.Properties.Add("userName", txtUsername.Text.Trim());
                            }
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
                            await DisplayAlert("Failed", message, "OK");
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
            }

        }

        /// <summary>
        /// Repeats step one with null arguments, which onResetPassword never reads; fields are
        /// validated again and lblmPIN gets the new value.
        /// </summary>
        protected void onResendmPIN(object sender, EventArgs e)
        {
            onResetPassword(null, null);
        }

        /// <summary>
        /// Pushes a new Login page modally rather than popping this one.
        /// </summary>
        void onBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Login());
        }
        /// <summary>
        /// Returning true marks the hardware back press as handled, so the default pop does not
        /// also run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }

        /// <summary>
        /// Caps the entry at 10 characters by dropping the last one and writing the text back,
        /// which raises TextChanged again; the second pass is within the limit. For example, an
        /// 11th digit turns "12345678901" back into "1234567890".
        /// </summary>
        void OntxtMobileNumberTextChanged(object sender, EventArgs e)
        {
            int maxNumberOfCharacters = 10;
            Entry editor = sender as Entry;
            string strText = editor.Text;
            if (strText.Length > maxNumberOfCharacters)
            {
                strText = strText.Remove(strText.Length - 1);
                editor.Text = strText;
            }
        }

        /// <summary>
        /// Uses the same trimming with a limit of 4 for the mPIN.
        /// </summary>
        void OntxtmPINTextChanged(object sender, EventArgs e)
        {
            int maxNumberOfCharacters = 4;
            Entry editor = sender as Entry;
            string strText = editor.Text;
            if (strText.Length > maxNumberOfCharacters)
            {
                strText = strText.Remove(strText.Length - 1);
                editor.Text = strText;
            }
        }
    }
}
