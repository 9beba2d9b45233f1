/*
 * Drives two linked pickers on a network settings page and adds helpers for the page's HTTP calls
 * and password handling. Choosing index 1 on the interface picker forces the protocol picker to
 * index 0 and locks it. The protocol choice then turns the IP, subnet mask, gateway and DNS
 * entries on or off. The helpers post a serial number to a URL, turn three percent-escapes in a
 * password back into their characters, and test a register-status reply for a cloud binding
 * marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Resources;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System.Net.Http;

namespace Modbusbutton3
{
    public partial class DC1_Network_SettingPage : ContentPage
    {


        private async void Interface_picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (Interface_picker.SelectedIndex == 1) //ETHERNET
                {
                    // If this changes the index, Xamarin raises
                    // Protocol_picker_SelectedIndexChanged, which disables the address entries.
                    Protocol_picker.SelectedIndex = 0; //PPPOE
                    Protocol_picker.IsEnabled = false; //關閉PROTOCOL 

                }
                else
                {
                    // Any interface other than index 1 re-enables the protocol picker but keeps
                    // its current selection.
                    Protocol_picker.IsEnabled = true; //啟用PROTOCOL
                }
            }
            catch (Exception ex)
            {

            }
        }

        private async void Protocol_picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Indexes other than 0 and 1 leave the entries as they are.
                if (Protocol_picker.SelectedIndex == 0) //當選擇PPPOE時將IP等選項關閉
                {
                    IP_Entry.IsEnabled = false;
                    SubnetMask_Entry.IsEnabled = false;
                    GatewayIP_Entry.IsEnabled = false;
                    DNS1_Entry.IsEnabled = false;
                    DNS2_Entry.IsEnabled = false;
                }
                else if (Protocol_picker.SelectedIndex == 1) //當選擇STATICIP時值IP等選項開啟
                {
                    IP_Entry.IsEnabled = true;
                    SubnetMask_Entry.IsEnabled = true;
                    GatewayIP_Entry.IsEnabled = true;
                    DNS1_Entry.IsEnabled = true;
                    DNS2_Entry.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        #region Http_Request_Function
        public async Task<string> Http_Get_Request(string sn, string URL)
        {
            try
            {
                // The serial number is sent as a form-encoded POST body with the single field
                // "sn", even though the method name says Get.
                var requestContent = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("sn", sn)
                    });

                var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };   //設定Timeout
                // The body is read and returned whatever the HTTP status code is.
                var response = await client.PostAsync(URL, requestContent);
                string responseContent = await response.Content.ReadAsStringAsync();

                return responseContent;
            }
            catch
            {
                // Any failure, such as a timeout after 10 seconds or a bad URL, is reported to
                // callers as the string "99" rather than as an exception.
                return "99";
            }
        }
        #endregion

        /// <summary>
        /// 解析客戶回饋之問題(密碼中使用"+"符號導致logout密碼判斷問題)
        /// </summary>
        private async Task<string> DC1_Pwd_Analysis(string dc1_pwd)
        {
            try
            {
                string resolute_str = "";
                try
                {
                    for (int i = 0; i < dc1_pwd.Length; i++)
                    {
                        // A three-character escape can only start where three characters remain,
                        // so the last one or two characters are copied unchanged.
                        if (i + 3 <= dc1_pwd.Length)
                        {   
                            //驗證是否含有+字元
                            if (dc1_pwd.Substring(i, 3) == "%2B")
                            {
                                resolute_str += "+";
                                // This skips the rest of the escape; with the loop's i++, i moves
                                // past all three characters. Example: "a%2Bb%25" gives "a+b%".
                                i = i + 2;
                            }
                            //驗證是否含有&字元
                            else if (dc1_pwd.Substring(i, 3) == "%26")
                            {
                                resolute_str += "&";
                                i = i + 2;
                            }
                            //驗證是否含有%字元
                            else if (dc1_pwd.Substring(i, 3) == "%25")
                            {
                                resolute_str += "%";
                                i = i + 2;
                            }
                            else
                            {
                                // Other escapes, such as "%20", are not decoded and are copied one
                                // character at a time.
                                resolute_str += dc1_pwd[i].ToString();
                            }
                        }
                        else
                        {
                            resolute_str += dc1_pwd[i].ToString();
                        }
                    }
                }
                catch
                {
                    // A null password makes Length throw, so this path returns null.
                    resolute_str = dc1_pwd;  //出錯時返回原字串
                }
                return resolute_str;
            }
            catch
            {
                return dc1_pwd;
            }
        }


        private async Task<bool> DC1_Check_notZero()
        {
            try
            {
                var result = await Http_Get_Request("ReqRegisterStatus");

                // 綁定資訊會包含 "Cloud_Status"
                if (result.Contains("Cloud_Status"))
                {
                    return true;  // 有綁定雲端
                }
                else
                {
                    return false; // 沒有綁定雲端
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
