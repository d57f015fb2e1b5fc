using BillApp.Data;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BillApp.Views
{
    public partial class Disclaimer : ContentPage
    {


        public Disclaimer()
		{
			InitializeComponent ();
		}


        /// <summary>
        /// Back from the disclaimer returns to AboutUs, which opened it.
        /// </summary>
        void onBack(object sender, EventArgs e)
        {

         
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Returning true stops the default back navigation so that onBack decides the target.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Begin asynchronous call, but return immediately.

            onBack(null, null);
            // Return true because we're handling this ourselves.
            return true;
        }

    }
}
