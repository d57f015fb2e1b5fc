using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Xaml;
using System.Linq;
using BillApp.Data;
namespace BillApp.Views
{
    public partial class RegisterComplaints : ContentPage
    {
        Util util = new Util();
        /// <summary>
        /// Static, so the set outlives the page: fillComplaintTypeList only adds to it, and a later
        /// RegisterComplaints instance starts with the names earlier ones loaded. The HashSet keeps
        /// a repeated name from appearing twice in the picker.
        /// </summary>
        static HashSet<string> ComplaintType = new HashSet<string>();
        /// <summary>
        /// Also static, but it is emptied before every subtype load and by ClearAll, so it holds
        /// only the subtypes of the type chosen last.
        /// </summary>
        static HashSet<string> SelectComplaint = new HashSet<string>();
        /// <summary>
        /// Account names for the current user, filled by getAccountDetails; ontxtAccountFocused
        /// treats an empty set as no accounts added.
        /// </summary>
        HashSet<string> ActNames = new HashSet<string>();
        public RegisterComplaints()
        {
            InitializeComponent();
            // Neither async void call is awaited, so both requests run at once and both toggle the
            // same busy indicator; whichever finishes first hides it while the other may still be
            // loading.
            fillComplaintTypeList();
            getAccountDetails();
        }
        /// <summary>
        /// Fills the user labels from the saved session, fetches the account list with the "UA"
        /// request, preselects the first account and then fetches its number with the "BP" request.
        /// Missing session keys give a session-timeout alert, and a null or empty first reply gives
        /// a server-failure alert.
        /// </summary>
        public async void getAccountDetails(){
            if(util.CheckInternetConnection()){
                stk1.IsVisible= true;
                act1.IsRunning = true;
                if (Application.Current.Properties.ContainsKey("userName") && Application.Current.Properties.ContainsKey("userMobileNo")){
                    var userName = Application.Current.Properties["userName"] as string;
                    var userMobileNo = Application.Current.Properties["userMobileNo"] as string;
                    // The later server calls on this page read lblUserID.Text, not the local, so
                    // the label carries the user id for the whole page.
                    lblUserID.Text =  (userName).ToString();
                    lblUserMobileNo.Text =  (userMobileNo).ToString();
                    var AccData =  await App.TodoManager.GetUserDetailsAsync("UA",lblUserID.Text,"","","","0");
                    if(AccData != null && AccData != ""){
                        JArray o = JArray.Parse(Convert.ToString(AccData)); // source is string
                        if(o.Count>0){
                            for(int j =0;j<o.Count;j++){
                                string AccName =  (o[j]["AccountName"]).ToString();
                                ActNames.Add(AccName);
                            }
                            // The first name the set enumerates becomes the default account, so a
                            // user with one account never has to open the picker.
                            txtAccount.Text = (ActNames.ElementAt(0)).ToString();
                            // This is the same "BP" lookup that ontxtAccountFocused makes, keyed
                            // on the trimmed account name; only the first row's ACCNO is used.
                            var AccNum = await App.TodoManager.GetUserDetailsAsync("BP",lblUserID.Text,"",(txtAccount.Text).ToString().Trim(),"","0");
                            if(AccNum != null && AccNum != ""){
                                JArray o1 = JArray.Parse(Convert.ToString(AccNum)); // source is string
                                if(o1.Count>0){
                                    string AccNo =  (o1[0]["ACCNO"]).ToString();
                                    lblAccountNumber.Text = AccNo;
                                }
                                else{
                                    await DisplayAlert("Success","No Data Found","OK");
                                }
                            }
                        }else{
                            // With an empty array no accounts remain, so ontxtAccountFocused shows
                            // its no-accounts notice instead of a picker.
                            ActNames = new HashSet<string>();
                        }
                    }else{
                        await DisplayAlert("Error","Remote Server Connection Failure. Kindly Try after some time.","OK");
                    }
                }else{
                    await DisplayAlert("Failed","Session TimeOut","OK");
                }
                // This runs after every branch of the session check, so the indicator is hidden
                // even when an alert was shown.
                stk1.IsVisible= false;
                act1.IsRunning = false;
            }else{
                await DisplayAlert("Error","You are Not Connected To Internet. Check Your Internet Connection.","OK");
            }
        }
        /// <summary>
        /// Opens the account picker; a pick replaces the account name, fetches that account's
        /// number again and moves focus to the complaint text.
        /// </summary>
        protected async void ontxtAccountFocused(object sender, EventArgs e)
        {
            if(ActNames.Count > 0){
                string action = await DisplayActionSheet("Select Account", "Cancel", null, ActNames.ToArray());
                // DisplayActionSheet returns the cancel text or null when dismissed, and both
                // leave the current account and number as they were.
                if(action != "Cancel" && action != null){
                    txtAccount.Text = (action).ToString().Trim();
                    // The earlier account's number goes, so it is never sent with this account.
                    lblAccountNumber.Text = "";
                    if(util.CheckInternetConnection()){
                        stk1.IsVisible= true;
                        act1.IsRunning = true;
                        var AccNum = await App.TodoManager.GetUserDetailsAsync("BP",lblUserID.Text,"",(txtAccount.Text).ToString().Trim(),"","0");
                        if(AccNum != null && AccNum != ""){
                            JArray o1 = JArray.Parse(Convert.ToString(AccNum)); // source is string
                            if(o1.Count>0){
                                string AccNo =  (o1[0]["ACCNO"]).ToString();
                                lblAccountNumber.Text = AccNo;
                            }
                            else{
                                await DisplayAlert("Success","No Data Found","OK");
                            }
                            // Focus moves on only after a non-empty reply, so the cursor reaches
                            // the complaint field once the lookup has returned.
                            txtComplaint.Focus();
                        }else{
                            await DisplayAlert("Error","Remote Server Connection Failure. Kindly Try after some time.","OK");
                        }
                        stk1.IsVisible= false;
                        act1.IsRunning = false;
                    }else{
                        await DisplayAlert("Error","You are Not Connected To Internet. Check Your Internet Connection.","OK");
                    }
                }
            }else{
                await DisplayAlert("Information","No Accounts Added. Kindly Add Accounts First.","Ok");
            }
        }
        /// <summary>
        /// Resets the form before leaving, so the static subtype set is empty for the next visit.
        /// </summary>
        private void onBack(object sender, EventArgs e)
        {
            ClearAll();
            Navigation.PushModalAsync(new Landing());
        }
        /// <summary>
        /// Checks the four fields in order and stops at the first failure, then submits. When the
        /// server flags success with "S", it sends an SMS carrying the server's MessageOutput
        /// before clearing the form.
        /// </summary>
        protected  async void onSubmit(object sender, EventArgs e)
        {
            if(util.CheckInternetConnection()){
                stk1.IsVisible= true;
                act1.IsRunning = true;
                // Each check rejects null, blank and the placeholder written by ClearAll, so a
                // picker the user never used counts as empty.
                if(txtAccount.Text == null || txtAccount.Text.Trim() == "" || txtAccount.Text.Trim() == "Select Account" ){
                    await DisplayAlert("Error","Account Name Required.","OK");
                }else if(txtComplaintType.Text == null || txtComplaintType.Text.Trim() == "" || txtComplaintType.Text.Trim() == "Select Complaint Type" ){
                    await DisplayAlert("Error","Complaint Type is Required.","OK");
                }else if(txtSelectComplaint.Text == null || txtSelectComplaint.Text.Trim() == "" || txtSelectComplaint.Text.Trim() == "Select Complaint" ){
                    await DisplayAlert("Error","Complaint SubType is Required.","OK");
                }else if(txtComplaint.Text == null || txtComplaint.Text.Trim() == "" ){
                    await DisplayAlert("Error","Complaint is Required.","OK");
                }else{
                    // The subtype is passed untrimmed, as shown in the picker, while the other
                    // fields are trimmed; the account number is empty if its lookup returned no
                    // rows.
                    var res = await App.TodoManager.ProcessComplaintWithTypesAsync(txtSelectComplaint.Text, lblUserID.Text, txtAccount.Text.Trim(), lblAccountNumber.Text.Trim(),lblUserMobileNo.Text.Trim(),txtComplaint.Text.Trim());
                    if(res != null && res != ""){
                        JArray o1 = JArray.Parse(Convert.ToString(res)); // source is string
                        // Only the first row of the reply is read; MessageDes is the text the user
                        // sees, whatever the flag is.
                        string MessageFlag =  (o1[0]["MessageFlag"]).ToString();
                        string messageDes = (o1[0]["MessageDes"]).ToString();
                        string MessageOutput = (o1[0]["MessageOutput"]).ToString();
                        if(MessageFlag=="S"){
                            try{
                                var response =  await App.TodoManager.SendSMSAsync("PC",lblAccountNumber.Text,(MessageOutput).ToString(),lblUserMobileNo.Text);

                            }catch (Exception)
                            {
                                // An SMS failure is reported but does not end the flow: the form
                                // is still cleared and the success alert still follows.
                                await DisplayAlert("Failed","Server Time Out Error.","OK");
                                stk1.IsVisible= false;
                                act1.IsRunning = false;
                            }
                            ClearAll();
                            await DisplayAlert("Success",messageDes,"OK");
                        }else{
                            await DisplayAlert("Failed",messageDes,"OK");
                        }
                    }else{
                        await DisplayAlert("Error","Remote Server Connection Failure. Kindly Try after some time.","OK");
                    }
                }
                stk1.IsVisible= false;
                act1.IsRunning = false;
            }else{
                await DisplayAlert("Error","You are Not Connected To Internet. Check Your Internet Connection.","OK");
            }
        }
        /// <summary>
        /// Returns the integer before the first "-" in s, or "" when that integer is zero or
        /// negative. For "12-Billing" it parses 12 and returns "12"; for "0-Other" it returns "".
        /// The text must contain a "-" preceded by an integer, or Substring or Convert.ToInt32
        /// throws.
        /// </summary>
        protected string sep(string s) {
            int d = Convert.ToInt32(s.Substring(0, s.IndexOf("-")));
            if (d > 0) {
                return d.ToString().Trim();
            } else {
                return "";
            }
        }
        /// <summary>
        /// Loads complaint type names (the "CName" field of the "CM" request) into the static
        /// ComplaintType set. The set is not cleared here, so later loads only add names not
        /// already present.
        /// </summary>
        protected async void fillComplaintTypeList(){
          if(util.CheckInternetConnection()){
                stk1.IsVisible= true;
                act1.IsRunning = true;
                var ComplntTypeData = await App.TodoManager.GetUserDetailsAsync("CM","","","","","0");
                if(ComplntTypeData != null && ComplntTypeData != ""){
                    JArray o = JArray.Parse(Convert.ToString(ComplntTypeData)); // source is string
                    if(o.Count>0){
                        for (int j = 0; j < o.Count; j++) {
                                string complaintType = (o[j]["CName"]).ToString();
                                ComplaintType.Add(complaintType);
                        }
                    }
                }else{
                    await DisplayAlert("Error","Remote Server Connection Failure. Kindly Try after some time.","OK");
                }

                stk1.IsVisible= false;
                act1.IsRunning = false;
            }else{
                await DisplayAlert("Error","You are Not Connected To Internet. Check Your Internet Connection.","OK");
            }
        

        }
        /// <summary>
        /// Replaces SelectComplaint with the subtype names that the "SM" request returns for the
        /// type id CType. Clearing first means a failed or empty reply leaves the subtype picker
        /// empty rather than showing the previous type's subtypes.
        /// </summary>
        protected async void fillSelectComplaintList(string CType){
          if(util.CheckInternetConnection()){
                stk1.IsVisible= true;
                act1.IsRunning = true;
                SelectComplaint.Clear();
                var SelectComplntTypeData = await App.TodoManager.GetUserDetailsAsync("SM","","",CType,"","0");
                if(SelectComplntTypeData != null && SelectComplntTypeData != ""){
                    JArray o = JArray.Parse(Convert.ToString(SelectComplntTypeData)); // source is string
                    if(o.Count>0){
                        for (int j = 0; j < o.Count; j++) {
                        string SelectcomplaintType = (o[j]["CName"]).ToString();
                        SelectComplaint.Add(SelectcomplaintType);
                        }
                    }
                }else{
                    await DisplayAlert("Error","Remote Server Connection Failure. Kindly Try after some time.","OK");
                }

                stk1.IsVisible= false;
                act1.IsRunning = false;
            }else{
                await DisplayAlert("Error","You are Not Connected To Internet. Check Your Internet Connection.","OK");
            }
        

        }
        /// <summary>
        /// Writes back the placeholders that onSubmit treats as unselected and empties the subtype
        /// set. ActNames and the account number label are kept, so the next complaint can reuse the
        /// same account list.
        /// </summary>
        protected void  ClearAll(){
            txtAccount.Text = "Select Account";
            txtComplaintType.Text = "Select Complaint Type";
            txtSelectComplaint.Text ="Select Complaint";
            txtComplaint.Text = "";
            SelectComplaint.Clear(); 
            txtAccount.Focus();
        }
        /// <summary>
        /// Picking a type resets the subtype to its placeholder and starts loading subtypes for the
        /// id that sep takes from the front of the type name. The load is not awaited, so the
        /// subtype set can still be empty for a moment.
        /// </summary>
        protected async void ontxtComplaintTypeFocused(object sender, EventArgs e)
        {
            string action = await DisplayActionSheet("Select Complaint Type", "Cancel", null, ComplaintType.ToArray());
            if(action != "Cancel" && action != null){
                txtComplaintType.Text = (action).ToString().Trim();
                txtSelectComplaint.Text ="Select Complaint";
                fillSelectComplaintList(sep(txtComplaintType.Text));
            }
        }
        /// <summary>
        /// Refuses to open until a type is chosen. It resets the subtype to its placeholder before
        /// showing the sheet, so cancelling leaves nothing selected, which onSubmit then rejects.
        /// </summary>
        protected async void ontxtSelectComplaintFocused(object sender, EventArgs e)
        {
            if(txtComplaintType.Text.Trim()=="" || txtComplaintType.Text.Trim()=="Select Complaint Type")
            {
                await DisplayAlert("Information","Kindly select complaint type.","Ok");
                return;
            }
            txtSelectComplaint.Text ="Select Complaint";
            string action = await DisplayActionSheet("Select Complaint", "Cancel", null, SelectComplaint.ToArray());
            if(action != "Cancel" && action != null){
                txtSelectComplaint.Text = (action).ToString().Trim();
            }
        }
        /// <summary>
        /// Returning true consumes the hardware back press, so it goes through onBack, clearing the
        /// form and opening Landing instead of popping this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onBack(null,null);
            return true;
        }
    }

}
