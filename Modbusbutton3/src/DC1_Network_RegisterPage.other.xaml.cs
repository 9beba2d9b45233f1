// Members moved here unchanged from the DC1_Network_RegisterPage pieces; this file stays out of
// the build. They belong to another page of the same name, which registers through a cloud API
// (Global.HTTP_URL + "/api/user/register", "/dc1net/set", Global.Get_Time_Zone2/Get_Country),
// reads its settings through Global.MBmaster, CloudInfo_req, GlobalParameter, Useraccount_set,
// SetupPage.plant_type_list and DC1_Netwrok_Parameters, and writes the serial back with a
// five-argument Modbus call, all defined nowhere in this app; and the copies of members and
// classes built from the other pieces.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Linq;
using Xamarin.Forms;
using Plugin.Settings;
using System.Threading.Tasks;
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;

namespace Modbusbutton3
{
	public partial class DC1_Network_RegisterPage : ContentPage
	{

        /// <summary>
        /// Resets register_succeed_flag to -1 on every appearance, then does nothing more unless
        /// the "Write_Data_Finish" lookup yields true in its out value Is_Success. The Boolean
        /// returned by that lookup is kept in ans, but the branch is decided by the out value
        /// alone.
        /// </summary>
        protected async override void OnAppearing()
        {            
            register_succeed_flag = -1;
            base.OnAppearing();

            bool Is_Success = false;
            Boolean ans = CrossSettings.Current.TryGetValue("Write_Data_Finish", out Is_Success);
            if (Is_Success == true)
            {
                // 獲取Rst狀態
                Boolean Rst = CrossSettings.Current.TryGetValue("ISModbusTimeout", out Is_Success);

                // The second lookup reuses Is_Success as its out value. The form is filled from
                // the device only when that lookup returns false and its out value is true. Every
                // other pairing falls to the else branch, which blanks all six fields.
                if (Is_Success == true && Rst == false)
                {
                    // This call is not awaited, so the internet probe runs alongside the inverter
                    // probe below. Its result code is never read here, and an exception it raises
                    // stays inside its Task instead of reaching this method.
                    test_internet(); //控制項更新至網路連線中訊息
                    // test_inverter returns 1 both for a reply code of 1 and for any failure. Only
                    // a parsed code of 0 logs the OFF message. For example, an HTTP 500 reply
                    // yields 1 and logs ON.
                    int internet_success = await test_inverter();  //控制項更新至自動搜尋中訊息
                    if (internet_success == 0) Debug.Write("網路為OFF狀態");
                    else Debug.Write("網路為ON狀態");
                    // Any exception from the two device reads or the picker assignments lands in
                    // the catch. There the physical link is rebuilt and the form is blanked, so
                    // the fields are never left half-filled.
                    try
                    {
                        // The four text entries and the two pickers are taken straight from the
                        // cloud-info record. The password is copied into the confirm field as
                        // well, so the two entries match on load.
                        CloudInfo_req No_CloudInfoData = Global.MBmaster.Get_CloudInfo();
                        email_Entry.Text = No_CloudInfoData.ObroLix_Email;
                        pw_Entry.Text = No_CloudInfoData.ObroLix_Password;
                        confirmpw_Entry.Text = No_CloudInfoData.ObroLix_Password;
                        PlantName_Entry.Text = No_CloudInfoData.NameInCloud;
                        Country_picker.SelectedIndex = No_CloudInfoData.CountryID;
                        TimeZone_picker.SelectedIndex = No_CloudInfoData.TimezoneID;

                        // Check NetInfo
                        Net_Info_data = Global.MBmaster.Get_NetInfo();
                    }
                    catch
                    {
                        // The link is rebuilt before the alert is shown. The fields are blanked
                        // only after the user dismisses it, because DisplayAlert is awaited.
                        Global.Rebuild_Physical_Link(false);
                        await DisplayAlert("Alert", Global.AP_retry_msg, "OK");
                        email_Entry.Text = "";
                        pw_Entry.Text = "";
                        confirmpw_Entry.Text = "";
                        PlantName_Entry.Text = "";
                        // A SelectedIndex of -1 clears the picker so that no item is selected.
                        Country_picker.SelectedIndex = -1;
                        TimeZone_picker.SelectedIndex = -1;
                    }
                }
                else
                {
                    email_Entry.Text = "";
                    pw_Entry.Text = "";
                    confirmpw_Entry.Text = "";
                    PlantName_Entry.Text = "";
                    Country_picker.SelectedIndex = -1;
                    TimeZone_picker.SelectedIndex = -1;
                }
                // This runs after either branch, but only when Write_Data_Finish was true. When
                // that flag is false, the whole method does nothing beyond the reset and
                // base.OnAppearing.
                Check_Language_Array();
            }
        }

