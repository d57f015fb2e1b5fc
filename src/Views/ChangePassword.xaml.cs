/*
 * Lets the user change their password and then sends them to the next page based on where this
 * page was opened from. The constructor copies "userName" and "changePassword" from the
 * application properties into labels. onSave validates the three fields, sends request "UP" and
 * shows the server's message, moving to Login on success. Back goes to Login, after clearing both
 * properties, when lblFrom reads "fromLogin", and to EditProfile otherwise.
 */
using System;
using System.Collections.Generic;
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
    public partial class ChangePassword : ContentPage
    {
        Util util = new Util();

        public ChangePassword()
        {
            InitializeComponent();
            if (Application.Current.Properties.ContainsKey("userName"))
            {
                var user = Application.Current.Properties["userName"] as string;
                lblUserID.Text = user.ToString();
            }
            else
            {
                // The alert is not awaited, so construction goes on and lblUserID stays empty.
                DisplayAlert("Failed", "Session TimeOut", "OK");
            }
            if (Application.Current.Properties.ContainsKey("changePassword"))
            {
                var from = Application.Current.Properties["changePassword"] as string;
                lblFrom.Text = from.ToString();
            }
            else
            {
                // With no "changePassword" key lblFrom stays empty, so back leads to EditProfile.
                DisplayAlert("Failed", "Session TimeOut", "OK");
            }
        }
        protected async void onSave(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                if (txtCurrentPassword.Text == null || txtCurrentPassword.Text == "")
                {
                    await DisplayAlert("Error", "Current Password Required.", "OK");
                }
                else if (txtNewPassword.Text == null || txtNewPassword.Text == "")
                {
                    await DisplayAlert("Error", "New Password Required.", "OK");
                }
                else if (txtNewPassword.Text != txtConfirmPassword.Text)
                {
                    await DisplayAlert("Error", "Confirm Password must be same as New Password.", "OK");
                }
                else
                {
                    // The new password goes in the third argument and the current password in the
                    // last.
                    var result = await App.TodoManager.ProcessAsync("UP", lblUserID.Text, txtNewPassword.Text, "", "", txtCurrentPassword.Text);
                    if (result != null && result != "")
                    {
                        JArray Rtemp = JArray.Parse(Convert.ToString(result));
                        // Only the first element of the response array is read.
                        var messageFlag = Rtemp[0]["MessageFlag"].ToString();
                        var messageDes = Rtemp[0]["MessageDes"].ToString();
                        var messageOutput = Rtemp[0]["MessageOutput"].ToString();
                        // Only a MessageFlag of "S" is titled "Success" and goes on to the login
                        // page.
                        await DisplayAlert(messageFlag == "S" ? "Success" : "Failed", messageDes, "OK");
                        if (messageFlag == "S")
                        {
                            await Navigation.PushModalAsync(new Login());
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                    }
                }
                // Hides the indicator after every branch, including validation failures and server
                // errors.
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }


        protected void onBack(object sender, EventArgs e)
        {
            // Coming from login, both session keys are removed before returning, so Login starts
            // without a user name.
            if (lblFrom.Text == "fromLogin") {
                Application.Current.Properties.Remove("userName");
                Application.Current.Properties.Remove("changePassword");
                Navigation.PushModalAsync(new Login());
            }
            else
                Navigation.PushModalAsync(new EditProfile());
        }
        /// <summary>
        /// Returning true stops the default back navigation; onBack chooses the target page
        /// instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }
    }
}
