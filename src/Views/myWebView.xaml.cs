/*
 * Shows the page stored under webViewLink in a WebView that replaces the XAML content. No
 * connection check is made first. Both the hardware back button and onBack pop this page off the
 * modal stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BillApp.Views
{
    public partial class myWebView : ContentPage
    {
        public myWebView()
        {
            InitializeComponent();
            LoadWebView();
        }

        protected void LoadWebView()
        {
            // If the key is missing, the XAML content stays as built.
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
                Content = wv;
            }
        }
        private void onBack(object sender, EventArgs e)
        {
            // Not awaited, and it pops whichever modal page is on top.
            Navigation.PopModalAsync();
        }
        /// <summary>
        /// Back pops this page, returning to the links page that opened it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }
    }
}
