/*
 * Builds the app's master-detail shell and ties each side-menu item to a screen. The constructor
 * shows the assembly version, sets a platform-dependent top margin and starts on the main detail
 * page. It then attaches one tap handler per menu item. Most handlers first require test_inverter
 * to return 0, then mark the page busy, wait a second on a worker thread and return to the main
 * thread. There the shared Global.buttonbusy flag gates the action: a wait alert shows while
 * Global.updating or Global.scanning is set, otherwise the detail page is replaced or a PopupView
 * is pushed with Global.Main_Entry naming the target.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms.Xaml;
using System.Reflection;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            // InitializeComponent has to run first because VersionLabel, CStack and every menu
            // item used below are created by it from the XAML; touching them before this call
            // would hit unset fields.
            InitializeComponent();
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            VersionLabel.Text = version.ToString();
            // iOS and Windows Phone get a 60-unit top margin on CStack; Android and every other
            // platform get no top margin, so the last two branches produce the same 2,0,2,0
            // thickness.
            if ((Device.OS == TargetPlatform.iOS) || (Device.OS == TargetPlatform.WinPhone))
                CStack.Margin = new Thickness(2, 60, 2, 0);
            else if (Device.OS == TargetPlatform.Android)
                CStack.Margin = new Thickness(2, 0, 2, 0);
            else
                CStack.Margin = new Thickness(2, 0, 2, 0);

            // Wrapping the start page in a NavigationPage gives the detail area its own navigation
            // stack, and IsPresented false keeps the side menu closed at startup.
            Detail = new NavigationPage(new MainDetailPage());
            IsPresented = false;

            // History entry; the handlers below repeat its flow and differ mainly in what they
            // open.
            OpLogItem.Tapped += async (sender, e) =>
            {
                // The counter is zeroed on every tap before any check, so it resets even when the
                // tap is later turned away.
                Global.service_count = 0;

                // Only a result of 0 lets the tap go on; any other value ends the handler without
                // setting IsBusy or changing pages.
                var retvalue = await test_inverter();
                if (retvalue == 0)
                {
                    IsBusy = true;
                    // The wait runs on a thread-pool thread with a blocking Wait, so the UI thread
                    // stays free to show the busy indicator during that second.
                    var res = await Task.Run(() =>
                    {
                        Task.Delay(1000).Wait();

                        // Alerts and page changes must happen on the main thread, so the work is
                        // queued there; the worker returns as soon as it has queued it, not after
                        // the block has run.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                // Global.buttonbusy gates the action one tap at a time: a tap
                                // proceeds only if it reads 0, and it is set to 2 at once, so a
                                // second queued tap finds it taken. This file only ever sets it to
                                // 2, never back to 0.
                                if (Global.buttonbusy == 0)
                                {
                                    Global.buttonbusy = 2;// busy
                                    // Updating is tested before scanning, so when both flags are
                                    // set the update message is the one shown.
                                    if (Global.updating)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.UPDATING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else if (Global.scanning)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.SEARCHING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else
                                        ChangeDetail(new HistoryPage());

                                    // closeitem runs whichever branch was taken, after the alert
                                    // or the page change.
                                    closeitem();
                                }
                            }
                            catch (Exception ex) { }
                        });
                        // The worker's result is always true, so the check below never skips
                        // clearing IsBusy.
                        return true;
                    });
                    // IsBusy therefore clears about one second after the tap, which can be before
                    // the queued main-thread block has finished.
                    if (res)
                        IsBusy = false;
                }
            };

            // Configuration entry; same checks and gating as the history entry, opening
            // ConfigPage.
            OpSetItem.Tapped += async (sender, e) =>
            {
                Global.service_count = 0;

                var retvalue = await test_inverter();
                if (retvalue == 0)
                {
                    IsBusy = true;
                    var res = await Task.Run(() =>
                    {
                        Task.Delay(1000).Wait();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {

                                // Same gate as above: only a buttonbusy of 0 lets this tap act,
                                // and it is claimed by setting 2.
                                if (Global.buttonbusy == 0)
                                {
                                    Global.buttonbusy = 2;// busy
                                    if (Global.updating)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.UPDATING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else if (Global.scanning)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.SEARCHING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else
                                        ChangeDetail(new ConfigPage());
                                    // Runs after the alert or ConfigPage, so the menu is handled
                                    // the same way on every path.
                                    closeitem();
                                }
                            }
                            catch (Exception)
                            {

                            }
                        });
                        return true;
                    });
                    if (res)
                        IsBusy = false;
                }
            };

            // Grid-setting entry; beyond the shared checks it needs inverter information and
            // branches on Global.logbypoint.
            OpGridSetItem.Tapped += async (sender, g) =>
            {
                Global.service_count = 0;

                var retvalue = await test_inverter();
                if (retvalue == 0)
                {
                    IsBusy = true;
                    var res = await Task.Run(() =>
                    {
                        Task.Delay(1000).Wait();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                if (Global.buttonbusy == 0)
                                {
                                    Global.buttonbusy = 2;// busy
                                    if (Global.updating)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.UPDATING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else if (Global.scanning)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.SEARCHING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else
                                    {
                                        // With logbypoint false the user goes through a PopupView
                                        // first, and Main_Entry records GRID_PANEL as the
                                        // destination; with it true the grid page opens directly.
                                        if (Global.logbypoint == false)
                                        {

                                            // Get_Inv_Info runs synchronously on the main thread;
                                            // a false result shows a fixed English failure alert
                                            // and opens nothing.
                                            if (Get_Inv_Info() == true)
                                            {
                                                // PushAsync is not awaited, so Main_Entry is set
                                                // right after the push starts rather than after the
                                                // popup appears.
                                                PopupNavigation.PushAsync(new PopupView(), true);
                                                Global.Main_Entry = (byte)MAIN_ENTRY.GRID_PANEL;
                                            }
                                            else
                                                DisplayAlert("", "get inverter info failed.", "OK");
                                        }
                                        else
                                        {
                                            if (Get_Inv_Info() == true)
                                            {
                                                // permission is set to 0 before Inv_GridSettingPage
                                                // is created on the direct path.
                                                Global.permission = 0;
                                                ChangeDetail(new Inv_GridSettingPage());
                                            }
                                            else
                                                DisplayAlert("", "get inverter info failed.", "OK");
                                        }
                                    }
                                    // Reached after the popup, the page change or the failure
                                    // alert alike.
                                    closeitem();
                                }
                            }
                            catch (Exception e) { }
                        });
                        return true;
                    });
                    if (res)
                        IsBusy = false;
                }
            };
            // Firmware-update entry does not call test_inverter, so it goes ahead whatever state
            // the inverter is in.
            OpUpdate.Tapped += async (sender, e) =>
            {
                Global.service_count = 0;
                IsBusy = true;
                var res = await Task.Run(() =>
                {
                    Task.Delay(1000).Wait();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {

                            // Same buttonbusy gate as the other entries; a non-zero value makes
                            // the tap do nothing.
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;// busy
                                // The last else pairs with the Is_Japan_Series test: Japan series
                                // models open UpdatePage directly, all others push a PopupView
                                // with Main_Entry set to FW_UPDATE.
                                if (Global.updating)
                                    DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                        lang.Lang_Display[(int)Define.UPDATING_DETAIL],
                                        lang.Lang_Display[(int)Define.OK]);
                                else if (Global.scanning)
                                    DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                        lang.Lang_Display[(int)Define.SEARCHING_DETAIL],
                                        lang.Lang_Display[(int)Define.OK]);
                                else
                                    if (Global.Is_Japan_Series == true)
                                    ChangeDetail(new UpdatePage());
                                else
                                {
                                    PopupNavigation.PushAsync(new PopupView(), true);
                                    Global.Main_Entry = (byte)MAIN_ENTRY.FW_UPDATE;
                                }
                                // closeitem follows every branch, including the wait alerts.
                                closeitem();
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    });
                    return true;
                });

                // As in the other entries, the busy indicator clears once the one-second worker
                // ends.
                if (res)
                    IsBusy = false;
            };

            // Cloud entry; same checks and gating, opening CloudPage.
            OpSettingItem.Tapped += async (sender, e) =>
            {
                Global.service_count = 0;

                var retvalue = await test_inverter();
                if (retvalue == 0)
                {
                    IsBusy = true;
                    var res = await Task.Run(() =>
                    {
                        Task.Delay(1000).Wait();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {

                                if (Global.buttonbusy == 0)
                                {
                                    Global.buttonbusy = 2;// busy
                                    if (Global.updating)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.UPDATING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else if (Global.scanning)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.SEARCHING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else
                                        ChangeDetail(new CloudPage());

                                    // Runs whether CloudPage opened or a wait alert was shown.
                                    closeitem();
                                }
                            }
                            catch (Exception ex) { }
                        });
                        return true;
                    });
                    if (res)
                        IsBusy = false;
                }
            };
            // Inverter entry; same checks and gating, opening InverterPage.
            OpInvItem.Tapped += async (sender, e) =>
            {
                Global.service_count = 0;

                var retvalue = await test_inverter();
                if (retvalue == 0)
                {
                    IsBusy = true;
                    var res = await Task.Run(() =>
                    {
                        Task.Delay(1000).Wait();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {

                                if (Global.buttonbusy == 0)
                                {
                                    Global.buttonbusy = 2;// busy
                                    if (Global.updating)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.UPDATING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else if (Global.scanning)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.SEARCHING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else
                                        ChangeDetail(new InverterPage());

                                    // Runs whether InverterPage opened or a wait alert was shown.
                                    closeitem();
                                }
                            }
                            catch (Exception ex) { }
                        });
                        return true;

                    });
                    if (res)
                        IsBusy = false;
                }
            };

            // Inverter-setting entry never swaps the detail page itself; it pushes a PopupView and
            // records INV_SETTING in Main_Entry.
            OpInvSetItem.Tapped += async (sender, e) =>
            {
                Global.service_count = 0;

                var retvalue = await test_inverter();
                if (retvalue == 0)
                {
                    IsBusy = true;
                    var res = await Task.Run(() =>
                    {
                        Task.Delay(1000).Wait();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                if (Global.buttonbusy == 0)
                                {
                                    Global.buttonbusy = 2;// busy
                                    if (Global.updating)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.UPDATING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else if (Global.scanning)
                                        DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                            lang.Lang_Display[(int)Define.SEARCHING_DETAIL],
                                            lang.Lang_Display[(int)Define.OK]);
                                    else
                                    {
                                        // The push is not awaited, so Main_Entry is written while
                                        // the popup is still being shown.
                                        PopupNavigation.PushAsync(new PopupView(), true);
                                        Global.Main_Entry = (byte)MAIN_ENTRY.INV_SETTING;
                                    }

                                    closeitem();
                                }
                            }
                            catch (Exception ex) { }
                        });
                        return true;
                    });
                    if (res)
                        IsBusy = false;
                }
            };

            // Web entry skips test_inverter and builds the login URL before the busy delay, so
            // Global.Web_URL is already set when WebviewPage is created on the main thread.
            OpWebItem.Tapped += async (sender, e) =>
            {
                Global.service_count = 0;

                // LanguageSet 4 selects ja-jp and any other value en-us. Email and password go
                // through Uri.EscapeDataString with null turned into empty text, so a value such
                // as "a b&c" becomes "a%20b%26c" and cannot split the query string.
                if (Global.LanguageSet == 4)
                    Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(Settings.Cloud_Email ?? "") + "&password=" + Uri.EscapeDataString(Settings.Cloud_Pw ?? "") + "&lang=ja-jp";
                else
                    Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(Settings.Cloud_Email ?? "") + "&password=" + Uri.EscapeDataString(Settings.Cloud_Pw ?? "") + "&lang=en-us";
                // From here the flow matches the other entries: busy indicator, one-second wait,
                // then the gated action on the main thread.
                IsBusy = true;
                var res = await Task.Run(() =>
                {
                    Task.Delay(1000).Wait();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            // Same gate: a buttonbusy other than 0 means the tap opens nothing and
                            // closeitem is not called.
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;// busy
                                if (Global.updating)
                                    DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                        lang.Lang_Display[(int)Define.UPDATING_DETAIL],
                                        lang.Lang_Display[(int)Define.OK]);
                                else if (Global.scanning)
                                    DisplayAlert(lang.Lang_Display[(int)Define.PLEASE_WAIT],
                                        lang.Lang_Display[(int)Define.SEARCHING_DETAIL],
                                        lang.Lang_Display[(int)Define.OK]);
                                else
                                    ChangeDetail(new WebviewPage());

                                // closeitem runs after WebviewPage opens or after a wait alert.
                                closeitem();
                            }
                        }
                        catch (Exception ex) { }
                    });
                    return true;
                });
                // Clears the busy indicator once the worker returns, which can happen before
                // WebviewPage has been pushed.
                if (res)
                    IsBusy = false;
            };


        }
    }
}
