/*
 * Page switching for the side menu of this MasterDetailPage. Each Show* method blocks its calling
 * thread for one second, then queues work on the UI thread that runs only when Global.buttonbusy
 * is 0. That work sets buttonbusy to 2, checks Global.updating and then Global.scanning, and
 * either shows an alert, swaps the detail page, or opens a PopupView after recording a target in
 * Global.Main_Entry. GoToLogin later reads Main_Entry to choose the page that follows the popup,
 * so the values set here (5 to 8) must match its branches. The two button handlers leave the menu
 * for an upgrade page or send a Modbus request after the user confirms.
 */
using System;

using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Modbusbutton3
{
    public partial class MainPage : MasterDetailPage
    {
        private static bool Is_polling_1 = false;
        private static bool Is_polling_2 = false;
        private static bool Build_pooling_1 = true;
        private static bool Build_polling_2 = true;

        /// <summary>
        /// Shared pattern for every Show* method: wait one second, then queue a UI-thread block
        /// gated on buttonbusy. When buttonbusy is not 0 the queued block does nothing and no page
        /// changes. When it is 0, it sets buttonbusy to 2, so later Show* calls are ignored until
        /// something sets it back to 0. Outcome priority: updating, then scanning, then the
        /// HomePage swap.
        /// </summary>
        private bool ShowHomePage()
        {
            // Wait() blocks whatever thread calls this method for the full second before the UI
            // work is even queued. The page change itself happens later, when the main thread runs
            // the queued block.
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            // Updating is checked before scanning, so when both flags are true
                            // only the updating alert appears.
                            if (Global.updating == true)
                            {
                                // DisplayAlert is not awaited, so the code goes straight on to
                                // closeitem while the alert is still on screen.
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }
                            else
                            {
                                ChangeDetail(new HomePage());

                            }
                            // Runs on every path inside the gate, including the two alert paths,
                            // but never when buttonbusy was already non-zero.
                            closeitem();
                        }



                    }
                    catch (Exception e) { }
                }
            );
            // The true is returned once the block is queued, before it runs, so it says nothing
            // about whether the page actually changed.
            return true;

        }
        /// <summary>
        /// Same gate and alert order as ShowHomePage; the normal path shows an EnergyPage.
        /// </summary>
        private bool ShowEnergyPage()
        {
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }
                            else
                            {
                                ChangeDetail(new EnergyPage());

                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;

        }
        /// <summary>
        /// Same flow as ShowHomePage, with the delay and the queueing on separate statements; the
        /// normal path shows a MonitorPage.
        /// </summary>
        private bool ShowMonitorPage()
        {
            Task.Delay(1000).Wait();
            Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }
                            else
                            {
                                ChangeDetail(new MonitorPage());

                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;

        }

        /// <summary>
        /// Same gated flow; the normal path shows a HistoryPage.
        /// </summary>
        private bool ShowHistoryPage()
        {
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }
                            else
                            {
                                ChangeDetail(new HistoryPage());

                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;

        }
        /// <summary>
        /// Same gated flow; the normal path creates a CloudPage, the same page type ShowCloudPage
        /// opens.
        /// </summary>
        private bool ShowConfigPage()
        {
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }
                            else
                            {
                                ChangeDetail(new CloudPage());

                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;
        }




        /// <summary>
        /// Grid settings need inverter data first, so both normal paths call Get_Inv_Info and show
        /// a plain alert when it returns false. Global.logbypoint decides the route: when false, a
        /// PopupView is shown and Main_Entry 6 makes GoToLogin open SettingPage afterwards. When
        /// true, SettingPage opens at once with permission 0.
        /// </summary>
        private bool ShowGridSettingPage()
        {
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }
                            else
                            {
                                if (Global.logbypoint == false)
                                {

                                    // Get_Inv_Info is called on the UI thread inside the queued
                                    // block, so the screen waits for it to return before the
                                    // branch is chosen.
                                    if (Get_Inv_Info() == true)
                                    {
                                        // PushAsync is not awaited, so Main_Entry is assigned
                                        // right after the push starts rather than after the popup
                                        // closes.
                                        PopupNavigation.PushAsync(new PopupView(), true);
                                        Global.Main_Entry = 6;
                                    }
                                    else
                                    {
                                        // Unlike the other alerts, this text and button label are
                                        // fixed strings, not entries from lang.Lang_Display.
                                        DisplayAlert("", "get inverter info failed.", "OK");
                                    }

                                }
                                else
                                {
                                    if (Get_Inv_Info() == true)
                                    {
                                        // Permission is set to 0 before SettingPage is
                                        // constructed, so anything that reads it during
                                        // construction sees 0. GoToLogin's entry 9 branch follows
                                        // the same order.
                                        Global.permission = 0;
                                        ChangeDetail(new SettingPage());

                                    }
                                    else
                                    {
                                        DisplayAlert("", "get inverter info failed.", "OK");
                                    }
                                }

                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;

        }



        /// <summary>
        /// Update has three outcomes after the usual updating and scanning checks. When
        /// Global.Is_Japan_Series is true, UpdatePage opens directly. Otherwise a PopupView is
        /// shown with Main_Entry 7, which GoToLogin maps to UpdatePage.
        /// </summary>
        private bool ShowUpdatePage()
        {
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }
                            else if (Global.Is_Japan_Series == true)
                            {
                                ChangeDetail(new UpdatePage());

                            }
                            else
                            {
                                // For example, a non-Japan-series device gets Main_Entry 7 here;
                                // when GoToLogin runs with installer_goLogin true, it reaches the
                                // entry 7 branch and opens UpdatePage.
                                PopupNavigation.PushAsync(new PopupView(), true);
                                Global.Main_Entry = 7;

                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;

        }

        /// <summary>
        /// Same gated flow; the normal path shows a CloudPage.
        /// </summary>
        private bool ShowCloudPage()
        {
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }
                            else
                            {
                                ChangeDetail(new CloudPage());

                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;

        }

        /// <summary>
        /// Same gated flow; the normal path shows an InverterPage.
        /// </summary>
        private bool ShowInverterPage()
        {
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }

                            else
                            {
                                ChangeDetail(new InverterPage());

                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;

        }

        /// <summary>
        /// The normal path never swaps the detail page here. It shows a PopupView and sets
        /// Main_Entry to 5, which GoToLogin maps to InstallPage.
        /// </summary>
        private bool ShowInstallPage()
        {
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }

                            else
                            {
                                PopupNavigation.PushAsync(new PopupView(), true);
                                Global.Main_Entry = 5;

                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;

        }

        /// <summary>
        /// Opens WebviewPage directly without the connectivity check that GoToLogin's entry 0
        /// branch makes before opening the same page.
        /// </summary>
        private bool ShowWebviewPage()
        {
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }

                            else
                            {

                                ChangeDetail(new WebviewPage());

                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;

        }

        /// <summary>
        /// Goes through the popup like ShowInstallPage; Main_Entry 8 maps to OtherPage in
        /// GoToLogin.
        /// </summary>
        private bool ShowOtherPage()
        {
            Task.Delay(1000).Wait(); Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Global.buttonbusy == 0)
                        {
                            Global.buttonbusy = 2;//to prevent button cross trigger to do more things
                            if (Global.updating == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                            }
                            else if (Global.scanning == true)
                            {
                                DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);

                            }

                            else
                            {
                                PopupNavigation.PushAsync(new PopupView(), true);
                                Global.Main_Entry = 8;
                            }
                            closeitem();
                        }

                    }
                    catch (Exception e) { }
                }
            );
            return true;

        }




        /// <summary>
        /// Follows up after the popup: acts only when installer_goLogin is true, then picks the
        /// detail page from Global.Main_Entry. Values 1 and 3 both lead to HomePage, and 9 leads to
        /// SettingPage after resetting permission. A value outside 0 to 9 clears the flag and
        /// changes nothing.
        /// </summary>
        async void GoToLogin()
        {
            if (installer_goLogin == true)
            {
                // The flag is cleared before any await. A second call made while test_internet is
                // still pending therefore finds it false and does nothing, so navigation is not
                // repeated.
                installer_goLogin = false;
                if (Global.Main_Entry == 0)
                {
                    // Entry 0 opens WebviewPage only when test_internet returns 0. Any other
                    // result leaves the current detail page in place, and the flag stays cleared.
                    int test = await test_internet();
                    if (test == 0)
                        ChangeDetail(new WebviewPage());
                }
                else if (Global.Main_Entry == 1)
                {
                    ChangeDetail(new HomePage());

                }
                else if (Global.Main_Entry == 2)
                {

                    ChangeDetail(new CloudPage());
                }
                else if (Global.Main_Entry == 3)
                {
                    // Entry 3 leads to the same HomePage as entry 1.
                    ChangeDetail(new HomePage());
                }
                else if (Global.Main_Entry == 4)
                {
                    ChangeDetail(new InstallerRegister());
                }
                else if (Global.Main_Entry == 5)
                {
                    ChangeDetail(new InstallPage());
                }
                else if (Global.Main_Entry == 6)
                {
                    ChangeDetail(new SettingPage());
                }
                else if (Global.Main_Entry == 7)
                {
                    ChangeDetail(new UpdatePage());
                }
                else if (Global.Main_Entry == 8)
                {
                    ChangeDetail(new OtherPage());

                }
                else if (Global.Main_Entry == 9)
                {
                    // Mirrors the logbypoint branch of ShowGridSettingPage: permission is reset to
                    // 0, then SettingPage is created.
                    Global.permission = 0;
                    ChangeDetail(new SettingPage());

                }

            }
        }

        /// <summary>
        /// The alert is awaited, so the user must dismiss it before the globals are set and the app
        /// leaves this menu.
        /// </summary>
        async void btnC1_Clicked()
        {
            await DisplayAlert("", Lang_Display[16], "ok");
            // Both globals are set before CA_Upgrade_Page is constructed, so anything that reads
            // them during construction already sees true and "HomePage".
            Global.Back_From_Ca_Upgrade = true;
            Global.CA_Upgrade_Direction_From_Page = "HomePage";
            // Replacing Application.Current.MainPage swaps out the whole root, this
            // MasterDetailPage included, for a navigation stack holding only the upgrade page.
            Application.Current.MainPage = new NavigationPage(new CA_Upgrade_Page());

        }

        /// <summary>
        /// Sends a Modbus request only after an informational alert and an explicit confirmation.
        /// The Modbus instance is created before either prompt and is used only on the Yes path.
        /// </summary>
        async void btnC2_Clicked()
        {
            Modbus device1 = new Modbus();

            await DisplayAlert(Lang_Display[2], Lang_Display[3], "ok");
            // The cancel label is an empty string and there is no destruction button, so only
            // "Yes" and "No" are listed. Any result other than exactly "Yes", including dismissal,
            // skips the request.
            if (await DisplayActionSheet(Lang_Display[4], "", null, "Yes", "No") == "Yes")
            {
                // The four arguments are passed as literals, and the call is not awaited or
                // checked here, so the handler ends right after making it.
                device1.RecieveAndCheck(1, 6, 60519, 2);
            }
        }
    }
}
