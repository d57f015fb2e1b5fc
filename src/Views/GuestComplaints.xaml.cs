/*
 * Lets a guest file a complaint. On construction, fillList loads complaint types with code "SD"
 * into a static set that appears as an action sheet when the type field gains focus. onSubmit
 * validates the type, mobile number and text, then sends the numeric code that sep cuts from the
 * chosen type. On success it requests an SMS with the returned MessageOutput, clears the form and
 * shows the server message. Back navigation goes to GuestLanding.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Plugin.Messaging;


namespace BillApp.Views
{
    public partial class GuestComplaints : ContentPage
    {
        Data.Util util = new Data.Util();
        public GuestComplaints()
        {
            InitializeComponent();
            // fillList is async void and is not awaited, so the constructor returns before the
            // types arrive; the action sheet lists only what has loaded when it opens.
            fillList();
        }

        void onBack(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new GuestLanding());
        }

        protected async void onSubmit(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                // The placeholder "Select Complaint Type", which ClearAll writes back, counts as
                // no selection.
                if (txtComplaintType.Text == null || txtComplaintType.Text.Trim() == "" || txtComplaintType.Text.Trim() == "Select Complaint Type")
                {
                    await DisplayAlert("Error", "Complaint Type is Required.", "OK");
                }
                else if (txtMobileNumber.Text == null || txtMobileNumber.Text.Trim() == "")
                {
                    await DisplayAlert("Error", "Mobile Number is Required.", "OK");
                }
                else if (txtComplaint.Text == null || txtComplaint.Text.Trim() == "")
                {
                    await DisplayAlert("Error", "Complaint is Required.", "OK");
                }
                else
                {
                    // Only the type code, mobile number and complaint text are sent; the other
                    // slots are empty strings.
                    var bsm_list = await App.TodoManager.ProcessComplaintAsync(sep(txtComplaintType.Text), "","", "", txtMobileNumber.Text, txtComplaint.Text);
                    if (bsm_list != null && bsm_list != "")
                    {
                        JArray jObjArray = JArray.Parse(Convert.ToString(bsm_list));
                        string Flag = jObjArray[0]["MessageFlag"].ToString();
                        string message = jObjArray[0]["MessageDes"].ToString();
                        string Output = jObjArray[0]["MessageOutput"].ToString();
                        if (Flag == "S")
                        {
                            // The SMS uses code "PC" and user "GUEST". A failure shows an alert,
                            // but the form is still cleared and the success message still follows.
                            try
                            {
                                var actstatus = await App.TodoManager.SendSMSAsync("PC", "GUEST", Output.ToString(), txtMobileNumber.Text);
                            }
                            catch (Exception ex)
                            {
                                await DisplayAlert("Failed", "Server Time Out Error.", "OK");
                                stk1.IsVisible = false;
                                act1.IsRunning = false;
                            }
                            ClearAll();
                            await DisplayAlert("Success", message, "OK");
                        }
                        else
                        {
                            await DisplayAlert("Failed", message, "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                    }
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
        /// Returns the number before the first "-" of an item built by fillList. For example,
        /// "12-Water Leak" gives 12 and returns "12". A code of 0 or below returns "". A dash
        /// inside the description does no harm because only the first dash is used.
        /// </summary>
        protected string sep(string s)
        {
            int q = Convert.ToInt32(s.Substring(0, s.IndexOf("-")));
            if (q > 0)
            {
                return q.ToString().Trim();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance and never cleared: reopening the page adds to
        /// the same set. The HashSet keeps one copy of each code-description string, so repeated
        /// loads add no duplicates.
        /// </summary>
        static HashSet<string> ComplaintType = new HashSet<string>();
        protected async void fillList()
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                // Each element's GuestComplaintCd and ComplaintDesp are joined as
                // "code-description", the format sep expects. An empty array adds nothing and
                // shows no alert.
                var s_list = await App.TodoManager.GetUserDetailsAsync("SD", "", "", "", "", "0");
                if (s_list != null && s_list != "")
                {
                    JArray jObjArray = JArray.Parse(Convert.ToString(s_list));
                    if (jObjArray.Count > 0)
                    {
                        for (int m = 0; m < jObjArray.Count; m++)
                        {
                            string item = jObjArray[m]["GuestComplaintCd"].ToString() + "-" + jObjArray[m]["ComplaintDesp"].ToString();
                            ComplaintType.Add(item);
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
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
        /// Puts the type back to the placeholder that onSubmit treats as unselected, then focuses
        /// the mobile number field.
        /// </summary>
        protected void ClearAll()
        {
            txtComplaintType.Text = "Select Complaint Type";
            txtMobileNumber.Text = "";
            txtComplaint.Text = "";
            txtMobileNumber.Focus();
        }

        protected async void ontxtComplaintTypeFocused(object sender, EventArgs e)
        {
            // ToArray takes a snapshot of the set as it stands when the sheet opens.
            var action = await DisplayActionSheet("Select Complaint Type", "Cancel", null, ComplaintType.ToArray());
            // Cancel, or dismissing the sheet (null), keeps the current text; any other choice
            // replaces it.
            switch (action)
            {
                case "Cancel":
                case null:
                    break;
                default:
                    txtComplaintType.Text = action.ToString().Trim();
                    break;
            }
            // Focus moves off the type field whatever the choice.
            txtMobileNumber.Focus();
        }

        protected override bool OnBackButtonPressed()
        {
            onBack(null, null);
            return true;
        }
        /// <summary>
        /// Uses the same 10-character trimming as the password reset page: the last character is
        /// dropped and the text is written back.
        /// </summary>
        void OntxtMobileNumberTextChanged(object sender, EventArgs e)
        {
            int maxNumberOfCharacters = 10;
            Entry editor = sender as Entry;
            string strText = editor.Text;
            if (strText.Length > maxNumberOfCharacters)
            {
                strText = strText.Remove(strText.Length - 1);
                editor.Text = strText;
            }
        }
    }
}
