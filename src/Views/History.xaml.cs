/*
 * Menu page that opens bill history or payment history as modal pages.
 */
using System;
using Xamarin.Forms;

namespace BillApp.Views
{
    public partial class History : ContentPage
    {
        public History()
        {
            InitializeComponent();
        }

        protected void OnBillHistory(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new BillHistory());
        }

        protected void OnPaymentHistory(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new PaymentHistory());
        }

        void onBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Landing());
        }

        /// <summary>
        /// Returning true suppresses the default back action, and a new Landing page is pushed
        /// modally instead of returning to an earlier page.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            onBack(null, null);
            return true;
        }

    }
}
