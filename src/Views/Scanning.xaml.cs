/*
 * Scans a bill barcode and passes its consumer number on to QuickPay. The constructor builds three
 * scan buttons in code and leaves only the default-overlay one visible. Each click creates a fresh
 * ZXingScannerPage, subscribes to its OnScanResult and shows it modally. On a result the handler
 * stops scanning, closes the scanner on the main thread and reads the consumer number and amount
 * from fixed positions. It then stores the number under "ScanResult" in
 * Application.Current.Properties before opening QuickPay.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;

namespace BillApp.Views
{
    public partial class Scanning : ContentPage
    {
        /// <summary>
        /// Shared by all three click handlers and replaced on every click; the closures read this
        /// field, so each one acts on the page built by the latest click.
        /// </summary>
        ZXingScannerPage scanPage;
        Button buttonScanDefaultOverlay,buttonScanCustomOverlay,buttonScanContinuously,buttonScanCustomPage; 
        Button buttonGenerateBarcode;
        string ScanResult = "";

        public Scanning()
        {
            InitializeComponent();
            // A key left over from an earlier scan is removed here because Properties.Add throws
            // on a key that already exists.
            if (((Application.Current).Properties).ContainsKey("ScanResult"))
            {
                ((Application.Current).Properties).Remove("ScanResult");
            }

            buttonScanDefaultOverlay = new Button
            {
                Text = "Scan with Default Overlay",
                AutomationId = "scanWithDefaultOverlay",
                Style = (Style) Application.Current.Resources["gridbuttonStyle"]
            };
            buttonScanDefaultOverlay.Clicked += async (sender, e) =>
            {
                scanPage = new ZXingScannerPage();
                scanPage.OnScanResult += (result) =>
                {
                    // Stops the scanner first, so a second decode cannot fire this handler again
                    // while the page is closing.
                    scanPage.IsScanning = false;

                    // Popping, alerting and pushing the next page are all done in one main-thread
                    // callback, in that order.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopModalAsync();
                        ScanResult = result.Text;
                        // Characters 7 to 15 are the consumer number, and characters 17 to 26
                        // are the amount. A shorter scan, or one without digits there, is not a
                        // bill and is left alone.
                        if(ScanResult.Length >= 27 && long.TryParse(ScanResult.Substring(17,10), out long amt)){
                            // For a scan whose characters 17 to 26 are "0000012345", amt is 12345,
                            // so the alert shows the amount without leading zeros. The consumer
                            // number stays the raw nine-character text, zeros included.
                            var s = ScanResult.Substring(7,9);
                            var res = "ConsumerNo : "+s+" ,BillAmt : "+amt+"";
                            DisplayAlert("BillResult", res, "OK");
                            // Only the consumer number is stored; the amount is shown but not
                            // passed on.
                            Application.Current.Properties.Add("ScanResult",(s).ToString());
                            Navigation.PushModalAsync(new QuickPay());
                        }
                    });
                };
                await Navigation.PushModalAsync(scanPage);
            };

            buttonScanCustomOverlay = new Button
            {
                Text = "Scan with Custom Overlay",
                AutomationId = "scanWithCustomOverlay",
                Style = (Style) Application.Current.Resources["gridbuttonStyle"]
            };
            buttonScanCustomOverlay.Clicked += async (sender, e) =>
            {
                StackLayout overlay = new StackLayout(); 
                overlay.HorizontalOptions = LayoutOptions.FillAndExpand;
                overlay.VerticalOptions = LayoutOptions.FillAndExpand;

                Button closeButton = new Button
                {
                    Text = "Toggle Torch"
                };
                // Toggles the torch of whichever page scanPage holds when tapped, which is the one
                // built just below.
                closeButton.Clicked += (o, args) =>
                {
                    scanPage.ToggleTorch();
                };
                overlay.Children.Add(closeButton);
                scanPage = new ZXingScannerPage(null, overlay);
                scanPage.OnScanResult += (result) =>
                {
                    scanPage.IsScanning = false;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopModalAsync();
                        ScanResult = result.Text;
                        // The same position checks as the default-overlay handler, so a scan that
                        // is too short or not numeric there is ignored.
                        if(ScanResult.Length >= 27 && long.TryParse(ScanResult.Substring(17,10), out long amt)){
                            var s = ScanResult.Substring(7,9);
                            var res = "ConsumerNo : "+s+" , BillAmt : "+amt+"";
                            DisplayAlert("BillResult", res, "OK");
                            Application.Current.Properties.Add("ScanResult",(s).ToString());
                            Navigation.PushModalAsync(new QuickPay());
                        }
                    });
                };
                await Navigation.PushModalAsync(scanPage);
            };

            buttonScanContinuously = new Button
            {
                Text = "Scan Continuously",
                AutomationId = "scanContinuously",
                Style = (Style) Application.Current.Resources["gridbuttonStyle"]
            };
            buttonScanContinuously.Clicked += async (sender, e) =>
            {
                scanPage = new ZXingScannerPage();
                // Unlike the other two handlers, this one neither stops scanning nor closes the
                // page, so every decode shows its own alert while the scanner keeps running.
                scanPage.OnScanResult += (result) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Scanned Barcode", result.Text, "OK");
                    });
                };
                await Navigation.PushModalAsync(scanPage);
            };

            stkAll.Children.Add(buttonScanDefaultOverlay);
            stkAll.Children.Add(buttonScanCustomOverlay);
            stkAll.Children.Add(buttonScanContinuously);
            // The other two buttons are built and added to the layout but stay hidden.
            buttonScanCustomOverlay.IsVisible = false;
            buttonScanContinuously.IsVisible = false;

        }
        protected async void OnLogin(object sender, EventArgs e)
        { 
        }
        private void onBack(object sender, EventArgs e){
            Navigation.PushModalAsync(new GuestLanding());
        }
        /// <summary>
        /// Consumes the hardware back press so that it always goes through onBack, which pushes
        /// GuestLanding rather than popping.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null,null);
            return true;
        }
    }
}
