/*
 * The main page after sign-in. Its button handlers each open another page modally. The constructor
 * fetches a greeting or notice from the server into lblMsg, sizes the banner label and starts its
 * scrolling loop. ECS registration asks the server for a link, stores it in the app-wide
 * Properties under webViewLink, then opens ECSRegistration. The banner loop, OnAppearing and
 * OnDisappearing coordinate through the ecsShown and ecsRunning fields, and both logout and the
 * hardware back button go through one confirmation prompt.
 */
using BillApp.Data;
using Newtonsoft.Json.Linq;
using Plugin.Messaging;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BillApp.Views
{
    public partial class Landing : ContentPage
    {
        /// <summary>
        /// Used before each server call to check for a connection.
        /// </summary>
        Util util = new Util();
        public Landing ()
		{
			InitializeComponent();
            // Not awaited, so construction finishes first and lblMsg is filled whenever the server
            // replies.
            FetchHolidayMsg();

            // iOS gets a fixed 12, and the other platforms get their own Micro named size for
            // labels.
            lblECS.FontSize = Device.OnPlatform<double>(
                iOS: 12,
                Android: Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                WinPhone: Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            );
            
            // Not awaited: this starts the animation loop, which runs while the page is shown.
            FetchECSMsg();

            // Clears any pay link left in the app-wide Properties each time this page is built.
            if (Application.Current.Properties.ContainsKey("paylinkUrl"))
            {
                Application.Current.Properties.Remove("paylinkUrl");
            }
        }

        private void onEditProfile(object sender, EventArgs e)
        {
            // Not awaited, and this page stays underneath. Each tap stacks one more modal page,
            // and the other handlers below work the same way.
            Navigation.PushModalAsync(new EditProfile());
        }

        private void onFeedBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new FeedBack());
        }

        private void onAddAccount(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new AddExistingAccount());
        }

        private void onBillPay(object sender, EventArgs e)
        {
                Navigation.PushModalAsync(new BillPayment());
        }

        private void onBillDetails(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new History());
        }

        private void onComplaint(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new RegisterComplaints());
        }

        private void onPayTest(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Websam());
        }

        private void onCustomerSupport(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new CustomerSupport());
        }

        private async void onRegisterForECS(object sender, EventArgs e)
        {          

            if (util.CheckInternetConnection())
            {
                // The reply is JSON array text, and only the URL field of its first row is used.
                string data = await App.TodoManager.GetUserDetailsAsync("RL", "", "", "EL", "", "0");
                if (data != null && data != "")
                {
                    JArray jResult = JArray.Parse(Convert.ToString(data));
                    // An empty array ends the handler silently, with no alert and no navigation.
                    if (jResult.Count > 0)
                    {
                        string url = jResult[0]["URL"].ToString();

                        // Dictionary Add throws on an existing key, so an existing entry is
                        // overwritten and a missing one is added.
                        if (Application.Current.Properties.ContainsKey("webViewLink"))
                            Application.Current.Properties["webViewLink"] = url;
                        else
                            Application.Current.Properties.Add("webViewLink", url);

                        // The link is stored before the push, under the same webViewLink key that
                        // NewConnection and myWebView read when they are built.
                        await Navigation.PushModalAsync(new ECSRegistration());
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                // After the alert, a fresh Landing is pushed modally over this one rather than
                // returning to it.
                await this.Navigation.PushModalAsync(new Landing());
            }
        }

        private async void onLogout(object sender, EventArgs e)
        {
            var answer = await this.DisplayAlert("Confirm", "Do you want to Logout?", "YES", "NO");
            if (answer)
            {
                // Only userName is dropped here. userMobileNo and userEmailID stay until OnLogin
                // removes them on the next sign-in attempt.
                Application.Current.Properties.Remove("userName");

                // Login is pushed modally on top rather than popping this page.
                await Navigation.PushModalAsync(new Login());
            }

        }

        /// <summary>
        /// Scrolls the banner text across the screen while the page is shown: it jumps right with
        /// the text blanked, then glides left over 9 seconds. The width is read again on each pass,
        /// so a layout change is picked up on the next cycle. OnDisappearing ends the loop after
        /// its pass, and OnAppearing starts it again.
        /// </summary>
        bool ecsShown = true, ecsRunning;
        private async void FetchECSMsg()
        {
            // Marks a loop as live, so OnAppearing does not start a second one beside it.
            ecsRunning = true;
            while (ecsShown)
            {
                // The label travels half of the combined width to each side. For example, a 360
                // stack and a 400 label give 760, so the label jumps to x=380 and then glides to
                // x=-380.
                double width = StkLandingPage.Width + lblECS.Width;
                // Blanking the text during the 300 ms jump keeps the return trip to the right out
                // of sight.
                lblECS.Text = "";
                await lblECS.TranslateTo(width / 2, 0, 300, Easing.Linear);
                lblECS.Text = "Avail Benefits of ECS. To get started click on Register For ECS !!!";
                await lblECS.TranslateTo(-(width / 2), 0, 9000, Easing.Linear);
            }
            // Cleared only after the last pass finishes, which can be up to about 9.3 seconds
            // after the page disappears.
            ecsRunning = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // If the page reappears before a running pass ends, the old loop sees true and
            // continues, and no new loop starts.
            ecsShown = true;
            if (!ecsRunning)
                FetchECSMsg();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This only stops the next pass. The animation already running completes first.
            ecsShown = false;
        }

        private async void FetchHolidayMsg()
        {
            if (util.CheckInternetConnection())
            {
                string data = await App.TodoManager.FetchHolidayMsgAsync("BillApp");
                if (data != null && data != "")
                {
                    JArray jResult = JArray.Parse(Convert.ToString(data));
                    // All three fields come from the first row, and only the flag and the output
                    // text are used.
                    string messageFlag = jResult[0]["MessageFlag"].ToString();
                    string messageDes = jResult[0]["MessageDes"].ToString();
                    string messageOutput = jResult[0]["MessageOutput"].ToString();

                    // A flag of S shows the server's text. Any other flag shows a welcome line
                    // with the stored userName instead.
                    if (messageFlag == "S")
                    {
                        lblMsg.Text = messageOutput.ToString();
                    }
                    else
                    {
                        lblMsg.Text = "WELCOME : " + Application.Current.Properties["userName"];
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }
            }
            else
            {
                await DisplayAlert("Info", "Please Check Internet Connection.", "OK");
                // Tries again on this page once the alert is closed.
                FetchHolidayMsg();
            }
        }
        /// <summary>
        /// Shows the logout prompt. Returning true cancels the default back navigation, so a
        /// confirmed logout is the only way out through back.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onLogout(null,null);
            return true;
        }
    }
}
