/*
 * Shows a web portal in a WebView and lets the user switch from it to the local device pages. The
 * constructor picks the language tables that match Global.LanguageSet, sets the title, loads
 * Global.Web_URL and builds the toolbar. The switch button probes a data collector first and then
 * an inverter over Modbus, and the first that answers gets its home page set as
 * Application.Current.MainPage. If neither answers, a Wi-Fi selection popup opens and its static
 * Is_Selecting_Device flag is polled until the user finishes, then the probes run again.
 * OnAppearing and OnDisappearing set the shared Global.On_Cloud mode.
 */
using System;
using Xamarin.Forms;
using Plugin.Settings;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using System.IO;
using Plugin.Connectivity;
namespace Modbusbutton3
{
    public partial class WebviewPage : ContentPage
    {
        /// <summary>
        /// Copy of one Lang_* table. The code reads it by position: 0 add device, 1 new plant, 2
        /// cancel, 4 inverter prompt, 7 title.
        /// </summary>
        string[] Lang_Output;
        /// <summary>
        /// Copy of one *_DisplayAlert table. Only index 0 is read here, by test_dc1.
        /// </summary>
        string[] Lang_Display;

        ToolbarItem LogintoAPP = new ToolbarItem();
        ToolbarItem Refresh = new ToolbarItem();
        ToolbarItem Add_Inv = new ToolbarItem();

        /// <summary>
        /// Every language table must keep these eight entries in the same order, because all
        /// lookups go by index.
        /// </summary>
        public string[] Lang_EN = new string[] { "ADD DEVICE", "NEW PLANT", "Cancel", "MyObtaLor Cloud", "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.", "SWITCH TO APP", "You are switching to “connect to inverter” model. This is a point to point connection between inverter and your mobile phone so you may lose your internet under this model.", "Cloud" };
        public string[] Lang_CH = new string[] { "新增裝置", "建立新案場", "取消", "MyObtaLor雲端", "點選'OK'，APP將自動導向連接逆變器的頁面", "切換至APP", "您正在切換到“逆變器連線”模式。 這是逆變器與手機之間的點對點連接，因此您可能會在此模式下失去網際網路。", "雲端" };
        public string[] Lang_DE = new string[] { "Gerät hinzufügen", "Neue anlage", "Abbrechen", "MyObtaLor Cloud", "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter.", "ZUR APP WECHSELN", "Sie sind dabei, eine Punkt-zu-Punkt-Verbindung zwischen Ihrem Mobilgerät und dem Wechselrichter aufzubauen.  Solange die Punkt-zu-Punkt-Verbindung aktiv ist, ist Ihr Mobilgerät vom Internet getrennt..", "Cloud" };
        public string[] Lang_FR = new string[] { "Ajouter un appareil", "Nouvelle centrale", "Annuler", "MyObtaLor Cloud", "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur.", "BASCULER SUR L'APP", "Vous êtes sur le point d'établir une connexion point à point entre votre téléphone et l'onduleur. Tant qu'il y a une connexion point à point, la connexion vers l'interner restera coupée", "Cloud" };
        public string[] Lang_JP = new string[] { "デバイスの追加", "新しい発電所の設定", "キャンセル", "MyObtaLor クラウド", "Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.", "アプリへの切り替え", "モバイル機器とパワコン間のポイント・ツー・ポイント接続を設定します", "クラウド" };

