/*
 * Shows and switches the forwarding mode of the device at Global.DC1_IP. On appearing, the page
 * checks the Modbus link and loops through a Wi-Fi device-selection popup until a read succeeds.
 * It then reads register 508 and shows the mode as ON or OFF. The two set buttons ask for
 * confirmation and send an HTTP GET for "forward_mode_on" or "forward_mode_off". On a JSON reply
 * with ACTION 1, the page re-reads the register. All visible text comes from parallel per-language
 * arrays indexed by the UI and Popup enums, and Change_Language picks those arrays from
 * Global.LanguageSet.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using ModernHttpClient;
using System.Net.Http;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_ThirdPartyControlPage : ContentPage
    {
        /// <summary>
        /// Re-entry guard for OnAppearing. It is set while the body runs and cleared afterwards, so
        /// a second appearance during that time is ignored.
        /// </summary>
        Boolean Is_OnAppearing; //檢查是否進入頁面時呼叫這個函數

        /// <summary>
        /// Each value is an index into Lang_Output, so the order must match every Lang_XX array.
        /// For example, Status_ON = 2 gives "ON", "EIN" or "MARCHE".
        /// </summary>
        private enum UI
        {
            Page_Title,
            Mode_Status,
            Status_ON,
            Status_OFF,
            Writing_Req,
            Refreshing_Result
        }

        /// <summary>
        /// Each value is an index into Lang_Display, matching the order of the *_DisplayAlert
        /// arrays. For example, Yes = 3 gives "Yes", "Ja" or "Oui".
        /// </summary>
        private enum Popup
        {
            Please_Connect_DC1,
            Want_To_Set_Mode_ON,
            Want_To_Set_Mode_OFF,
            Yes,
            No,
            Set_Success
        }

        /// <summary>
        /// Both arrays are filled by Change_Language and stay null until it runs, which is why the
        /// constructor calls it.
        /// </summary>
        string[] Lang_Output;
        string[] Lang_Display;

        /// <summary>
        /// Maps Global.LanguageSet 0–4 to EN, CH, DE, FR and JP, and any other value falls back to
        /// EN. It then writes the page title and the status caption. It touches XAML controls, so
        /// it must run after InitializeComponent.
        /// </summary>
        public void Change_Language()
        {
            switch (Global.LanguageSet)
            {
                case 0:
                    {
                        FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                        FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                        break;
                    }
                case 1:
                    {
                        FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                        FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                        break;
                    }
                case 2:
                    {
                        FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                        FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                        break;
                    }
                case 3:
                    {
                        FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                        FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                        break;
                    }
                case 4:
                    {
                        FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                        FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                        break;
                    }
                default:
                    {
                        FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                        FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                        break;
                    }
            }//switch
            Title = Lang_Output[(int)UI.Page_Title];
            Lb_Mode_Status_Title.Text = Lang_Output[(int)UI.Mode_Status];
        }

        //Mode_Status
        //-1 : 未知
        //0 : Turn off
        //1 : Turn on
        int Mode_Status = -1;
        /// <summary>
        /// One Modbus object shared by Refresh_Status and Check_DC1_Connection, so both read
        /// through the same connection state.
        /// </summary>
        Modbus conn = new Modbus();

        /// <summary>
        /// Built once when the page is constructed, so later changes to Global.DC1_IP are not seen
        /// by this instance. Requests append a path, for example URL + "forward_mode_on".
        /// </summary>
        string URL = Global.DC1_IP + "/";

        //英文
        public string[] Lang_EN = new string[]
            { "Forwarding Mode",
              "Status:",
              "ON",
              "OFF",
              "Updating settings…",
              "Refreshing settings..."
            };

        //中文
        public string[] Lang_CH = new string[]
            { "Forwarding Mode",
              "Status:",
              "ON",
              "OFF",
              "Updating settings…",
              "Refreshing settings..."
            };

        //德文
        public string[] Lang_DE = new string[]
            { "Forwarding Mode",
              "Status:",
              "EIN",
              "AUS",
              "Einstellungen werden aktualisiert…",
              "Refreshing settings..."
            };

        //法文
        public string[] Lang_FR = new string[]
            { "Forwarding Mode",
              "Statut:",
              "MARCHE",
              "ARRET",
              "Mise à jour des paramètres…",
              "Refreshing settings..."
            };

        //日文
        public string[] Lang_JP = new string[]
            { "Forwarding Mode",
              "Status:",
              "ON",
              "OFF",
              "Updating settings…",
              "Refreshing settings..."
            };

        //英文
        public string[] Lang_EN_DisplayAlert = new string[]
            { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
              "Do you want to set forward mode to ON?",
              "Do you want to set forward mode to OFF?",
              "Yes",
              "No",
              "Save complete"
            };

        //中文
        public string[] Lang_CH_DisplayAlert = new string[]
            { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
              "Do you want to set forward mode to ON?",
              "Do you want to set forward mode to OFF?",
              "Yes",
              "No",
              "Save complete"
            };

        //德文
        public string[] Lang_DE_DisplayAlert = new string[]
            { "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.",
              "Do you want to set forward mode to ON?",
              "Do you want to set forward mode to OFF?",
              "Ja",
              "Nein",
              "Save complete"
            };

        //法文
        public string[] Lang_FR_DisplayAlert = new string[]
            { "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.",
              "Do you want to set forward mode to ON?",
              "Do you want to set forward mode to OFF?",
              "Oui",
              "Non",
              "Save complete"
            };

        //日文
        public string[] Lang_JP_DisplayAlert = new string[]
            { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
              "Do you want to set forward mode to ON?",
              "Do you want to set forward mode to OFF?",
              "Yes",
              "No",
              "Save complete"
            };
        /// <summary>
        /// InitializeComponent must come first because Change_Language sets Title and
        /// Lb_Mode_Status_Title.Text.
        /// </summary>
        public DC1_ThirdPartyControlPage()
        {
            InitializeComponent();
            Change_Language();
        }

        protected override void OnAppearing()
        {
            // While switching to cloud mode, the page skips the device check and refresh entirely.
            if (Global.Switching_To_Cloud)
                return;
            if (Is_OnAppearing)
                return;
            Is_OnAppearing = true;
            try
            {
                //進入畫面時,, 先刷一次
                Check_Connection();  //呼叫副程式
                // Check_Connection is async void and is not awaited. If the device answers at
                // once, it finishes synchronously. Otherwise it hands back control at its first
                // DisplayAlert, and this refresh runs while the reconnect loop is still pending.
                Refresh_Status();
            }
            catch { }
            Is_OnAppearing = false;
        }

        /// <summary>
        /// One handler serves both buttons. A StyleId of "ON" selects the ON request and any other
        /// StyleId selects OFF. Both buttons stay disabled and the spinner shows until the request
        /// and the optional refresh finish. This includes when the user answers No or the sender is
        /// not a Button.
        /// </summary>
        async void Btn_Set_Clicked(object sender, EventArgs e)
        {
            bool Confirm = true;
            string Req_Result = "";
            try
            {
                loading_text.Text = Lang_Output[(int)UI.Writing_Req];
                loading_text.IsVisible = true;
                loading.IsVisible = true;
                loading.IsRunning = true;
                Btn_Set_ON.IsEnabled = false;
                Btn_Set_OFF.IsEnabled = false;

                var btn = sender as Button;
                if (btn != null)
                {
                    if (string.Compare(btn.StyleId, "ON") == 0)
                        Confirm = await DisplayAlert("", Lang_Display[(int)Popup.Want_To_Set_Mode_ON], Lang_Display[(int)Popup.Yes], Lang_Display[(int)Popup.No]);
                    else
                        Confirm = await DisplayAlert("", Lang_Display[(int)Popup.Want_To_Set_Mode_OFF], Lang_Display[(int)Popup.Yes], Lang_Display[(int)Popup.No]);

                    if (Confirm == true)
                    {
                        if (string.Compare(btn.StyleId, "ON") == 0)
                            Req_Result = await Http_Get_Request("forward_mode_on");
                        else
                            Req_Result = await Http_Get_Request("forward_mode_off");

                        // Http_Get_Request returns "-1" or "-2" instead of throwing. Those strings
                        // are not JSON objects, so deserializing them to Resp_Info fails, and the
                        // catch block shows the connect prompt.
                        var data = JsonConvert.DeserializeObject<Resp_Info>(Req_Result);

                        // Only ACTION == 1 counts as success. Any other value gets the same
                        // connect prompt as a network failure.
                        if (data.ACTION == 1)
                        {
                            await DisplayAlert("", Lang_Display[(int)Popup.Set_Success], "OK");
                            loading_text.Text = Lang_Output[(int)UI.Refreshing_Result];
                            // This is a synchronous Modbus read, so the new status shows before
                            // the spinner is hidden below.
                            Refresh_Status();
                        }
                        else
                        {
                            await DisplayAlert("", Lang_Display[(int)Popup.Please_Connect_DC1], "OK");
                        }
                    }
                }
                loading_text.IsVisible = false;
                loading.IsVisible = false;
                loading.IsRunning = false;
                Btn_Set_ON.IsEnabled = true;
                Btn_Set_OFF.IsEnabled = true;
            }
            catch
            {
                // The UI restore is repeated here so an exception anywhere above still re-enables
                // both buttons and hides the spinner before the alert.
                loading_text.IsVisible = false;
                loading.IsVisible = false;
                loading.IsRunning = false;
                Btn_Set_ON.IsEnabled = true;
                Btn_Set_OFF.IsEnabled = true;
                await DisplayAlert("", Lang_Display[(int)Popup.Please_Connect_DC1], "OK");
            }
        }

        /// <summary>
        /// Reads one value at address 508 through conn and converts it with TCP_bytetovalue. A
        /// value of 0 shows OFF, and any other value shows ON, so 1 or 5 both display ON. On any
        /// exception, the label keeps its previous text.
        /// </summary>
        void Refresh_Status()
        {
            try
            {
                conn.RecieveAndCheckd(1, 3, 508, 1);
                Mode_Status = conn.TCP_bytetovalue(conn.recievedata, 1);

                if (Mode_Status == 0)
                {
                    Lb_Mode_Status_Val.Text = Lang_Output[(int)UI.Status_OFF];
                }
                else
                {
                    Lb_Mode_Status_Val.Text = Lang_Output[(int)UI.Status_ON];
                }
            }
            catch { }
        }
        /// <summary>
        /// Creates a new HttpClient per call with a 5-second timeout. It returns the body on a
        /// success status, "-1" on a non-success status, and "-2" on any exception such as a
        /// timeout. Callers therefore never see an exception from this method.
        /// </summary>
        private async Task<string> Http_Get_Request(string Get_url)
        {
            try
            {
                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };

                var responseMessage = await httpClient.GetAsync(URL + Get_url);

                if (responseMessage.IsSuccessStatusCode)
                {
                    return await responseMessage.Content.ReadAsStringAsync();
                }
                else
                {
                    return "-1";
                }
            }
            catch (Exception)
            {
                return "-2";
            }
        }



        /// <summary>
        /// Only the ACTION field of the device's JSON reply is mapped, and other fields are
        /// ignored.
        /// </summary>
        public class Resp_Info
        {
            public int ACTION { get; set; }
        }

        /// <summary>
        /// Skipped while a device selection is already in progress. Otherwise it repeats until
        /// Check_DC1_Connection returns 0. Each round shows the prompt, sets Scan_Target to 1 and
        /// opens the WiFi_Control_Center popup. It then polls Is_Selecting_Device once per second
        /// until the popup clears it, prompts again, and re-checks. There is no retry limit.
        /// </summary>
        public async void Check_Connection()
        {
            if (WiFi_Control_Center.Is_Selecting_Device == true)
                return;
            while (await Check_DC1_Connection() != 0)
            {
                await DisplayAlert("", Lang_Display[(int)Popup.Please_Connect_DC1], "ok");
                WiFi_Control_Center.Scan_Target = 1;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());

                while (WiFi_Control_Center.Is_Selecting_Device == true)
                {
                    await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(1));
                }
                        
                await DisplayAlert("", Lang_Display[(int)Popup.Please_Connect_DC1], "ok");
            }
        }

        /// <summary>
        /// Returns 0 when the read at address 101 and its conversion both succeed, and 1 on any
        /// exception. It contains no await, so it completes synchronously.
        /// </summary>
        public async Task<int> Check_DC1_Connection()
        {
            int ret = 0;
            try
            {
                conn.RecieveAndCheckd(1, 3, 101, 1);   //輸出單暫存器
                conn.bytetovalue(conn.recievedata, 1);
                return ret;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Compares the array lengths of EN, DE, FR and JP for both text sets. CH is not part of
        /// the comparison. The alert shows when any length differs or the check throws, and the
        /// DisplayAlert task is not awaited.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length ||
                    Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
                {
                    //錯誤警告 Language index out of range 英文陣列與XX陣列數量不一致!
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                //錯誤警告 Language index out of range 英文陣列與XX陣列數量不一致!
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }
        /// <summary>
        /// Returning true consumes the hardware back button, so it does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
