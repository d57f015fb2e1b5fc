using System;
using Xamarin.Forms;

namespace BillApp.Views
{
    public partial class Terms : ContentPage
    {
        public Terms()
        {
            InitializeComponent();
        }
        private void onBack(object sender, EventArgs e){
            Navigation.PushModalAsync(new AboutUs());
        }
        /// <summary>
        /// Consumes the hardware back press and opens AboutUs as a new modal page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null,null);
            return true;
        }
    }
}
