/*
 * Gives the firmware upgrade page its image-selection step: a Wi-Fi scan picks out matching
 * devices, and a TCP retry loop starts the upgrade. Scanned names are de-duplicated and added to
 * WiFi_Scan_SSID_List, and each matching name fills the next numbered row (Stack_n, Checkbox_n,
 * Lb_SN_n, Status_n) in SL_Inv_Info. The upgrade loop calls InteralProcTCP until it returns 0,
 * then hands over to BurnProcessTCP. Link_Server reports whether the firmware list can be fetched,
 * returning 0 or 1. The structs describe hex-image metadata and address/data records.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using Android.Net.Wifi;
using System.Threading.Tasks;
using System;
using Xamarin.Forms.Xaml;
using Android.App;
using System.Net.Http;

namespace Modbusbutton3
{
    public partial class CA_Upgrade_Page : ContentPage
    {
        public struct HexInfo
        {
            public int[] Meta;
            public int ProductID;
            public int Processor;
            public string[] HV;
            public string[] SV;
            public string StartAddr;
            public string StopAddr;
            public int EraseSize;
            public int ProgSize;
            public string FillVal;
            public string CheckSum;
            public int Delay;
            public int DelayTemp;
            public int BR;
            public int TotalLength10;
            public int CRCSUM10;
            public int TotalLength20;
            public int CRCSUM20;
        }
        /// <summary>
        /// One record of an image: start address, its data bytes and the byte count.
        /// </summary>
        public struct HexStruct
        {
            public int addr;
            public byte[] data;
            public int dataLen;
        }
        public struct PerSpace
        {
            public byte data;
        }
        public struct SortedHex
        {
            public bool EraseBlock;
            public int addr;
            public byte[] data;
        }
        /// <summary>
        /// Sends a GET for the model list and gives 0 when the status is a success code and 1
        /// otherwise.
        /// </summary>
        private async Task<int> Link_Server()
        {
            string Url_Heads = "https://firmware.example/upgrade/" + "modellist.txt";

            // If no reply comes within 10 seconds, the request is cancelled and the catch below
            // returns 1.
            var httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler()) { Timeout = TimeSpan.FromSeconds(10) }; 

            try
            {
                var response = await httpClient.GetAsync(Url_Heads);
                response.EnsureSuccessStatusCode();//如果響應的狀態碼不是200 == OK，這個方法就拋出異常


                if (response.IsSuccessStatusCode)
                {
                    return 0;
                }
                else
                {
                    Modbus ModbusSetting = new Modbus();
                    ModbusSetting.gosetting();
                    return 1;
                }

            }
            catch (Exception ex)
            {
                // Any failure, including a timeout, no network or a non-success status thrown by
                // EnsureSuccessStatusCode, gives 1.
                return 1;
            }
        }
        /// <summary>
        /// Scans Wi-Fi and lists each matching device in a numbered row, ticked by default. Both
        /// buttons are locked and the spinner runs until the scan is done.
        /// </summary>
        private async void Btn_SelectImageClicked(object sender, EventArgs e)
        {
            Btn_Select_Target.IsEnabled = false;
            Btn_Start_Upgrade.IsVisible = false;
            loading.IsRunning = true;
            Clear_UI();
            SL_Inv_Info.IsVisible = true;//Inv Infomation

            bool flag = false;
            List<string> Scan_SSID_List = new List<string>();
            List<string> New_Scan_SSID_List = new List<string>();
            WifiManager xWifiMag = (WifiManager)Android.App.Application.Context.GetSystemService(Android.App.Application.WifiService);
            xWifiMag.StartScan();
            // The scan is not awaited, so results are read after a fixed 5-second wait and may
            // still be incomplete.
            await Task.Delay(TimeSpan.FromSeconds(5));
            for (int i = 0; i < xWifiMag.ScanResults.Count; i++)
            {
                // At most 30 results are read, at indices 0 to 29.
                if (i == 30)
                    break;
                Scan_SSID_List.Add(xWifiMag.ScanResults[i].Ssid);
            }
            int index = 0;
            for (int i = 0; i < Scan_SSID_List.Count; ++i)
            {
                flag = false;
                // A name is kept only if no earlier entry matches it, so duplicates from several
                // access points appear once.
                for (int j = 0; j < i; ++j)
                {
                    if (Scan_SSID_List[i] == Scan_SSID_List[j])
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag == false)
                {
                    WiFi_Scan_SSID_List.Add(Scan_SSID_List[i]);
                    // Only names that hold the prefix and are 17 to 23 characters long get a row.
                    if (Scan_SSID_List[i].Contains("Delta-") && (Scan_SSID_List[i].Length >= 17 && Scan_SSID_List[i].Length <= 23))
                    {
                        Lb_SN_Title.IsVisible = true;
                        Status_Title.IsVisible = true;
                        Btn_Start_Upgrade.IsVisible = true;
                        index += 1;
                        // Rows are numbered from 1, and the loop stops when index reaches 30, so
                        // only rows 1 to 29 are filled.
                        if (index == 30) break;

                        // For example, the third matching name fills Stack_3, Checkbox_3, Lb_SN_3
                        // and Status_3.
                        var Stack = SL_Inv_Info.FindByName<StackLayout>("Stack_" + index.ToString());
                        Stack.IsVisible = true;
                        Stack.FindByName<XLabs.Forms.Controls.CheckBox>("Checkbox_" + index.ToString()).Checked = true;
                        Stack.FindByName<Label>("Lb_SN_" + index.ToString()).Text = Scan_SSID_List[i];
                        Label Lb_Status = Stack.FindByName<Label>("Status_" + index.ToString());
                        Lb_Status.Text = "";
                        Lb_Status.TextColor = Color.FromHex("#0086FF");
                    }
                }
            }
            Btn_Select_Target.IsEnabled = true;
            loading.IsRunning = false;
        }
        /// <summary>
        /// Tries the TCP handshake up to UpGradeRetry times, waiting 3 seconds between failures.
        /// The first success starts the burn.
        /// </summary>
        private async Task UpgradeProcedureTCP()
        {
            int count = 0;
            for (int k2 = 0; k2 < UpGradeRetry; k2++)
            {
                if (0 == await InteralProcTCP(0, 2, 33))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Update.Text = Lang_Display[45];
                        Exceptshow6.Text = Lang_Display[43];
                    });
                    // Wait() blocks the calling thread for 3 seconds before the burn starts.
                    Task.Delay(3000).Wait();
                    await BurnProcessTCP(0);
                    break;
                }
                else
                {
                    count++;
                    Task.Delay(3000).Wait();
                }
            }
            // count holds the number of failed attempts, so it takes 13 or more failures
            // (UpGradeRetry of at least 13) to raise updatefail.
            if (count > 12)
            {
                Exceptshow6.Text = Lang_Display[44];
                loading.IsRunning = false;
                throw updatefail;
            }
        }
    }
}
