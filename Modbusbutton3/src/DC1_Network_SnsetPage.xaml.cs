/*
 * Xamarin.Forms page that writes a serial number to a data collector over HTTP. When the page
 * appears, it probes the inverter with a Modbus read. If the probe throws, it shows the
 * WiFi_Control_Center popup and waits for the user to pick a device, repeating until a probe
 * succeeds. The button sends the Entry's text as JSON to Global.DC1_IP and reports the device's
 * res code. The shared static flags on Global and WiFi_Control_Center decide whether probing runs
 * at all.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http.Headers;
using Plugin.Settings;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_Network_SnsetPage : ContentPage
    {
        public class Connection_Info_Sn_Set_Resp
        {
            public int res { get; set; }
        }

        /// <summary>
        /// Shared result with res = -1, returned for a non-success HTTP status or any exception.
        /// The same instance is returned every time.
        /// </summary>
        Connection_Info_Sn_Set_Resp Info_Sn_Set_No_Resp = new Connection_Info_Sn_Set_Resp { res = -1 };


        public class Sn_set
        {
            public string url { get; set; }
            public string sn { get; set; }
        }

        /// <summary>
        /// Returns 0 when the read (unit 1, function 0x03, address 101, one register) and its
        /// conversion complete without throwing, and 1 on any exception.
        /// </summary>
        public async Task<int> test_inverter()
        {
            try
            {
                Modbus ModbusRTU = new Modbus();
                ModbusRTU.RecieveAndCheckd(1, 0x03, 101, 1);
                ModbusRTU.bytetovalue(ModbusRTU.recievedata, 1);
                return 0;
            }
            catch
            {
               
                return 1;
            }
        }



        private async Task<Connection_Info_Sn_Set_Resp> PostRequest_Write_Sum_DryContact(string URL, string sn)
        {
            try
            {
                Sn_set export_set_data = new Sn_set();
                export_set_data.url = "app_con_write_sn";
                export_set_data.sn = sn;


                // Produces {"url":"app_con_write_sn","sn":...}, where a null sn is written as
                // null.
                var postData = await Task.Run(() => JsonConvert.SerializeObject(export_set_data));
                var content = new StringContent(postData, Encoding.UTF8, "application/json");
               

                var client = new HttpClient();
                // A request that exceeds 5 seconds throws, and the catch below turns it into the
                // -1 result.
                client.Timeout = TimeSpan.FromSeconds(5);
                HttpResponseMessage Res_message = await client.PostAsync(URL, content);
                if (Res_message.IsSuccessStatusCode == true)
                {
                    await Res_message.Content.ReadAsStringAsync();
                    // Invalid JSON throws and yields -1. A body of "null" returns null, which
                    // makes res_ret.res in the click handler throw, so the "Failed" alert is
                    // shown.
                    Connection_Info_Sn_Set_Resp ret = JsonConvert.DeserializeObject<Connection_Info_Sn_Set_Resp>(Res_message.Content.ReadAsStringAsync().Result);
                    return ret;
                }
                else
                {
                    return Info_Sn_Set_No_Resp;
                }

            }
            catch(Exception)
            {
                return Info_Sn_Set_No_Resp;
            }
        }
        public DC1_Network_SnsetPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            // Probing is skipped while switching to cloud, or while a device selection is already
            // in progress.
            if (Global.Switching_To_Cloud == true)
                return;
 
            if (WiFi_Control_Center.Is_Selecting_Device == true)
                return;

            int i = await test_inverter();
            // Loops until a probe succeeds or cloud switching starts.
            while ((i != 0)&&(!Global.Switching_To_Cloud))
            {
                // Set before the popup opens. The polling below waits once per second until
                // something else clears this flag.
                WiFi_Control_Center.Is_Selecting_Device = true;
                await DisplayAlert("", "Click on 'OK', the APP will automatically direct to the page for Data collector connection", "ok");
                WiFi_Control_Center.Scan_Target = 1;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device == true)
                    await Task.Delay(TimeSpan.FromSeconds(1));
                i = await test_inverter();
            }

        }
        async void Btn_Sn_set_Clicked(object sender, EventArgs e)
        {
            int loop = 0;
            // A null Text counts as length 0, so a 20-character entry passes and a 21-character
            // entry is rejected.
            if ((SN_Entry.Text ?? string.Empty).Length <= 20)
            {
                try
                {
                    // The running indicator doubles as a busy guard, so a second tap during a
                    // request only shows an alert.
                    if (loading.IsRunning == true)
                        await DisplayAlert("Loading......", "", "ok");
                    else
                    {
                        loading.IsRunning = true;
                        string sn = SN_Entry.Text;
                        var res_ret = await PostRequest_Write_Sum_DryContact(Global.DC1_IP, sn);
                        
                        if (res_ret.res == 0)
                            await DisplayAlert("", "Set Success", "ok");
                        else
                            await DisplayAlert("", "Not ready, Please try again", "ok");
                        loading.IsRunning = false;
                    }
                }
                catch
                {
                    // Records the exception so the failure alert can be awaited after the catch
                    // and the indicator reset.
                    loop = 1;
                }
                if (loop == 1)
                {
                    await DisplayAlert("", "Failed, please try again", "ok");
                    loading.IsRunning = false;
                }
            }
            else
                await DisplayAlert("", "Serial Number Length Can't > 20", "ok");

        }

        /// <summary>
        /// Returning true consumes the hardware back button, so this page cannot be left that way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
