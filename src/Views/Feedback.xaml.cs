/*
 * Collects feedback for a module chosen from a list supplied by the remote service. On
 * construction the page shows the stored user name and fills the static ModuleNames set through
 * GetUserDetailsAsync with action "FT". Focusing the module field opens an action sheet over that
 * set. Submitting sends the user, module and text through ProcessFeedBackAsync with action "FS"
 * and resets the form when the flag is "S".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;

namespace BillApp.Views
{
    public partial class FeedBack : ContentPage
    {
        Data.Util util = new Data.Util();

        /// <summary>
        /// Static, so names gathered by earlier instances of this page are kept and shared. The set
        /// ignores a name already present, so reopening the page adds no duplicates to the action
        /// sheet.
        /// </summary>
        private static HashSet<string> ModuleNames = new HashSet<string>();

        public FeedBack()
        {
            InitializeComponent();

            if (Application.Current.Properties.ContainsKey("userName"))
            {
                var myUserName = Application.Current.Properties["userName"] as string;
                lblUserID.Text = myUserName.ToString();
            }
            else
            {
                // Not awaited inside the constructor; the module list below is still requested
                // even when no user name is stored.
                DisplayAlert("Failed", "Session TimeOut", "OK");
            }
            fillListViewModuleName();
        }

        private async void onSubmitFeedback(object sender, EventArgs e)
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;

                // The checks run in order and stop at the first failure. "Select Module Name" is
                // the placeholder that ClearAll writes, so a reset form counts as having no
                // module.
                if (txtFeedback.Text == null || txtFeedback.Text == "")
                {
                    await DisplayAlert("Error", "Feedback Required.", "OK");
                }
                else if (txtModuleNames.Text == null || txtModuleNames.Text.Trim() == "" || txtModuleNames.Text.Trim() == "Select Module Name")
                {
                    await DisplayAlert("Error", "Select Module Name from List.", "OK");
                }
                else
                {
                    string ModuleName = txtModuleNames.Text;
                    var result = await App.TodoManager.ProcessFeedBackAsync("FS", lblUserID.Text, ModuleName, txtFeedback.Text);

                    if (result != null && result != "")
                    {
                        JArray jObject = JArray.Parse(System.Convert.ToString(result));
                        string messageFlag = jObject[0]["MessageFlag"].ToString();
                        string messageDes = jObject[0]["MessageDes"].ToString();
                        var messageOP = jObject[0]["MessageOutput"].ToString();
                        if (messageFlag == "S")
                        {
                            ClearAll();
                            await DisplayAlert("Success", messageDes, "OK");
                        }
                        else
                        {
                            await DisplayAlert("Failed", messageDes, "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", "Remote Server Connection Failure. Kindly Try after some time.", "OK");
                    }
                }
                // Reached on every online path, including validation failures, so the indicator is
                // cleared after each alert.
                stk1.IsVisible = false;
                act1.IsRunning = false;
            }
            else
            {
                await DisplayAlert("Error", "You are Not Connected To Internet. Check Your Internet Connection.", "OK");
            }
        }

        protected void ClearAll()
        {
            // Resetting to the placeholder means a module must be chosen again before the next
            // submission is accepted.
            txtModuleNames.Text = "Select Module Name";
            txtFeedback.Text = "";
            lblUserID.Focus();
        }


        protected async void fillListViewModuleName()
        {
            if (util.CheckInternetConnection())
            {
                stk1.IsVisible = true;
                act1.IsRunning = true;
                var res = await App.TodoManager.GetUserDetailsAsync("FT", "", "", "", "", "0");
                if (res != null && res != "")
                {
                    JArray jObject = JArray.Parse(System.Convert.ToString(res));

                    // Each array element supplies one ModuleName; an empty array leaves the set
                    // unchanged.
                    if (jObject.Count > 0)
                    {
                        for (int i = 0; i < jObject.Count; i++)
                        {
                            ModuleNames.Add(jObject[i]["ModuleName"].ToString());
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


        protected async void ontxtModuleNamesFocused(object sender, EventArgs e)
        {
            // The result is the chosen button's text. The cancel text and null are both ignored,
            // leaving the field's previous value in place.
            var moduleNames = await DisplayActionSheet("Select Module Name", "Cancel", null, ModuleNames.ToArray());

            if(moduleNames != "Cancel" && moduleNames != null)
            {
                txtModuleNames.Text = moduleNames.ToString().Trim();
            }

            txtFeedback.Focus();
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
