/*
 * Runs an inverter firmware update from this page. The click handler locks the buttons and, when
 * Check_Internet returns nonzero, opens the WiFi_Control_Center popup for device selection. It
 * then retries loading and sorting the hex file until one attempt works or the user declines, and
 * re-enables the controls at the end. The static flags Global.updating and Global.scanning are
 * shared with Scan: either flag being set blocks a new update or scan. Is_Selecting_Device is
 * polled once a second, so each wait lasts until something else clears that flag.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ModernHttpClient;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class UpdatePage : ContentPage
    {
        private async void updateinv_Clicked(object sender, EventArgs e)
        {
            // Drives the retry loop. It starts true so the first attempt runs, and only a user
            // choosing to retry sets it back to true.
            bool answer = true;
            loadhex.IsEnabled = false;
            Btn_Scan_Inverter.IsEnabled = false;
            updateinv.IsVisible = false;
            try
            {
                if(await WiFi_Control_Center.Check_Internet() != 0)
                {
                    // The flag is set before the popup is pushed, so the polling loop below waits
                    // for the selection instead of finishing at once.
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[46], "ok");
                    WiFi_Control_Center.Scan_Target = 4;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                // The flags are checked after the device wait, so an update or scan that started
                // during that wait is reported rather than overlapped.
                if (Global.updating)//升级中
                {
                    await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.scanning)//扫描中
                {
                    await DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                }
                else
                {
                    Loading_Downloading.IsRunning = true;
                    Lb_Download_Status.IsVisible = true;
                    Lb_Download_Status.Text = Lang_Output[19];
                    Status.TextColor = Color.FromHex("33B9FF");
                    Exceptshow1.Text = "";
                    Exceptshow2.Text = "";
                    Exceptshow3.Text = "";
                    Exceptshow4.Text = "";
                    Exceptshow5.Text = "";
                    Exceptshow6.Text = "";
                    FV.Text = "";
                    // Set before the loop so that Scan and later clicks refuse to start while
                    // attempts run.
                    Global.updating = true;
                    updateinv.IsEnabled = true;
                    updateinv.IsVisible = false;
                    while (answer)
                    {
                        // The connection check runs again on every retry, not just once before the
                        // loop.
                        if (await WiFi_Control_Center.Check_Internet() != 0)
                        {
                            WiFi_Control_Center.Is_Selecting_Device = true;
                            await DisplayAlert("", Lang_Display[46], "ok");
                            WiFi_Control_Center.Scan_Target = 4;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center());
                            while (WiFi_Control_Center.Is_Selecting_Device)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                        }
                        // Cleared before each attempt, so success leaves the loop unless a retry
                        // prompt sets it again; each continue re-tests it.
                        answer = false;
                        if (await ProcessHexFileAsync() == 0)
                        {
                            Status.Text = Lang_Output[14];//合法水印
                            // Shows the version as SV[0] "." SV[1]; for example, SV values 2 and 5
                            // display as "2.5".
                            FV.Text = myHexInfo.SV[0] + "." + myHexInfo.SV[1];
                            if (await SortHexInit() == 0)
                            {
                                Lb_Download_Status.Text = Lang_Display[1];
                                updateinv.IsEnabled = true;
                                updateinv.IsVisible = true;
                                // The updating flag is cleared and the UI is reset before
                                // Trigger_Scan runs the follow-up scan.
                                Global.updating = false;
                                Loading_Downloading.IsRunning = false;
                                Lb_Download_Status.IsVisible = false;
                                Btn_Scan_Inverter.IsVisible = true;
                                await Trigger_Scan();
                            }
                            else
                            {
                                // This DisplayAlert overload returns true for the accept button
                                // (Lang_Output[28]), which repeats the loop, and false for
                                // Lang_Output[29], which ends it with the failure state below.
                                answer = await DisplayAlert("", Lang_Output[27], Lang_Output[28], Lang_Output[29]);
                                if (!answer)
                                {
                                    Lb_Download_Status.Text = Lang_Display[31];
                                    Global.updating = false;
                                    updateinv.IsVisible = false;
                                    Loading_Downloading.IsRunning = false;
                                    Btn_Scan_Inverter.IsVisible = false;
                                }
                            }
                            continue;
                        }
                        else
                        {
                            answer = await DisplayAlert("", Lang_Output[27], Lang_Output[28], Lang_Output[29]);
                            if (!answer)
                            {
                                Lb_Download_Status.Text = Lang_Display[32];
                                Global.updating = false;
                                Loading_Downloading.IsRunning = false;
                                Btn_Scan_Inverter.IsVisible = false;
                            }
                            continue;
                        }
                    }
                }


            }
            catch (Exception)
            {
                // Clears the flag so an exception cannot leave later update or scan requests
                // refused forever.
                Global.updating = false;
                Loading_Downloading.IsRunning = false;
                Lb_Download_Status.Text = Lang_Display[32];
            }
            // Reached after success, a declined retry or an exception, so the controls always come
            // back enabled.
            Loading_Downloading.IsRunning = false;
            loadhex.IsEnabled = true;
            Btn_Scan_Inverter.IsVisible = true;
            Btn_Scan_Inverter.IsEnabled = true;
            updateinv.IsEnabled = true;
        }

        private async void Scan()
        {
            if (Global.updating)//升级中
            {
                // Not awaited, so Scan returns while the alert is still showing.
                DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                return;
            }
            if(Global.scanning)//扫描中
            {
                DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                return;
            }
            else
            {
                // Is_Selecting_Device is not set here, so the wait below only loops if the flag is
                // already true.
                WiFi_Control_Center.Scan_Target = 4;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
        }
        /// <summary>
        /// Returns 1 when Check_Internet is nonzero or throws, and 0 otherwise, so callers treat an
        /// exception the same as a failed check.
        /// </summary>
        public async Task<int> Check_Wifi()
        {
            try
            {
                if (await WiFi_Control_Center.Check_Internet() != 0)
                {
                    return 1;
                }
                return 0;
            }
            catch
            {
                return 1;
            }
        }

    }
}
