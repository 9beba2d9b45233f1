// Stand-in for the Rg.Plugins.Popup library: the page a popup is made of. The phone's screen shows
// the top popup of PopupNavigation.Instance.PopupStack over the page.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>Whether a click on the dimmed background around the popup closes it.</summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        /// <summary>A popup does not take the back key unless it says so: Popup.SendBackPressed then pops
        /// it (Forms' own default would pop a modal page instead).</summary>
        protected override bool OnBackButtonPressed() => false;
    }
}