        /// <summary>
        /// The three-entry alert tables follow the same rule: one order, shared by every language.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Checking connection...", "Directing to the page..." };
        public string[] Lang_CH_DisplayAlert = new string[] { "點選'OK'，APP將自動導向連接DC1的頁面.", "Checking connection...", "Directing to the page..." };
        public string[] Lang_DE_DisplayAlert = new string[] { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.", "Checking connection...", "Directing to the page..." };
        public string[] Lang_FR_DisplayAlert = new string[] { "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.", "Checking connection...", "Directing to the page..." };
        public string[] Lang_JP_DisplayAlert = new string[] { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Checking connection...", "Directing to the page..." };

        public void Change_Language()
        {
            // Index 7 of each table is the page title.
            Title = Lang_Output[7];
        }





        public WebviewPage()
        {
            try
            {


            // Subscribed before InitializeComponent so a notification arriving during setup is
            // still caught. DisplayAlert is marshalled to the main thread because the thread that
            // sends the message is not fixed here.
            MessagingCenter.Subscribe<object, string>(this, "firebase", (sender, msg) => //訂閱firebase
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Notification", msg, "ok");
                });
            });
            InitializeComponent();
            
            // WEBVIEW (17) is a value that no page map refreshes, so pages that key their updates
            // off nowpage stay idle while the portal is open.
            Global.nowpage = (int)NOWPAGE.WEBVIEW;
            Global.Switching_To_Cloud = false;

            // If LanguageSet matches no case, Lang_Output stays null. Change_Language then throws,
            // and the catch below ends the constructor before the URL or any toolbar item is set.
            switch (Global.LanguageSet)
            {
                case LANGUAGE.EN:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
                case LANGUAGE.CH:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;
                case LANGUAGE.DE:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;
                case LANGUAGE.FR:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                case LANGUAGE.JP:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
            }

            Change_Language();


            ToolbarItems.Clear();

            // The string converts implicitly to a URL web source, which loads the address in the
            // browser.
            Browser.Source = Global.Web_URL;

            ToolbarItems.Clear();
           
            // The toolbar ends up as Refresh, then Add_Inv only when Choose_DC1_H3A is 0, then
            // LogintoAPP. Because the items are built here, they are wired once per page instance.
            Refresh.Icon = "Reload_Web.png";
            Refresh.Clicked += RefreshClicked;
            ToolbarItems.Add(Refresh);

                if (Settings.Choose_DC1_H3A == 0)
                {
                    Add_Inv.Icon = "add_device.png";
                    Add_Inv.Order = ToolbarItemOrder.Primary;
                    Add_Inv.Clicked += AddInv_Clicked;
                    ToolbarItems.Add(Add_Inv);

                }

            LogintoAPP.Icon = "switch_app.png";
            LogintoAPP.Order = ToolbarItemOrder.Primary; 
            LogintoAPP.Clicked += LogintoAPP_Clicked;
            ToolbarItems.Add(LogintoAPP);

            }
            catch(Exception)
            {
               
            }
        }
        protected override void OnAppearing()
        {
            // Runs on every appearance, so returning to this page puts the app back in cloud mode
            // and clears any manual registration flag.
            Global.On_Cloud = (byte)MODE.CLOUD_MODE;
            Global.Manual_Registration = false;

            
        }

        protected override void OnDisappearing()
        {
            // Leaving the page, including by replacing MainPage, drops back to offline mode.
            Global.On_Cloud = (byte)MODE.OFFLINE_MODE;
            base.OnDisappearing();
        }

        /// <summary>
        /// Guards against a second switch starting while one is still running (0 idle, 1 busy).
        /// Every exit path of LogintoAPP_Clicked resets it to 0.
        /// </summary>
        int Switching_To_Inteface_busy = 0;


        /// <summary>
        /// Reads one input register (function 4) at 0xC000 from unit 1 and returns 0 if the read
        /// succeeds. If the read throws, it shows the inverter prompt, opens the Wi-Fi popup aimed
        /// at inverters and polls once a second until the selection ends. It then returns 1
        /// whatever was chosen.
        /// </summary>
        public async Task<int> test_inverter()//設備位置×=1,居家型=1
        {
            try
            {
                
                Modbus modbus = new Modbus();
                modbus.RecieveAndCheck(1, 4, 0XC000, 1);
                modbus.bytetovalue(modbus.recievedata, 1);
                return 0;
            }
            catch
            {
                //offline
                await DisplayAlert("", Lang_Output[4], "ok");
                WiFi_Control_Center.Scan_Target = (byte)WIFI_SCAN_TYPE.FOR_INVERTER;
                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                return 1;
            }
        }

