/*
 * Menu handlers for the master-detail main page: each button tap resets Global.service_count, sets
 * IsBusy, waits one second on a background thread, then on the UI thread shows an alert, opens a
 * login popup or swaps the detail page through ChangeDetail. All of them share one gate,
 * Global.buttonbusy, which must be 0 for anything to happen and is set to 2 by the first handler
 * that passes it. Each button handler first refuses with an alert while Global.updating is set or
 * Global.countrystate is 0. The firmware, network and setting entries also consult the
 * data-collector model and Global.logbypoint, and otherwise fall back to the login popup after
 * recording Global.Main_Entry. go_to_cloud instead polls connectivity every three seconds until
 * the device is online or the wait is canceled, then replaces the whole application page with a
 * web view.
 */
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


/// 主選單
namespace Modbusbutton3
{
	public partial class DC1_MainPage : MasterDetailPage
	{
		/// <summary>
		/// Firmware update entry. It warns while updating or with no country set, opens the page
		/// directly for models 2 and 3 or a logbypoint login, and otherwise asks for a login through the popup.
		/// </summary>
		async void button_FWupdate_Clicked(System.Object sender, System.EventArgs e)
        {
			try
			{
                // Every handler here resets this shared counter before doing anything else.
                Global.service_count = 0;
                IsBusy = true;
                // The one-second wait blocks a thread-pool thread, not the UI thread. Alerts and
                // page changes must run on the UI thread, so they are posted back with
                // BeginInvokeOnMainThread. The await ends once that work is queued, not once it
                // has run.
                await Task.Run(() => {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            // Only one menu action passes while the gate is 0. This code sets it
                            // to 2 but never back to 0, so later taps do nothing until something
                            // else clears it.
                            if (Global.buttonbusy == 0)
                            {
                                // The gate is closed before the branches run, so a second tap
                                // queued during the same second finds it non-zero and is dropped.
                                Global.buttonbusy = 2;
                                if (Global.updating)
                                {
                                    // DisplayAlert is not awaited, so closeitem below runs while
                                    // the alert is still on screen.
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                                }
                                else if (Global.countrystate == 0)
                                {
                                    // The country check comes after the update check, so an update
                                    // in progress takes priority: with both conditions true, only
                                    // the text at index 4 is shown.
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                                }
                                else if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                                {
                                    // Models 2 and 3 skip the login and always get permission 2
                                    // here, whatever Global.Iaminstaller holds.
                                    Global.permission = 2;
                                    ChangeDetail(new DC1_FWupdateTabbedPage());
                                }
                                else if (!Global.logbypoint)
                                {
                                    // The popup push is not awaited. Main_Entry 3 is written right
                                    // after it is queued and marks the firmware entry as the one
                                    // that asked for the login.
                                    Navigation.PushPopupAsync(new DC1_PopupView());
                                    Global.Main_Entry = 3;
                                }
                                else
                                {
                                    ChangeDetail(new DC1_FWupdateTabbedPage());
                                }
                                // closeitem runs for every outcome inside the gate, including the
                                // two alert branches.
                                closeitem();
                            }                                                             
                        }
                        catch (Exception x1)
                        {
                        }
                    });
                    // The returned value is discarded; only the task's completion matters to the
                    // await.
                    return true;
                });
            }
            catch (Exception x2)
            {
            }
            // This runs once the UI work has been queued, so the busy flag can drop around the
            // time the navigation actually happens.
            if (IsBusy)
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Same gate and branch order as button_FWupdate_Clicked. The difference is that models 2
        /// and 3 get permission 2 only when Global.Iaminstaller is 1; otherwise permission keeps
        /// whatever value it already had.
        /// </summary>
        async void button_FWupdate_Clicked_LOCAL(System.Object sender, System.EventArgs e)
        {
            try
            {
                Global.service_count = 0;
                IsBusy = true;
                await Task.Run(() => {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                if (Global.updating)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                                }
                                else if (Global.countrystate == 0)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                                }
                                else if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                                {
                                    // For an installer value of 0, or anything other than 1,
                                    // permission is left untouched before the firmware page opens.
                                    if (Global.Iaminstaller == 1)
                                    {
                                        Global.permission = 2;
                                    }

                                    ChangeDetail(new DC1_FWupdateTabbedPage());
                                }
                                else if (!Global.logbypoint)
                                {
                                    // A failed push would throw inside the posted lambda and be
                                    // swallowed there. Main_Entry would then keep its previous
                                    // value.
                                    Navigation.PushPopupAsync(new DC1_PopupView());
                                    Global.Main_Entry = 3;
                                }
                                else
                                {
                                    ChangeDetail(new DC1_FWupdateTabbedPage());
                                }
                                // The menu is closed whether the tap produced an alert, a popup or
                                // a page change.
                                closeitem();
                            }                                
                        }
                        catch (Exception x1)
                        {
                        }
                    });                
                    return true;
                });
            }
            catch (Exception x2)
            {

            }
            if (IsBusy)
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Network entry. It follows the LOCAL firmware logic: models 2 and 3 open the network page
        /// directly, with permission 2 only for installers. Other models open it only after a
        /// logbypoint login and otherwise get the popup with Main_Entry 2.
        /// </summary>
        async void network_button_clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Global.service_count = 0;
                IsBusy = true;
                await Task.Run(() => {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                if (Global.updating)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                                }
                                else if (Global.countrystate == 0)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                                }
                                else if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                                {
                                    // As in the LOCAL firmware handler, a non-installer reaches
                                    // the network page without permission being set here.
                                    if (Global.Iaminstaller == 1)
                                    {
                                        Global.permission = 2;
                                    }

                                    ChangeDetail(new DC1_NetworkTabbedPage());
                                }
                                else if (Global.logbypoint)
                                {
                                    // The logbypoint test is written positively here, unlike the
                                    // firmware handlers, but the outcome is the same: logged in
                                    // goes straight to the page.
                                    ChangeDetail(new DC1_NetworkTabbedPage());
                                }
                                else
                                {
                                    Navigation.PushPopupAsync(new DC1_PopupView());
                                    // Entry number 2 tags the network menu, so the login flow can
                                    // tell it apart from firmware (3), settings (6) and home (1).
                                    Global.Main_Entry = 2;
                                }
                                closeitem();
                            }   
                        }
                        catch (Exception x1)
                        {
                        }
                    });                
                    return true;
                });
            }
            catch (Exception x2)
            {

            }
            if (IsBusy)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Settings entry. Unlike firmware and network, there is no model shortcut: every model
        /// needs a logbypoint login to reach the country setting page, or else gets the popup with
        /// Main_Entry 6.
        /// </summary>
        async void button_setting_Clicked(System.Object sender, System.EventArgs e)
		{
			try
			{
                Global.service_count = 0;
                IsBusy = true;
                await Task.Run(() => {
                    Task.Delay(1000).Wait();                
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                if (Global.updating)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                                }
                                else if (Global.countrystate == 0)
                                {
                                    // The countrystate check comes before the login branches, so
                                    // this handler never reaches the country setting page while
                                    // countrystate is 0.
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                                }
                                else if (!Global.logbypoint)
                                {
                                    Navigation.PushPopupAsync(new DC1_PopupView());
                                    Global.Main_Entry = 6;
                                }
                                else
                                {
                                    // Permission is forced to 0 before the country setting page
                                    // opens, replacing any 2 left by a firmware or network visit.
                                    Global.permission = 0;
                                    ChangeDetail(new DC1_CountrySetPage());
                                }                        
                                closeitem();
                            }                         
                        }
                        catch (Exception x1)
                        {
                        }
                    });
                    return true;
                });
            }
            catch (Exception x2)
            {

            }
            if (IsBusy)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Home entry. There is no login step; once the update and country checks pass, the
        /// data-collector model picks between the two home layouts.
        /// </summary>
        async void button_home_Clicked(System.Object sender, System.EventArgs e)
		{
			try
			{
                Global.service_count = 0;
                IsBusy = true;
                await Task.Run(() => {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                if (Global.updating)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                                }
                                else if (Global.countrystate == 0)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                                }
                                else
                                {
                                    // Main_Entry is set to 1 only when navigation goes ahead. The
                                    // alert paths leave the previous entry number in place.
                                    Global.Main_Entry = 1;
                                    // Model 1 or 3 gets DC1_HomePage. Model 2, 0 or any other
                                    // value falls to DC1_Home_Without_Meter, so model 2 is the
                                    // only one of 1 to 3 shown without it.
                                    if (Global.DataCollector_Model == 3 || Global.DataCollector_Model == 1)
                                    {
                                        ChangeDetail(new DC1_HomePage());
                                    }
                                    else
                                    {
                                        ChangeDetail(new DC1_Home_Without_Meter());
                                    }
                                }                          
                                closeitem();
                            }                       
                        }
                        catch (Exception x1)
                        {
                        }
                    });
                    return true;
                });
            }
            catch (Exception x3)
            {

            }
            if (IsBusy)
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Production entry: it needs only the shared update and country checks, with no model or
        /// login test.
        /// </summary>
        async void button_production_Clicked(System.Object sender, System.EventArgs e)
        {
			try
			{
                Global.service_count = 0;
                IsBusy = true;
                await Task.Run(() => {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                if (Global.updating)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                                }
                                else if (Global.countrystate == 0)
                                {
                                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                                }
                                else
                                {
                                    // This is the only outcome besides the two alerts; closeitem
                                    // follows in every case.
                                    ChangeDetail(new DC1_ProductionPage());
                                }                          
                                closeitem();
                            }                         
                        }
                        catch (Exception x1)
                        {
                        }
                    });
                    return true;
                });
            }
            catch (Exception x2)
            {
            }
            if (IsBusy)
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Inverter information entry, guarded by the same two checks as production.
        /// </summary>
        async void button_inverter_Clicked(System.Object sender, System.EventArgs e)
        {
			try
			{
                Global.service_count = 0;
                IsBusy = true;
                await Task.Run(() => {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                if (Global.updating)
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
                        catch (Exception x1)
                        {
                        }
                    });
                    return true;
                });
            }
            catch (Exception x2)
            {
            }
            if (IsBusy)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Cloud entry, using the same two checks; it opens CloudPage in the detail area and is
        /// separate from go_to_cloud below.
        /// </summary>
        async void button_cloud_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Global.service_count = 0;
                IsBusy = true;
                await Task.Run(() => {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                if (Global.updating)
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
                        catch (Exception x1)
                        {
                        }
                    });
                    return true;
                });
            }
            catch (Exception x2)
            {

            }
            if (IsBusy)
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// History entry, guarded by the same two checks.
        /// </summary>
        async void button_history_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Global.service_count = 0;
                IsBusy = true;
                await Task.Run(() => {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                if (Global.updating)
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
                        catch (Exception x1)
                        {
                        }
                    });
                    return true;
                });
            }
            catch (Exception x2)
            {

            }
            if (IsBusy)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Connection entry. It has the same two checks and also sets Global.fired.
        /// </summary>
        async void button_connection_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Global.service_count = 0;
                IsBusy = true;
                await Task.Run(() => {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            if (Global.buttonbusy == 0)
                            {
                                Global.buttonbusy = 2;
                                if (Global.updating)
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
                                // fired is set inside the gate on every path, including after an
                                // update or country alert, not only when the connection page
                                // opens.
                                Global.fired = true;
                                closeitem();
                            }                         
                        }
                        catch (Exception x1)
                        {
                        }
                    });
                    return true;
                });
            }
            catch (Exception x2)
            {
            }
            if (IsBusy)
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Guard against overlapping go_to_cloud loops: a tap while one is already polling does
        /// nothing. It is cleared only on cancel or after a connected pass.
        /// </summary>
        public bool Is_Running;
        /// <summary>
        /// Cancel request for the polling loop. It is checked only at the top of each pass and is
        /// reset to false when honoured.
        /// </summary>
        public bool Want_To_Cancel_Go_To_Cloud;
        /// <summary>
        /// go_to_cloud is async void and is not awaited, so the tap handler returns at once while
        /// the loop runs on.
        /// </summary>
        void cloud_Tapped(object sender, System.EventArgs e)
        {
            go_to_cloud();
        }

        /// <summary>
        /// Waits for connectivity and then leaves the menu for the web view. The spinner,
        /// Global.Switching_To_Cloud and Is_Running are set together at the start and cleared
        /// together on every exit: on cancel, or after the first pass that finds a connection.
        /// </summary>
        async void go_to_cloud()
        {
            try
            {
                // With Is_Running already true the whole body is skipped, so no second loop or
                // spinner starts.
                if (!Is_Running)
                {
                    main_loading.IsRunning = true;
                    Global.Switching_To_Cloud = true;
                    Is_Running = true;

                    while (true)
                    {
                        // A cancel made during the wait or the connectivity check is seen only on
                        // the next pass. A pass that finds a connection breaks out first and
                        // leaves the flag set.
                        if (Want_To_Cancel_Go_To_Cloud)
                        {
                            Want_To_Cancel_Go_To_Cloud = false;
                            Global.Switching_To_Cloud = false;
                            Is_Running = false;
                            main_loading.IsRunning = false;
                            break;
                        }

                        // The wait comes before the check, so even a device already online
                        // switches after about three seconds plus the one-second delay below.
                        await Task.Delay(3000);

                        // While offline the loop just repeats, about every three seconds, with no
                        // attempt limit; only a connection or a cancel ends it.
                        if (await Check_Internet() == 1)
                        {
                            Global.service_count = 0;
                            IsBusy = true;

                            await Task.Run(() =>
                            {
                                Task.Delay(1000).Wait();
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                try
                                {
                                    // If the shared gate is already closed, nothing is posted, but
                                    // the flags below are still cleared and the loop exits. The
                                    // tap then looks handled with no page change.
                                    if (Global.buttonbusy == 0)
                                    {
                                        Global.buttonbusy = 2;

                                        // Language setting 4 selects one of the two address
                                        // variants; every other value gets the other.
                                        if (Global.LanguageSet == 4)
                                        {
                                            Global.Web_URL = "https://monitor-portal.example/?p=contact&lang=ja-jp";
                                        }
                                        else
                                        {
                                            Global.Web_URL = "https://monitor-portal.example/?p=contact&lang=en-us";
                                        }

                                        // This replaces the application's root page, not just the
                                        // detail, so the master-detail menu is left behind. The
                                        // new root is wrapped in a NavigationPage.
                                        Application.Current.MainPage = new NavigationPage(new WebviewPage());
                                        closeitem();
                                    }                                    
                                }
                                catch (Exception x1)
                                {
                                    // Only this flag is reset on failure; Is_Running and the
                                    // spinner are cleared after the await below.
                                    Global.Switching_To_Cloud = false;
                                }
                                });
                                return true;
                            });

                            // The posted work may still be pending here, because the await
                            // finishes once it is queued.
                            if (IsBusy)
                            {
                                IsBusy = false;
                            }
                            // These are cleared whether or not the gate let the switch through, so
                            // a later tap can start a new loop.
                            Global.Switching_To_Cloud = false;
                            Is_Running = false;
                            main_loading.IsRunning = false;



                            // Leaving after one connected pass means the loop never retries, even
                            // if the posted switch did nothing.
                            break;
                        }
                    }
                }

            }
            catch (Exception x)
            {
            }
        }

        /// <summary>
        /// There is no await inside, so this completes synchronously and simply maps the
        /// connectivity plugin's IsConnected flag to 1 or 0. go_to_cloud treats 1 as online.
        /// </summary>
        async Task<int> Check_Internet()
        {
			if (CrossConnectivity.Current.IsConnected)
			{
				return 1;
			}
			else
			{
				return 0;
			}
        }


    }
}
