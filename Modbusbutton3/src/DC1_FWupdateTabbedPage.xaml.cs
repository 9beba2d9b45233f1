/*
 * Builds a tabbed page of firmware-update and maintenance sub-pages, adding some tabs only when
 * the collector version or user permission allows, then sets its title from a per-language string
 * table chosen by Global.LanguageSet. The hardware back button is swallowed.
 */
using System.Net.Http;

using Xamarin.Forms;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

using XLabs;
using XLabs.Forms;
using XLabs.Forms.Controls;

using OxyPlot;

namespace Modbusbutton3
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class DC1_FWupdateTabbedPage : TabbedPage
	{
		/* Lang Table setting */
		string[] Lang_Output;
		/// <summary>
		/// Each language table holds one entry, the page title at index 0; the constructor copies
		/// one table into Lang_Output.
		/// </summary>
		public string[] Lang_EN = { "FW Update" };
		public string[] Lang_CH = { "FW Update" };
		public string[] Lang_DE = { "FW Update" };
		public string[] Lang_FR = { "FW Update" };
		public string[] Lang_JP = { "ファームウエアー更新" };
		/* Lang Table setting */

		public DC1_FWupdateTabbedPage ()
		{
			InitializeComponent ();
      this.Children.Add(new DC1_InverterFWupdate());
      this.Children.Add(new DC1_DC1FWupdate());
      this.Children.Add(new DC1_BackupRestore());
      this.Children.Add(new DC1_Change_Inverter());
      // The third-party control tab needs collector version 274 or higher; a version of 273 leaves
      // it out.
      if (Global.DataCollector_Ver >= 274)
          this.Children.Add(new DC1_ThirdPartyControlPage());

			// The Modbus TCP tab is added when permission equals 4 or the maker flag is set.
			if(Global.permission == 4 || Global.Is_SELRARIA_Maker)
				this.Children.Add (new DC1_ModbusTCP ());

			/* Language Conversion */
			switch (Global.LanguageSet) {
			case 0:
				FunctionTable.CopyString (Lang_EN, ref Lang_Output);
				break;
			case 1:
				FunctionTable.CopyString (Lang_CH, ref Lang_Output);
				break;
			case 2:
				FunctionTable.CopyString (Lang_DE, ref Lang_Output);
				break;
			case 3:
				FunctionTable.CopyString (Lang_FR, ref Lang_Output);
				break;
			case 4:
				FunctionTable.CopyString (Lang_JP, ref Lang_Output);
				break;
			// An unrecognised LanguageSet falls back to English, so a table is copied in every
			// case.
			default:
				FunctionTable.CopyString (Lang_EN, ref Lang_Output);
				break;
			}
			// Must run after the switch, because it reads Lang_Output.
			Change_Language ();
			/* Language Conversion */

		}

		/* Language Conversion */
		public void Change_Language()
		{
			Title = Lang_Output[0];
		}
		/* Language Conversion */

		/* Back Button Handle */
		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the back press as handled, so the hardware back button does not
			// leave this page.
			return true;
		}
		/* Back Button Handle */
	}
}
