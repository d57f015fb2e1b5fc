using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;

namespace BillApp.Views
{
    public partial class EditProfile : ContentPage
    {
        Data.Util util = new Data.Util();
        public EditProfile()
        {
            InitializeComponent();

            // If a property holds a non-string value, the as-cast yields null and ToString throws.
            // That exception is swallowed here, so the remaining fields keep their XAML values.
            try
            {
                if (Application.Current.Properties.ContainsKey("userName"))
                {
                    var myUserName = Application.Current.Properties["userName"] as string;
                    lblUsername.Text = myUserName.ToString();
                }

                if (Application.Current.Properties.ContainsKey("userMobileNo"))
                {
                    var mobNo = Application.Current.Properties["userMobileNo"] as string;
                    txtMobileNumber.Text = mobNo.ToString();
                }

                if (Application.Current.Properties.ContainsKey("userEmailID"))
                {
                    var mail = Application.Current.Properties["userEmailID"] as string;
                    txtEmailID.Text = mail.ToString();
                }
            }
            catch { }
        }

        private void onChangePassword(object sender, EventArgs e)
        {
            // Overwrites or adds depending on whether the key exists, since Add throws on a
            // duplicate key. ChangePassword can read this marker to know it was opened from this
            // page.
            if (Application.Current.Properties.ContainsKey("changePassword"))
            {
                Application.Current.Properties["changePassword"] = "fromEditProfile";
            }
            else
            {
                Application.Current.Properties.Add("changePassword", "fromEditProfile");
            }

            Navigation.PushModalAsync(new ChangePassword());
        }

        protected async void onSave(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
            {
                // The busy indicator stays visible across both requests and all their alerts.
                stk1.IsVisible = true;
                act1.IsRunning = true;
                // These flags record whether each update succeeded; either one being true triggers
                // the move to Login.
                bool mobile = false;
                bool email = false;

                if (txtMobileNumber.Text != null && txtMobileNumber.Text != "")
                {
                    txtMobileNumber.Text = txtMobileNumber.Text.Trim();
                    // Only the length is checked after trimming. For example, "12345 67890" is 11
                    // characters and is rejected without a request, while any 10 characters are
                    // sent.
                    if (txtMobileNumber.Text.Length == 10)
                    {
                        // The action code "UM" goes with the mobile number in the fourth argument;
                        // the email call below uses "UE" with the email in the fifth. The reply is
                        // read as a JSON array whose first element holds MessageFlag, where "S"
                        // means success.
                        var res = await App.TodoManager.ProcessAsync("UM", lblUsername.Text, "", txtMobileNumber.Text, "", "");
                        // A null or empty reply is treated as a connection problem.
                        if (res != null && res != "")
                        {
                            JArray jObject = JArray.Parse(System.Convert.ToString(res));
                            string messageFlag = jObject[0]["MessageFlag"].ToString();
                            string messageDes = jObject[0]["MessageDes"].ToString();
                            var messageOP = jObject[0]["MessageOutput"].ToString();
                            if (messageFlag == "S")
                            {
                                // Remove then Add acts as an overwrite. The local value is
                                // replaced only when the key already exists, so a number that was
                                // never stored is not saved here.
                                if (Application.Current.Properties.ContainsKey("userMobileNo"))
                                {
                                    Application.Current.Properties.Remove("userMobileNo");
                                    Application.Current.Properties.Add("userMobileNo", txtMobileNumber.Text);
                                }
                                await DisplayAlert("Success", messageDes, "OK");
                                mobile = true;
                            }
                            else
                            {
                                await DisplayAlert("Failed", messageDes, "OK");
                            }
                        }
                        else
                        {
                            await DisplayAlert("Error", "Please check internet connection", "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", "Invalid Mobile Number", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Invalid Mobile Number", "OK");
                }

                // An empty email is skipped without an alert, unlike an empty mobile number, and
                // the email gets no format check.
                if (txtEmailID.Text != null && txtEmailID.Text != "")
                {
                    txtEmailID.Text = txtEmailID.Text.Trim();

                    var res = await App.TodoManager.ProcessAsync("UE", lblUsername.Text, "", "", txtEmailID.Text, "");
                    if (res != null && res != "")
                    {
                        JArray jObject = JArray.Parse(System.Convert.ToString(res));
                        string messageFlag = jObject[0]["MessageFlag"].ToString();
                        string messageDes = jObject[0]["MessageDes"].ToString();
                        var messageOP = jObject[0]["MessageOutput"].ToString();
                        if (messageFlag == "S")
                        {
                            if (Application.Current.Properties.ContainsKey("userEmailID"))
                            {
                                Application.Current.Properties.Remove("userEmailID");
                                Application.Current.Properties.Add("userEmailID", txtEmailID.Text);
                            }
                            await DisplayAlert("Success", messageDes, "OK");
                            email = true;
                            
                        }
                        else
                        {
                            await DisplayAlert("Failed", messageDes, "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", "Please check internet connection", "OK");
                    }
                }

                // Any single success sends the user to Login; the indicator on this page is hidden
                // afterward either way.
                if (mobile == true || email == true)
                {
                    await Navigation.PushModalAsync(new Login());
                }
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }

        /// <summary>
        /// Caps the entry at 10 characters by dropping the last character when the text grows past
        /// that. For example, typing a 0 after "1234567890" restores "1234567890". Only one
        /// character is removed per change.
        /// </summary>
        void OntxtMobileNumberTextChanged(object sender, EventArgs e)
        {
            int maxLength = 10;
            var entry = sender as Entry;
            var val = entry.Text;

            if (val.Length > maxLength)
            {
                val = val.Remove(val.Length - 1);
                entry.Text = val;
            }
        }

        private void onBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new Landing());
        }

        /// <summary>
        /// Returning true stops the platform from popping this page; the Landing page is pushed
        /// modally instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }
    }
}
