/*
 * Shows the web page stored under webViewLink by replacing the XAML content with a WebView, after
 * first checking for a connection. With no connection, it alerts and pushes GuestLanding. Both the
 * back handler and the hardware back button push GuestLanding modally instead of popping this
 * page.
 */
using BillApp.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BillApp.Views
{
    public partial class NewConnection : ContentPage
    {
        Util util = new Util();
        public NewConnection()
        {
            InitializeComponent();
            LoadWebView();
        }

        protected async void LoadWebView()
        {
            if (util.CheckInternetConnection())
            {
                // If the key is missing, the XAML content stays, with no alert.
                if (Application.Current.Properties.ContainsKey("webViewLink"))
                {
                    string weblink = Application.Current.Properties["webViewLink"] as string;

                    var wv = new WebView
                    {
                        Source = weblink,
                        HeightRequest = 300,
                        WidthRequest = 300,
                        MinimumHeightRequest = 100,
                        MinimumWidthRequest = 100
                    };
                    // Replacing Content discards the XAML-defined layout for the rest of this
                    // page's life.
                    this.Content = wv;
                }
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                await this.Navigation.PushModalAsync(new GuestLanding());
            }
        }
        private void onBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new GuestLanding());
        }
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            // Returning true suppresses the default back, so GuestLanding is pushed instead.
            return true;
        }
    }
}
