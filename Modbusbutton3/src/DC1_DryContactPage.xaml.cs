/*
 * Lets the user view and change the event that trips the data collector's dry-contact relay. The
 * page localizes its labels from Global.LanguageSet. On appearing, it checks the device link
 * through Modbus and opens the WiFi selection popup until that check passes. It then posts
 * "get_drycontact_status" to Global.DC1_IP and fills the picker from the returned support bitmask
 * and current setting. The static status_choose links the picker handler to the save button, which
 * posts that number back with "set_drycontact_status".
 */
using System;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;

namespace Modbusbutton3
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DC1_DryContactPage : ContentPage
	{
        /// <summary>
        /// JSON reply to the status query. Each bit in support enables one trip event. The low four
        /// bits of setting hold the event currently set on the device.
        /// </summary>
        public class response_id
        {
            /// <summary>
            /// Only values 0 to 7 of (setting &amp; 0x0F) are mapped to a picker entry. Any other
            /// value leaves the selection and status_choose as they were.
            /// </summary>
            public int setting { set; get; }
            /// <summary>
            /// Bits 0 to 6 map in order to On Grid, Fan Fail, Insulation, Alarm, Error, Fault and
            /// Warning. Disable needs no bit and is always listed.
            /// </summary>
            public int support { set; get; }
        }
        /// <summary>
        /// Returned by PostRequest_id_info_DryContact when the request fails. Both fields are 0, so
        /// the picker then lists only Disable and selects it.
        /// </summary>
        private response_id no_id = new response_id();
        /// <summary>
        /// Layout shared by every Lang_* page array: 0 is the picker label, 1 the save button, 2 to
        /// 9 the eight event names, 10 the saving text and 11 the Android title. The picker items
        /// are string literals in OnAppearing, not entries 2 to 9 of these arrays.
        /// </summary>
        public string[] Lang_EN= {  "Event at which the relay is to trip:", 
                                    "SAVE", 
                                    "Disable", "On Grid","Fan Fail","Insulation","Alarm","Error","Fault","Warning",
                                    "Updating settings",
                                    "Dry Contact (Relay)"};
        public string[] Lang_CH = { "Event at which the relay is to trip:",
                                    "SAVE",
                                    "Disable", "The inverter is connected to the grid.","Fan Fail","Insulation","Alarm","Error","Fault","Warning",
                                    "Updating settings",
                                    "Dry Contact (Relay)"};
        public string[] Lang_DE = { "Ereignis, bei dem das Relais auslösen soll:",
                                    "SPEICHERN",
                                    "Deaktiviert", "Der Wechselrichter ist mit dem Netz verbunden","Lüfterausfall","Isolationsfehler","Alarm","Fehler","Ausfall","Warnung",
                                    "Einstellungen werden aktualisiert",
                                    "Potenzialfreie Kontakte (Relais)"};
        public string[] Lang_FR = { "Mode de déclenchement:",
                                    "SAUVEGARDER",
                                    "Désactivé", "avec connexion au réseau","avec panne de ventilateur","avec défaut d'isolation","en cas d'alarme","en cas d'erreur","en cas de panne","en cas d'alerte",
                                    "Mise à jour des paramètres",
                                    "Relais (contact sec)"};
        public string[] Lang_JP = { "Event at which the relay is to trip:",
                                    "設定",
                                    "無効", "系統連系中","ファン異常","絶縁異常","アラーム","エラー","フォルト","ワーニング",
                                    "Updating settings",
                                    "無電圧接点装置"};
        /// <summary>
        /// Layout shared by every *_DisplayAlert array: 0 asks the user to reconnect, 1 reports a
        /// failed load, 2 is the busy notice, 3 confirms a save, 4 reports a failed save and 5 is
        /// the generic retry used by the save handler's catch.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = {
                                                "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
                                                "Loading failed",
                                                "Loading...",
                                                "Settings successfully saved.",
                                                "Saving failed. Please try again.",
                                                "Please try again."
                                                };
        public string[] Lang_CH_DisplayAlert = {
                                                "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
                                                "Loading failed",
                                                "Loading...",
                                                "Settings successfully saved.",
                                                "Saving failed. Please try again.",
                                                "Please try again."
                                                };
        public string[] Lang_DE_DisplayAlert = {
                                                    "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.",
                                                    "Laden fehlgeschlagen",
                                                    "Lädt...",
                                                    "Einstellungen erfolgreich",
                                                    "Speichern fehlgeschlagen. Bitte versuchen Sie es erneut.",
                                                    "Bitte versuchen Sie es erneut."
                                                };
        public string[] Lang_FR_DisplayAlert = {
                                                    "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.",
                                                    "Echec du chargement",
                                                    "Chargement en cours...",
                                                    "Réglages sauvegardés avec succès.",
                                                    "Sauvegarder a échoué. Veuillez réessayer.",
                                                    "Veuillez réessayer."
                                                   };
        public string[] Lang_JP_DisplayAlert = {
                                                "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
                                                "読取失敗",
                                                "ロード...",
                                                "設定が成功しました。",
                                                "失敗しました、もう一度やり直してください。",
                                                "もう一度やり直してください。"
                                                };
        
        /// <summary>
        /// Active page strings, set in the constructor before Change_Language reads them.
        /// </summary>
        private string[] Lang_Output;
        /// <summary>
        /// Active alert strings, indexed as described for the *_DisplayAlert arrays.
        /// </summary>
        private string[] Lang_Display;

        /// <summary>
        /// JSON reply shape for PostRequest_all_info_DryContact, holding a single mode value.
        /// </summary>
        public class DryContact_Info
        {
            public int mode { set; get; }
        }
    
        private DryContact_Info DryContact_data;
        /// <summary>
        /// Fallback returned by PostRequest_all_info_DryContact on a non-success status or an
        /// exception. Its mode is 0.
        /// </summary>
        private DryContact_Info no_res = new DryContact_Info ();
    
        /// <summary>
        /// Reply to the save request. Btn_status_set_Clicked treats ACTION == 1 as success and any
        /// other value as failure.
        /// </summary>
        public class Connection_Info_DryContact_Set_Resp
        {
            public int ACTION { set; get; }
        }

        /// <summary>
        /// Failure fallback for the save request. ACTION stays 0, so the caller shows the
        /// save-failed alert.
        /// </summary>
        private Connection_Info_DryContact_Set_Resp Info_DryContact_Set_No_Resp = new Connection_Info_DryContact_Set_Resp();

        // app request container
        public class app_connection_request
        {
            /// <summary>
            /// Serialized as {"url": ...}. PostRequest_id_info_DryContact puts the command name in
            /// this field.
            /// </summary>
            public string url { get; set; }
        }
        /// <summary>
        /// Save request body, for example {"url":"set_drycontact_status","setting":"3"}. setting
        /// carries status_choose as a decimal string.
        /// </summary>
        public class DryContact_set
        {
            public string url { get; set; }
            public string setting { get; set; }
        }
        /// <summary>
        /// Body for PostRequest_all_info_DryContact, with url fixed to "app_con_req" and the
        /// caller's request and id.
        /// </summary>
        public class DryContact_id
        {
            public string url { get; set; }
            public string request { get; set; }
            public int id{ get; set; }
        }

        public static int id_choose;
    
        /// <summary>
        /// The event code to be saved, from 0 for Disable to 7 for Warning. It is static, so every
        /// instance of this page shares it. It is the device's code, not the picker index. With
        /// support 0x05 and setting 3, the picker shows Disable, On Grid and Insulation, selects
        /// index 2, and status_choose is 3.
        /// </summary>
        public static int status_choose;

        public DC1_DryContactPage ()
		{
			InitializeComponent ();
			// Languages 0 to 4 select EN, CH, DE, FR and JP. Any other value falls back to
			// English. Both arrays must be set before Change_Language runs, because it indexes
			// Lang_Output.
			switch (Global.LanguageSet)
			{
				case 0:
					FunctionTable.CopyString (Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString (Lang_EN_DisplayAlert, ref Lang_Display);
					break;
				case 1:
					FunctionTable.CopyString (Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString (Lang_CH_DisplayAlert, ref Lang_Display);
					break;
				case 2:
					FunctionTable.CopyString (Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString (Lang_DE_DisplayAlert, ref Lang_Display);
					break;
				case 3:
					FunctionTable.CopyString (Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString (Lang_FR_DisplayAlert, ref Lang_Display);
					break;
				
				case 4:
					FunctionTable.CopyString (Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString (Lang_JP_DisplayAlert, ref Lang_Display);
					break;
				default :
					FunctionTable.CopyString (Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString (Lang_EN_DisplayAlert, ref Lang_Display);
					break;

			}		
			// Applies the label texts and, by platform, the icon or the title chosen above.
			Change_Language ();
		}

		private void Change_Language()
		{
			Status_Display.Text = Lang_Output [0];
			Btn_status_set.Text = Lang_Output [1];

			// iOS tabs show an image instead of a title. Only Japanese has its own icon; every
			// other language uses the English one. On platforms other than iOS and Android,
			// neither icon nor title is set here.
			if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
			{
				switch (Global.LanguageSet)
				{
				case 0:
					Icon = "Dry_Contact_EN.png";
					break;
				case 4:
					Icon = "Dry_Contact_JP.png";
					break;
				default :
					Icon = "Dry_Contact_EN.png";
					break;
				}	
			}
			else if (Xamarin.Forms.Device.RuntimePlatform == "Android")
			{
				// Index 11 is the page name in the chosen language.
				Title = Lang_Output [11];
			}
		}

        /// <summary>
        /// Returns 0 when the Modbus receive and conversion calls finish without throwing, and 1
        /// when either throws. OnAppearing treats any nonzero result as a lost device link. The
        /// body contains no await, so it runs synchronously on the caller's thread.
        /// </summary>
        async public Task<int> test_inverter()
        {
            int Connection_UpdateSuccess = 0;

        
            try
            {
                Modbus modbustask1 = new Modbus();
                // Any exception from these calls is caught below and turned into the failure code.
                modbustask1.RecieveAndCheckd(1, 3, 101, 1);
                modbustask1.bytetovalue(modbustask1.recievedata, 1);
                Connection_UpdateSuccess = 0;
            }
            catch
            {
                Connection_UpdateSuccess = 1;
            }

            return Connection_UpdateSuccess;
        }
        /// <summary>
        /// Shows an alert when the EN, DE, FR and JP arrays differ in length, or when the
        /// comparison throws.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                if (Lang_EN.Length != Lang_DE.Length ||
                    Lang_DE.Length != Lang_FR.Length ||
                    Lang_FR.Length != Lang_JP.Length ||

                    Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length ||
                    Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length ||
                    Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length
                    )
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }
        /// <summary>
        /// Posts {"url":"app_con_req","request":mode,"id":id} to URL with a 15-second timeout and
        /// returns the deserialized DryContact_Info. A non-success status or any exception,
        /// including a timeout, returns the shared no_res instance.
        /// </summary>
        async public Task<DryContact_Info> PostRequest_all_info_DryContact(string URL, string mode, int id)
        {
            try
            {
                DryContact_id app_connection_request = new DryContact_id();
                app_connection_request.url = "app_con_req";
                app_connection_request.request = mode;
                app_connection_request.id = id;

                // Serialization runs through Task.Run, and the result is sent as a UTF-8 JSON
                // body.
                var content = new StringContent(await Task.Run(() => JsonConvert.SerializeObject(app_connection_request)), Encoding.UTF8, "application/json");

                // Create an HttpClient instance 
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(15);

                var response = await client.PostAsync(URL, content); // await response of fetched url

                if (response.IsSuccessStatusCode)
                {
                    var value = await response.Content.ReadAsStringAsync();
                    // If the body is the JSON literal null, this returns null rather than no_res.
                    var responseObject = JsonConvert.DeserializeObject<DryContact_Info>(value);

                    return responseObject;
                }
                else
                {
                    return no_res;
                }
            }
            catch (Exception e)
            {
                return no_res;
            }
        }
        /// <summary>
        /// Posts {"url":mode} to URL with a 15-second timeout and returns the support and setting
        /// fields. OnAppearing passes "get_drycontact_status". Failures return no_id, which yields
        /// a picker holding only Disable.
        /// </summary>
        async public Task<response_id> PostRequest_id_info_DryContact(string URL, string mode)
        {
            try
            {
                app_connection_request app_connection_request = new app_connection_request();
                app_connection_request.url = mode;

                var content = new StringContent(await Task.Run(() => JsonConvert.SerializeObject(app_connection_request)), Encoding.UTF8, "application/json");

                // Create an HttpClient instance 
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(15);

                var response = await client.PostAsync(URL, content); // await response of fetched url

                if (response.IsSuccessStatusCode)
                {
                    var value = await response.Content.ReadAsStringAsync();
                    var responseObject = JsonConvert.DeserializeObject<response_id>(value);

                    return responseObject;
                }
                else
                {
                    return no_id;
                }
            }
            catch (Exception e)
            {
                return no_id;
            }
        }

        /// <summary>
        /// Posts the chosen event code with a 5-second timeout and returns the device's ACTION
        /// reply. Any non-success status or exception returns Info_DryContact_Set_No_Resp, whose
        /// ACTION of 0 reads as a failed save.
        /// </summary>
        async private Task<Connection_Info_DryContact_Set_Resp> PostRequest_Write_Sum_DryContact(string URL, string mode)
        {
            try
            {
                DryContact_set export_set_data = new DryContact_set();
                export_set_data.url = "set_drycontact_status";
                export_set_data.setting = mode;

                var content = new StringContent(await Task.Run(() => JsonConvert.SerializeObject(export_set_data)), Encoding.UTF8, "application/json");

                // Create an HttpClient instance 
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(5);
                HttpResponseMessage response;

                response = await client.PostAsync(URL, content); // await response

                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsStringAsync();
                    // The device's JSON body is deserialized into the ACTION reply.
                    var responseObject = JsonConvert.DeserializeObject<Connection_Info_DryContact_Set_Resp>(response.Content.ReadAsStringAsync().Result);
                    return responseObject;
                }
                else
                {
                    return Info_DryContact_Set_No_Resp;
                }
            }
            catch (Exception e)
            {
                return Info_DryContact_Set_No_Resp;
            }
        }

        protected override async void OnAppearing()
		{
            try
            {
                // Skip the refresh while the app is switching to cloud mode or a device selection
                // is already open, so the selection popup is not stacked.
                if (Global.Switching_To_Cloud || WiFi_Control_Center.Is_Selecting_Device)
                    return;

                // Repeat until the Modbus check passes or a cloud switch starts. Each round tells
                // the user, opens the WiFi popup with Scan_Target 1, then waits.
                while (await test_inverter() != 0 && Global.Switching_To_Cloud == false)
                {
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[0], "ok");
                    WiFi_Control_Center.Scan_Target = 1;
                    await this.Navigation.PushPopupAsync(new WiFi_Control_Center());
                    // Polls once a second. This page never clears Is_Selecting_Device itself, so
                    // the wait ends only when other code sets it to false.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }

                // The list is rebuilt on every appearance so it reflects the device's current
                // support mask.
                Status_picker.Items.Clear();

                var response = await PostRequest_id_info_DryContact(Global.DC1_IP, "get_drycontact_status");
                // Japanese (language 4) uses Japanese labels. Every other language uses the
                // English labels, which must match the literals in
                // Status_pickerSelectedIndexChanged exactly.
                if (Global.LanguageSet == 4)
                {
                    Status_picker.Items.Add("無効");
                    if ((response.support & (1 << 0)) != 0)
                        Status_picker.Items.Add("系統連系中");
                    if ((response.support & (1 << 1)) != 0)
                        Status_picker.Items.Add("ファン異常");
                    if ((response.support & (1 << 2)) != 0)
                        Status_picker.Items.Add("絶縁異常");
                    if ((response.support & (1 << 3)) != 0)
                        Status_picker.Items.Add("アラーム");
                    if ((response.support & (1 << 4)) != 0)
                        Status_picker.Items.Add("エラー");
                    if ((response.support & (1 << 5)) != 0)
                        Status_picker.Items.Add("フォルト");
                    if ((response.support & (1 << 6)) != 0)
                        Status_picker.Items.Add("ワーニング");

                    // Each check sets both the shown item and status_choose from the same
                    // low-nibble code, so a save without touching the picker writes back the
                    // current setting.
                    if ((response.setting & 0x0F) == 0x0)
                    {
                        Status_picker.SelectedItem = "無効";
                        status_choose = 0;
                    }
                    if ((response.setting & 0x0F) == 0x1)
                    {
                        Status_picker.SelectedItem = "系統連系中";
                        status_choose = 1;
                    }
                    if ((response.setting & 0x0F) == 0x2)
                    {
                        Status_picker.SelectedItem = "ファン異常";
                        status_choose = 2;
                    }
                    if ((response.setting & 0x0F) == 0x3)
                    {
                        Status_picker.SelectedItem = "絶縁異常";
                        status_choose = 3;
                    }
                    if ((response.setting & 0x0F) == 0x4)
                    {
                        Status_picker.SelectedItem = "アラーム";
                        status_choose = 4;
                    }
                    if ((response.setting & 0x0F) == 0x5)
                    {
                        Status_picker.SelectedItem = "エラー";
                        status_choose = 5;
                    }
                    if ((response.setting & 0x0F) == 0x6)
                    {
                        Status_picker.SelectedItem = "フォルト";
                        status_choose = 6;
                    }
                    if ((response.setting & 0x0F) == 0x7)
                    {
                        Status_picker.SelectedItem = "ワーニング";
                        status_choose = 7;
                    }
                }
                else
                {
                    // Same mapping as the Japanese branch: an item is added only when its support
                    // bit is set. With support 0x12, for example, the list is Disable, Fan Fail,
                    // Error.
                    Status_picker.Items.Add("Disable");
                    if ((response.support & (1 << 0)) != 0)
                        Status_picker.Items.Add("On Grid");
                    if ((response.support & (1 << 1)) != 0)
                        Status_picker.Items.Add("Fan Fail");
                    if ((response.support & (1 << 2)) != 0)
                        Status_picker.Items.Add("Insulation");
                    if ((response.support & (1 << 3)) != 0)
                        Status_picker.Items.Add("Alarm");
                    if ((response.support & (1 << 4)) != 0)
                        Status_picker.Items.Add("Error");
                    if ((response.support & (1 << 5)) != 0)
                        Status_picker.Items.Add("Fault");
                    if ((response.support & (1 << 6)) != 0)
                        Status_picker.Items.Add("Warning");

                    // A setting of 0x15 masks to 5 and selects Error. Bits above the low nibble
                    // are ignored.
                    if ((response.setting & 0x0F) == 0x0)
                    {
                        Status_picker.SelectedItem = "Disable";
                        status_choose = 0;
                    }
                    if ((response.setting & 0x0F) == 0x1)
                    {
                        Status_picker.SelectedItem = "On Grid";
                        status_choose = 1;
                    }
                    if ((response.setting & 0x0F) == 0x2)
                    {
                        Status_picker.SelectedItem = "Fan Fail";
                        status_choose = 2;
                    }
                    if ((response.setting & 0x0F) == 0x3)
                    {
                        Status_picker.SelectedItem = "Insulation";
                        status_choose = 3;
                    }
                    if ((response.setting & 0x0F) == 0x4)
                    {
                        Status_picker.SelectedItem = "Alarm";
                        status_choose = 4;
                    }
                    if ((response.setting & 0x0F) == 0x5)
                    {
                        Status_picker.SelectedItem = "Error";
                        status_choose = 5;
                    }
                    if ((response.setting & 0x0F) == 0x6)
                    {
                        Status_picker.SelectedItem = "Fault";
                        status_choose = 6;
                    }
                    if ((response.setting & 0x0F) == 0x7)
                    {
                        Status_picker.SelectedItem = "Warning";
                        status_choose = 7;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the refresh, including from the polling loop, ends with the
                // load-failed alert, and the picker may be left part-filled.
                await DisplayAlert("", Lang_Display[1], "OK");
            }
        }
        /// <summary>
        /// Saves status_choose to the device and reports the outcome. loading.IsRunning doubles as
        /// a busy flag, so a second tap during a save only shows the busy notice.
        /// </summary>
        async private void Btn_status_set_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (loading.IsRunning)
                {
                    await DisplayAlert(Lang_Display[2], "", "ok");
                }
                else
                {
                    loading.IsRunning = true;
                    loading_text.IsVisible = true;
                    // Index 10 is the "Updating settings" text shown beside the spinner.
                    loading_text.Text = Lang_Output[10];

                    //Device seting

                    var mode = status_choose.ToString();
                    // Sends the current event code, for example "4" for Alarm, to Global.DC1_IP.
                    var response = await PostRequest_Write_Sum_DryContact(Global.DC1_IP, mode);
                    // Only ACTION == 1 counts as success. The fallback object's 0 and any other
                    // value lead to the retry alert.
                    if (response.ACTION == 1)
                        await DisplayAlert("", Lang_Display[3], "ok");//Setting Complete
                    else
                        await DisplayAlert("", Lang_Display[4], "ok");//Retry

                    loading.IsRunning = false;
                    loading_text.IsVisible = false;
                }
              
            }
            catch
            {
                // On an exception the spinner and text are reset here too, so later taps are not
                // stuck behind the busy check.
                await DisplayAlert("", Lang_Display[5], "ok");
                loading.IsRunning = false;
                loading_text.IsVisible = false;
            }
            
        }

        /// <summary>
        /// Maps the selected label back to its event code. The string sets must match those added
        /// in OnAppearing. A null selection or an unknown label leaves status_choose unchanged.
        /// </summary>
        private void Status_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (Global.LanguageSet == 4)
            {
                // A null sender or a non-string selection makes this expression null, so no case
                // matches.
                switch ((sender as Picker).SelectedItem as string)
                {
                    case "無効":
                        status_choose = 0;
                        break;
                    case "系統連系中":
                        status_choose = 1;
                        break;
                    case "ファン異常":
                        status_choose = 2;
                        break;
                    case "絶縁異常":
                        status_choose = 3;
                        break;
                    case "アラーム":
                        status_choose = 4;
                        break;
                    case "エラー":
                        status_choose = 5;
                        break;
                    case "フォルト":
                        status_choose = 6;
                        break;
                    case "ワーニング":
                        status_choose = 7;
                        break;
                }
            }
            else
            {
                switch ((sender as Picker).SelectedItem as string)
                {
                    case "Disable":
                        status_choose = 0;
                        break;
                    case "On Grid":
                        status_choose = 1;
                        break;
                    case "Fan Fail":
                        status_choose = 2;
                        break;
                    case "Insulation":
                        status_choose = 3;
                        break;
                    case "Alarm":
                        status_choose = 4;
                        break;
                    case "Error":
                        status_choose = 5;
                        break;
                    case "Fault":
                        status_choose = 6;
                        break;
                    case "Warning":
                        status_choose = 7;
                        break;
                }
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the page is not popped by it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
