/*
 * Drives the Retro-Fit part of the inverter connection page, where a radio group choice decides
 * which panels are shown. For the DC1 WiFi choice, the code first reads a password record from the
 * DC1 at Global.DC1_IP. Depending on that record, it shows either a password-change form or the
 * WiFi bar. The non-use choice hides the password form and every device row, and may send one
 * Modbus request when the shared Global.ChangeFromOnToOff flag is set. A separate helper posts a
 * url and password as JSON to a given endpoint and reports the outcome as a string code.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using OxyPlot.Xamarin.Forms;


using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using Rg.Plugins.Popup.Services;
using Plugin.Connectivity;

using System.Runtime.CompilerServices;



namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {
        /// <summary>
        /// 依Retro-Fit選項與DC1密碼狀態切換UI
        /// </summary>
        public async void UI_Check_DC1_Retro_fit_Enable()
        {
            // Status text is cleared on every call, so a message from an earlier mode does not
            // linger.
            Connect_Status.Text = "";
            // Index 1 is the DC1 WiFi mode and index 0 the non-use mode; any other index changes
            // nothing beyond the cleared status.
            if (Retro_Fit_Enable_RatioGroup.SelectedIndex == 1) //DC1 Wifi
            {
                Reset_Btn_Fresh();
                Close_All_485_UI();
                // The record is stored in the Retrofit_pwdata field, so it stays available after
                // this method returns. Because the method is async void, callers cannot await it,
                // and the UI changes below happen only after the request completes.
                Retrofit_pwdata = await Func_Retrofit_Connection_Mode("get_dc1_wifi_password", Global.DC1_IP);

                // The form opens only when string.Compare returns 0, a case-sensitive match with
                // this literal. A null password compares as less than any string, so it falls
                // through to the WiFi bar path.
                if (string.Compare(Retrofit_pwdata.password, "MITEDEX") == 0)
                {

                    // Both entries are emptied before the form is shown, so no previously typed
                    // value is carried into a new attempt.
                    newpw_DC1.Text = "";
                    confirmpw_DC1.Text = "";

                    SL_Retrofit_PwdInfo.IsVisible = true;
                    changepwtitle_DC1.IsVisible = true;
                    newpw_label_DC1.IsVisible = true;
                    newpw_DC1.IsVisible = true;
                    reepw_DC1.IsVisible = true;
                    confirmpw_DC1.IsVisible = true;
                    SL_Retrofit_PwdNotice.IsVisible = true;
                    urpwmust_DC1.IsVisible = true;
                    characters_DC1.IsVisible = true;
                    SL_Retrofit_SetPwd.IsVisible = true;
                    pwreset_DC1.IsVisible = true;
                    pwset_DC1.IsVisible = true;
                    BoxView1_DC1.IsVisible = true;
                    newpw_DC1.IsEnabled = true;
                    newpw_DC1.IsPassword = true;
                    confirmpw_DC1.IsEnabled = true;

                    // Each wired row is looked up by a name prefix plus its index from 1 to 32.
                    // Every such named element must therefore exist inside StackStart for the loop
                    // to work.
                    for (int j = 1; j <= 32; j++)
                    {
                        StackStart.FindByName<StackLayout>(Stack_Name + j).IsVisible = false;
                        StackStart.FindByName<Label>(Label_Name + j).IsVisible = false;
                        StackStart.FindByName<CheckBox>(CheckBox_Name + j).IsVisible = false;
                        StackStart.FindByName<Label>(SN_Name + j).IsVisible = false;
                        StackStart.FindByName<Picker>(ID_Name + j).IsVisible = false;
                        StackStart.FindByName<Picker>(SECTION_Name + j).IsVisible = false;
                    }
                    // The 20 WiFi device rows are hidden the same way; each of them also holds a
                    // password Entry.
                    for (int j = 1; j <= 20; j++)
                    {
                        StackStart.FindByName<StackLayout>(Wifi_Stack_Name + j).IsVisible = false;
                        StackStart.FindByName<Label>(Wifi_Label_Name + j).IsVisible = false;
                        StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + j).IsVisible = false;
                        StackStart.FindByName<Label>(Wifi_SN_Name + j).IsVisible = false;
                        StackStart.FindByName<Entry>(Wifi_PW_Name + j).IsVisible = false;
                        StackStart.FindByName<Picker>(Wifi_ID_Name + j).IsVisible = false;
                        StackStart.FindByName<Picker>(Wifi_SECTION_Name + j).IsVisible = false;
                    }
                    // Returning here skips the WiFi bar setup below, so the device lists stay
                    // hidden until a later call reads a password that does not match.
                    return;
                }

                // For a non-matching password, the whole change-password form is hidden before the
                // WiFi bar is shown.
                SL_Retrofit_PwdInfo.IsVisible = false;
                changepwtitle_DC1.IsVisible = false;
                newpw_label_DC1.IsVisible = false;
                newpw_DC1.IsVisible = false;
                reepw_DC1.IsVisible = false;
                confirmpw_DC1.IsVisible = false;
                SL_Retrofit_PwdNotice.IsVisible = false;
                urpwmust_DC1.IsVisible = false;
                characters_DC1.IsVisible = false;
                SL_Retrofit_SetPwd.IsVisible = false;
                pwreset_DC1.IsVisible = false;
                pwset_DC1.IsVisible = false;
                BoxView1_DC1.IsVisible = false;
                Show_WiFi_Bar();

                // When Get_Connection_Type returns 10, the auto-ID area and the search and set
                // buttons are hidden again after Show_WiFi_Bar has run.
                if (Get_Connection_Type() == 10)
                {
                    SL_Wifi_AutoID.IsVisible = false;
                    Btn_Search_WiFi.IsVisible = false;
                    Btn_set_WiFi.IsVisible = false;
                }
            }
            else if (Retro_Fit_Enable_RatioGroup.SelectedIndex == 0) //not use 
            {
                // Leaving Retro-Fit mode first hides the password UI through the shared helper;
                // the explicit visibility lines below hide the same form elements again.
                Close_All_RetroFit_PW_UI();
                Connect_Status.Text = "";
                // The Modbus request is sent only while the shared flag is true. The flag is reset
                // right after, so repeated calls in non-use mode send it at most once each time
                // the flag is set.
                if (Global.ChangeFromOnToOff == true)
                {
                    Modbus read = new Modbus();
                    read.RecieveAndCheckd(1, 6, 101, 1);
                    Global.ChangeFromOnToOff = false;
                }

                SL_Retrofit_PwdInfo.IsVisible = false;
                changepwtitle_DC1.IsVisible = false;
                newpw_label_DC1.IsVisible = false;
                newpw_DC1.IsVisible = false;
                reepw_DC1.IsVisible = false;
                confirmpw_DC1.IsVisible = false;
                SL_Retrofit_PwdNotice.IsVisible = false;
                urpwmust_DC1.IsVisible = false;
                characters_DC1.IsVisible = false;
                SL_Retrofit_SetPwd.IsVisible = false;
                pwreset_DC1.IsVisible = false;
                pwset_DC1.IsVisible = false;
                BoxView1_DC1.IsVisible = false;

                // Buttons are reset only when the WiFi checkbox is unchecked, which leaves the
                // WiFi button state alone when that path is active.
                if (CheckBox_WiFi.IsChecked == false)
                {
                    Reset_Btn_Fresh();
                }

                BoxView1_DC1.IsVisible = false;

                // Unlike the WiFi mode branch, this mode always hides all 32 wired rows and all 20
                // WiFi rows.
                for (int j = 1; j <= 32; j++)
                {
                    StackStart.FindByName<StackLayout>(Stack_Name + j).IsVisible = false;
                    StackStart.FindByName<Label>(Label_Name + j).IsVisible = false;
                    StackStart.FindByName<CheckBox>(CheckBox_Name + j).IsVisible = false;
                    StackStart.FindByName<Label>(SN_Name + j).IsVisible = false;
                    StackStart.FindByName<Picker>(ID_Name + j).IsVisible = false;
                    StackStart.FindByName<Picker>(SECTION_Name + j).IsVisible = false;
                }
                for (int j = 1; j <= 20; j++)
                {
                    StackStart.FindByName<StackLayout>(Wifi_Stack_Name + j).IsVisible = false;
                    StackStart.FindByName<Label>(Wifi_Label_Name + j).IsVisible = false;
                    StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + j).IsVisible = false;
                    StackStart.FindByName<Label>(Wifi_SN_Name + j).IsVisible = false;
                    StackStart.FindByName<Entry>(Wifi_PW_Name + j).IsVisible = false;
                    StackStart.FindByName<Picker>(Wifi_ID_Name + j).IsVisible = false;
                    StackStart.FindByName<Picker>(Wifi_SECTION_Name + j).IsVisible = false;
                }
            }
        }
        /// <summary>
        /// 將Retrofit資料送出---5s Time Out
        /// </summary>
        public async Task<string> PostRequest_pw_info(string url, string pw, string URL)
        {
            // The lowercase url goes into the JSON body together with pw, while URL is the
            // endpoint that receives the post. There are three outcomes: the response body on a
            // success status, "0" on any other status, and "-1" when any exception is thrown,
            // including the request running past the 5 second timeout.
            try
            {
                //創建 JSON 物件
                PW_Set PW_Info_set = new PW_Set
                {
                    url = url,
                    pw = pw
                };
                //將JSON 物件序列化成 JSON字串
                var json = await Task.Run(() => JsonConvert.SerializeObject(PW_Info_set));
                //create http content    UTF8 經過測試format要正確
                var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                // 創建 HttpClient 客戶端
                HttpClient client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(5)
                };
                // 發送 POST request 
                HttpResponseMessage response = await client.PostAsync(URL, httpContent);
                // 判斷是否成功
                if (response.IsSuccessStatusCode == true)
                {
                    // 取得回傳的字串 
                    string response_str = await response.Content.ReadAsStringAsync();
                    //將JSON字串反序列化成 JSON 物件
                    var deserializedObject = JsonConvert.DeserializeObject<RES_Info>(response.Content.ReadAsStringAsync().Result);
                    // Callers receive the raw body text exactly as the server sent it.
                    return response_str;
                }
                else
                {
                    // A non-success reply, such as 404 or 500, is reported as "0" and its body is
                    // not read.
                    return "0";
                }
            }
            catch (Exception ex)
            {
                // Every failure, whether a serialization error, a network error or a timeout,
                // collapses into "-1", so callers cannot tell them apart.
                return "-1"; 
            }
        }
    }
}