        /// <summary>
        /// The same inverter read with no UI. It appends W9- before the read and W10- on failure to
        /// Settings.Log_Item_6, leaving a trace of each probe.
        /// </summary>
        public async Task<int> testOnly_inverter()
        {
            try
            {
                Settings.Log_Item_6 += "W9-";
                Modbus modbus = new Modbus();
                modbus.RecieveAndCheck(1, 4, 0XC000, 1);
                modbus.bytetovalue(modbus.recievedata, 1);
                return 0;
            }
            catch
            {
                Settings.Log_Item_6 += "W10-";
                return 1;
            }
        }

        bool btn_IsRunning = false;
        async void AddInv_Clicked(object sender, EventArgs e)
        {
            // Cancel or dismissal returns text that matches neither option, so nothing is pushed.
            string action = await DisplayActionSheet("", Lang_Output[2], null, Lang_Output[0], Lang_Output[1]);
            // Set before any navigation so the Wi-Fi center knows which page a cancel should
            // return to.
            Global.WiFi_Control_Center_Cancel_Original_Page = "WebViewPage";
            if (String.Compare(action, Lang_Output[0]) == 0)
            {
                await Navigation.PushAsync(new CloudAddInvPage());
                btn_IsRunning = false;

            }
            else if (String.Compare(action, Lang_Output[1]) == 0)
            {
                await Navigation.PushAsync(new CloudNewPlantPage());
                btn_IsRunning = false;
                
            }
            
        }
        async void LogintoAPP_Clicked(object sender, EventArgs e)
        {
			// A tap while a switch is in progress is ignored.
			if (Switching_To_Inteface_busy == 0)
			{
			
				try
				{
				    Switching_To_Inteface_busy = 1;
					Global.nowpage = (int)NOWPAGE.MAIN;



					// Records that the user has switched into the app at least once.
					if (Settings.First_LoginToAPP == 0)
					{
						Settings.First_LoginToAPP = 1;
					}


					bool WiFIPopup = true;
					
			        // Repeats the probes after each Wi-Fi selection until a device answers or the
			        // user cancels the popup.
			        while (WiFIPopup)
			        {
					    // The data collector is probed first, so a connection that answers both
					    // reads is treated as a data collector.
					    if (await testOnly_dc1() == 0)
					    {
					        Global.Main_Entry = 1;
					        Global.count_HomeClicked = 0;
					        ToolbarItems.Clear();
						    Global.Switch_To_Inv_DC1 = (byte)INVERTER_TYPE.DC1;
					        // Replacing MainPage discards the whole navigation stack, this page
					        // included, so the loop ends here and no pop is needed.
					        Application.Current.MainPage = new DC1_MainPage();
					        WiFIPopup = false;
					    }
					    else if (await testOnly_inverter() == 0)
					    {
					        Global.Main_Entry = 1;
					        Global.count_HomeClicked = 0;
					        ToolbarItems.Clear();
						    Global.Switch_To_Inv_DC1 = (byte)INVERTER_TYPE.INVERTER;
					        Application.Current.MainPage = new MainPage();
					        WiFIPopup = false;
					    }
					    else
					    {
					        // Asks the popup to show its cancel button, which gives the user a way
					        // out of the loop. The flag is cleared again once the popup closes.
					        Global.WiFi_Control_Center_Need_Show_Cancel = true;
					        WiFi_Control_Center.Scan_Target = (byte)WIFI_SCAN_TYPE.FOR_DATA_LOGGER_1;
					        await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
					        // The popup runs on its own; this loop only waits, checking the static
					        // flag once a second.
					        while (WiFi_Control_Center.Is_Selecting_Device)
					        {
					            await Task.Delay(TimeSpan.FromSeconds(1));
					        }
					        Global.WiFi_Control_Center_Need_Show_Cancel = false;
					        // Only an explicit cancel press leaves the loop. Any other close of
					        // the popup leads to another round of probes.
					        if (Global.WiFi_Control_Center_Cancel_By_Pressed)
					        {
					            Global.WiFi_Control_Center_Cancel_By_Pressed = false;
								Switching_To_Inteface_busy = 0;
					            break;
					        }
					    }
					}
					Switching_To_Inteface_busy = 0;
				}
				catch(Exception )
				{
					Switching_To_Inteface_busy = 0;
				}
			}

        }

