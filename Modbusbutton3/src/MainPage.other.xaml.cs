/*
 * Wires a master-detail main page's menu buttons to pages held by ControlPage.Instance, pushing
 * most onto the Detail NavigationPage and then closing the menu with IsPresented = false. Buttons
 * that need the Wi-Fi check first record their target in GlobalValue.setWifi_first and push a
 * WifiCheckPage. That page's Disappearing handler pushes the target only if setWifi_first or
 * setWifi_second still names it, then resets the flags to PAGE_NONE. test_inverter rebuilds
 * Global.TCPManager against a fixed endpoint, and Fetch_Commissoin_Info reads holding registers
 * through conn into Global.Inv_Commisssion_Info.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
    // Members of MainPage pieces that belong to another class of the same name, moved here unchanged;
    // this file stays out of the build (see the csproj and README).
    public partial class MainPage : MasterDetailPage
    {
        // From MainPage.View.xaml.cs: constructor and menu handlers of another main page (GlobalValue,
        // ControlPage, WifiCheckPage, WebPage, Preferences); MainPage.xaml.cs and .Language/.Buttons hold this app's.
		public MainPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The handler reads GlobalValue only when the check page disappears, so whatever the check
		/// page leaves in the two flags decides whether the settings page opens. Resetting them to
		/// PAGE_NONE keeps a later disappearance from pushing it again.
		/// </summary>
		private void OnbtnSetting_Clicked(object sender, System.EventArgs e)
		{
			GlobalValue.setWifi_first = GlobalValue.PAGE_SETTING;
			WifiCheckPage wifiPage = new WifiCheckPage();
			wifiPage.Disappearing += (sndr, args) =>
			{
				if(GlobalValue.setWifi_first == GlobalValue.PAGE_SETTING || GlobalValue.setWifi_second == GlobalValue.PAGE_SETTING)
				{
					PushPage(ControlPage.Instance.setPage);
					GlobalValue.setWifi_first = GlobalValue.PAGE_NONE;
					GlobalValue.setWifi_second = GlobalValue.PAGE_NONE;
				}
			};
			((NavigationPage)Detail).PushAsync(wifiPage);
			// PushAsync is not awaited, so the menu closes while the push is still running.
			IsPresented = false;
		}

		private void OnbtnConfig_Clicked(object sender, System.EventArgs e)
		{
			PushPage(ControlPage.Instance.configPage);
			IsPresented = false;
		}

		/// <summary>
		/// Besides PAGE_UPDATE in either flag, this also accepts PAGE_UPDATE_TOWIFI in
		/// setWifi_first. While GlobalValue.isOnAP is true nothing is pushed and the flags are
		/// kept.
		/// </summary>
		private void OnbtnUpdate_Clicked(object sender, System.EventArgs e)
		{
			GlobalValue.setWifi_first = GlobalValue.PAGE_UPDATE;
			WifiCheckPage wifiPage = new WifiCheckPage();
			wifiPage.Disappearing += (sndr, args) =>
			{
				if(GlobalValue.setWifi_first == GlobalValue.PAGE_UPDATE || GlobalValue.setWifi_second == GlobalValue.PAGE_UPDATE || GlobalValue.setWifi_first == GlobalValue.PAGE_UPDATE_TOWIFI)
				{
					if (!GlobalValue.isOnAP)
					{
						PushPage(ControlPage.Instance.updatePage);
						GlobalValue.setWifi_first = GlobalValue.PAGE_NONE;
						GlobalValue.setWifi_second = GlobalValue.PAGE_NONE;
						GlobalValue.setWifi_second = GlobalValue.PAGE_NONE;
					}
				}
			};
			((NavigationPage)Detail).PushAsync(wifiPage);
			IsPresented = false;
		}

		private void OnbtnOther_Clicked(object sender, System.EventArgs e)
		{
			PushPage(ControlPage.Instance.otherPage);
			IsPresented = false;
		}

		private void OnbtnModbus_Clicked(object sender, System.EventArgs e)
		{
			GlobalValue.setWifi_first = GlobalValue.PAGE_MODBUS;
			WifiCheckPage wifiPage = new WifiCheckPage();
			wifiPage.Disappearing += (sndr, args) =>
			{
				if(GlobalValue.setWifi_first == GlobalValue.PAGE_MODBUS || GlobalValue.setWifi_second == GlobalValue.PAGE_MODBUS)
				{
					PushPage(ControlPage.Instance.modbusPage);
					GlobalValue.setWifi_first = GlobalValue.PAGE_NONE;
					GlobalValue.setWifi_second = GlobalValue.PAGE_NONE;
				}
			};
			((NavigationPage)Detail).PushAsync(wifiPage);
			IsPresented = false;

		}

		/// <summary>
		/// Home opens LoadPopup instead of pushing a page.
		/// </summary>
		private void OnbtnHome_Clicked(object sender, System.EventArgs e)
		{
			LoadPopup();
			IsPresented = false;
		}

		/// <summary>
		/// Only setWifi_first is checked here, so a PAGE_EQUIPMENT value left in setWifi_second
		/// does not open the plot page.
		/// </summary>
		private void OnbtnEnergy_Clicked(object sender, System.EventArgs e)
		{
			GlobalValue.setWifi_first = GlobalValue.PAGE_EQUIPMENT;
			WifiCheckPage wifiPage = new WifiCheckPage();
			wifiPage.Disappearing += (sndr, args) =>
			{
				if(GlobalValue.setWifi_first == GlobalValue.PAGE_EQUIPMENT)
				{
					PushPage(ControlPage.Instance.plotPage);
					GlobalValue.setWifi_first = GlobalValue.PAGE_NONE;
					GlobalValue.setWifi_second = GlobalValue.PAGE_NONE;
				}
			};
			((NavigationPage)Detail).PushAsync(wifiPage);
			IsPresented = false;
		}

		/// <summary>
		/// Like the update button, the inverter page opens only when the device is not on the
		/// access point (isOnAP false).
		/// </summary>
		private void OnbtnMonitor_Clicked(object sender, System.EventArgs e)
		{
			GlobalValue.setWifi_first = GlobalValue.PAGE_INVERTER;
			WifiCheckPage wifiPage = new WifiCheckPage();
			wifiPage.Disappearing += (sndr, args) =>
			{
				if (GlobalValue.setWifi_first == GlobalValue.PAGE_INVERTER)
				{
					if (!GlobalValue.isOnAP)
					{
						PushPage(ControlPage.Instance.inverterPage);
						GlobalValue.setWifi_first = GlobalValue.PAGE_NONE;
						GlobalValue.setWifi_second = GlobalValue.PAGE_NONE;
						GlobalValue.setWifi_second = GlobalValue.PAGE_NONE;
					}
				}
			};
			((NavigationPage)Detail).PushAsync(wifiPage);
			IsPresented = false;
		}

		private void OnbtnHistory_Clicked(object sender, System.EventArgs e)
		{
			GlobalValue.setWifi_first = GlobalValue.PAGE_TABLE;
			WifiCheckPage wifiPage = new WifiCheckPage();
			wifiPage.Disappearing += (sndr, args) =>
			{
				if(GlobalValue.setWifi_first == GlobalValue.PAGE_TABLE)
				{
					PushPage(ControlPage.Instance.tablePage);
					GlobalValue.setWifi_first = GlobalValue.PAGE_NONE;
					GlobalValue.setWifi_second = GlobalValue.PAGE_NONE;
				}
			};
			((NavigationPage)Detail).PushAsync(wifiPage);
			IsPresented = false;
		}

		/// <summary>
		/// page_services decides whether the services page opens directly or the password page is
		/// shown instead.
		/// </summary>
		private void OnbtnService_Clicked1(object sender, System.EventArgs e)
		{
			if (ControlPage.Instance.page_services) PushPage(ControlPage.Instance.servicesPage);
			else PasswordPage();

			IsPresented = false;
		}

		/// <summary>
		/// When page_install is already true, the check page is skipped and installPage is pushed
		/// at once. Otherwise the check page runs and its handler chooses between installPage and
		/// PasswordPage.
		/// </summary>
		private void OnbtnInstall_Clicked(object sender, System.EventArgs e)
		{
			GlobalValue.setWifi_first = GlobalValue.PAGE_INSTALL;
			WifiCheckPage wifiPage = new WifiCheckPage();
			wifiPage.Disappearing += (sndr, args) =>
			{
				if(GlobalValue.setWifi_first == GlobalValue.PAGE_INSTALL || GlobalValue.setWifi_second == GlobalValue.PAGE_INSTALL)
				{
					if (ControlPage.Instance.page_install) PushPage(ControlPage.Instance.installPage);
					else PasswordPage();
					
					GlobalValue.setWifi_first = GlobalValue.PAGE_NONE;
					GlobalValue.setWifi_second = GlobalValue.PAGE_NONE;
				}
			};
			if (!ControlPage.Instance.page_install)
				((NavigationPage)Detail).PushAsync(wifiPage);
			else
				((NavigationPage)Detail).PushAsync(ControlPage.Instance.installPage);
			
			IsPresented = false;
		}

		private void OnbtnWebview_Clicked(object sender, System.EventArgs e)
		{
			PushPage(ControlPage.Instance.web);
			IsPresented = false;
		}

		private void OnbtnCloud_Clicked(object sender, System.EventArgs e)
		{
			PushPage(ControlPage.Instance.cloud);
			IsPresented = false;
		}

		private void OnbtnCA_Clicked(object sender, System.EventArgs e)
		{
			PushPage(ControlPage.Instance.ca1);
			IsPresented = false;
		}

		private void OnbtnLang_Clicked(object sender, System.EventArgs e)
		{
			Preferences.Set(Preferences.LANGUAGE, "Robin");
			PushPage(ControlPage.Instance.letgo);
			IsPresented = false;
		}

		/// <summary>
		/// Same pattern as install, with page_plant choosing between wlanPage and PasswordPage, but
		/// only setWifi_first is checked.
		/// </summary>
		private void OnbtnPlant_Clicked(object sender, System.EventArgs e)
		{
			GlobalValue.setWifi_first = GlobalValue.PAGE_SITE;
			WifiCheckPage wifiPage = new WifiCheckPage();
			wifiPage.Disappearing += (sndr, args) =>
			{
				if(GlobalValue.setWifi_first == GlobalValue.PAGE_SITE)
				{
					if (ControlPage.Instance.page_plant) PushPage(ControlPage.Instance.wlanPage);
					else PasswordPage();
					
					GlobalValue.setWifi_first = GlobalValue.PAGE_NONE;
					GlobalValue.setWifi_second = GlobalValue.PAGE_NONE;
				}
			};
			((NavigationPage)Detail).PushAsync(wifiPage);
			IsPresented = false;
		}
		/// <summary>
		/// Declaration and Help both open a new WebPage whose address and title come from
		/// GlobalValue.
		/// </summary>
		private void OnbtnDeclaration_Clicked(object sender, System.EventArgs e)
		{
			WebPage page = new WebPage();
			page.web_address = GlobalValue.declaration_address;
			page.title = GlobalValue.Declaration;
			((NavigationPage)Detail).PushAsync(page);
			IsPresented = false;
		}
		private void OnbtnHelp_Clicked(object sender, System.EventArgs e)
		{
			WebPage page = new WebPage();
			page.web_address = GlobalValue.help_address;
            // A stored blank language index falls back to "en", giving help_address + "?lang=en";
            // any other stored value is appended as it is.
            if (string.IsNullOrWhiteSpace(Preferences.Get(Preferences.LANGUAGE_INDEX, "en")))
                page.web_address += "?lang=" + "en";
            else
                page.web_address += "?lang=" + Preferences.Get(Preferences.LANGUAGE_INDEX, "en");
            page.title = GlobalValue.Help;
			((NavigationPage)Detail).PushAsync(page);
			IsPresented = false;
		}
		/// <summary>
		/// Starts the push without awaiting it, so callers continue and close the menu immediately.
		/// </summary>
		private void PushPage(Page page)
		{
			((NavigationPage)Detail).PushAsync(page);
		}

        // From MainPage.Buttons.xaml.cs: a TCP client of another app (TCPManager.EndPoint/Port/Connect/
        // SendDataMsg1) at a fixed address, called only from the pieces left out (.OtherMenu, .OtherConstructor).
        public async Task<int> test_inverter()
        {
            // The first pass drops any previous manager, connects a new one and sends the same
            // request twice; every error in it is ignored.
            try
            {
                if (Global.TCPManager != null)
                    Global.TCPManager.Disconnect();   //make sure it's disconnected


                if (Global.TCPManager != null)
                    Global.TCPManager.Dispose();


                Global.TCPManager = new Modbus();

                Global.TCPManager.EndPoint = "203.0.113.10";
                
                Global.TCPManager.Port = Int32.Parse("8081");

                Global.TCPManager.Connect();

                Global.TCPManager.SendDataMsg1(1, 4, 0000, 50);

                Global.TCPManager.SendDataMsg1(1, 4, 0000, 50);

                // Waits 100 ms before the second pass tears this connection down.
                await Task.Delay(100);

            }
            catch (Exception ee)
            {
                   
            }

            // The second pass closes the first pass's connection and opens a fresh one. Only if
            // this connect throws does the method return -1.
            try
            {
                Global.TCPManager.Disconnect();   //make sure it's disconnected


                if (Global.TCPManager != null)
                    Global.TCPManager.Dispose();


                Global.TCPManager = new Modbus();
                
                Global.TCPManager.EndPoint = "203.0.113.10";
                Global.TCPManager.Port = Int32.Parse("8081");

                Global.TCPManager.Connect();

            }
            catch (Exception ee)
            {
                return -1;
            }

            // Reached only after a successful second connect, together with the return value 0.
            Global.wait_response = 1;


            await Task.Delay(0);

            return 0;

        }

        // From MainPage.Buttons.xaml.cs: reads Inv_Info.reg/hex_regs/reg_value, which this app's Inv_Info
        // lacks; MainPage.CommissionInfo.xaml.cs holds this app's Fetch_Commissoin_Info.
        /// <summary>
        /// This method contains no await, so it runs to the end synchronously. An exception thrown
        /// inside it is stored in the returned task and is rethrown only where that task is
        /// awaited.
        /// </summary>
        private async Task Fetch_Commissoin_Info(int i)
        {

            // Reads one holding register at 44000 + j per step, for j from 0 up to reg - 1. A
            // register listed in hex_regs is read as two characters, high byte first, skipping any
            // zero byte, and appended to SSID. Any other register's 16-bit value goes to
            // reg_value.
            for (int j = 0; j < Global.Inv_Commisssion_Info[i].reg; j++)              //Hex registers first (for pieces of ASCII words)
            {
                if (Global.Inv_Commisssion_Info[i].hex_regs.Contains(44000 + j) == true)             //One valiue in holding register contains asci value, everything else is normal
                {
                    int cm;
                    string buf = "";
                    var result = conn.RecieveAndCheck(1, 3, 44000 + j, 1);
                    // Bytes 3 and 4 of the reply are combined high byte first; for example, 0x12
                    // and 0x34 give 0x1234 (4660).
                    cm = conn.recievedata[3] << 8 | conn.recievedata[4];
                    char c = Convert.ToChar(cm >> 8);
                    if (c != '\0')
                        buf += c;
                    c = Convert.ToChar(cm & 0x00FF);
                    if (c != '\0')
                        buf += c;
                    // After this assignment, j++ makes j equal reg + 1, so no register after the
                    // first hex one is read, including later normal ones.
                    j = Global.Inv_Commisssion_Info[i].reg;//Kill it because we get 44013, 44014 in one transaction

                    Global.Inv_Commisssion_Info[i].SSID += buf;

                }
                else
                {
                    var result = conn.RecieveAndCheck(1, 3, 44000 + j, 1);
                    // Values are appended in register order, so reg_value[k] holds register 44000
                    // + k for every k before the first hex register.
                    Global.Inv_Commisssion_Info[i].reg_value.Add(conn.recievedata[3] << 8 | conn.recievedata[4]);
                }
            }

        }
    }
}
