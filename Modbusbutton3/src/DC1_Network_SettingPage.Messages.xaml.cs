using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

using Rg.Plugins.Popup.Extensions;


namespace Modbusbutton3
{
    ///The settings for the network of cloud connect
    public partial class DC1_Network_SettingPage : ContentPage
    {
        //JSON object
        //This class is use to receive the Net Information
        public class Net_Info_Get
        {
            public string url { get; set; }
        }

        public class Net_Info
        {
            public string Interface { get; set; }
            public string Protocol { get; set; }
            public string IP_addr { get; set; }
            public string Subnet_Mask { get; set; }
            public string Gateway_IP { get; set; }
            public string DNS1 { get; set; }
            public string DNS2 { get; set; }

            /// <summary>
            /// The string message use to output to the DebugInfo
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                return " Interface: " + Interface +
                       "\n Protocol: " + Protocol +
                       "\n IP_addr: " + IP_addr +
                       "\n Subnet_Mask: " + Subnet_Mask +
                       "\n Gateway_IP: " + Gateway_IP +
                       "\n DNS1: " + DNS1 +
                       "\n DNS2: " + DNS2;
            }
        }

        //This class is use to set the Net Information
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
                return " Interface: " + Interface +
                       "\n Protocol: " + Protocol +
                       "\n IP_addr: " + IP_addr +
                       "\n Subnet_Mask: " + Subnet_Mask +
                       "\n Gateway_IP: " + Gateway_IP +
                       "\n DNS1: " + DNS1 +
                       "\n DNS2: " + DNS2;
            }
        }


        
        public class dc1_get_req
        {
            /// <summary>
            /// This is a public field, not a property. Json.NET still serializes it, so the body is
            /// {"url":"dc1_get_reg"}.
            /// </summary>
            public string url = "dc1_get_reg";  //request URL
        }
        //JSON object
        //This class is use to send the request to the DC1 WiFi module
        //to get the register information
        public class register_req
        {
            public string email { get; set; }     //POST and Response, for PV Plant email register
            public string pw { get; set; }        //POST and Response, for PV Plant password register
            public string plant_name { get; set; }//POST and Response, for PV Plant name register
            public string country { get; set; }   //POST and Response, for register the country
            public string time_zone { get; set; } //POST and Response, for register the time_zone
            /// <summary>
            /// This is a field with a default value. Json.NET writes it on POST and overwrites it
            /// with the value found in a response.
            /// </summary>
            public string url = "dc1_user_reg";   //POST and Response, request URL
        }

        public class Cloud_Register_Status
        {
            /// <summary>
            /// 1. (get) the registration is empty, need to jump to register page
            /// 2. (set) write the email and password into the DC1 module
            ///          and waiting the response status for the connect or register
            /// </summary>
            public int Action { get; set; }
            /// <summary>
            /// 1. register successfully
            /// 2. email register already, please change new email
            /// 3. email can not found, jump to register page
            /// </summary>
            public int Cloud_Status { get; set; }
        }

        /// <summary>
        /// The async Task of register page.
        /// In order to avoid the remote web server didn't response in here.
        /// </summary>
        /// <returns>The request.</returns>
        async Task<register_req> PostRequest_GetRegInfo()
        {
            try
            {
                dc1_get_req req = new dc1_get_req();
                string output = await Task.Run(() => JsonConvert.SerializeObject(req));

                var content = new StringContent(output,Encoding.UTF8, "application/json");
                // If the module does not answer within 5 seconds, the request throws. The catch
                // below then returns the fallback object.
                HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };
                
                var response = await client.PostAsync(Global.DC1_IP,content);

                // A non-success status gets the same fallback as an exception, so callers cannot
                // tell the two apart.
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<register_req>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return no_register_req;
                }
            }
            catch (Exception)
            {
                return no_register_req;
            }
        }

        /// <summary>
        /// Reads the serial number through modbus and loads
        /// the registration information of the DC1 module.
        /// </summary>
        async void Get_Registration_Information()
        {
            try
            {
                Modbus My = new Modbus();
                My.RecieveAndCheckd(1, 3, 120, 10);

                sn = "";
                // The serial number is read as ASCII from up to 22 bytes, starting at offset 9. It
                // stops at the first zero byte, so bytes 'A','B',0 give "AB".
                for (int i = 0; i < 22; i++)
                {
                    if (My.recievedata[9 + i] == 0)
                        break;
                    sn += (char)My.recievedata[9 + i];
                }
                register_req ans = await PostRequest_GetRegInfo();
                account = ans.email;
                password = await DC1_Pwd_Analysis(ans.pw);
                plant_name = ans.plant_name;

                ans = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Raises the appearing event.
        /// In order to make sure the DC1 module can be reached first,
        /// then load the network settings and detect
        /// if the register already or not.
        /// </summary>
        protected async override void OnAppearing()
        {
            // Any exception ends loading silently. The pickers and entries then keep their earlier
            // values.
            try
            {
                // Guard against re-entry while registration, a cloud switch, device selection or
                // another network request is running. The page then keeps whatever it showed
                // before.
                if (Is_Running_Register || Global.Switching_To_Cloud || WiFi_Control_Center.Is_Selecting_Device || Global.RequestNetwork_Is_Working)
                    return;

                // Repeats until the Modbus self-check returns 0 or a switch to cloud starts. Each
                // pass opens the device picker and waits for it to close before testing again.
                while ((await test_inverter()) != 0 && !Global.Switching_To_Cloud)
                {
                    WiFi_Control_Center.Is_Selecting_Device = true;

                    await DisplayAlert("", Lang_Output[17], "ok");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());

                    // The popup clears Is_Selecting_Device when it closes. This polls that flag
                    // once per second. Setting it true above also makes any OnAppearing that fires
                    // meanwhile return early.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }

                Net_Info_data = await Get_Net_Info("dc1_net_setting_get_ethernet");

                // Not awaited. It fills sn, account, password and plant_name in the background
                // while the requests below run.
                Get_Registration_Information();

                register_req req = await PostRequest_GetRegInfo();

                var tabbedPage = Parent as TabbedPage;

                // Any empty registration field counts as not registered. A null field does not
                // match "" and is treated as filled.
                if (req.email == "" || req.pw == "" || req.plant_name == "" || req.country == "" || req.time_zone == "")
                {
                    bool answer = await DisplayAlert("", Lang_Output[12], "Yes", "No");
                    Is_Use_Cloud = answer;

                    if (Is_Use_Cloud)
                    {
                        await DisplayAlert("", Lang_Output[11], "ok");
                        // Agreeing to use the cloud moves the parent TabbedPage to its first tab.
                        tabbedPage.CurrentPage = tabbedPage.Children[0];
                    }
                }
                else
                    Is_Use_Cloud = true;


                // Arriving from the registration page forces the first interface, whatever the
                // module reports. The flag is then cleared so this applies only once.
                if (Global.Enter_From_Network_Registration_Page)
                {
                    Interface_picker.SelectedIndex = 0;
                }
                else if (string.Compare(Net_Info_data.Interface, "Ethernet") == 0)
                {
                    Interface_picker.SelectedIndex = 0;
                }
                else if (string.Compare(Net_Info_data.Interface, "Wi-Fi") == 0)
                {
                    Interface_picker.SelectedIndex = 1;
                }
                Global.Enter_From_Network_Registration_Page = false;


                // With DHCP the address fields are read-only, and with static they are editable.
                // Any other protocol value leaves the picker and the fields as they were.
                if (string.Compare(Net_Info_data.Protocol, "dhcp") == 0)
                {
                    Protocol_picker.SelectedIndex = 0;
                    IP_Entry.IsEnabled = false;
                    SubnetMask_Entry.IsEnabled = false;
                    GatewayIP_Entry.IsEnabled = false;
                    DNS1_Entry.IsEnabled = false;
                    DNS2_Entry.IsEnabled = false;
                }
                else if (string.Compare(Net_Info_data.Protocol, "static") == 0)
                {
                    Protocol_picker.SelectedIndex = 1;
                    IP_Entry.IsEnabled = true;
                    SubnetMask_Entry.IsEnabled = true;
                    GatewayIP_Entry.IsEnabled = true;
                    DNS1_Entry.IsEnabled = true;
                    DNS2_Entry.IsEnabled = true;
                }

                // The fields are filled in either mode, so DHCP still shows the current addresses.
                IP_Entry.Text = Net_Info_data.IP_addr;
                SubnetMask_Entry.Text = Net_Info_data.Subnet_Mask;
                GatewayIP_Entry.Text = Net_Info_data.Gateway_IP;
                DNS1_Entry.Text = Net_Info_data.DNS1;
                DNS2_Entry.Text = Net_Info_data.DNS2;

            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Self checks and get inverter information through modbus.
        /// </summary>
        public async Task<int> test_inverter()
        {
            // Returns 0 when the Modbus read and conversion complete without throwing, and 1 on
            // any exception.
            try
            {
                Modbus My = new Modbus();
                My.RecieveAndCheckd(1, 3, 101, 1);
                My.bytetovalue(My.recievedata, 1);

                return 0;
            }
            catch
            {
                return 1;
            }
        }
    }
}
