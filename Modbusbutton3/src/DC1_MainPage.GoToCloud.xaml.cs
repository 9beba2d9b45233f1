/*
 * Menu actions of the main master-detail page that open the app's sections, plus the flow that
 * hands the user over to the cloud web portal. Each Open_ method blocks its caller for one second,
 * then queues work on the UI thread. That work runs only when Global.buttonbusy is 0 and sets it
 * to 2. It refuses with an alert while Global.updating is true or Global.countrystate is 0.
 * Otherwise it swaps Detail through ChangeDetail or shows the login popup, and Global.Main_Entry
 * records which entry was used (1 home, 2 network, 3 update, 4 DRM, 6 Modbus). Go_To_Cloud is
 * guarded by Is_Going_To_Cloud, may first send the user through the Wi-Fi picker popup, and then
 * replaces the whole MainPage with the web view or the login page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using XLabs.Forms.Controls;
using System.Threading.Tasks;
using Plugin.Settings;
using System.Net.Http;
using Rg.Plugins.Popup.Extensions;




namespace Modbusbutton3
{
    public partial class DC1_MainPage : MasterDetailPage
    {
        /// <summary>
        /// Two public string fields with preset values. As public fields, Json.NET would serialize
        /// them under these names, giving {"url":"inv_upgrade_get","request":"status"}.
        /// </summary>
        public class inv_upgrade_get
        {
            public string url = "inv_upgrade_get";
            public string request = "status";
        }
        /// <summary>
        /// Returns true as soon as the UI work is queued, before it runs, so the result says
        /// nothing about whether a page opened. Home has two targets: DataCollector_Model 1 or 3
        /// gets DC1_HomePage, and any other value, for example 2, gets DC1_Home_Without_Meter.
        /// </summary>
        bool Open_Home()
        {
            // Wait() blocks the calling thread for the full second, so called on the UI thread it
            // freezes the screen for that second. The same line opens every Open_ method here.
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Nothing happens unless buttonbusy is 0. Setting it to 2 at once makes a
                    // second tap queued behind this one fall through silently, and nothing in this
                    // file sets it back to 0.
                    if (Global.buttonbusy==0){
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            // DisplayAlert is not awaited, so closeitem below runs while the alert
                            // is still on screen.
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else
                        {
                            Global.Main_Entry = 1; // record from where the user are entering this plain
                            if (Global.DataCollector_Model == 3 || Global.DataCollector_Model == 1)
                            {
                                ChangeDetail(new DC1_HomePage());
                            }
                            else
                            {
                                ChangeDetail(new DC1_Home_Without_Meter());
                            }
                        }
                        // closeitem runs on all three branches, including after an alert replaced
                        // the navigation.
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }
        /// <summary>
        /// Production, Inverter Info and History follow Home's pattern with a single target page
        /// and no model check.
        /// </summary>
        bool Open_Production()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else
                        {
                            ChangeDetail(new DC1_ProductionPage());
                        }
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }
        bool Open_Inverter_Info()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else
                        {
                            ChangeDetail(new DC1_InverterInfoPage());
                        }
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }
        bool Open_History()
        {

            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else
                        {
                            ChangeDetail(new DC1_HistoryTabbedPage());
                        }
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }
        bool Open_Connection()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else
                        {
                            ChangeDetail(new DC1_Connection_InverterPage());
                        }
                        // fired is set on every branch inside the gate, including when an alert is
                        // shown instead of the connection page.
                        Global.fired = true;
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }
        /// <summary>
        /// Modbus needs a login first unless Global.logbypoint is true. When it is false,
        /// DC1_PopupView is shown. When it is true, the popup is skipped and the country-setting
        /// page opens directly.
        /// </summary>
        bool Open_Modbus()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else if (Global.logbypoint == false)
                        {
                            Navigation.PushPopupAsync(new DC1_PopupView());
                            // PushPopupAsync is not awaited, so Main_Entry is set while the popup
                            // is still opening.
                            Global.Main_Entry = 6; // record from where the user are entering this plain
                        }
                        else
                        {
                            Global.permission = 0; // to set user as the dealer mode
                            ChangeDetail(new DC1_CountrySetPage());
                        }
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }
        /// <summary>
        /// Network has three routes. Collector models 2 and 3 open the page without a login, and
        /// permission becomes 2 there only when Iaminstaller is 1. Other models open it when
        /// logbypoint is true and get the login popup when it is false. Example: model 1 with
        /// logbypoint false reaches the popup and sets Main_Entry to 2.
        /// </summary>
        bool Open_Network()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                        {
                            if (Global.Iaminstaller == 1)
                            {
                                Global.permission = 2;
                            }
                            ChangeDetail(new DC1_NetworkTabbedPage()); // no need to execute any login command
                        }
                        else if (Global.logbypoint == true)
                        {
                            ChangeDetail(new DC1_NetworkTabbedPage());
                        }
                        else
                        {
                            Navigation.PushPopupAsync(new DC1_PopupView());
                            Global.Main_Entry = 2; // record from where the user are entering this plain
                        }
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }


        /// <summary>
        /// Unlike the other entries, this skips the updating and countrystate checks and replaces
        /// the whole MainPage, not Detail, with a web view of the contact page.
        /// </summary>
        bool Open_Contact_Us()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        // LanguageSet 4 picks the ja-jp contact page, and every other value falls
                        // back to en-us. Go_To_Cloud makes the same choice for its login URL.
                        if (Global.LanguageSet == 4)
                        {
                            Global.Web_URL = "https://portal.example/?p=contact&lang=ja-jp";
                        }
                        else
                        {
                            Global.Web_URL = "https://portal.example/?p=contact&lang=en-us";
                        }
                        Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new WebviewPage());
                        closeitem();
                    }
                }
                catch
                {
                    // This catch clears Switching_To_Cloud, unlike the empty catches of the other
                    // Open_ methods.
                    Global.Switching_To_Cloud = false;
                }



            });
            return true;
        }
        /// <summary>
        /// For firmware update, models 2 and 3 always get permission 2 and the page, while Network
        /// first checks Iaminstaller. Other models need logbypoint true to skip the popup, and
        /// otherwise Main_Entry becomes 3.
        /// </summary>
        bool Open_FW_Update()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                        {
                            Global.permission = 2;
                            ChangeDetail(new DC1_FWupdateTabbedPage()); // no need to execute any login command
                        }
                        else if (Global.logbypoint == false)
                        {
                            Navigation.PushPopupAsync(new DC1_PopupView());
                            Global.Main_Entry = 3; // record from where the user are entering this plain
                        }
                        else
                        {
                            ChangeDetail(new DC1_FWupdateTabbedPage());
                        }
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }
        /// <summary>
        /// Cloud, Install and Webview follow the plain pattern: the two checks, then a new page in
        /// Detail.
        /// </summary>
        bool Open_Cloud_Page()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else
                        {
                            ChangeDetail(new CloudPage());
                        }
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }
        bool Open_Install()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else
                        {
                            ChangeDetail(new InstallPage());
                        }
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }

        bool Open_Webview()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else
                        {
                            // Here the web view goes into Detail and keeps the menu, while Contact
                            // Us and Go_To_Cloud replace MainPage.
                            ChangeDetail(new WebviewPage());
                        }
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }

        /// <summary>
        /// DRM has no logbypoint shortcut. Any model other than 2 or 3 always goes through the
        /// login popup, with Main_Entry 4.
        /// </summary>
        bool Open_DRM()
        {
            System.Threading.Tasks.Task.Delay(1000).Wait();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;
                        if (Global.updating == true)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                        {
                            Global.permission = 2;
                            ChangeDetail(new DC1_DRM0TabbedPage()); // no need to execute any login command
                        }
                        else
                        {
                            Navigation.PushPopupAsync(new DC1_PopupView());
                            Global.Main_Entry = 4; // record from where the user are entering this plain
                        }
                        closeitem();
                    }
                }
                catch
                {

                }
            });
            return true;
        }

        /// <summary>
        /// Async void, so callers can neither await this nor catch its exceptions. The flow is:
        /// internet check, optional Wi-Fi picker, cancel checks, then the login URL and the page
        /// switch, all under one busy gate.
        /// </summary>
        async void Go_To_Cloud()
        {
            // Is_Going_To_Cloud blocks re-entry while an earlier call is still awaiting. The early
            // returns and the end of the method clear it.
            if (Is_Going_To_Cloud)
                return;
            Is_Going_To_Cloud = true;

            var result = await Check_Internet();
            // Only a result of exactly 1 skips the Wi-Fi picker. Any other value, such as -1, goes
            // through it.
            if (result != 1)
            {
                // A cancel requested during the internet check ends the flow here without the
                // picker. The flag is consumed so the next call starts clean.
                if (Want_To_Cancel_Go_To_Cloud)
                {
                    Want_To_Cancel_Go_To_Cloud = false;
                    Is_Going_To_Cloud = false;
                    return;
                }

                // Tells the Wi-Fi popup to offer a Cancel button. It is cleared again once
                // selection ends.
                Global.WiFi_Control_Center_Need_Show_Cancel = true;
                await DisplayAlert("", lang.Lang_Display[16], "ok");
                WiFi_Control_Center.Scan_Target = 4; // set for IP collection.
                await Navigation.PushPopupAsync(new WiFi_Control_Center());

                // Polls once a second until the popup reports selection finished. There is no
                // timeout, so the method waits here as long as Is_Selecting_Device stays true.
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }

                Global.WiFi_Control_Center_Need_Show_Cancel = false;
            }

            // Checked on both paths, so a cancel pressed in the popup ends the flow here and the
            // flag is reset for the next call.
            if (Global.WiFi_Control_Center_Cancel_By_Pressed)
            {
                Global.WiFi_Control_Center_Cancel_By_Pressed = false;
                Is_Going_To_Cloud = false;
                return;
            }

            // Set before the busy gate, so when buttonbusy is not 0 nothing opens and
            // Switching_To_Cloud stays true.
            Global.Switching_To_Cloud = true;
            Global.service_count = 0;

            try
            {
                if (Global.buttonbusy == 0)
                {
                    // ToCloud_busy marks the switch as running. The logged-in path and the catch
                    // set it back to 0.
                    ToCloud_busy = 1;
                    Global.buttonbusy = 2;
                    // Logged-in users go to the web portal. All others get LoginPage as the new
                    // MainPage, with Switching_To_Cloud cleared first.
                    if (Global.IsLogged == 1)
                    {
                        if (Global.LanguageSet == 4)
                        {
                            Global.Web_URL = WebURL.URL + "includes/app_login.php?email="
                                                                  + Uri.EscapeDataString(Settings.Cloud_Email ?? "") + "&password="
                                                                  + Uri.EscapeDataString(Settings.Cloud_Pw ?? "") + "&lang=ja-jp";
                        }
                        else
                        {
                            Global.Web_URL = WebURL.URL + "includes/app_login.php?email="
                                                                  + Uri.EscapeDataString(Settings.Cloud_Email ?? "") + "&password="
                                                                  + Uri.EscapeDataString(Settings.Cloud_Pw ?? "") + "&lang=en-us";
                        }

                        // The URL is built before these checks, so Web_URL changes even when an
                        // alert stops the switch.
                        if (Global.updating == true)
                        {
                            await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                        }
                        else if (Global.countrystate == 0)
                        {
                            await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                        }
                        else
                        {
                            // Replaces MainPage outright, which drops this master-detail page and
                            // its navigation stack.
                            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new WebviewPage());
                        }
                        closeitem();
                        ToCloud_busy = 0;
                    }
                    else
                    {
                        Global.Switching_To_Cloud = false;
                        Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                }
            }
            catch
            {
                // Any exception inside the try shows the same message, Lang_Display[16], as the
                // earlier no-connection prompt.
                await DisplayAlert("", lang.Lang_Display[16], "OK");
                ToCloud_busy = 0;
            }
            Is_Going_To_Cloud = false;
        }
    }
}
