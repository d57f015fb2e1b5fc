// Stand-in for the ZXing.Net.Mobile.Forms package (not served here). There is no camera: the page
// shows the custom overlay when one is given, an Entry for the barcode's text and a button that
// captures it, raising OnScanResult with a ZXing.Result (from the served ZXing.Net package) while
// IsScanning.
using System;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; } = true;

        bool torch;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            var barcode = new Entry { StyleId = "barcode", Placeholder = "Barcode text" };
            var capture = new Button { StyleId = "capture", Text = "Capture" };
            capture.Clicked += (sender, e) =>
            {
                if (IsScanning && !string.IsNullOrEmpty(barcode.Text))
                    OnScanResult?.Invoke(new Result(barcode.Text, null, null, BarcodeFormat.CODE_128));
            };
            var layout = new StackLayout();
            if (customOverlay != null)
                layout.Children.Add(customOverlay);
            layout.Children.Add(barcode);
            layout.Children.Add(capture);
            Content = layout;
        }

        public void ToggleTorch()
        {
            torch = !torch;
            Console.WriteLine("Torch " + (torch ? "on" : "off"));
        }
    }
}
