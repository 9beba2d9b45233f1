using Modbusbutton3.Pages;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_Network_ScanPage : ContentPage
    {
        bool APP_Support_API29;
        private string URL;

        private async Task<string> Http_Get_Request(String Get_url)
        {
            //from httpRequest get page date

            string str = "null";
            using (HttpClient httpClient = new HttpClient())
            { str = await httpClient.GetStringAsync(Get_url); }
            return str;
        }

        private async Task<RES_list_str_2> PostRequest_Scan_2(string URL, string request)
        {
            RES_list_str_2 out_str = new RES_list_str_2();
            out_str.RES = "error";
           
            HttpClient Client_DC1 = new HttpClient();

            var con = new StringContent(request, Encoding.UTF8, "application/json");
            try
            {
                // The page body is discarded. If this GET fails, it throws into the catch, so the
                // POST is only sent when the URL first answers a GET.
                string content = await Client_DC1.GetStringAsync(URL);
                URL += "?";
                // Strips the first and last characters of the request and appends the rest as the
                // query, so "{a}" gives "URL?a". A request shorter than two characters throws, and
                // the catch returns "error".
                URL += request.Substring(1, request.Length - 2);
                {
                    var httpResponse = await Client_DC1.PostAsync(URL, con);

                    if (httpResponse.Content != null)
                    {
                        var responseContent = await httpResponse.Content.ReadAsStringAsync();

                        out_str = Newtonsoft.Json.JsonConvert.DeserializeObject<RES_list_str_2>(responseContent);

                        return out_str;
                    }
                }
            }
            catch { out_str.RES = "error"; return out_str; }

            // Reached only when the POST response has no content.
            out_str.RES = "null"; return out_str;
        }
        private async Task<string> Transfer_To_Cloud_Pwd(String dc1_pwd)
        {
            string DOMIN_name = Get_Base_URL();
            string Get_cmd = DOMIN_name + "awp?AGFz=Transfer_To_Cloud&Pwd=";
            // Escaped so that characters such as & or = in the password cannot break the query
            // string.
            Get_cmd += Uri.EscapeDataString(dc1_pwd);
            string res = await Http_Get_Request(Get_cmd);
            return res;
        }
        /// <summary>
        /// Returning true consumes the hardware back press, so the page cannot be left this way.
        /// </summary>
        protected override bool OnBackButtonPressed() { return true; }

        public async Task<bool> Support_DC1_Check_Register()
        {
            bool support = false;
            var url = Http_Get_Request(Get_Base_URL() + "awp?AGFz=Check_DC1_Support_Registration");
            string V = await url;
            // Case-sensitive exact match. Any other reply gives false, and a failed GET throws to
            // the caller.
            if (V == "ok") support = true;
            return support;
        }

        private async Task<int> Check_Registration_From_DC1()
        {
            int i = 0;
            CLOUD_DC1_DATA_CLASS cdc = new CLOUD_DC1_DATA_CLASS();
            cdc.Get_Whole_from_DC1(Get_Base_URL());

            var url = Http_Get_Request(cdc.URL("Get_Email_Register"));
            string V = await url;
            // Any casing of "true" sets i to 4. Every other reply leaves it at 0.
            if (V.ToLower() == "true") i = V.Length;

            StringPlus sp = new StringPlus();
            var ac = sp.retrieveContact("login_status");

            #region Clear Login Status
            {
                // Null is turned into an empty string first so that the Replace calls below cannot
                // throw.
                if (ac.login_status == null) ac.login_status = "";
                // Each marker is removed with its leading ";" before the bare form, so
                // "a;Login_OK" becomes "a" rather than "a;".
                ac.login_status = ac.login_status.Replace(";Login_OK", "");
                ac.login_status = ac.login_status.Replace("Login_OK", "");
                ac.login_status = ac.login_status.Replace(";Login_Fail", "");
                ac.login_status = ac.login_status.Replace("Login_Fail", "");
                ac.login_status = ac.login_status.Replace(";Login_Logout", "");
                ac.login_status = ac.login_status.Replace("Login_Logout", "");
                ac.login_status = ac.login_status.Trim();

            }
            #endregion
            if ((ac != null) || (ac.login_status != ""))
            {
                var wsp = new wifi_S_Plus();
                string msg = "";
                string sources = ac.login_status;
                var url1 = Http_Get_Request(Get_Base_URL() + "awp?AGFz=Web_Show_User_List");
                string V1 = await url1;
                var jarr = Newtonsoft.Json.Linq.JObject.Parse(V1);

                Newtonsoft.Json.Linq.JArray ja = null;
                // If "users" is absent, ja stays null and the loop is skipped.
                if ((ac != null) && (ja == null)) { ja = (Newtonsoft.Json.Linq.JArray)jarr["users"]; }

                if (ja != null)
                    for (int k = 0; k < ja.Count; k++)
                    {
                        ac = sp.retrieveContact("login_status");
                        msg = ja[k].ToString();
                        msg = msg.Replace("admin_gmail", "DC1_Email_Receive");

                        CLOUD_DC1_DATA_CLASS.Login_User_Class luser_6 = new CLOUD_DC1_DATA_CLASS.Login_User_Class();
                        CLOUD_DC1_DATA_CLASS.Login_User_Class luser_4 = new CLOUD_DC1_DATA_CLASS.Login_User_Class();

                        // Entries that already carry a login result are left untouched.
                        if (!msg.Contains(";Login_OK") && !msg.Contains(";Login_Fail"))
                        {
                            // The format-6 parse is tried first. If it returns null, the format-4
                            // parse is used instead.
                            luser_6 = CLOUD_DC1_DATA_CLASS.User_Extension_Enc_6(msg.Trim());
                            if (luser_6 != null)
                            {
                                var user_6_url = Http_Get_Request(Get_Base_URL() + "awp?AGFz=register_6&User_extension=" + luser_6.User_extension
                                    + "&Email_address=" + luser_6.Email_address + "&signin_Key_Gen=" + luser_6.signin_Key_Gen
                                    + "&User_ID=" + luser_6.User_ID + "&Distributer_login=" + luser_6.getDistributer_login + "&Role=" + luser_6.Role_user);

                                string ret_value = await user_6_url;

                                #region Web_Cmd | Email | Test answers to help distinguish Role

                                // A line matches when its name is "web_cmd" in any case, its port
                                // is exactly "Email", its address is the user's role or "Any", and
                                // its input register is the user's email or "Any". Every matching
                                // line sends its recipe.
                                foreach(PLC_Device _Plc_Email_Test_Line in WebCmdList)

                                {
                                    // We use the more hard criteria
                                    // Such Web_Cmd | Email | User must define either
                                    // Email | 2 | Any
                                    // Email | 2 | Update
                                    // Email | 2 | User

                                    bool Web_Cmd_Parameter_Match =
                                        (_Plc_Email_Test_Line.PLC_name.ToLower().Trim() == "web_cmd") &&
                                        (_Plc_Email_Test_Line.com_port.ToString().Trim() == "Email") &&
                                        ((_Plc_Email_Test_Line.address.ToString().Trim() == luser_6.Role_user || _Plc_Email_Test_Line.address.ToString().Trim() == "Any") &&
                                        (_Plc_Email_Test_Line.input_register.ToString().Trim() == luser_6.Email_address || _Plc_Email_Test_Line.input_register.ToString().Trim() == "Any"));

                                    if (Web_Cmd_Parameter_Match) // criteria `Email`
                                    {
                                        await Send_Web_Command_Once_Command2(10, _Plc_Email_Test_Line.recipe);
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                luser_4 = CLOUD_DC1_DATA_CLASS.User_Extension_Enc_4(msg.Trim());
                                if (luser_4 != null)
                                {
                                    // Only users with a distributer login or role "2" are
                                    // registered.
                                    if ((luser_4.getDistributer_login.Trim() != "") || (luser_4.Role_user == "2"))
                                    {
                                        var user_4_url = Http_Get_Request(Get_Base_URL() + "awp?AGFz=register&User_extension=" + luser_4.User_extension
                                        + "&Email_address=" + luser_4.Email_address + "&signin_Key_Gen=" + luser_4.signin_Key_Gen);

                                    }
                                    // 4. Wifi名稱-LOGO / 密碼；1.「修改.聯絡我」 2.「修改.首頁畫面設定」
                                    sp.CompareWifi(sources, msg, k, MyHttpClient, MyHttpClient2, ref sphone);
                                    // Sources is rebuilt after each comparison and carried to the
                                    // next entry. The final value is stored below.
                                    sources = wsp.buildString(sphone);
                                }
                            }
                        }
                    }

                ac.login_status = sources;
                sp.storeContact(ac);
            }


            return i;
        }
        private void Check_APP_Version()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                int api_version = (int)Android.OS.Build.VERSION.SdkInt;
                // API level 29 is Android 10.
                if (api_version >= 29)
                { APP_Support_API29 = true; }
                else
                { APP_Support_API29 = false; }
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                // On other platforms the flag is left unchanged.
                APP_Support_API29 = true;
            }
        }
    }
}
