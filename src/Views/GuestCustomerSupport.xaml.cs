/*
 * Shows a guest the call-center number and dials it. The constructor starts
 * showCustomerSupportData, which fetches details with "WD" and "GUEST". If the first element has a
 * non-empty WardCallCenterNumber, it reveals btnCallCenterDial with that number as its text. The
 * dial handlers read the number from the button text and call through the Plugin.Messaging phone
 * dialer. Back navigation goes to GuestLanding.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Plugin.Messaging;

namespace BillApp.Views
{
    public partial class GuestCustomerSupport : ContentPage
    {
        Data.Util util = new Data.Util();
        public GuestCustomerSupport()
        {
            InitializeComponent();
            showCustomerSupportData();
        }

        /// <summary>
        /// Dials the trimmed text of btnSortCodeDial; on a device that cannot place calls nothing
        /// happens and no message is shown.
        /// </summary>
        public void onShortCodeDial(object sender, EventArgs e)
        {
            var phoneDialer = MessagingPlugin.PhoneDialer;
            string s = btnSortCodeDial.Text.Trim();
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall(s);
        }
        /// <summary>
        /// The button text is the number written by showCustomerSupportData.
        /// </summary>
        public void onCallCenterDial(object sender, EventArgs e)
        {
            var phoneDialer = MessagingPlugin.PhoneDialer;
            string s = btnCallCenterDial.Text.Trim();
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall(s);
        }

        static HashSet<string> ActNames = new HashSet<string>();
        /// <summary>
        /// Started from the constructor without awaiting; the busy indicator covers the fetch and
        /// is hidden after every reply branch.
        /// </summary>
        public async void showCustomerSupportData()
        {

            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                var s_Names = await App.TodoManager.GetUserDetailsAsync("WD", "GUEST", "", "", "", "0");
                if (s_Names != null && s_Names != "")
                {
                    JArray jObjArray = JArray.Parse(Convert.ToString(s_Names));
                    if (jObjArray.Count > 0)
                    {
                        // Only the first element is read. An empty number shows an alert and
                        // leaves the dial button as it was.
                        if (jObjArray[0]["WardCallCenterNumber"].ToString().Trim() == "")
                        {
                            await DisplayAlert("Error", "Call Center Number is Not available", "OK");
                        }
                        else
                        {
                            btnCallCenterDial.IsVisible = true;
                            btnCallCenterDial.Text = jObjArray[0]["WardCallCenterNumber"].ToString().Trim();
                        }
                    }
                    else
                    {
                        // An empty array is reported as "No Data Found" under a Success title, not
                        // as an error.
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

        void onBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new GuestLanding());
        }

        /// <summary>
        /// Returning true stops the default pop, so back always goes through onBack.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }

    }
}
