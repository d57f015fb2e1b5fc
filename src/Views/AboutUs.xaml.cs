/*
 * Shows the app version that App stored under the Version property, and opens the terms and
 * disclaimer pages as modal pages over this one.
 */
using System;
using Xamarin.Forms;
using BillApp.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BillApp.Views
{
    public partial class AboutUs : ContentPage
    {
        public AboutUs ()
        {
            InitializeComponent ();
            if (Application.Current.Properties.ContainsKey("Version"))
            {
                String Version = Application.Current.Properties["Version"] as String;
                // The stored value is trimmed before display, so " 1.2 " shows as "App Version :
                // 1.2".
                lblAppVersion.Text = "App Version : " + Version.ToString().Trim();
            }
            else
            {
                DisplayAlert ("Failed","Session TimeOut","OK");
            }
        }

        protected void onTerms(object sender,EventArgs e)
        {
            Navigation.PushModalAsync (new Terms());
        }
        protected void onDisclaimer(object sender,EventArgs e)
        {
            Navigation.PushModalAsync (new Disclaimer());
        }
        private void onBack(object sender,EventArgs e)
        {
            // GuestLanding opened this page, so popping it returns there.
            Navigation.PopModalAsync ();
        }
        protected override bool OnBackButtonPressed()
        {
            onBack (null, null);
            // Returning true marks the hardware back press as handled, so only the modal pop in
            // onBack runs.
            return true;
        }
    }
}
