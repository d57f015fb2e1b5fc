/*
 * The sign-in page. The constructor checks the stored Version and Platform against the server,
 * shows the version in the footer, and starts a five-second timer that cycles the slideshow image.
 * OnLogin validates the fields and sends the credentials to the server. On a success flag it
 * stores the user's name, mobile number and email in the app-wide Properties, then opens Landing
 * or ChangePassword depending on the returned output. The other handlers open registration,
 * password recovery or guest pages modally.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BillApp.Data;
using Newtonsoft.Json.Linq;

namespace BillApp.Views
{
    public partial class Login : ContentPage
    {
        Util util = new Util();
        /// <summary>
        /// Starts at 1, so the first advance shows sl2. The cycle then runs sl2, sl3, sl4, sl1 and
        /// repeats.
        /// </summary>
        int tapCount = 1;

        public Login()
        {
            InitializeComponent();

            if (Application.Current.Properties.ContainsKey("Version") && Application.Current.Properties.ContainsKey("Platform"))
            {                
                string appVersion = Application.Current.Properties["Version"] as string;
                string platform = Application.Current.Properties["Platform"] as string;
                // Not awaited, so any version alert appears after the page is already shown.
                GetVersion(appVersion, platform);
                VersionFooter.Text = "version " + appVersion.ToString().Trim();
            }
            else
            {
                // Not awaited. The footer keeps whatever text the XAML gave it.
                DisplayAlert("Failed", "Session TimeOut", "OK");
            }
            // The callback returns true on each tick and nothing here returns false, so the timer
            // keeps firing every 5 seconds for as long as the app runs, even after navigating
            // away.
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                OnTapGestureRecognizerTapped(imgGesture, null);
                return true;
            });
            if (Application.Current.Properties.ContainsKey("paylinkUrl"))
            {
                Application.Current.Properties.Remove("paylinkUrl");
            }
        }

        private void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            tapCount++;
           
            // The cast needs an Image sender, which the timer provides by passing imgGesture.
            Image image = (Image)sender;

            // The order matters, because 4 is also divisible by 2. At 4 the image becomes sl4 and
            // the count resets to 0, so the next advance makes 1 and shows sl1.
            if (tapCount % 4 == 0)
            {
                image.Source = "sl4.jpg";
                tapCount = 0;
            }
            else if (tapCount % 3 == 0)
                image.Source = "sl3.jpg";
            else if (tapCount % 2 == 0)
                image.Source = "sl2.jpg";
            else
                image.Source = "sl1.jpg";
        }

        protected async void OnLogin(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
            {
                // The busy indicator shows from here and is hidden again at the end of the
                // connected branch, whichever alert path runs.
                stk1.IsVisible = true;
                act1.IsRunning = true;

                // The three user keys are removed before the attempt. This leaves nothing from a
                // previous user after a failed login and lets the Add calls below succeed without
                // a duplicate-key exception.
                if (Application.Current.Properties.ContainsKey("userName"))
                    Application.Current.Properties.Remove("userName");

                if (Application.Current.Properties.ContainsKey("userMobileNo"))
                    Application.Current.Properties.Remove("userMobileNo");

                if (Application.Current.Properties.ContainsKey("userEmailID"))
                    Application.Current.Properties.Remove("userEmailID");


                if (txtUsername.Text == null || txtUsername.Text == "")
                {
                    await DisplayAlert("Error", "Username Required.", "OK");
                }
                else if (txtPassword.Text == null || txtPassword.Text == "")
                {
                    await DisplayAlert("Error", "Password Required.", "OK");
                }
                else
                {
                    // The reply is JSON array text. Its first row carries the flag, the message
                    // and three outputs.
                    string strLogin = await App.TodoManager.ProcessAsync("L", txtUsername.Text, txtPassword.Text, "", "", "");

                    // "[]" is excluded, as in GetVersion, so that indexing row 0 does not throw.
                    if ((strLogin != null) && (strLogin != "") && (strLogin != "[]"))
                    {
                        JArray jResult = JArray.Parse(Convert.ToString(strLogin));
                        string messageFlag = jResult[0]["MessageFlag"].ToString();
                        string messageDes = jResult[0]["MessageDes"].ToString();
                        string output = jResult[0]["MessageOutput"].ToString();

                        string output2 = jResult[0]["MessageOutput2"].ToString();
                        string output3 = jResult[0]["MessageOutput3"].ToString();

                        // On S, the name, mobile number and email are stored before navigating.
                        // Both follow-up pages can therefore find them.
                        if (messageFlag == "S")
                        {
                            await DisplayAlert("Success", messageDes, "OK");

                            Application.Current.Properties.Add("userName", txtUsername.Text);
                            Application.Current.Properties.Add("userMobileNo", output2.ToString().Trim());
                            Application.Current.Properties.Add("userEmailID", output3.ToString().Trim());
                            // An output of 0 opens Landing and 1 opens ChangePassword. Any other
                            // value stores the details but navigates nowhere.
                            if (output == "0")
                            {
                                await this.Navigation.PushModalAsync(new Landing());
                            }
                            else if (output == "1")
                            {
                                // Marks that the password change comes from sign-in, using the
                                // same overwrite-or-add pattern as Landing.
                                if (Application.Current.Properties.ContainsKey("changePassword"))
                                    Application.Current.Properties["changePassword"] = "fromLogin";
                                else
                                    Application.Current.Properties.Add("changePassword", "fromLogin");

                                await this.Navigation.PushModalAsync(new ChangePassword());
                            }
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
                // Reached only after any awaited alert has been dismissed.
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }

        /// <summary>
        /// Stays silent on an S flag or on a null, empty or "[]" reply. Only a non-S flag shows the
        /// server's message.
        /// </summary>
        private async void GetVersion(string version, string plt)
        {
            if (util.CheckInternetConnection())
            {                
                string data = await App.TodoManager.GetAppVersionAsync(version, plt);
                if (data != null && data != "" && data != "[]")
                {
                    JArray jResult = JArray.Parse(Convert.ToString(data));
                    string messageFlag = jResult[0]["MessageFlag"].ToString();
                    string messageDes = jResult[0]["MessageDes"].ToString();
                    string messageOutput = jResult[0]["MessageOutput"].ToString();

                    if (messageFlag != "S")
                    {
                        await DisplayAlert("INFO", messageDes, "OK");
                    }
               }

              }
            else
            {
                // Unlike Landing's message fetch, there is no retry after this alert.
                await DisplayAlert("Info", "Please Check Internet Connection.", "OK");

            }
          }
        private void OntxtUsernameTextChanged(object sender, EventArgs e)
        {
            // The text is run through util.ValidateOnlyAlphNum with 15 and an empty string, and
            // the result replaces what was typed.
            txtUsername.Text = util.ValidateOnlyAlphNum(txtUsername.Text, 15, "");                    
        }

        protected void OnNewUserRegister(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Register());
        }

        protected   void OnForgetPassword(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new ForgetPassword());
        }

        protected  void onGuestLogin(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new GuestLanding());
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the back press to the platform's default handling.
            return false;
        }
        }
}
