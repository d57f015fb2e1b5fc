// Stand-in for the Rg.Plugins.Popup package (not served here): shows a popup over the current page
// by pushing it modally on the app's navigation.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static Task PushAsync(PopupPage page, bool animate = true)
        {
            return Application.Current.MainPage.Navigation.PushModalAsync(page, animate);
        }
    }
}
