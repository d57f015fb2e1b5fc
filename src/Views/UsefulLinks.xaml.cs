using System;
using System.Collections.Generic;
using Xamarin.Forms;
using BillApp.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BillApp.Models;

namespace BillApp.Views
{
	public partial class UsefulLinks : ContentPage
	{
        Util util = new Util();
                
		public UsefulLinks ()
		{
			InitializeComponent ();            
            fillListViewUrls();
        }

        /// <summary>
        /// Runs as async void from the constructor, so the constructor returns at the first await
        /// and the indicator covers the wait.
        /// </summary>
        protected async void fillListViewUrls()
        {
            if(util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;

                // A null or empty reply counts as a connection failure; any other reply must parse
                // as a JSON array, or JArray.Parse throws.
                string responsestr = await App.TodoManager.GetUserDetailsAsync("UL", "", "", "", "", "0");

                if (responsestr !=null && responsestr != "")
                {                                        
                    JArray list = JArray.Parse(Convert.ToString(responsestr));

                    // An empty array leaves ItemsSource as it was and shows no alert.
                    if (list.Count > 0)
                    {
                        List<Urls> urls = new List<Urls>();

                        for (int i = 0; i < list.Count; i++)
                        {
                            // Each element needs URL and URLDESP properties; for example
                            // {"URL":"a","URLDESP":"b"} becomes Url "a" and UrlDesp "b".
                            urls.Add(new Urls
                            {
                                Url = list[i]["URL"].ToString(),
                                UrlDesp = list[i]["URLDESP"].ToString()
                            });
                        }
                        lstvwUrl.ItemsSource = urls;                        
                    }                    
                }
                else
                {
                    await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }
                // Reached after both the success and failure branches, once any alert is closed,
                // so the indicator is always hidden here.
                stk1.IsVisible = false;
                act1 .IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
                return;
            }
        }
        void onBack(object sender, EventArgs e)
        {
            this.Navigation.PopModalAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            // Returning true consumes the hardware back press so the app stays open, and this page
            // is popped back to the guest landing page instead.
            return true;
        }

        protected void onOpenLink(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
            {
                if (lstvwUrl.SelectedItem != null)
                {
                    string url = ((lstvwUrl.SelectedItem as Urls).Url).ToString().Trim();

                    // Properties is a dictionary, so Add alone would throw if an earlier selection
                    // already stored the key; the check overwrites it instead.
                    if (Application.Current.Properties.ContainsKey("webViewLink"))
                    {
                        Application.Current.Properties["webViewLink"] = url;
                    }
                    else
                    {
                        Application.Current.Properties.Add("webViewLink", url);
                    }
                    this.Navigation.PushModalAsync(new myWebView());
                }
                else
                {
                    DisplayAlert("Error", "No Link is Selected.", "OK");
                }
            }
            else
            {
                DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }

    }
}
