/*
 * Builds its view in code: after InitializeComponent, a WebView pointed at one fixed URL, with
 * every query value written into the string, replaces the page Content. The view requests 300 by
 * 300, with a 100 minimum each way.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BillApp.Views
{
	public partial class Websam : ContentPage
	{
        public Websam()
        {
            InitializeComponent();
            string strpassStr = "http://payments.example/BillPayment/Pay.aspx?ProcessType=QP&UserID=USER&AccountName=Home&AccountNo=000000000&MobileNo=0000000000&BillAmount=1&PaymentType=Debit&VendorName=CCAvenue";
            var myView = new WebView{  Source= strpassStr, HeightRequest = 300, WidthRequest = 300, MinimumHeightRequest = 100 , MinimumWidthRequest = 100 };
            Content = myView;

        }

    }
}
