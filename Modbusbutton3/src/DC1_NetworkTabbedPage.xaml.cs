using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_NetworkTabbedPage : TabbedPage
	{
		public DC1_NetworkTabbedPage()
		{

			InitializeComponent();

			Global.nowpage = 4;

			switch (Global.LanguageSet)
			{
				case 0:
					//English

					this.Title = "Network";
					break;
				case 1:

					this.Title = "Network";
					break;
				case 2:

					this.Title = "NETZWERK";
					break;
				case 3:
					//France

					this.Title = "RÉSEAU";
					break;
				case 4:
					//Japan

					this.Title = "ネットワーク";
					break;
				default:
					//English

					this.Title = "Network";
					break;
			}

			// Models 2 and 3: installers get only the time zone and serial number tabs, others only
			// the four network tabs.
			if(Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
			{
				if(Global.Iaminstaller == 1)
				{
					Children.Add (new DC1_TimeZonePage ());
					Children.Add (new DC1_Network_SnsetPage ());
				}
				else
				{
					Children.Add (new DC1_Network_RegisterPage());
					Children.Add (new DC1_Network_ChangePW_Page());
					Children.Add (new DC1_Network_SettingPage());
					Children.Add (new DC1_Network_ScanPage());
				}
			}
			else
			{
				Children.Add (new DC1_Network_RegisterPage());
				Children.Add (new DC1_Network_ChangePW_Page());
				Children.Add (new DC1_Network_SettingPage());
				Children.Add (new DC1_Network_ScanPage());

				// Other models add the time zone and serial number tabs last, for permission 1 or 2 or
				// installers.
				if(Global.permission == 1 || Global.permission == 2 || Global.Iaminstaller == 1)
				{
					Children.Add (new DC1_TimeZonePage ());
					Children.Add (new DC1_Network_SnsetPage ());
				}
			}
		}

		protected override bool OnBackButtonPressed ()
		{
			// Returning true consumes the back press, so the page is never popped by it.
			return true;
		}
	}
}
