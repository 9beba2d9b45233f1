/*
 * Fetches firmware update lists from a remote server and turns a downloaded Intel HEX image into
 * fixed-size blocks for the page's update flow. Each time the page appears, test_out_File first
 * makes sure the device link answers. While the connection test fails, it opens a device-selection
 * popup. It then loads the model list, unless an update or a scan is already running. Choosing a
 * model downloads that model's function list into a second picker. ProcessHexFileAsync then
 * downloads the chosen image, checks every record, lays the data into a fill-valued buffer and
 * cuts it into sortHex blocks. Blocks whose erase span is all 0xFF are marked. The nested network
 * callback clears the static Is_Trying_Connect flag whenever Android reports a network as
 * available or unavailable.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Collections.Generic;
using Plugin.Connectivity;
using System.Net.Http;
using System.Threading.Tasks;
using NativeNet = System.Net;
using Rg.Plugins.Popup.Extensions;
using System.Threading;
using Plugin.Connectivity.Abstractions;
using System.Net.Sockets;


namespace Modbusbutton3
{
    public partial class UpdatePage : ContentPage
    {
        private static string hostip = "192.168.50.1";
        private static int port = 5001;
        private static bool Is_Trying_Connect = false;
        public static List<string> WiFi_Scan_SSID_List = new List<string>();
        public static bool PW_Input_Done = false;
        public static string Target_SSID = "";
        public static string PW = "";

        /// <summary>
        /// Both status helpers put a language-table entry into Status and the same entry, index 43,
        /// into Exceptshow6; they differ only in the Status index.
        /// </summary>
        private void ShowStatusText1()
        {
            Status.Text = Lang_Display[45];
            Exceptshow6.Text = Lang_Display[43];
        }

        private void ShowStatusText2()
        {
            Status.Text = Lang_Display[15];
            Exceptshow6.Text = Lang_Display[43];
        }

        /// <summary>
        /// Android connectivity callback. When a requested network appears, it routes the whole
        /// process over that network and ends the pending connect attempt.
        /// </summary>
        private class NetworkCallback : Android.Net.ConnectivityManager.NetworkCallback
        {
            public static Android.Content.Context _context = Android.App.Application.Context;

            private Android.Net.ConnectivityManager connection_manager =
                (Android.Net.ConnectivityManager)_context.GetSystemService("connectivity");

            /// <summary>
            /// Optional hook, run with the new network before the process is bound to it.
            /// </summary>
            public Action<Android.Net.Network> NetworkAvailable { get; set; }

            public NetworkCallback()
            {
            }

            public override void OnAvailable(Android.Net.Network network)
            {
                base.OnAvailable(network);
                NetworkAvailable?.Invoke(network);
                // Binding the process makes later sockets and HTTP requests from this app use this
                // network instead of the system default.
                connection_manager.BindProcessToNetwork(network);
                UpdatePage.Is_Trying_Connect = false;
            }

            public override void OnUnavailable()
            {
                base.OnUnavailable();
                // Passing null removes any earlier binding, so traffic returns to the default
                // network.
                connection_manager.BindProcessToNetwork(null);
                UpdatePage.Is_Trying_Connect = false;
            }

            public override void OnBlockedStatusChanged(Android.Net.Network network, bool blocked)
            {
                base.OnBlockedStatusChanged(network, blocked);
            }
        }

        //開啟頁面時讀取Mode List
        private async void GetModelList()
        {
            // first_open_update_page controls both the loading indicator and the filling of
            // Model_picker. The list is therefore read into the picker only on the first
            // successful load, and later calls only redo the selection.
            if (first_open_update_page)
            {
                Loading_Downloading.IsRunning = true;
                Lb_Download_Status.IsVisible = true;
                Lb_Download_Status.Text = Lang_Output[17];
            }
            string url = "https://updates.solar-portal.example/upgrade/modellist.txt";

            try
            {
                using (HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    // A 15 second limit; a timeout or HTTP failure lands in the catch, which only
                    // hides the indicator.
                    client.Timeout = TimeSpan.FromSeconds(15);

                    var response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    if (response.IsSuccessStatusCode == true)
                        Model_picker_label.TextColor = Color.Blue;
                    else
                    {
                        Model_picker_label.TextColor = Color.Black;
                        throw new Exception(response.IsSuccessStatusCode.ToString());
                    }

                    var stream = await client.GetStreamAsync(url);

                    if (first_open_update_page)
                    {
                        string data;
                        using (var reader = new StreamReader(stream))
                        {
                            // Each line of the downloaded text becomes one picker entry, with no
                            // trimming or de-duplication.
                            while ((data = reader.ReadLine()) != null)
                            {
                                Model_picker.Items.Add(data);
                            }
                        }
                    }

                    int idx_H3 = -1, idx_H12U = -1, idx_H5A = -1;
                    for (int i = 0; i < Model_picker.Items.Count - 1; i++)
                    {
                        if (string.Compare(Model_picker.Items[i], "H3") == 0) idx_H3 = i;
                        if (string.Compare(Model_picker.Items[i], "H12U") == 0) idx_H12U = i;
                        if (string.Compare(Model_picker.Items[i], "H5A") == 0) idx_H5A = i;
                    }

                    // If the connected device's model is found in one of the three family lists
                    // and that family's name is in the picker, the family is preselected and the
                    // picker is locked. The checks run in the order H3, H12U, H5A, so the first
                    // match wins. With no match, the picker stays enabled for a manual choice.
                    string model = Global.model;
                    int in_H3 = model_list_H3.IndexOf(model, 0);
                    int in_H12U = model_list_H12U.IndexOf(model, 0);
                    int in_H5A = model_list_H5A.IndexOf(model, 0);

                    if (in_H3 >= 0 && idx_H3 != -1)
                    {
                        Model_picker.SelectedIndex = idx_H3;
                        Model_picker.IsEnabled = false;
                    }
                    else if (in_H12U >= 0 && idx_H12U != -1)
                    {
                        Model_picker.SelectedIndex = idx_H12U;
                        Model_picker.IsEnabled = false;
                    }
                    else if (in_H5A >= 0 && idx_H5A != -1)
                    {
                        Model_picker.SelectedIndex = idx_H5A;
                        Model_picker.IsEnabled = false;
                    }
                    else
                    {
                        Model_picker.IsEnabled = true;
                    }

                    // Clearing the flag here, only after a full success, lets a failed first load
                    // fill the list again on the next appearance.
                    first_open_update_page = false;
                    Loading_Downloading.IsRunning = false;
                    Lb_Download_Status.IsVisible = false;
                }
            }
            catch (Exception)
            {
                Loading_Downloading.IsRunning = false;
                Lb_Download_Status.IsVisible = false;
            }
            Loading_Downloading.IsRunning = false;
            Lb_Download_Status.IsVisible = false;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            test_out_File();
        }

        //流程:
        //如果沒有連上設備: 跳出讓user選擇要連哪台, 選完後再測一次
        //有連上: 繼續取得 Model 資訊
        private async void test_out_File()
        {

            // Returns without doing anything while cloud switching, device selection or a network
            // request is in progress, so the popup and the downloads do not overlap with those
            // flows.
            if (Global.Switching_To_Cloud) return;

            if (WiFi_Control_Center.Is_Selecting_Device) return;
            if (Global.RequestNetwork_Is_Working) return;

            // Only the first appearance checks connectivity. A nonzero result from test_internet
            // is treated as "no device link". The loop also stops if a switch to cloud mode
            // begins.
            if (first_goin)
            {
                while (await test_internet() != 0 && !Global.Switching_To_Cloud)
                {
                    // The flag is set before the popup opens. The popup is expected to clear it
                    // when the user has chosen, and the inner loop polls it once per second until
                    // then.
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[46], "ok");
                    WiFi_Control_Center.Scan_Target = 4;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                // Later appearances skip the connectivity loop and go straight to the state checks
                // below.
                first_goin = false;
            }

            try
            {
                // A running update or scan only shows a message; the model list is loaded only
                // when neither is active.
                if (Global.updating)
                {
                    DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                }
                else if (Global.scanning)
                {
                    DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                }
                else
                {
                    GetModelList();
                }
            }
            catch (Exception ex){}
            

        }




        // 選擇Model後讀取功能清單
        private async void Model_picker_Selected(object sender, EventArgs e)
        {
            Type_picker.IsEnabled = false;
            // The function-list path is built from the selected model name, so the model list
            // entries must match the server's folder names exactly.
            string url = "https://updates.solar-portal.example/upgrade/" + Model_picker.Items[Model_picker.SelectedIndex] + "/functionlist.txt";
            // Cleared before downloading, so a failed request leaves the type picker empty instead
            // of showing another model's types.
            Type_picker.Items.Clear();

            try
            {
                using (HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    client.Timeout = TimeSpan.FromSeconds(15);

                    var response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    if (response.IsSuccessStatusCode == true)
                        Type_picker_label.TextColor = Color.Blue;
                    else
                    {
                        Type_picker_label.TextColor = Color.Black;
                        throw new Exception(response.IsSuccessStatusCode.ToString());
                    }

                    var stream = await client.GetStreamAsync(url);

                    string data;
                    using (var reader = new StreamReader(stream))
                    {
                        while ((data = reader.ReadLine()) != null)
                        {
                            Type_picker.Items.Add(data);
                        }
                    }

                    Type_picker.IsEnabled = true;
                    Type_picker.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                // On failure the full exception text is shown, and both the type picker and the
                // hex-loading control are turned off.
                Exceptshow1.Text = (ex).ToString();
                Type_picker.IsEnabled = false;
                loadhex.IsVisible = false;
            }
        }

        //讀取&顯示Hex檔 
        private async Task<int> ProcessHexFileAsync()
        {

            char[] data_set = new char[HexByte];
            int addr = 0, total_addr = 0, EndAddress = 0;
            int UpperAddress = 0, record_type;
            int hex_count = 0, byte_count;
            List<HexStruct> ListHex = new List<HexStruct>();
            HexStruct Hex = new HexStruct();

            // 組出下載網址
            string url = "https://updates.solar-portal.example/upgrade/"
                       + Model_picker.Items[Model_picker.SelectedIndex] + "/"
                       + Type_picker.Items[Type_picker.SelectedIndex]
                       + ".hex";

            try
            {
                using (HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    // Images get a 30 second limit, twice the limit used for the list downloads.
                    client.Timeout = TimeSpan.FromSeconds(30);
                    var response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    if (response.IsSuccessStatusCode == true)
                        Exceptshow6.Text = response.StatusCode.ToString();
                    else
                        throw new Exception(response.IsSuccessStatusCode.ToString());

                    var stream = await client.GetStreamAsync(url);

                    string data;
                    using (var reader = new StreamReader(stream))
                    {
                        while ((data = reader.ReadLine()) != null)
                        {
                            data_set = data.ToCharArray();
                            if (JudgeCheckSum(data_set) == -1)
                            {
                                Exceptshow3.Text = Lang_Display[18];
                                return 1;
                            }

                            // Intel HEX line layout: chars 1–2 give the byte count, 3–6 the 16-bit
                            // address and 7–8 the record type. The data bytes start at char 9.
                            addr = HexToInt(data_set, 3, 4);
                            byte_count = HexToInt(data_set, 1, 2);
                            record_type = HexToInt(data_set, 7, 2);

                            // Type 01 ends the file and stops reading. Types 03 and 05 only carry
                            // a start address and are skipped.
                            if (record_type == 0x01) break;
                            if (record_type == 0x03 || record_type == 0x05) continue;

                            // Extended address records: the data bytes are read big-endian into
                            // UpperAddress. Type 02 is a segment and is shifted left by 4; type 04
                            // is the linear upper half and is shifted left by 16. For example,
                            // type 04 with data 0800 gives 0x08000000. The value stays in force
                            // for every later data record.
                            if (record_type == 0x04 || record_type == 0x02)
                            {
                                UpperAddress = 0;
                                for (int i = 0; i < byte_count; i++)
                                {
                                    UpperAddress <<= 8; UpperAddress += HexToInt(data_set, 9 + i * 2, 2);
                                }
                            }
                            if (record_type == 0x02) { UpperAddress <<= 4; }
                            if (record_type == 0x04) { UpperAddress <<= 16; }


                            if (record_type == 0x00)
                            {
                                // For a data record, the absolute address is the 16-bit field plus
                                // the current UpperAddress. total_addr counts the data records
                                // kept.
                                Hex.addr = addr + UpperAddress;
                                Hex = GetHexData(Hex, data_set);
                                Hex.dataLen = byte_count;
                                ListHex.Add(Hex);
                                total_addr++;
                            }
                            data_set = new char[HexByte];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                updateinv.IsVisible = false;
                return 1;
            }

            // GetStopPatLine finds the end point in the record list, and GetHexInfo reads
            // myHexInfo from the records up to it; a negative end point or a true result from
            // GetHexInfo aborts.
            EndAddress = GetStopPatLine(ListHex);
            if (EndAddress < 0)
                return 1;

            if (GetHexInfo(out myHexInfo, EndAddress, ListHex) == true)
                return 1;

            Exceptshow1.Text = Lang_Output[12] + " : " + myHexInfo.ProductID.ToString();
            Exceptshow2.Text = Lang_Output[13] + " : " + myHexInfo.Processor.ToString();
            Exceptshow3.Text = Lang_Output[14] + " : " + myHexInfo.StartAddr.ToString();
            Exceptshow4.Text = Lang_Output[15] + " : " + myHexInfo.StopAddr.ToString();
            Exceptshow5.Text = Lang_Output[16] + " : " + myHexInfo.CheckSum.ToString();

            int mStartHexSpace = HexToInt(myHexInfo.StartAddr.ToCharArray(), 0, 8);
            int mStopHexSpace = HexToInt(myHexInfo.StopAddr.ToCharArray(), 0, 8);

            // Finds the highest record address below the header's stop address. If one exists,
            // that record's start address becomes the new stop. Otherwise an even stop address is
            // moved down by one.
            int TempAdd = 0;
            for (int i = 0; i < total_addr; i++)
            {
                if (ListHex[i].addr > TempAdd && ListHex[i].addr < mStopHexSpace)
                {
                    TempAdd = ListHex[i].addr;
                }
            }
            if (TempAdd < mStopHexSpace)
            {
                mStopHexSpace = TempAdd;
            }
            else
            {
                if (mStopHexSpace % 2 == 0) mStopHexSpace--;
            }

            int DefaultVal = HexToInt(myHexInfo.FillVal.ToCharArray(), 0, 2);
            int LimitProgSize = 32;
            // Blocks are 32 bytes unless the header's ProgSize is 64 or more, in which case
            // ProgSize is used.
            if (myHexInfo.ProgSize >= 64) LimitProgSize = myHexInfo.ProgSize;

            int tempdata = 0, tempdata2 = 0;
            int DataMultiNo = 0;
            // DataMultiNo is the number of bytes per address step. It is taken from the first
            // neighbouring pair of records whose address gap is positive and no larger than the
            // first record's length. Example: 16-byte records 8 addresses apart give 16/8 = 2;
            // 16-byte records 16 apart give 1.
            for (int i = 0; i < total_addr - 1; i++)
            {
                tempdata = ListHex[i + 1].addr - ListHex[i].addr;
                if (tempdata > 0 && tempdata <= ListHex[i].dataLen)
                {
                    tempdata2 = ListHex[i].dataLen;
                    DataMultiNo = tempdata2 / tempdata;
                    break;
                }
            }
            if (DataMultiNo == 0)
                return 1;

            // Buffer size in bytes: (stop − start + block size + 1) × DataMultiNo × 5. For
            // example, start 0, stop 0x3FF, block 32 and multiplier 2 give (1023 + 33) × 2 × 5 =
            // 10560. Every byte is first set to the header's fill value.
            int perSpace_No = mStopHexSpace - mStartHexSpace + LimitProgSize + 1;
            perSpace_No *= DataMultiNo; perSpace_No *= 5;
            PerSpace[] perSpace_tmp = new PerSpace[perSpace_No];

            for (int i = 0; i < perSpace_No; i++)
                perSpace_tmp[i].data = (byte)DefaultVal;

            int temp = 0, tempaddr = 0, offset = 0;
            for (int i = 0; i < total_addr; i++)
            {
                tempaddr = ListHex[i].addr;
                if (tempaddr >= mStartHexSpace && tempaddr <= mStopHexSpace)
                {
                    temp = ListHex[i].dataLen;
                    // Each in-range record is copied at byte offset (address − start) ×
                    // DataMultiNo, so gaps between records keep the fill value.
                    offset = (tempaddr - mStartHexSpace) * DataMultiNo;
                    for (int j = 0; j < temp; j++)
                    {
                        perSpace_tmp[offset + j].data = ListHex[i].data[j];
                    }
                }
            }
            // Address step per block: blocks per record length times the record gap. With a
            // 32-byte block, 16-byte records and a gap of 8, the step is 32 / 16 × 8 = 16
            // addresses.
            tempdata = LimitProgSize / tempdata2 * tempdata;
            DefaultVal = HexToInt(myHexInfo.FillVal.ToCharArray(), 0, 2);
            int SortHexIdx = 0, idx_limit = 0;

            // All 10000 sortHex entries are reset to address 0 with fresh 128-byte arrays. The
            // address-0 entries then mark the end of the used blocks.
            for (int I = 0; I < 10000; I++)
            {
                sortHex[I].addr = 0;
                sortHex[I].data = new byte[128];
            }

            // Walks from start to stop in address steps. Each block takes the next block-size
            // bytes from the buffer in order, so blocks are filled one after another.
            for (int i = mStartHexSpace; i <= mStopHexSpace; i += tempdata)
            {
                sortHex[SortHexIdx].addr = i;
                for (int j = 0; j < LimitProgSize; j++)
                {
                    sortHex[SortHexIdx].data[j] = perSpace_tmp[idx_limit].data;
                    idx_limit++;
                }
                SortHexIdx++;
            }

            SortHexLen = SortHexIdx;
            perSpace_tmp = new PerSpace[perSpace_No];

            // The erase span is the header's EraseSize, but never less than 128 bytes.
            int Block_Erase_size = myHexInfo.EraseSize;
            if (Block_Erase_size < 128) Block_Erase_size = 128;
            HexSortLen = 0;

            // Counting stops at the first entry whose address is not positive, and HexSortLen ends
            // as that count.
            for (int i = 0; i < 10000; i++)
            {
                if (sortHex[i].addr <= 0) break;
                HexSortLen++;
                sortHex[i].EraseBlock = false;
                int ii = 0;
                // The check reads across the following blocks. With erase size 128 and limit 32 it
                // spans four blocks. EraseBlock is set once ii reaches Block_Erase_size bytes
                // of 0xFF.
                for (int j = 0; j < Block_Erase_size; j++)
                {
                    if (sortHex[i + j / LimitProgSize].data[j % LimitProgSize] != 0xFF)
                        break;
                    ii++;
                    if (ii == Block_Erase_size) sortHex[i].EraseBlock = true;
                }
            }

            try
            {
                // An upgrade counts as N2 when the selected type name contains "N2". If no type is
                // selected or reading it throws, the flag is false.
                if (Type_picker.SelectedItem.ToString().Contains("N2"))
                    Upgradeing_N2 = true;
                else
                    Upgradeing_N2 = false;
            }
            catch
            {
                Upgradeing_N2 = false;
            }

            return 0;
        }

    }
}