        void RefreshClicked(object sender, EventArgs e)
        {
            
            try
            {
                
                // Reloads the start URL, not the page currently shown, so any navigation inside
                // the site is lost.
                Browser.Source = Global.Web_URL;
            }
            catch {

            }
                
        }

        /// <summary>
        /// Reads one holding register (function 3) at 0x65 from unit 1 through RecieveAndCheckd. On
        /// failure it shows the data collector prompt and waits for the Wi-Fi popup aimed at data
        /// loggers, then returns 1.
        /// </summary>
        public async Task<int> test_dc1()//設備位置×=1,居家型=1
        {
            try
            {

                Modbus modbus = new Modbus();
                modbus.RecieveAndCheckd(1, 3, 0x65, 1);
                modbus.bytetovalue(modbus.recievedata, 1);
                return 0;
            }
            catch
            {
                //offline
                await DisplayAlert("", Lang_Display[0], "ok");
                WiFi_Control_Center.Scan_Target = (byte)WIFI_SCAN_TYPE.FOR_DATA_LOGGER_1;
                await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                return 1;
            }
        }
        /// <summary>
        /// The silent data collector probe used by the switch loop: 0 when the read succeeds, 1
        /// when it throws.
        /// </summary>
        public async Task<int> testOnly_dc1()
        {
            try
            {
                Modbus modbus = new Modbus();
                modbus.RecieveAndCheckd(1, 3, 0x65, 1);
                modbus.bytetovalue(modbus.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }
        void backClicked(object sender, EventArgs e)
        {
            // Steps back through the browser history first, and pops this page only when the
            // browser has no history left.
            if (Browser.CanGoBack)
            {
                Browser.GoBack();
            }
            else
            {
                Navigation.PopAsync();
            }
        }
        void forwardClicked(object sender, EventArgs e)
        {
            if (Browser.CanGoForward)
            {
                Browser.GoForward();
            }
        }

        protected override bool OnBackButtonPressed()
        {

            // Returning true consumes the hardware back button, so the user can leave this page
            // only through the toolbar switch.
            return true;
        }

        public class CustomWebView : WebView
        {
            /// <summary>
            /// A bindable Uri string that defaults to null. It holds the value for bindings;
            /// nothing in this page reads it.
            /// </summary>
            public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(CustomWebView), default(string));

            public string Uri
            {
                get { return (string)GetValue(UriProperty); }
                set { SetValue(UriProperty, value); }
            }
        }

        /// <summary>
        /// Values for Global.nowpage: MAIN is the home page of the main pages (0), WEBVIEW a value
        /// that no page map refreshes.
        /// </summary>
        enum NOWPAGE { MAIN = 0, WEBVIEW = 17 }

        /// <summary>
        /// The values of Global.LanguageSet, used as case labels.
        /// </summary>
        static class LANGUAGE
        {
            public const int EN = 0, CH = 1, DE = 2, FR = 3, JP = 4;
        }

        /// <summary>
        /// Global.On_Cloud: 1 while the portal is shown.
        /// </summary>
        enum MODE { OFFLINE_MODE = 0, CLOUD_MODE = 1 }

        /// <summary>
        /// WiFi_Control_Center.Scan_Target bits: 1 data collector, 2 inverter.
        /// </summary>
        enum WIFI_SCAN_TYPE { FOR_DATA_LOGGER_1 = 1, FOR_INVERTER = 2 }

        /// <summary>
        /// Global.Switch_To_Inv_DC1: the home pages of the other device skip their reads while it
        /// names the device switched to (HomePage on 2, the data collector's home pages on 1).
        /// </summary>
        enum INVERTER_TYPE { INVERTER = 1, DC1 = 2 }


    }





}
