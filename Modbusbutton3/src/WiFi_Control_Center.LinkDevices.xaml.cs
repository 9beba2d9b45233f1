/*
 * Brings the device onto a chosen router or onto two device networks, using a password popup and
 * probing each network once joined. The loops poll shared fields once per second instead of taking
 * results from the popup. Check_SSID gates each connection attempt, Update_Password carries the
 * typed password, and Target_Update_SSID names the network being prompted for. The device
 * connection methods append progress markers to log strings in Settings, so the log shows which
 * branch each pass took.
 */
using OxyPlot.Series;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;
using XLabs.Platform.Services;

namespace Modbusbutton3
{
    public partial class WiFi_Control_Center : PopupPage
    {
        /// <summary>
        /// Turns Wi-Fi on if needed, then retries the router connection until it succeeds. There is
        /// no attempt limit, and the only value it returns is true.
        /// </summary>
        public async Task<bool> Link_Scan_Devices_02()
        {
            if (await Is_WiFi_Enabled() == false) await Set_WiFI_Enable(true);

            bool Router_Connected = false;

            // For the "4G" target, every failed attempt opens the password popup, whatever the
            // router's capability string says.
            if (Target_Router_SSID == "4G")
            {
                while (Router_Connected == false)
                {
                    if (Check_SSID == true)
                    {
                        Router_PW = Update_Password;
                        Router_Connected = await Connect_Target_Router();
                        if (Router_Connected == false)
                        {
                            // Clearing Check_SSID stops further attempts until it is set true
                            // again. The loop keeps waiting one second per pass in the meantime.
                            Check_SSID = false;
                            Target_Update_SSID = Target_Router_SSID;
                            await Navigation.PushPopupAsync(new WiFi_Password_Input());
                        }
                    }
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
            else
            {
                while(Router_Connected == false)
                {
                    if (Check_SSID == true)
                    {
                        Router_PW = Update_Password;
                        Router_Connected = await Connect_Target_Router();
                        if(Router_Connected == false)
                        {
                            Check_SSID = false;
                            Target_Update_SSID = Target_Router_SSID;
                            // A WEP or WPA capability, in either letter case, opens the password
                            // popup. Any other capability sets Check_SSID back to true, so the
                            // next pass retries with the same Update_Password.
                            if ((Target_Router_Capability.Contains("WEP")) | (Target_Router_Capability.Contains("wep")))
                                await Navigation.PushPopupAsync(new WiFi_Password_Input());
                            else if ((Target_Router_Capability.Contains("WPA")) | (Target_Router_Capability.Contains("wpa")))
                                await Navigation.PushPopupAsync(new WiFi_Password_Input());
                            else
                                Check_SSID = true;
                        }
                    }
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }

            return true;
        }

        /// <summary>
        /// Opens the password popup for the target router and waits until Check_SSID becomes true.
        /// It then returns the password and clears Update_Password so a later call cannot reuse it.
        /// </summary>
        public async Task<string> Get_Router_Password()
        {
            Check_SSID = false;
            Target_Update_SSID = Target_Router_SSID;
            await Navigation.PushPopupAsync(new WiFi_Password_Input());

            while (Check_SSID == false)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            string ret = Update_Password;
            Update_Password = "";
            return ret;
        }

        public async Task<bool> Connect_DC1()
        {
            try
            {
                Settings.Log_Item_Scan += "a2-";
                // 검색기능에 대한 테스트 진행
                bool collected_data = false;
                int cnt = 0;
                // A network id of -1 skips the polling loop entirely, so the method returns false.
                int networkid = await Connect_Existed_SSID(Target_DC1_SSID, 0);
                Settings.Log_Item_Scan += "a3-";

                // Allows at most 20 passes with a one-second delay each, so it gives up after
                // roughly 20 seconds.
                while ((!collected_data) && (cnt < 20) && (networkid != -1))
                {
                    cnt++;
                    Settings.Log_Item_Scan += "a4-";
                    // Passes only when the reported SSID equals the target wrapped in double
                    // quotes. For example, a target of AB matches the reported value "AB"
                    // including its quotes.
                    if (!((WiFi.ConnectionInfo.SSID == "0x") || (WiFi.ConnectionInfo.SSID != ("\"" + Target_DC1_SSID + "\""))))
                    {
                        Settings.Log_Item_Scan += "a6-";
                        collected_data = await test_router();
                        Settings.Log_Item_Scan += "a61-";
                    }
                    else
                    {
                        Settings.Log_Item_Scan += "a5-";
                    }
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }

                if (collected_data)
                {
                    Settings.Log_Item_Scan += "a7-";
                    // A successful probe still counts as failure if the currently connected SSID
                    // no longer equals the target.
                    if (String.Compare(Get_Current_Connected_SSID(1), Target_DC1_SSID) != 0)
                    {
                        Settings.Log_Item_Scan += "a8-";
                        collected_data = false;
                    }
                }
                return collected_data;
            }
            catch
            {
                // Any exception during connecting or probing is reported as a plain false.
                return false;
            }
        }

        public async Task<bool> Connect_Inv()
        {
            try
            {
                Settings.Log_B2 += "3-";
                // 검색기능에 대한 테스트 진행
                bool collected_data = false;
                int cnt = 0;
                int networkid = await Connect_Existed_SSID(Target_Inv_SSID, 1);

                while ((!collected_data) && (cnt < 20) && (networkid != -1))
                {
                    Settings.Log_B2 += "24-";
                    // This loop waits before each check, whereas Connect_DC1 checks first and
                    // waits afterwards.
                    await Task.Delay(TimeSpan.FromSeconds(1));

                    cnt++;
                    if (!((WiFi.ConnectionInfo.SSID == "0x") || (WiFi.ConnectionInfo.SSID != ("\"" + Target_Inv_SSID + "\""))))
                    {
                        Settings.Log_B2 += "26-";

                        collected_data = await test_router_old();

                        if (collected_data)
                        {
                            // The SSID recheck and the network removal run only when bit 0 of
                            // Scan_Target is set and bit 3 is clear. For example, 1 qualifies but
                            // 9 does not. Otherwise the result of test_router_old stands as is.
                            if (((Scan_Target & 1) == 1) && ((Scan_Target & 8) != 8))
                            {
                                Settings.Log_B2 += "27-";

                                if (collected_data)
                                {
                                    Settings.Log_B2 += "28-";

                                    if (String.Compare(Get_Current_Connected_SSID(2), Target_Inv_SSID) != 0)
                                    {
                                        collected_data = false;
                                    }
                                }
 
                                Settings.Log_B2 += "29-";
                                // The saved network is removed whether or not the SSID recheck
                                // succeeded.
                                WiFi.RemoveNetwork(networkid);
                            }
                        }
                    }
                    else
                    {
                        Settings.Log_B2 += "25-";
                    }
                    Settings.Log_B2 += "30-";
                }
                return collected_data;
            }
            catch(Exception ex)
            {
                // The full exception text is appended to the log before false is returned.
                Settings.Log_B2 += "31-" + ex.ToString();
                return false;
            }
        }
    }
}
