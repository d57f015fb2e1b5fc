/*
 * Shows the payment link stored under the "paylinkUrl" app property. Once the user agrees, the
 * popup's content is replaced with a web view that loads that link.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BillApp.Views
{
    public partial class DisclaimerPopup : PopupPage
    {
        public DisclaimerPopup()
        {
            InitializeComponent();
            // The key is checked first because reading a missing key from the Properties
            // dictionary throws.
            if (Application.Current.Properties.ContainsKey("paylinkUrl"))
            {
                var url = Application.Current.Properties["paylinkUrl"] as string;
                lblLink.Text = url.ToString();
            }
        }

        protected async void OnAgree(object sender, EventArgs e)
        {
            // The label text is the only source of the URL here, so an empty or null label leaves
            // nothing to load and the user gets an alert instead.
            if (lblLink.Text != null && lblLink.Text != "")
            {
                var view = new WebView
                {
                    Source = lblLink.Text,
                    HeightRequest = 300d,
                    WidthRequest = 300d,
                    MinimumHeightRequest = 100d,
                    MinimumWidthRequest = 100d
                };
                Content = view;
            }
            else
            {
                await DisplayAlert("Error", "Not able to redirect to the Payment Gateway. Kindly try again after some time.", "Ok");
                return;
            }
        }
    }
}
