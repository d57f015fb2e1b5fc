// Stand-in for the Rg.Plugins.Popup package (not served here): a popup page is a content page.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