        /// <summary>
        /// Posts to the CGI script on port 8082 of Global.Get_Host_Address(). It returns the parsed
        /// CheckCloudInfo_RES on a success status and null otherwise. Exceptions from PostAsync,
        /// including a timeout, are not caught here and reach the caller.
        /// </summary>
        public async Task<CheckCloudInfo_RES> PostRequest_CheckCloudInfo()
        {
            //0. Post to Webserver
            HttpClient client = new HttpClient(new NativeMessageHandler());
            Uri uri = new Uri(Global.Get_Host_Address() + ":8082/cgi-bin/CheckCloudInfo.sh");

            string s = "{\"Acc\":\"" + email_Entry.Text;
            StringContent content = new StringContent(s, System.Text.Encoding.GetEncoding("utf-8"), "application/json");
            // HttpClient reports a request that passes this 30-second limit by throwing
            // TaskCanceledException.
            client.Timeout = TimeSpan.FromSeconds(30);//5 -> 30

            string text;
            HttpResponseMessage response = await client.PostAsync(uri, content);
            if (response.IsSuccessStatusCode)
            {
                text = await response.Content.ReadAsStringAsync();
                // Every backslash is removed before parsing, so a reply that is JSON escaped
                // inside a string becomes plain JSON. For example, {\"a\":1} becomes {"a":1}.
                // Backslashes inside values are removed too.
                text = text.Replace("\\", "");

                //Parse Json
                CheckCloudInfo_RES res = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckCloudInfo_RES>(text);

                return res;
            }
            else
            {
                return null;
            }
        }
        public async Task<register_req> PostRequest_GetRegInfo()
        {
            //0. Post to Webserver
            HttpClient client = new HttpClient(new NativeMessageHandler());
            Uri uri = new Uri("http://127.0.0.1:8082" + "/cgi-bin/get_info.sh");
            
            string s = "{\"register_req\" : [{}]}";
            StringContent content = new StringContent(s, System.Text.Encoding.GetEncoding("utf-8"), "application/json");
            client.Timeout = TimeSpan.FromSeconds(30);//5 -> 30

            string text;
            HttpResponseMessage response = await client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                text = await response.Content.ReadAsStringAsync();
                text = text.Replace("\\", "");

                //Parse Json
                register_req res = Newtonsoft.Json.JsonConvert.DeserializeObject<register_req>(text);

                return res;
            }
            else
            {
                return null;
            }
        }
        //檢查網路通路性
        public async Task<int> test_inverter()
        {
            //0. Post to Webserver
            HttpClient client = new HttpClient(new NativeMessageHandler());
            // The body is empty. The try below wraps both the request and the JSON parse, so the
            // method does not throw: any failure shows a "JSON" notification and returns 1.
            Uri uri = new Uri(Global.Get_Host_Address() + ":8082/cgi-bin/test_inverter.sh");

            string s = "";
            StringContent content = new StringContent(s, System.Text.Encoding.GetEncoding("utf-8"), "application/json");
            client.Timeout = TimeSpan.FromSeconds(30);//5 -> 30

            try //20160907 防止ping不通會讓代碼死掉
            {
                string text;
                HttpResponseMessage response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    text = await response.Content.ReadAsStringAsync();
                    text = text.Replace("\\", "");

                    //Parse Json
                    RES_Info res = Newtonsoft.Json.JsonConvert.DeserializeObject<RES_Info>(text);


                    return res.RES_Code;
                }
                else
                {
                    // A non-success status returns 1, the same value as the catch path. Callers
                    // therefore cannot tell a failure apart from a reply code of 1.
                    return 1;
                }
            }
            catch (Exception exc)
            {
                Global.Mainpage_pop_Indicator_Notification("JSON", exc.ToString());
                return 1;
            }
        }

        //網路檢查
        public async Task<int> test_internet()
        {
            //0. Post to Webserver
            HttpClient client = new HttpClient(new NativeMessageHandler());
            // This has the same request shape as test_inverter but no try. A timeout or a parse
            // error faults the returned Task instead of returning 1.
            Uri uri = new Uri(Global.Get_Host_Address() + ":8082/cgi-bin/test_internet.sh");

            string s = "";
            StringContent content = new StringContent(s, System.Text.Encoding.GetEncoding("utf-8"), "application/json");
            client.Timeout = TimeSpan.FromSeconds(30);//5 -> 30

            string text;
            HttpResponseMessage response = await client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                text = await response.Content.ReadAsStringAsync();
                text = text.Replace("\\", "");

                //Parse Json
                RES_Info res = Newtonsoft.Json.JsonConvert.DeserializeObject<RES_Info>(text);
                return res.RES_Code;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Builds the form-urlencoded body by hand. Only "+" and "&amp;" in the email and password
        /// are escaped, so they neither turn into spaces nor split fields. For example, "a+b&amp;c"
        /// becomes "a%2bb%26c". The plant name and sn are sent as given. The reply body is returned
        /// whatever the status code; null is returned only after an exception.
        /// </summary>
        private async Task<string> Reg_SuccessTest_PostRequest(string URL, string email, string password, string pltnm, string sn)
        {
            try
            {
                var client = new System.Net.Http.HttpClient(); client.Timeout = TimeSpan.FromSeconds(30);
                
                password = password.Replace("+", "%2b");
                password = password.Replace("&", "%26");
                email = email.Replace("+", "%2b");
                email = email.Replace("&", "%26");
                string registry = "sn=" + sn + "&username=" + email + "&password=" + password + "&name=" + pltnm + "&_flag=1";
                // With a null encoding, StringContent falls back to UTF-8.
                StringContent content = new StringContent(registry, null, "application/x-www-form-urlencoded");

                var response = await client.PostAsync(URL, content);

                var responseString = await response.Content.ReadAsStringAsync();
                return responseString;
            }
            catch (Exception exc)
            {
                Global.Mainpage_pop_Indicator_Notification("JSON", exc.ToString());
                return null;
            }
        }
        /// <summary>
        /// Builds the Registry XML by string concatenation, with no escaping of the values, and
        /// fixes SetServer_BottonRate at 0. The URL and body go to the debug output before sending.
        /// Any exception returns null.
        /// </summary>
        private async Task<string> PostRequest_Set_Net_Info(string URL, string url, string Interface, string Protocol, string IP_addr, string Subnet_Mask, string Gateway_IP, string DNS1, string DNS2)
        {
            try
            {
                //0. Post to Webserver
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);//5 -> 30

                string registry = @"<Registry><url>" + url + "</url><LANPort>" + Interface + "</LANPort><SetServer_BottonRate>0</SetServer_BottonRate>" +
                          "<IP>" + IP_addr + "</IP><Mask>" + Subnet_Mask + "</Mask><Gateway>" + Gateway_IP + "</Gateway>" +
                          "<Network>" + Protocol + "</Network><dns1>" + DNS1 + "</dns1><dns2>" + DNS2 + "</dns2></Registry>";
                Debug.Write(URL);
                Debug.Write(registry);

                StringContent content = new StringContent(registry, null, "application/xml");

                var response = await client.PostAsync(URL, content);

                var responseString = await response.Content.ReadAsStringAsync();
                return responseString;
            }
            catch { return null; }
        }

    /// <summary>
    /// ACTION starts at 0. Any exception sets it to 255 and puts the exception message in MESSAGE.
    /// Every result other than 1 triggers the Modbus writes below before returning.
    /// </summary>
    public async Task<RES_Info> PostRequest_Register(string email, string pw, string plant_name, string country, string time_zone)
    {
      RES_Info Jsonstring_ret = new RES_Info();
      Jsonstring_ret.ACTION = 0;
      Jsonstring_ret.MESSAGE = "";
      try
      {
        register_req register_req = new register_req();
        String service_json;
        StringContent httpContent;
        HttpResponseMessage httpResponseMsg;
        JObject json;

        register_req.news = "0";
        register_req.confirm = pw;
        register_req.email = email;
        register_req.pw = pw;
        register_req.plant_name = plant_name;
        register_req.time_zone = Global.Get_Time_Zone2(time_zone);
        // The country comes from the picker's selected item, not from the country parameter. With
        // SelectedIndex at -1, the indexer throws, and the catch turns this into ACTION 255.
        register_req.country = Global.Get_Country(Country_picker.Items[Country_picker.SelectedIndex]);

        service_json = await Task.Run(() => JsonConvert.SerializeObject(register_req));

        httpContent = new StringContent(service_json, Encoding.UTF8, "application/json");
        

        // Uses the shared httpClient field created in the constructor. The status code is not
        // checked: the body must parse as a JSON object with ACTION and MESSAGE, or the catch sets
        // 255.
        httpResponseMsg = await httpClient.PostAsync(Global.HTTP_URL + "/api/user/register", httpContent);
        json = JObject.Parse(httpResponseMsg.Content.ReadAsStringAsync().Result);
        // If ACTION is absent, the explicit int cast on a null token throws, which also ends in
        // 255.
        Jsonstring_ret.ACTION = (int)json["ACTION"];
        Jsonstring_ret.MESSAGE = (string)json["MESSAGE"];

      }
      catch (Exception ee)
      {
        Jsonstring_ret.ACTION = 255;
        Jsonstring_ret.MESSAGE = ee.Message;
      }

      if (Jsonstring_ret.ACTION != 1)
      {
        Modbus Deleteadapter = new Modbus();
        // Each failed registration drops the last character of the sn field itself, so repeated
        // failures shorten it again. An empty sn makes Substring throw outside the try, which
        // faults the returned Task.
        sn = sn.Substring(0, sn.Length - 1);
        // Two calls are made on a fresh Modbus instance: the first passes 292 and 1, and the
        // second passes the ASCII bytes of the shortened sn.
        Deleteadapter.RecieveAndCheckd(1, 16, 292, 1);
        Deleteadapter.RecieveAndCheckd(1, 16, 6, 3, Encoding.ASCII.GetBytes(sn));
        return Jsonstring_ret;
      }
      else
      {
        return Jsonstring_ret;
      }
    }
    /// <summary>
    /// Repeats the POST to /dc1net/set with a new HttpClient on each pass and no delay between
    /// passes. It returns "1" once DATA equals 1, and "0" when the device reports no connectivity
    /// or when any exception occurs. It keeps looping while the device stays connected and DATA is
    /// not 1.
    /// </summary>
    public async Task<String> PostRequest_Set_Net_Info(string ip, string action,
            string wlanSetType, string ipType, string ipAddress, string subnet,
            string gateway, string dns1, string dns2)
    {
      try
      {
        while (true)
        {
          var httpClient = new HttpClient();
          var json = new JObject();
          json["ip"] = ip;
          json["action"] = action;

          json["wlanSetType"] = wlanSetType;
          json["ipType"] = ipType;
          json["ipAddress"] = ipAddress;
          json["subnet"] = subnet;
          json["gateway"] = gateway;
          json["dns1"] = dns1;
          json["dns2"] = dns2;
          var service_json = JsonConvert.SerializeObject(json);
          var httpContent = new StringContent(service_json, Encoding.UTF8, "application/json");
          var httpResponseMsg = await httpClient.PostAsync(Global.HTTP_URL + "/dc1net/set", httpContent);
          JObject res = JObject.Parse(httpResponseMsg.Content.ReadAsStringAsync().Result);
          // A missing DATA property makes the int cast throw, which leads to "0" through the
          // catch.
          if (((int)res["DATA"]) != 1)
          {
            if (CrossConnectivity.Current.IsConnected)
              continue;
            else
              return "0";
          }
          else
          {
            return "1";
          }
        }

      }
      catch (Exception eee)
      {
        System.Diagnostics.Debug.WriteLine(eee.ToString());
        return "0";
      }
    }

    // User Registration API
    public class register_req
    {
      /// <summary>
      /// Newtonsoft serializes these public fields under their own names as the body sent to
      /// /api/user/register. PostRequest_Register always sets news to "0" and confirm to the same
      /// value as pw.
      /// </summary>
      public string news;
      public string email;
      public string pw;
      public string confirm;
      public string plant_name;
      public string time_zone;
      public string country;
    }

    /// <summary>
    /// Creates the httpClient shared by PostRequest_Register. Any exception while reading the
    /// stored plant type is swallowed, so the page still builds with the picker left unselected.
    /// </summary>
    public DC1_Network_RegisterPage()
    {
      InitializeComponent();
      httpClient = new HttpClient();
      try
      {
        PlantTypePicker.SelectedIndex = new DC1_Netwrok_Parameters().plant_type;
      }
      catch (Exception) { }
    }

        /// <summary>
        /// Both password entries are masked or unmasked together, so they always show the same way.
        /// </summary>
        private void Switch_Show_Password_Toggled(object sender, ToggledEventArgs ev)
        {
            if (Switch_Show_Password.IsToggled)
            {
                pw_Entry.IsPassword = false;
                confirmpw_Entry.IsPassword = false;
            }
            else {
                pw_Entry.IsPassword = true;
                confirmpw_Entry.IsPassword = true;
            }
        }

        /// <summary>
        /// Rejects a null or empty address and the sample address. The request sets login and
        /// firstlogin to "1" and fills the other fields with "c". The entries are overwritten from
        /// the reply. The account is saved only when the stored AppliedUserAccountSetting was
        /// already non-empty; otherwise a failure alert is shown.
        /// </summary>
        private void Btn_GetClicked(object sender, EventArgs e)
        {

            if ((email_Entry.Text != null) && (email_Entry.Text != "") && (email_Entry.Text != "testing@example.com"))
            {
                string s_email = Settings.AppliedUserAccountSetting;
                string s_pw = Settings.AppliedRegisterPassword;

                IDictionary<String, String> Get_Login_Parameters = new Dictionary<String, String>();

                Get_Login_Parameters.Add("email", email_Entry.Text);
                Get_Login_Parameters.Add("login", "1");
                Get_Login_Parameters.Add("firstlogin", "1");
                Get_Login_Parameters.Add("pw", pw_Entry.Text);
                Get_Login_Parameters.Add("plant_type", "c");
                Get_Login_Parameters.Add("language", "c");
                Get_Login_Parameters.Add("plant_name", "c");
                Get_Login_Parameters.Add("country", "c");
                Get_Login_Parameters.Add("time_zone", "c");
                try
                {
                    Useraccount_set Setting_Login_Json_Information = JsonConvert.DeserializeObject<Useraccount_set>(GlobalParameter.SETTING_RegisterNetWork_HTTP_POST(plant_setting_url, Get_Login_Parameters));
                   
                    email_Entry.Text = Setting_Login_Json_Information.email;
                    pw_Entry.Text = Setting_Login_Json_Information.pw;
                    PlantName_Entry.Text= Setting_Login_Json_Information.plant_name;
           
                    if (Settings.AppliedUserAccountSetting != "")
                    {
                        UserAccount.Text=email_Entry.Text;
                        Settings.AppliedUserAccountSetting = email_Entry.Text;
                        Settings.AppliedRegisterPassword = pw_Entry.Text;
                    }
                    else
                    {
                        //correct email but no account
                        DisplayAlert("Register Fail", "Please input email agian!", "OK");
                    }                    

                }
                catch (Exception ex)
                {
                    // The alert shows the current counter before it is incremented. For example,
                    // the first failure shows "0 Login" and the next one shows "1 Login". The
                    // counter is shared with the Register path.
                    DisplayAlert("No Network Connection", (GlobalParameter.Network_Connection_Error_Code + " Login"), "OK");
                    GlobalParameter.Network_Connection_Error_Code++;
                }
            }
            else
            {
                DisplayAlert("No email", "Please input email!", "OK");
            }
        }

        /// <summary>
        /// The picker text is made transparent, and the picker is filled with the ToString form of
        /// each entry in SetupPage.plant_type_list, in order.
        /// </summary>
        public DC1_Network_RegisterPage()
        {
            InitializeComponent();

            PlantTypePicker.TextColor = Color.Transparent;

            for (int i=0; i< SetupPage.plant_type_list.Length; i++)
            {
                PlantTypePicker.Items.Add(SetupPage.plant_type_list[i].ToString());
            }
        }

        /// <summary>
        /// Language and country are fixed to "English" and "Taiwan", so their null checks never
        /// trip. Only the plant type, time zone and the four text entries can block the request.
        /// </summary>
        private void Btn_SetClicked(object sender, EventArgs e)
        {
            string s_email = email_Entry.Text;
            string s_pw = pw_Entry.Text;
            string s_confirmpw = confirmpw_Entry.Text;
            string s_selectedPT = (String)PlantTypePicker.SelectedItem;
            string s_selectedAL = "English";
            string s_PN = PlantName_Entry.Text;
            string s_country = "Taiwan";
            string s_selectedTimeZone = (String)TimeZone_picker.SelectedItem;

            if ((s_selectedPT == null) || (s_selectedAL == null) || String.IsNullOrEmpty(s_email) || String.IsNullOrEmpty(s_confirmpw) || String.IsNullOrEmpty(s_PN) || String.IsNullOrEmpty(s_pw) || (s_country == null) || (s_selectedTimeZone == null))
            {
                DisplayAlert("Wthout value", "Please input all informations!", "OK");
                return;
            }

            // The passwords must match exactly. A mismatch shows the alert and sends nothing.
            if ((pw_Entry.Text == confirmpw_Entry.Text))
            {
                //POST  request
                IDictionary<String, String> Setting_Login_Parameters = new Dictionary<String, String>();
                
                Setting_Login_Parameters.Add("email", s_email);
                Setting_Login_Parameters.Add("login", "0");
                Setting_Login_Parameters.Add("firstlogin", "0");
                Setting_Login_Parameters.Add("pw", s_pw);                
                Setting_Login_Parameters.Add("plant_type", s_selectedPT);
                Setting_Login_Parameters.Add("language", s_selectedAL);
                Setting_Login_Parameters.Add("plant_name", s_PN);
                Setting_Login_Parameters.Add("country", s_country);
                Setting_Login_Parameters.Add("time_zone", s_selectedTimeZone);

                try
                {
                    Useraccount_set Setting_Login_Json_Information = JsonConvert.DeserializeObject<Useraccount_set>(GlobalParameter.SETTING_RegisterNetWork_HTTP_POST(plant_setting_url, Setting_Login_Parameters));
                    // An error value of "1" means the email is already registered, and nothing is
                    // saved. Any other value counts as success.
                    if (Setting_Login_Json_Information.error == "1") {
                        DisplayAlert("Register Fail", "The email has been registered. Please input agian!", "OK");
                        return;
                    }else{
                        DisplayAlert("Register Success", "Your registration has been read.", "OK");
                         UserAccount.Text = email_Entry.Text;

                        Settings.AppliedUserAccountSetting = email_Entry.Text;
                        Settings.AppliedRegisterPassword = pw_Entry.Text;
                        PlantName_Entry.Text = PlantName_Entry.Text;
                        // After a successful registration, the Set button is hidden and the Read
                        // button is shown, so the user moves on to reading the account.
                        Btn_set.IsVisible = false;                        
                        Btn_read.IsVisible = true;
                        return;
                    }

                }
                catch (Exception ex)
                {
                    DisplayAlert("No Network Connection", (GlobalParameter.Network_Connection_Error_Code+" Register"), "OK");
                    GlobalParameter.Network_Connection_Error_Code++;
                    return;
                }

            }
            else
            {
                DisplayAlert("Register Fail", "Please check again!", "OK");
            }

        }

        /// <summary>
        /// Holds the ACTION code parsed from replies.
        /// </summary>
        public class RES_Info
        {
            public int ACTION { get; set; }


            public override string ToString()
            {
                // Joins the single ACTION value, so ACTION 3 becomes "3".
                return string.Join(",", ACTION);
            }
        }
	}
}
