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
            Navigation.PopModalAsync();
        }
        /// <summary>
        /// Consumes the hardware back press and returns to AboutUs, which opened this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null,null);
            return true;
        }
    }
}
