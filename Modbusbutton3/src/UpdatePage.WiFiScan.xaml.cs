using System;
using System.Net.Http;
using Xamarin.Forms;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

using XLabs.Ioc;
using XLabs.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Newtonsoft.Json.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using ModernHttpClient;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Web;
using OxyPlot.Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

#if __ANDROID__
using Android.Net.Wifi;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Provider;
using MediaStore = Android.Provider.MediaStore;
#endif

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePage : ContentPage
    {
		async Task Btn_WiFiScan_Click(object sender, EventArgs args) 
		{
            Lb_Scanning_Status.Text = Lang_Output[10];
			Btn_Scan_Inverter.IsEnabled = false;
            updateinv.IsVisible = false;
            loading_scanning.IsRunning = true;
            Clear_UI();
            SL_Inv_Info.IsVisible = true;
            bool sametest = false;

            List<string> WifiSSIDList = new List<string>();
			List<int> WifiLevelList = new List<int>();
			List<string> WifiInvNameList = new List<string>(); 

            //Androit WifiScan
            Android.Net.Wifi.WifiManager wifi = (Android.Net.Wifi.WifiManager)Android.App.Application.Context.GetSystemService(Android.App.Application.WifiService);
            wifi.StartScan();

            await Task.Delay(TimeSpan.FromSeconds(5));

            for (int i = 0; i < wifi.ScanResults.Count; i++)
            {
                if (WifiSSIDList.Count == 30) break;
                if (WifiSSIDList.Contains(wifi.ScanResults[i].Ssid) == false)
                {
                    WifiSSIDList.Add(wifi.ScanResults[i].Ssid);
                    WifiLevelList.Add(wifi.ScanResults[i].Level);
                }
            }
             
            int inverternumber = 0;
            for (int i = 0; i < WifiSSIDList.Count; i++)
            {
                 
                sametest = false; 
                for (int j = 0; j < i; j++)
                {
                    if(WifiSSIDList[i] == WifiSSIDList[j])
                    {
                        sametest = true;
                        break;
                    }
                }
             
                if(sametest == false)
                {
                    WiFi_Scan_SSID_List.Add(WifiSSIDList[i]);
                    if (WifiSSIDList[i].Contains("Delta-") && WifiSSIDList[i].Length >= 17 && WifiSSIDList[i].Length <= 23)
                    {
                        Lb_SN_Title.IsVisible = true;
                        Status_Title.IsVisible = true;
                        updateinv.IsVisible = true;
                        Strength_Title.IsVisible = true;
                        inverternumber += 1;
                        if(inverternumber == 30)break;
                        StackLayout SL = SL_Inv_Info.FindByName<StackLayout>("Stack_" + inverternumber.ToString());
                        SL.IsVisible = true;
                        CheckBox C = SL.FindByName<CheckBox>("Checkbox_" + inverternumber.ToString());
                        C.IsChecked = true;
                        Label LB = SL.FindByName<Label>("Lb_SN_" + inverternumber.ToString());
                        LB.Text = WifiSSIDList[i];
                        Label Lb = SL.FindByName<Label>("Lb_dBm_" + inverternumber.ToString());
                        Lb.Text = WifiLevelList[i].ToString();
                        if(WifiLevelList[i] <= -75)
                        {
                            Lb.TextColor = Color.Gray;
                            LB.TextColor = Color.Gray;
                        }
                        else
                        {
                            Lb.TextColor = Color.Blue;
                            LB.TextColor = Color.Blue;
                        }
                        Label Status = SL.FindByName<Label>("Status_" + inverternumber.ToString());
                        Status.Text = "";
                        Status.TextColor = Color.FromHex("#0086FF");
                    }
                }
                 
            }

            Btn_Scan_Inverter.IsEnabled = true;
            loading_scanning.IsRunning = false;
            Lb_Scanning_Status.Text = "";
            Lb_Scanning_Note.IsVisible = true;
		}

        public async void WiFi_Scan_SSID(object sender, EventArgs args)
        {
            Lb_Scanning_Status.Text = Lang_Output[10];
            Btn_Scan_Inverter.IsEnabled = false;
            updateinv.IsVisible = false;
            loading_scanning.IsRunning = true;
            Clear_UI();
            SL_Inv_Info.IsVisible = true;
            bool sametest = false;

            List<string> WifiSSIDList = new List<string>();
            List<int> WifiLevelList = new List<int>();
            List<string> WifiInvNameList = new List<string>();
          
            Android.Net.Wifi.WifiManager wifi = (Android.Net.Wifi.WifiManager)Android.App.Application.Context.GetSystemService(Android.App.Application.WifiService);
            wifi.StartScan();

            await Task.Delay(TimeSpan.FromSeconds(5));

            for (int i = 0; i < wifi.ScanResults.Count; i++)
            {
                if (WifiSSIDList.Count == 30) break;
                if (WifiSSIDList.Contains(wifi.ScanResults[i].Ssid) == false)
                {
                    WifiSSIDList.Add(wifi.ScanResults[i].Ssid);
                    WifiLevelList.Add(wifi.ScanResults[i].Level);
                }
            }
             
            int inverternumber = 0;
            for (int i = 0; i < WifiSSIDList.Count; i++)
            {
                 
                sametest = false;
                for (int j = 0; j < i; j++)
                {
                    if (WifiSSIDList[i] == WifiSSIDList[j])
                    {
                        sametest = true;
                        break;
                    }
                }
                
                if (sametest == false)
                {
                    WiFi_Scan_SSID_List.Add(WifiSSIDList[i]);
                    if (WifiSSIDList[i].Contains("Delta-") && WifiSSIDList[i].Length >= 17 && WifiSSIDList[i].Length <= 23)
                    {
                        Lb_SN_Title.IsVisible = true;
                        Status_Title.IsVisible = true;
                        updateinv.IsVisible = true;
                        Strength_Title.IsVisible = true;
                        inverternumber += 1;
                        if (inverternumber == 30) break;
                        StackLayout SL = SL_Inv_Info.FindByName<StackLayout>("Stack_" + inverternumber.ToString());
                        SL.IsVisible = true;
                        CheckBox C = SL.FindByName<CheckBox>("Checkbox_" + inverternumber.ToString());
                        C.IsChecked = true;
                        Label LB = SL.FindByName<Label>("Lb_SN_" + inverternumber.ToString());
                        LB.Text = WifiSSIDList[i];
                        Label Lb = SL.FindByName<Label>("Lb_dBm_" + inverternumber.ToString());
                        Lb.Text = WifiLevelList[i].ToString();
                        Label Status = SL.FindByName<Label>("Status_" + inverternumber.ToString());
                        Status.Text = "";
                        Status.TextColor = Color.FromHex("#0086FF");
                    }
                }
                 
            }

            Btn_Scan_Inverter.IsEnabled = true;
            loading_scanning.IsRunning = false;
            Lb_Scanning_Status.Text = "";
        }
         
        public async Task<bool> test_inv()
        {
            try {
                Modbus xx = new Modbus();
                xx.RecieveAndCheck(1, 0x04, 0xc000, 1);
                xx.bytetovalue(xx.recievedata, 1);
                return true;
            }
            catch
            {
                return false;
            }            
        }

        public async Task<bool> test_wifi()
        {
            try
            {
                int i = 0;
                bool b = false;

                for (i = 0; i < 10; i++)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    b = await test_inv();
                    if (b == true)
                        break;                
                }

                return b;
            }
            catch
            {
                return false;
            }
        }
    }
}
