using BillApp.Data;

using Newtonsoft.Json.Linq;

using System;

using Xamarin.Forms;

namespace BillApp.Views
{
    public partial class GuestLanding : ContentPage {
        Util util = new Util();
        public GuestLanding()
        {
            InitializeComponent();
            lblMsg.Text = "WELCOME : " + "GUEST";
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // the label is 12 points on iOS and the platform's Small label size elsewhere.
            lblECS.FontSize = Device.OnPlatform(12, Device.GetNamedSize(NamedSize.Small, typeof(Label)), Device.GetNamedSize(NamedSize.Small, typeof(Label)));
            // Not awaited: the marquee loop runs while the page is shown.
            FetchECSMsg();

            // Each time a guest landing page is built, any paylinkUrl left in the application
            // properties is removed.
            if (Application.Current.Properties.ContainsKey("paylinkUrl")) {
                Application.Current.Properties.Remove("paylinkUrl");
            }
        }

        /// <summary>
        /// Marquee: blank the text, move the label off to the right in 300 ms, then scroll the
        /// message left over 9000 ms. Width is re-read each pass because it is 0 until layout has
        /// run. OnDisappearing ends the loop after its pass, and OnAppearing starts it again.
        /// </summary>
        bool ecsShown = true, ecsRunning;
        async void FetchECSMsg() {
            ecsRunning = true;
            while (ecsShown) {
                // With a 360-wide stack and a 200-wide label, width1 is 560, so the label jumps to
                // +280 and then glides to -280, relative to its laid-out position.
                double width1 = StkGuestLandingPage.Width + lblECS.Width;
                lblECS.Text = "";
                await lblECS.TranslateTo(width1 / 2, 0, 300, Easing.Linear);
                lblECS.Text = "Avail Benefits of ECS. To get started Register in App FIRST !!!";
                await lblECS.TranslateTo(-(width1 / 2), 0, 9000, Easing.Linear);
            }
            ecsRunning = false;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            ecsShown = true;
            // The constructor's call sets ecsRunning before its first await, so the first
            // OnAppearing finds it true and does not start a second loop. If the page reappears
            // during a pass, the running loop simply continues, because ecsShown is true again.
            if (!ecsRunning)
                FetchECSMsg();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            ecsShown = false;
        }

        void onQuickPay(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new QuickPay());
        }
        void onUsefulLinks(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new UsefulLinks());
        }
        void onAboutUs(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new AboutUs());
        }
        void onScaning(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Scanning());
        }

        async void ONewConnection(object sender, EventArgs e) {
            if (util.CheckInternetConnection()) {
                // The reply is parsed as a JSON array whose first object has a URL field. An empty
                // array leaves the guest on this page with no message.
                string dataSet = await App.TodoManager.GetUserDetailsAsync("RL", "", "", "NC", "", "0");

                if (dataSet != null && dataSet != "") {
                    JArray spiltdata = JArray.Parse(Convert.ToString(dataSet));
                    if (spiltdata.Count > 0) {
                        string url = spiltdata[0]["URL"].ToString();
                        // Add throws on a key that already exists, so an existing webViewLink is
                        // overwritten through the indexer instead.
                        if (Application.Current.Properties.ContainsKey("webViewLink")) {
                            Application.Current.Properties["webViewLink"] = url;
                        } else {
                            Application.Current.Properties.Add("webViewLink", url);
                        }
                        await Navigation.PushModalAsync(new NewConnection());
                    }
                } else {
                    await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }
            } else {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                // With no connection, the guest gets an alert and a fresh landing page is pushed
                // modally on top of this one.
                await Navigation.PushModalAsync(new GuestLanding());
            }
        }

        async void onCashCenter(object sender, EventArgs e) {
            if (util.CheckInternetConnection()) {
                string dataSet = await App.TodoManager.GetUserDetailsAsync("RL", "", "", "CC", "", "0");

                if (dataSet != null && dataSet != "") {
                    JArray spiltdata = JArray.Parse(Convert.ToString(dataSet));
                    if (spiltdata.Count > 0) {
                        string url = spiltdata[0]["URL"].ToString();
                        if (Application.Current.Properties.ContainsKey("webViewLink")) {
                            Application.Current.Properties["webViewLink"] = url;
                        }
                        else {
                            Application.Current.Properties.Add("webViewLink", url);
                        }
                        // Unlike ONewConnection, this opens the URL outside the app through
                        // Device.OpenUri instead of pushing a page.
                        Device.OpenUri(new Uri(url));
                    }
                }
                else {
                    await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }
            }
            else {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                await Navigation.PushModalAsync(new GuestLanding());
            }
        }

        void OnGuestComplaints(object sender, EventArgs e) {
            Navigation.PushModalAsync(new GuestRegisterComplaint()); 
        }

        void OnCustomerSupport(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new GuestCustomerSupport());
        }

        void onBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Login());
        }

        /// <summary>
        /// Returning true stops the platform's default back handling, and a new Login page is
        /// pushed modally instead.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            onBack(null, null);
            return true;
        }

    }
}
