using BillApp.Data;

using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

namespace BillApp.Views
{
    public partial class GuestRegisterComplaint : ContentPage
    {
        /// <summary>
        /// These sets are static, so every instance of the page shares them. Duplicate complaint
        /// names in a reply collapse into one entry in SelectComplaint.
        /// </summary>
        private static readonly HashSet<string> ComplaintType = new HashSet<string>();
        private static readonly HashSet<string> SelectComplaint = new HashSet<string>();
        private static readonly HashSet<string> ActNames = new HashSet<string>();

        Util util = new Util();

        public GuestRegisterComplaint()
        {
            InitializeComponent();

            lblECS.FontSize = Device.OnPlatform(12, Device.GetNamedSize(NamedSize.Small, typeof(Label)), Device.GetNamedSize(NamedSize.Small, typeof(Label)));
            FetchECSMsg();
            fillSelectComplaintList("NBL");
        }

        async void FetchECSMsg() {
            // This is the same blank-then-slide marquee as on the guest landing page, but it
            // repeats with no exit condition.
            while (true) {
                double width1 = StkGuestComplaintPage.Width + lblECS.Width;
                lblECS.Text = "";
                await lblECS.TranslateTo(width1 / 2, 0, 300, Easing.Linear);
                lblECS.Text = "For Billing Complaints Kindly login or Register in App !!!";
                await lblECS.TranslateTo(-(width1 / 2), 0, 9000, Easing.Linear);
            }
        }

        void onBack(object sender, EventArgs e)
        {
            ClearAll();
            Navigation.PushModalAsync(new GuestLanding());
        }

        protected async void onSubmit(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection()) {
                // The busy indicator is shown before validation, so every branch, including a
                // failed check, reaches the hide at the end.
                stk1.IsVisible = true;
                act1.IsRunning = true;

                if (txtSelectComplaint.Text == null || txtSelectComplaint.Text.Trim() == "" || txtSelectComplaint.Text.Trim() == "Select Complaint") {
                    await DisplayAlert("Error", "Complaint Type is Required.", "OK");
                } else if (txtMobileNumber.Text == null || txtMobileNumber.Text.Trim() == "" || txtMobileNumber.Text.Trim().Length != 10) {
                    await DisplayAlert("Error", "Valid Mobile Number is Required.", "OK");
                } else if (txtComplaint.Text == null || txtComplaint.Text.Trim() == "") {
                    await DisplayAlert("Error", "Complaint is Required.", "OK");
                } else {
                    var id = await App.TodoManager.ProcessComplaintWithTypesAsync(txtSelectComplaint.Text, "", "", "", txtMobileNumber.Text.Trim(), txtComplaint.Text.Trim());
                    if (id != null && id != "") {
                        // The first object of the reply carries MessageFlag, MessageDes and
                        // MessageOutput. Flag S means the complaint was accepted; any other flag
                        // shows MessageDes as a failure.
                        JArray spiltdata = JArray.Parse(Convert.ToString(id));
                        string messageFlag = spiltdata[0]["MessageFlag"].ToString();
                        string messageDes = spiltdata[0]["MessageDes"].ToString();
                        string messageOutput = spiltdata[0]["MessageOutput"].ToString();

                        if (messageFlag == "S") {
                            try {
                                // MessageOutput is sent by SMS to the typed number. If that call
                                // throws, a time-out alert is shown, but the form is still cleared
                                // and the success message still follows, because the complaint was
                                // already accepted.
                                var send_SMS = await App.TodoManager.SendSMSAsync("PC", "GUEST", (messageOutput).ToString(), txtMobileNumber.Text);
                            } catch (Exception ex) {
                                await DisplayAlert("Failed", "Server Time Out Error.", "OK");
                                stk1.IsVisible = false;
                                act1.IsRunning = false;
                            }
                            ClearAll();
                            // ClearAll has just reset the type field to its Select Complaint
                            // placeholder, and the type list is loaded again.
                            fillSelectComplaintList("NBL");
                            await DisplayAlert("Success", messageDes, "OK");
                        } else {
                            await DisplayAlert("Failed", messageDes, "OK");
                        }
                    } else {
                        await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                    }
                }

                stk1.IsVisible = false;
                act1.IsRunning = false;
            } else {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }

        protected string sep(string s)
        {
            // Takes the integer before the first hyphen: 12-Billing gives "12" and 0-Other gives
            // "". With no hyphen, IndexOf returns -1 and Substring throws; a non-numeric prefix
            // makes Convert.ToInt32 throw.
            int i = Convert.ToInt32(s.Substring(0, s.IndexOf("-")));
            if (i > 0) {
                return i.ToString().Trim();
            }
            return "";
        }

        protected async void fillSelectComplaintList(string CType){
            if (util.CheckInternetConnection()) {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                // Because the set is cleared first, a failed or empty reply leaves the picker with
                // no entries instead of the previous list.
                SelectComplaint.Clear();

                var dataSet = await App.TodoManager.GetUserDetailsAsync("SM", "", "", CType, "", "0");
                if (dataSet != null && dataSet != "") {
                    JArray spiltdata = JArray.Parse(Convert.ToString(dataSet));
                    if (spiltdata.Count > 0) {
                        for (var ct = 0; ct < spiltdata.Count; ct++)
                        {
                            string sm = spiltdata[ct]["CName"].ToString();
                            SelectComplaint.Add(sm);
                        }
                    }
                } else {
                    await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                }

                stk1.IsVisible = false;
                act1.IsRunning = false;
            } else {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }

        protected void ClearAll()
        {
            txtSelectComplaint.Text = "Select Complaint";
            txtMobileNumber.Text = "";
            txtComplaint.Text = "";
        }

        protected async void ontxtSelectComplaintFocused(object sender, EventArgs e)
        {
            // A chosen entry is copied into the field, while Cancel or a dismissed sheet (null)
            // keeps the current text. Focus moves to the mobile number either way.
            var action = await DisplayActionSheet("Select Complaint", "Cancel", null, SelectComplaint.ToArray());
            if (action != "Cancel" && action != null)
            {
                txtSelectComplaint.Text = action.ToString().Trim();
            }
            txtMobileNumber.Focus();
        }

        protected override bool OnBackButtonPressed() {
            onBack(null, null);
            return true;
        }

        private void OntxtMobileNumberTextChanged(object sender, EventArgs e)
        {
            int maxLength = 10;
            Entry entry = sender as Entry;
            string val = entry.Text;
            // Above 10 characters the last one is removed. Setting entry.Text raises TextChanged
            // again, so a pasted 13-character value is cut one character at a time until 10
            // remain.
            if (val.Length > maxLength)
            {
                val = val.Remove(val.Length - 1);
                entry.Text = val;
            }
        }
    }
}
