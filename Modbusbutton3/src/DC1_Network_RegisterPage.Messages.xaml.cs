/*
 * Defines the JSON request and response shapes used with the device at Global.DC1_IP, and fills
 * the cloud registration form each time the page appears. On appearing, the page sizes the email
 * and password rows and switches tabs if a registration attempt has failed. It then probes a
 * Modbus register, opening a device-selection popup after each failed probe, and afterwards reads
 * the plant type from another register. The form is then filled either from the device, through a
 * "dc1_get_reg" POST, or from cached Global and Settings values, depending on entry flags. The
 * POST helpers return blank or default objects instead of throwing when the network fails.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using OxyPlot;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using OxyPlot.Series;
using Rg.Plugins.Popup.Extensions;
using Plugin.Geolocator;
using Newtonsoft.Json.Linq;

using System.Net.Http;
using System.Threading.Tasks;
using System.Text;


namespace Modbusbutton3
{
    public partial class DC1_Network_RegisterPage : ContentPage
    {
        /// <summary>
        /// Plain network-settings holder whose ToString prints one labelled field per line, each
        /// line starting with a space.
        /// </summary>
        public class Net_Info
        {
            public string Interface { get; set; }
            public string Protocol { get; set; }
            public string IP_addr { get; set; }
            public string Subnet_Mask { get; set; }
            public string Gateway_IP { get; set; }
            public string DNS1 { get; set; }
            public string DNS2 { get; set; }
            public override string ToString()
            {
                return " Interface: " + Interface + "\n Protocol: " + Protocol + "\n IP_addr: " + IP_addr + "\n Subnet_Mask: " + Subnet_Mask + "\n Gateway_IP: " + Gateway_IP + "\n DNS1: " + DNS1 + "\n DNS2: " + DNS2;
            }
        }
        /// <summary>
        /// Same fields as Net_Info plus url, but ToString leaves url out, so the printed text
        /// matches Net_Info's layout.
        /// </summary>
        public class Net_Info_Set
        {
            public string url { get; set; }
            public string Interface { get; set; }
            public string Protocol { get; set; }
            public string IP_addr { get; set; }
            public string Subnet_Mask { get; set; }
            public string Gateway_IP { get; set; }
            public string DNS1 { get; set; }
            public string DNS2 { get; set; }
            public override string ToString()
            {
                return " Interface: " + Interface + "\n Protocol: " + Protocol + "\n IP_addr: " + IP_addr + "\n Subnet_Mask: " + Subnet_Mask + "\n Gateway_IP: " + Gateway_IP + "\n DNS1: " + DNS1 + "\n DNS2: " + DNS2;
            }
        }
        /// <summary>
        /// Serves as both the registration request and the parsed reply of PostRequest_GetRegInfo.
        /// url is a public field, not a property, but Newtonsoft.Json serializes public fields too,
        /// so it goes into the JSON.
        /// </summary>
        public class register_req
        {
            /// <summary>
            /// If a reply has no url key, deserialization leaves this initializer value in place.
            /// </summary>
            public string url = "dc1_user_reg";
            public string email { get; set; }
            public string pw { get; set; }
            public string plant_name { get; set; }
            public string country { get; set; }
            public string time_zone { get; set; }
        }
        /// <summary>
        /// Only member is the command name, so this serializes to {"url":"dc1_get_reg"}.
        /// </summary>
        public class dc1_get_req
        {
            public string url = "dc1_get_reg";
        }
        /// <summary>
        /// Serializes to {"url":"CheckCloudInfo"}, the body sent by PostRequest_CheckCloudInfo.
        /// </summary>
        public class dc1_CheckCloudInfo
        {
            public string url = "CheckCloudInfo";
        }
        /// <summary>
        /// Status integers read from the CheckCloudInfo reply.
        /// </summary>
        public class CheckCloudInfo_RES
        {
            public int reg_st { get; set; }
            public int fw_update_st { get; set; }
            public int cloud_on_st { get; set; }
            public int action { get; set; }

            public override string ToString()
            {
                // No separator is placed between pairs, so values 1,0,1,2 print as
                // "reg_st:1fw_update_st:0cloud_on_st:1action:2".
                return "reg_st:" + reg_st.ToString() + "fw_update_st:" + fw_update_st.ToString() + "cloud_on_st:" + cloud_on_st.ToString() + "action:" + action.ToString();
            }
        }
        //===========================================================================

        //===========================================================================
        async Task<int> test_inverter()
        {
            // Success means only that neither Modbus call threw. The value that is read is
            // discarded, and any exception yields 1.
            try
            {
                Modbus modbus = new Modbus();
                modbus.RecieveAndCheckd(1, 3, 101, 1);
                modbus.bytetovalue(modbus.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }


        }
        //===========================================================================
        async Task<CheckCloudInfo_RES> PostRequest_CheckCloudInfo()
        {
            try
            {
                StringContent httpContent;
                dc1_CheckCloudInfo req = new dc1_CheckCloudInfo();

                // Serialization runs on a worker thread. The resulting body has only the url key.
                string json = await Task.Run(() => JsonConvert.SerializeObject(req));
                httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                // Each call creates its own client with a 15-second timeout. A timeout surfaces as
                // an exception and ends in the catch.
                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };
                HttpResponseMessage result = await httpClient.PostAsync(Global.DC1_IP, httpContent);
                CheckCloudInfo_RES res;
                // On a non-success status, and also on any exception, the caller gets
                // no_CheckCloudInfo_RES rather than null.
                if (result.IsSuccessStatusCode)
                {
                    await result.Content.ReadAsStringAsync();
                    // The body is parsed straight into CheckCloudInfo_RES. Keys that match no
                    // property are ignored.
                    res = JsonConvert.DeserializeObject<CheckCloudInfo_RES>(result.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    res = no_CheckCloudInfo_RES;
                }
                return res;
            }
            catch (Exception)
            {
                return no_CheckCloudInfo_RES;
            }
        }
        //===========================================================================
        async Task<register_req> PostRequest_GetRegInfo()
        {
            try
            {
                StringContent httpContent;
                dc1_get_req req = new dc1_get_req();

                string json = await Task.Run(() => JsonConvert.SerializeObject(req));
                httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };
                HttpResponseMessage result = await httpClient.PostAsync(Global.DC1_IP, httpContent);
                // Created before the status check so the failure branch can fill it in place.
                register_req res = new register_req();
                if (result.IsSuccessStatusCode)
                {
                    await result.Content.ReadAsStringAsync();
                    res = JsonConvert.DeserializeObject<register_req>(result.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // Failure yields empty strings, not nulls, so OnAppearing can assign them to
                    // Entry.Text and compare them against picker items without null checks.
                    res.url = "dc1_get_reg";
                    res.email = "";
                    res.pw = "";
                    res.plant_name = "";
                    res.country = "";
                    res.time_zone = "";
                }
                return res;
            }
            catch (Exception)
            {
                // Same blank object as the non-success branch, so timeouts and connection errors
                // look the same to the caller.
                register_req res = new register_req();
                res.url = "dc1_get_reg";
                res.email = "";
                res.pw = "";
                res.plant_name = "";
                res.country = "";
                res.time_zone = "";
                return res;
            }
        }
        protected override async void OnAppearing()
        {
            // Any exception below is swallowed. A failure partway leaves the form partly filled
            // and the rest of the setup skipped.
            try
            {

                // All setup is skipped while Global.RequestNetwork_Is_Working is true.
                if (!Global.RequestNetwork_Is_Working)
                {
                    // Layout width is capped at 500. For example, with App.ScreenWidth 720 the
                    // width becomes 500, so each entry is 500 - 100 - 10 = 390 wide.
                    if (App.ScreenWidth > 500)
                    {
                        ScreenWidth = 500;
                    }
                    else
                    {
                        ScreenWidth = App.ScreenWidth;
                    }

                    email_Label.WidthRequest = 100;
                    email_Entry.WidthRequest = ScreenWidth - email_Label.WidthRequest - 10;

                    pw_Label.WidthRequest = 100;
                    pw_Entry.WidthRequest = ScreenWidth - pw_Label.WidthRequest - 10;
                    Check_Language_Array();

                    // Each flag is cleared before the tab switch so the jump happens once. This
                    // needs the page to sit in a TabbedPage with at least four children. If both
                    // flags are set, the second switch, to index 3, wins.
                    if (Global.Entry_From_Registration_Ethernet_Fail)
                    {
                        Global.Entry_From_Registration_Ethernet_Fail = false;
                        Xamarin.Forms.TabbedPage parent = this.Parent as Xamarin.Forms.TabbedPage;
                        parent.CurrentPage = parent.Children[2];
                    }
                    if (Global.Entry_From_Registration_WiFiRouter_Fail)
                    {
                        Global.Entry_From_Registration_WiFiRouter_Fail = false;
                        Xamarin.Forms.TabbedPage parent = this.Parent as Xamarin.Forms.TabbedPage;
                        parent.CurrentPage = parent.Children[3];
                    }

                    // Probing is skipped while a registration runs, while switching to cloud, or
                    // while a device selection is already open, so re-appearing during the popup
                    // does not start a second loop.
                    if ((Is_Running_Register == false) && (!Global.Switching_To_Cloud) && (!WiFi_Control_Center.Is_Selecting_Device))
                    {
                        // Retries until the probe succeeds or Global.Switching_To_Cloud turns
                        // true. Each failure shows Lang_Display[0] and opens WiFi_Control_Center
                        // with Scan_Target 1.
                        while (await test_inverter() != 0 && (!Global.Switching_To_Cloud))
                        {
                            // Set before the alert and popup so the wait loop below, and the guard
                            // above, see a selection in progress.
                            WiFi_Control_Center.Is_Selecting_Device = true;
                            await DisplayAlert("", Lang_Display[0], "ok");
                            WiFi_Control_Center.Scan_Target = 1;
                            await this.Navigation.PushPopupAsync(new WiFi_Control_Center());
                            // Polls once a second until WiFi_Control_Center.Is_Selecting_Device is
                            // false, then probes the device again.
                            while (WiFi_Control_Center.Is_Selecting_Device == true)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                        }

                        //===== Load CloudInfo Setting===========
                        {
                            // The register value read here is used directly as the picker index. A
                            // value outside the item range is not clamped here.
                            Modbus modbus = new Modbus();
                            modbus.RecieveAndCheckd(1, 3, 133, 1);
                            int Plant_Type_index = modbus.TCP_bytetovalue(modbus.recievedata, 1);
                            PlantTypePicker.SelectedIndex = Plant_Type_index;
                        }

                        // Device values are loaded unless the page was entered from registration.
                        // Settings.First_INSTALL == 0 forces loading from the device even then.
                        if ((Global.Enter_From_Registeration == false) || (Settings.First_INSTALL == 0))
                        {
                            register_req res = await PostRequest_GetRegInfo();
                            email_Entry.Text = res.email;
                            // The device's pw goes through change_to_ASCII_pwd, while the cached
                            // branches below show Global.cloud_pw as it is.
                            pw_Entry.Text = await change_to_ASCII_pwd(res.pw);
                            confirmpw_Entry.Text = await change_to_ASCII_pwd(res.pw);
                            PlantName_Entry.Text = res.plant_name;

                            // Defaults to the first country. Every item is compared, so the last
                            // exact match wins, and a blank or unknown country keeps index 0.
                            Country_picker.SelectedIndex = 0;
                            for (int i = 0; i < Country_picker.Items.Count; i++)
                            {
                                // string.Compare with two arguments is culture-sensitive and
                                // case-sensitive, so "japan" does not match "Japan".
                                if (string.Compare(Country_picker.Items[i], res.country) == 0)
                                {
                                    Country_picker.SelectedIndex = i;
                                }
                            }
                            // Unlike the country, an unmatched time zone leaves the picker with no
                            // selection (-1).
                            TimeZone_picker.SelectedIndex = -1;
                            for (int i = 0; i < TimeZone_picker.Items.Count; i++)
                            {
                                if (string.Compare(TimeZone_picker.Items[i], res.time_zone) == 0)
                                {
                                    TimeZone_picker.SelectedIndex = i;
                                }
                            }
                        }
                        else
                        {
                            // Both cached branches fill the same fields from Global.cloud_email,
                            // Global.cloud_pw, Settings.cloud_plantname and Global.cloud_country.
                            // They differ only in whether editing is allowed.
                            if (Global.Enter_From_QuickSetting)
                            {
                                email_Entry.Text = Global.cloud_email;
                                pw_Entry.Text = Global.cloud_pw;
                                confirmpw_Entry.Text = Global.cloud_pw;
                                PlantName_Entry.Text = Settings.cloud_plantname;
                                Country_picker.SelectedIndex = 0;
                                for (int i = 0; i < Country_picker.Items.Count; i++)
                                {
                                    if (string.Compare(Country_picker.Items[i], Global.cloud_country) == 0)
                                    {
                                        Country_picker.SelectedIndex = i;
                                    }
                                }
                                // Coming from quick setting, the cached fields stay editable.
                                email_Entry.IsEnabled = true;
                                pw_Entry.IsEnabled = true;
                                PlantTypePicker.IsEnabled = true;
                                PlantName_Entry.IsEnabled = true;
                                Country_picker.IsEnabled = true;
                                PlantTypePicker.IsEnabled = true;
                                // Neither cached path restores a time zone, so it always starts
                                // unselected here.
                                TimeZone_picker.SelectedIndex = -1;
                            }
                            else
                            {
                                email_Entry.Text = Global.cloud_email;
                                pw_Entry.Text = Global.cloud_pw;
                                confirmpw_Entry.Text = Global.cloud_pw;
                                PlantName_Entry.Text = Settings.cloud_plantname;
                                Country_picker.SelectedIndex = 0;
                                for (int i = 0; i < Country_picker.Items.Count; i++)
                                {
                                    if (string.Compare(Country_picker.Items[i], Global.cloud_country) == 0)
                                    {
                                        Country_picker.SelectedIndex = i;
                                    }
                                }
                                // In the other cached path, email, password, plant name and
                                // country are locked to the cached values. PlantTypePicker keeps
                                // whatever state it already had.
                                email_Entry.IsEnabled = false;
                                pw_Entry.IsEnabled = false;
                                PlantName_Entry.IsEnabled = false;
                                Country_picker.IsEnabled = false;
                                TimeZone_picker.SelectedIndex = -1;
                            }

                        }
                        //===== Load CloudInfo Setting===========
                        if (Global.Plant_Type != 0)
                        {
                            Stack_Plant_Type.IsVisible = false;
                        }
                    }
                }
                ////===========================================================================
            }
            catch (Exception)
            {
            }
        }
    }
}
