using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ModernHttpClient;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    [XamlFilePath ( "UpdatePage.xaml" )]
    public partial class UpdatePage : ContentPage
    {
        private async void updateinv_Clicked(object sender, EventArgs e)
        {
            bool answer = true;
            loadhex.IsEnabled = false;
            Btn_Scan_Inverter.IsEnabled = false;
            updateinv.IsVisible = false;
            try
            {
                if(await WiFi_Control_Center.Check_Internet() != 0)
                {
                    // Set before the popup is pushed, so the wait loop below cannot fall through
                    // before a device is chosen.
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[46], "ok");
                    WiFi_Control_Center.Scan_Target = 4;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    // Polls once a second until Is_Selecting_Device turns false.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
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
                    // While this is set, a second click or Scan only shows the busy alert.
                    Global.updating = true;
                    updateinv.IsEnabled = true;
                    updateinv.IsVisible = false;
                    // Repeats the Wi-Fi check and the file steps while the user picks the accept
                    // button on the failure prompt. answer is cleared first, so a success, or a
                    // decline, ends the loop.
                    while (answer)
                    {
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
                        answer = false;
                        if (await ProcessHex() == 0)
                        {
                            Status.Text = Lang_Output[14];//合法水印
                            // Version is shown as SV[0].SV[1]; for example 2 and 5 give "2.5".
                            FV.Text = myHexInfo.SV[0] + "." + myHexInfo.SV[1];
                            if (await CalcuHex() == 0)
                            {
                                Lb_Download_Status.Text = Lang_Display[1];
                                updateinv.IsEnabled = true;
                                updateinv.IsVisible = true;
                                // Updating is cleared before the scan starts, because Scan refuses
                                // to run while it is set.
                                Global.updating = false;
                                Loading_Downloading.IsRunning = false;
                                Lb_Download_Status.IsVisible = false;
                                Btn_Scan_Inverter.IsVisible = true;
                                await Trigger_Scan();
                            }
                            else
                            {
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
                Global.updating = false;
                Loading_Downloading.IsRunning = false;
                Lb_Download_Status.Text = Lang_Display[32];
            }
            // Runs after success, decline or exception, so the hex and scan controls always come
            // back.
            Loading_Downloading.IsRunning = false;
            loadhex.IsEnabled = true;
            Btn_Scan_Inverter.IsVisible = true;
            updateinv.IsEnabled = true;
        }
        /// <summary>
        /// Handshake, two boot requests, processor select, bank select, then flash, in that order.
        /// The first step that fails throws, so later steps are not tried. Returns 0 on success and
        /// 1 on any failure.
        /// </summary>
        public async Task<int> StartUpdate()
        {
            // Clears the per-step results left by an earlier run.
            Exceptshow1.Text = "";
            Exceptshow2.Text = "";
            Exceptshow3.Text = "";
            Exceptshow4.Text = "";
            Exceptshow5.Text = "";
            Exceptshow6.Text = "";
            try
            {
                // The handshake also counts as passed whenever Upgradeing_N2 is set, whatever
                // TCPGetPIDCmd returns.
                if (await TCPGetPIDCmd(0) == 0 || Upgradeing_N2)
                {
                    Exceptshow1.Text = Lang_Display[33];
                }
                else
                {
                    Exceptshow1.Text = Lang_Display[34];
                    throw updatefail;
                }
                if (await ReqBoot1Tcp(0) == 0)
                {
                    Exceptshow2.Text = Lang_Display[35];
                }
                else
                {
                    Exceptshow2.Text = Lang_Display[36];
                    throw updatefail;
                }
                if (await ReqBoot2Tcp(0) == 0)
                {
                    Exceptshow3.Text = Lang_Display[37];
                }
                else
                {
                    Exceptshow3.Text = Lang_Display[38];
                    throw updatefail;
                }
                Task.Delay(2000).Wait(); //使其产生阻塞
                if (await ProcessorSelectTCP(0) == 0)
                {
                    Exceptshow4.Text = Lang_Display[39];
                }
                else
                {
                    Exceptshow4.Text = Lang_Display[40];
                    throw updatefail;
                }

                if (await BankSelectTCP(0) == 0)
                {
                    Exceptshow5.Text = Lang_Display[41];
                    Loading_Upgrading.IsRunning = true;
                    Status.IsVisible = true;
                    Status.Text = Lang_Output[18];
                    Status.Text = Lang_Output[7];

                }
                else
                {
                    Exceptshow5.Text = Lang_Display[42];
                    throw updatefail;
                }

                // UpdateFlash runs on a pool thread. A nonzero result throws there, and the await
                // rethrows it into the catch below, so a flash failure is reported the same way as
                // a failed step.
                await Task.Run(async () => {
                    int ret = await UpdateFlash();
                    if (ret == 0)
                    {
                        Status.Text = lang.Lang_Output[9];
                    }
                    else
                    {
                        throw updatefail;
                    }
                });
                Status.IsVisible = false;


                return 0;     
            }
            catch (Exception ex)
            {
                Global.updating = false;
                Model_picker.IsEnabled = true;
                Type_picker.IsEnabled = true;
                updateinv.IsVisible = true;
                Exceptshow6.Text = ex.ToString();
                await DisplayAlert(Lang_Display[16], Lang_Display[17], "OK");
                Status.Text = Lang_Display[2];
                Status.TextColor = Color.Red;       
                Loading_Upgrading.IsRunning = false;
                Status.IsVisible = false;
                return 1;
            }

        }

        /// <summary>
        /// Does nothing but show an alert while an update or scan is in progress. Otherwise it
        /// opens device selection and waits for it to close.
        /// </summary>
        private async void Scan()
        {
            if (Global.updating)//升级中
            {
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
                WiFi_Control_Center.Scan_Target = 4;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
        }
        /// <summary>
        /// Returns 0 only when Check_Internet returns 0; a nonzero result or an exception gives 1.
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
