/*
 * Swaps the detail pane of a master-detail page for a new navigation stack and stops the hardware
 * back button from acting on the page.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Geolocator;
using Plugin.Settings;
using Plugin.Settings.Abstractions;


namespace Modbusbutton3
{
    public partial class DC1_MainPage : Xamarin.Forms.MasterDetailPage
	{
  
		public int ChangeDetail(Xamarin.Forms.Page page) 
		{
			IsPresented = false;

			// Each call wraps the page in a fresh NavigationPage, so the previous detail's back
			// history is discarded.
			Detail = new NavigationPage(page);

			IsPresented = false;

			return 0;
		}



        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the platform does not pop or
            // close this page.
            return true;
        }
    }
}
