/*
 * Connects the Android device to a named Wi-Fi network and confirms the link by reading over
 * Modbus. Retry_Connect_WiFi makes up to three passes, each with a different strategy: reuse a
 * saved network, add one with a given or fallback password, or remove it and ask the user for a
 * password in a popup. After each attempt it calls Check_Inv_Connection. The page fields
 * Target_SSID, Retry and PW_Input_Done carry state across these steps.
 */
using System;
using System.Threading.Tasks;
using Modbusbutton3;
using Xamarin.Forms;
using Android.Net.Wifi;
using Android.Content;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
	public partial class CA_Upgrade_Page : ContentPage
	{

		/// <summary>
		/// Success means only that the Modbus read and byte conversion threw no exception; any
		/// exception gives false. Nothing is awaited, so it runs synchronously.
		/// </summary>
		private async Task<bool> Check_Inv_Connection()
        {
            Modbus Connection_modbus = new Modbus();
            try
            {
                Connection_modbus.RecieveAndCheck(1, 4, 49152, 1);
                byte[] incomingBytes = Connection_modbus.recievedata;
                Connection_modbus.bytetovalue(incomingBytes, 1); return true;
            }
            catch { return false; }
        }


        /// <summary>
        /// Returns true as soon as any pass passes the Modbus check, and false after three failed
        /// passes or on any exception.
        /// </summary>
        public async Task<bool> Retry_Connect_WiFi(string SSID, string PW)
        {
            try
            {
                WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                // networkPriority actually holds a network id; -1 means the SSID has no saved
                // configuration.
                int networkPriority = -1; Target_SSID = SSID;
                // Polls once per second with no upper limit until the configured-network list is
                // available.
                while (wifiManager.ConfiguredNetworks == null) { await Task.Delay(TimeSpan.FromSeconds(1)); }
                for (int i = 0; i < wifiManager.ConfiguredNetworks.Count; i++)
                {
                    // Saved SSIDs are compared in double-quoted form, matching how the
                    // configurations below store them.
                    if (String.Compare(wifiManager.ConfiguredNetworks[i].Ssid, "\"" + SSID + "\"") == 0)
                    {
                        networkPriority = wifiManager.ConfiguredNetworks[i].NetworkId; break;
                    }
                }
                // Retry and pointer rise together, so each of the three branches gets at most one
                // pass, in order.
                wifiManager.Disconnect(); Retry = 0; int pointer = 0;
                while (pointer < 3)
                {
                    // With a saved network, pass 0 tries it and pass 1 skips. With no saved
                    // network, pass 0 skips and pass 1 adds one.
                    if (networkPriority != -1 && Retry == 0)
                    {
                        wifiManager.EnableNetwork(networkPriority, true);
                        wifiManager.Reconnect();
                        if (await Check_Inv_Connection())
                        {
                            return true;
                        }
                    }
                    else if (networkPriority == -1 && Retry == 1)
                    {
                        // An empty password is replaced by a fixed fallback before the network is
                        // added.
                        if (PW == "") { PW = "DEFAULT_WIFI_PASSWORD"; }
                        WifiConfiguration wifiConfig = new WifiConfiguration();
                        wifiConfig.Ssid = "\"" + SSID + "\"";
                        wifiConfig.PreSharedKey = "\"" + PW + "\"";
                        wifiConfig.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
                        networkPriority = wifiManager.AddNetwork(wifiConfig);
                        wifiManager.SaveConfiguration();
                        wifiManager.EnableNetwork(networkPriority, true);
                        wifiManager.Reconnect();
                        if (await Check_Inv_Connection())
                        {
                            return true;
                        }
                    }
                    else if (Retry == 2)
                    {
                        // The id is looked up again because pass 1 may have added the network.
                        for (int i = 0; i < wifiManager.ConfiguredNetworks.Count; i++)
                        {
                            if (String.Compare(wifiManager.ConfiguredNetworks[i].Ssid, "\"" + SSID + "\"") == 0)
                            {
                                networkPriority = wifiManager.ConfiguredNetworks[i].NetworkId; break;
                            }
                        }
                        // If removal fails, go_Method is awaited, and the popup is still shown
                        // afterwards.
                        if (!wifiManager.RemoveNetwork(networkPriority))
                        {
                            await go_Method();
                        }
                        await Navigation.PushPopupAsync(new WiFi_Password_Input_CA(), true);
                        // Waits indefinitely, checking once per second, for the popup's password
                        // entry to set PW_Input_Done.
                        while (PW_Input_Done == false) { await Task.Delay(TimeSpan.FromSeconds(1)); }
                        WifiConfiguration wifiConfig = new WifiConfiguration();
                        wifiConfig.Ssid = "\"" + SSID + "\"";
                        PW = WiFi_Password_Input_CA.Input_Pwd;
                        wifiConfig.PreSharedKey = "\"" + PW + "\"";
                        wifiConfig.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
                        networkPriority = wifiManager.AddNetwork(wifiConfig);
                        wifiManager.SaveConfiguration();
                        wifiManager.EnableNetwork(networkPriority, true);
                        if (await Check_Inv_Connection()) { return true; }
                    }
                    Retry++; pointer++;
                }
                return false;
            }
            catch { return false; }
        }
	}
}
