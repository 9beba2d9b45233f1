/*
 * Builds a page that shows and switches a fail-safe (phase interlock) setting on a DC1 data
 * collector. Text comes from per-language tables chosen once in the constructor by
 * Global.LanguageSet. The current state is read as one byte through the Modbus class, and that
 * byte drives both the status label and the ON/OFF selector. A user change to the selector posts a
 * JSON command over HTTP, and a refused command returns the selector to its previous side.
 * Do_Nothing_flag is shared by OnAppearing, the revert paths and the CheckedChanged handler, so a
 * selection made by code is not sent as a command.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Modbusbutton3
{
	public partial class DC1_FailSafe : ContentPage
    {
        /// <summary>
        /// Each page-text table has the same layout: 0 and 1 are the ON and OFF selector labels, 2
        /// to 4 are the status texts for state bytes 0, 1 and 2, 5 is the not-connected status, and
        /// 6 is the Android page title.
        /// </summary>
        public string[] Lang_EN = new string[]{"ON", "OFF",
                                                "Status: Off",
                                                "Status: Inverter is working properly",
                                                "Status: Inverter is shutting down",
                                                "DC1 is not connected",
                                                "Phase Interlock"};

        public string[] Lang_CH = new string[]{ "ON","OFF",
                                                "Status: Off",
                                                "Status: Inverter is working properly",
                                                "Status: Inverter is shutting down",
                                                "DC1 is not connected",
                                                "Phase Interlock"};

        public string[] Lang_DE = new string[]{ "EIN","AUS",
                                                "Status: Aus",
                                                "Status: Der Wechselrichter funktioniert einwandfrei",
                                                "Status: Wechselrichter wird abgeschaltet",
                                                "DC1 ist nicht angeschlossen",
                                                "Phase Interlock"};
        
        public string[] Lang_FR = new string[]{ "ACTIVÉ","DÉSACTIVÉ",
                                                "Status: Hors service",
                                                "Statut : Les onduleurs fonctionnent correctement",
                                                "Statut : L'onduleur est en train de s'éteindre",
                                                "DC1 n'est pas connecté",
                                                "Verroulliage des phases"};

        public string[] Lang_JP = new string[]{ "ON","OFF",
                                                "Status: Off",
                                                "Status: Inverter is working properly",
                                                "Status: Inverter is shutting down",
                                                "DC1 is not connected",
                                                "Phase Interlock"};

        /// <summary>
        /// Set to 1 just before code changes the selector, and cleared by the next CheckedChanged
        /// call, which then sends nothing. It is volatile because awaited calls can resume on
        /// another thread before the handler reads it.
        /// </summary>
        volatile int Do_Nothing_flag = 0;
        int flag_onappearing = 0;
        int Count = 0;

        /// <summary>
        /// Filled in the constructor from one of the Lang_xx tables and read by index everywhere
        /// else.
        /// </summary>
        string[] Lang_Output;

        /// <summary>
        /// Each alert-text table has the same layout: 0 is the explanatory note, 1 and 2 confirm
        /// switch-on with 2 or 3 inverters (replies 1 and 2), 3 and 4 are refusals (replies 3 and
        /// 4), 5 is the generic failure, 6 asks for a Wi-Fi reconnect, and 7 confirms switch-off.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = new string[]{"If this function is activated, all inverters operate synchronously and on all phases. If one or more inverters fail or disconnect from the grid as a backup measure to maintain grid stability, the other inverters will also disconnect within a few seconds.",
                                                              "The function is now switched on. Number of inverters: 2",
                                                              "The function is now switched on. Number of inverters: 3",
                                                              "The number of inverters is not correct.",
                                                              "The connection types are different.",
                                                              "The changes could not be made.\nPlease reconnect your mobile device to the data collector.",
                                                              "Please reconnect your mobile device via Wi-Fi to the data data collector",
                                                              "The status has changed to OFF."};

        public string[] Lang_CH_DisplayAlert = new string[]{"If this function is activated, all inverters operate synchronously and on all phases. If one or more inverters fail or disconnect from the grid as a backup measure to maintain grid stability, the other inverters will also disconnect within a few seconds.",
                                                              "The function is now switched on. Number of inverters: 2",
                                                              "The function is now switched on. Number of inverters: 3",
                                                              "The number of inverters is not correct.",
                                                              "The connection types are different.",
                                                              "The changes could not be made.\nPlease reconnect your mobile device to the data collector.",
                                                              "Please reconnect your mobile device via Wi-Fi to the data data collector",
                                                              "The status has changed to OFF."};

        public string[] Lang_DE_DisplayAlert = new string[]{"Wenn diese Funktion aktiviert ist, arbeiten alle Wechselrichter synchron und auf allen Phasen. Wenn ein oder mehrere Wechselrichter ausfallen oder als Backup-Maßnahme zur Erhaltung der Netzstabilität vom Netz trennen, trennen sich auch die anderen Wechselrichter innerhalb weniger Sekunden.",
                                                              "Die Funktion ist jetzt eingeschaltet. Anzahl der Wechselrichter: 2",
                                                              "Die Funktion ist jetzt eingeschaltet. Anzahl der Wechselrichter: 3",
                                                              "Die Anzahl der Wechselrichter ist nicht korrekt.",
                                                              "Die Verbindungstypen sind unterschiedlich.",
                                                              "Die Änderungen konnten nicht vorgenommen werden.\nBitte verbinden Sie Ihr Mobilgerät wieder mit dem Datenkollektor.",
                                                              "Bitte verbinden Sie Ihr Mobilgerät über WLAN (Wi-Fi) wieder mit dem Datenkollektor.",
                                                              "Neuer Status: Aus."};

        public string[] Lang_FR_DisplayAlert = new string[]{"Si cette fonction est activée, l'ensembke des onduleurs fonctionnera de manière synchrone et sur toutes les phases. Si un ou plusieurs onduleurs venaient à tombent en panne ou venaient à se deconnecter par mesure de sauvegarde pour le maintien de la stabilité du réseau, les autres onduleurs se déconnecteront également et en l'espace de quelques secondes.",
                                                              "La fonction est maintenant activée. Le nombre d'onduleurs est de : 2",
                                                              "La fonction est maintenant activée. Le nombre d'onduleurs est de : 3",
                                                              "Le nombre d'onduleurs est incorrect.",
                                                              "Les types de connexion sont différents.",
                                                              "Les modifications n'ont pas pu être effectuées. Veuillez reconnecter votre appareil mobile au collecteur de données.",
                                                              "Veuillez reconnecter votre appareil mobile par Wi-Fi, au collecteur de données",
                                                              "Le statut a été basculé en Hors service"};

        public string[] Lang_JP_DisplayAlert = new string[]{"If this function is activated, all inverters operate synchronously and on all phases. If one or more inverters fail or disconnect from the grid as a backup measure to maintain grid stability, the other inverters will also disconnect within a few seconds.",
                                                              "The function is now switched on. Number of inverters: 2",
                                                              "The function is now switched on. Number of inverters: 3",
                                                              "The number of inverters is not correct.",
                                                              "The connection types are different.",
                                                              "The changes could not be made.\nPlease reconnect your mobile device to the data collector.",
                                                              "Please reconnect your mobile device via Wi-Fi to the data data collector",
                                                              "The status has changed to OFF."};

        /// <summary>
        /// Alert texts for the chosen language, filled in the constructor alongside Lang_Output.
        /// </summary>
        string[] Lang_Display;

        /// <summary>
        /// Request body for PostRequest_CMD. Newtonsoft serializes it with the property name as
        /// written, so the command "fail_safe_on" is sent as {"url":"fail_safe_on"}.
        /// </summary>
        public class app_connection_request
        {
            public string url {get;set;}
        }
        /// <summary>
        /// Reply body for PostRequest_CMD, for example {"res":1} gives res = 1. The handler reads
        /// res as a result code for the command.
        /// </summary>
        public class response
        {
            public int res {get;set;}
            public override string ToString()
            {
                return "res: " + this.res;
            }
        }

        /// <summary>
        /// Shared reply returned for every HTTP failure. Its res keeps the int default of 0, so
        /// callers treat it like any unknown code and show the generic failure text.
        /// </summary>
        response no_res = new response();
        /// <summary>
        /// Reads the state byte from index 10 of the received Modbus data, passing the arguments 1,
        /// 3, 134, 1 as given. The method contains no await, so the read runs synchronously on the
        /// caller's thread and the returned task is already complete. Any exception, such as no
        /// connection, becomes 0xff, which both callers treat as not connected.
        /// </summary>
        protected async Task<byte> Get_Fail_Safe_Status()
        {
            try
            {
                Modbus Modbus_Send = new Modbus();
                Modbus_Send.RecieveAndCheckd(1, 3, 134, 1);
                return Modbus_Send.recievedata[10];
            }
            catch
            {
                return 0xff;
            }
        }

        public DC1_FailSafe()
        {
            InitializeComponent();

            // Languages 0 to 4 pick their own tables; any other value falls back to English, so
            // Lang_Output and Lang_Display are never left unset.
            switch(Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);                    
                    break;
                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;
                case 2:                    
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
            }
            // The selector's order fixes the meaning of its items: Items[0] and SelectedIndex 0
            // are ON, and Items[1] and SelectedIndex 1 are OFF. The handler and the status readers
            // depend on this order.
            Choose_FailSafe_ONOFF.ItemsSource = new string[]{Lang_Output[0],Lang_Output[1]};

            //change font size for specific device
            if (Device.RuntimePlatform == Device.iOS)
            {
                // These item settings run after ItemsSource, so the two items already exist when
                // they are indexed.
                Choose_FailSafe_ONOFF.Items[0].FontSize = 14;
                Choose_FailSafe_ONOFF.Items[1].FontSize = 14;
                Choose_FailSafe_ONOFF.Items[0].WidthRequest = 120;
                Choose_FailSafe_ONOFF.Items[1].WidthRequest = 140;
            }
            // Runs last because it reads Lang_Display and Lang_Output, which the switch above has
            // just filled.
            Change_Language();
        }
        private void Change_Language()
        {
            // Shows the long explanation of what the function does.
            note.Text = Lang_Display[0];

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Both cases load the same image file, so on iOS the icon does not depend on the
                // language.
                switch(Global.LanguageSet)
                {
                    case 3:
                        Icon = (FileImageSource)FileImageSource.FromFile("Phase_Interlock_EN.png");
                    break;
                    default:
                        Icon = (FileImageSource)FileImageSource.FromFile("Phase_Interlock_EN.png");
                    break;
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                // On Android the page is titled with the translated "Phase Interlock" text instead
                // of an icon.
                Title = Lang_Output[6];
            }
        }
        void Check_Language_Array()
        {
        }
        protected async override void OnAppearing()
        {
            try
            {
                // Raised before the status check sets a selector item. If a check ever reaches the
                // handler, it is skipped instead of being sent to the collector as a command.
                Do_Nothing_flag = 1;
                // This call is not awaited. Because Get_Fail_Safe_Status completes synchronously,
                // the item is normally checked before the handler below is attached; the exception
                // is the alert path.
                Check_FailSafe_Status();
                Update_Fail_Safe_Status();
                                
                // OnAppearing attaches this handler every time the page appears. OnDisappearing
                // removes it, so a page shown again does not fire it twice for one change.
                Choose_FailSafe_ONOFF.CheckedChanged += Choose_FailSafe_ONOFF_CheckedChanged;
                Do_Nothing_flag = 0;
            }
            catch
            {
            }

            // Lets DC1_MainPage request a fresh status label while this page is visible. It is
            // removed again in OnDisappearing.
            MessagingCenter.Subscribe<DC1_MainPage, string>(this, "DC1_Fail_Safe_Refresh", async (sender, arg) =>
            {
                Update_Fail_Safe_Status();
            });
        }
        protected override void OnDisappearing()
        {
            try
            {
                // Removing the handler and the subscription here pairs each OnAppearing with one
                // OnDisappearing. Without this, handlers and refreshes would pile up each time the
                // page is shown.
                Choose_FailSafe_ONOFF.CheckedChanged -= Choose_FailSafe_ONOFF_CheckedChanged;
                MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "DC1_Fail_Safe_Refresh");
                base.OnDisappearing();
            }
            catch
            {
                
            }
        }
        /// <summary>
        /// Maps the state byte to label text and colour: 0 gives "Off" and 1 gives "working
        /// properly", both in blue, while 2 gives "shutting down" in red. Any other value,
        /// including the 0xff from a failed read, gives gray "not connected". Because it is async
        /// void, callers cannot await it, and errors are swallowed here.
        /// </summary>
        async void Update_Fail_Safe_Status()
        {
            try
            {
                switch(await Get_Fail_Safe_Status())
                {
                    case 0:
                        Label_Current_Status.Text = Lang_Output[2];
                        Label_Current_Status.TextColor = Color.Blue;
                        break;
                    case 1:
                        Label_Current_Status.Text = Lang_Output[3];
                        Label_Current_Status.TextColor = Color.Blue;
                        break;
                    case 2:
                        Label_Current_Status.Text = Lang_Output[4];
                        Label_Current_Status.TextColor = Color.Red;
                        break;
                    default:
                        Label_Current_Status.Text = Lang_Output[5];
                        Label_Current_Status.TextColor = Color.Gray;
                        break;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Sets the selector to match the device. State 0 checks OFF, and states 1 and 2 check ON
        /// because the function is still enabled while the inverter shuts down. Any other value,
        /// such as 0xff, leaves the selector unchanged and asks the user to reconnect over Wi-Fi.
        /// </summary>
        async Task Check_FailSafe_Status()
        {
            try
            {
                switch(await Get_Fail_Safe_Status())
                {
                    case 0:
                        Choose_FailSafe_ONOFF.Items[1].Checked= true;
                        break;
                    case 1:
                    case 2:                         
                        Choose_FailSafe_ONOFF.Items[0].Checked = true;
                        break;
                    default:
                        await DisplayAlert("",Lang_Display[6],"OK");
                        break;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// e is not used; the handler reads which item is checked directly from the selector.
        /// </summary>
        async void Choose_FailSafe_ONOFF_CheckedChanged(object sender, int e)
        {
            // A selection made by this code (Do_Nothing_flag) is skipped; each user change acts.
            if(Do_Nothing_flag == 1)
            {
                // Clearing the flag makes only the single change raised by code be skipped, so the
                // user's next change is sent.
                if(Do_Nothing_flag == 1)
                {
                    Do_Nothing_flag = 0;
                }
            }
            else
            {
                try
                {
                    // Switch-on codes: 1 and 2 mean success with 2 or 3 inverters and keep ON.
                    // Codes 3 and 4 are the specific refusals, and anything else (including 0 from
                    // no_res) is the generic failure. All refusals set the flag and move the
                    // selector back to OFF, so the event this raises is not sent as a new command.
                    if(Choose_FailSafe_ONOFF.Items[0].Checked)
                    {
                        switch((await PostRequest_CMD(Global.DC1_IP, "fail_safe_on")).res)
                        {
                            case 1:
                                await DisplayAlert("",Lang_Display[1],"OK");
                                break;
                            case 2:
                                await DisplayAlert("",Lang_Display[2],"OK");
                                break;
                            case 3:
                                await DisplayAlert("",Lang_Display[3],"OK");
                                Do_Nothing_flag = 1;
                                Choose_FailSafe_ONOFF.SelectedIndex = 1;
                                break;
                            case 4:
                                await DisplayAlert("",Lang_Display[4],"OK");
                                Do_Nothing_flag = 1;
                                Choose_FailSafe_ONOFF.SelectedIndex = 1;
                                break;
                            default:
                                await DisplayAlert("",Lang_Display[5],"OK");
                                Do_Nothing_flag = 1;
                                Choose_FailSafe_ONOFF.SelectedIndex = 1;
                                break;
                        }
                    }
                    else if(Choose_FailSafe_ONOFF.Items[1].Checked)
                    {
                        // Only res 1 counts as a successful switch-off; any other code, including
                        // 0 from a failed request, is treated as refused.
                        if((await PostRequest_CMD(Global.DC1_IP, "fail_safe_off")).res == 1)
                        {
                            await DisplayAlert("",Lang_Display[7],"OK");
                        }
                        else
                        {
                            await DisplayAlert("",Lang_Display[5],"OK");
                            // A refused switch-off rolls the selection back to ON.
                            Do_Nothing_flag = 1;
                            Choose_FailSafe_ONOFF.SelectedIndex = 0;
                        }
                    }
                    // Refreshes the label from the device after either command, so it shows the
                    // collector's real state rather than the selector's.
                    Update_Fail_Safe_Status();
                }
                catch
                {
                    // Reached if the handler itself throws, for example when the reply body
                    // deserializes to null and res is read from it.
                    await DisplayAlert("",Lang_Display[5],"OK");
                }
                
            }
        }
        /// <summary>
        /// Posts {"url": function} as UTF-8 JSON to URL, the collector address Global.DC1_IP. It
        /// returns the parsed reply, or the shared no_res for a non-success status or any
        /// exception. A timeout ends as an exception and so also yields no_res with res 0.
        /// </summary>
        async Task<response> PostRequest_CMD(string URL, string function)
        {
            try
            {
                app_connection_request app_connection_request1 = new app_connection_request();
                app_connection_request1.url = function;
                
                StringContent content = 
                    new StringContent(await Task.Run(() => JsonConvert.SerializeObject(app_connection_request1)), 
                        Encoding.UTF8, 
                        "application/json");
                
                // A new client is created for each command, with a 10-second limit so a missing
                // collector does not hold the handler indefinitely.
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(10);
                HttpResponseMessage response = await client.PostAsync(URL, content);
                if(response.IsSuccessStatusCode)
                {
                    string responseString = await response.Content.ReadAsStringAsync();
                    // Reads the body and parses it with Newtonsoft. Fields in the reply other than
                    // res are ignored.
                    return JsonConvert.DeserializeObject<response>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return no_res;
                }
            }
            catch(Exception)
            {
                return no_res;
            }
        }

        /// <summary>
        /// Returning true marks the hardware back button as handled, so the platform does not pop
        /// this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
