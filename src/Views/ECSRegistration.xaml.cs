/*
 * When the device is online, loads the link saved under the "webViewLink" app property into a
 * full-page web view. When offline, it alerts the user and opens the Landing page modally. The
 * hardware back button leads to the same Landing navigation.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BillApp.Views
{
    public partial class ECSRegistration : ContentPage
    {
        Data.Util util = new Data.Util();
        public ECSRegistration()
        {
            InitializeComponent();
            // Called without awaiting because it is async void. If the device is online but the
            // key is missing, the page keeps the content its XAML gave it.
            LoadWebView();
        }

        protected async void LoadWebView()
        {
            if (util.CheckInternetConnection())
            {
                if (Application.Current.Properties.ContainsKey("webViewLink"))
                {
                    var lnk = Application.Current.Properties["webViewLink"] as string;
                    var view = new WebView
                    {
                        Source = lnk,
                        HeightRequest = 300d,
                        WidthRequest = 300d,
                        MinimumHeightRequest = 100d,
                        MinimumWidthRequest = 100d
                    };
                    Content = view;
                }
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                await Navigation.PushModalAsync(new Landing());
            }
        }

        private void onBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Landing());
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the platform does not pop this page
        /// and the Landing push in onBack happens instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }
    }
}
