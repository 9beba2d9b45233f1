/*
 * Builds a Xamarin.Forms page with ten country pickers, and holds the state for loading a country
 * list and setting each inverter's country through the data collector. The constructor picks one
 * output table and one alert table by Global.LanguageSet, then writes that text into the title,
 * label, button and pickers. Each time the page appears it runs InstallSetting_Click, and the
 * model, ID, result and country bitmap fields hold the state that work shares. HTTP GETs go
 * through Http_Get_Request, and the hardware back button is consumed so the page stays open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Diagnostics;
using Android.Widget;
using Rg.Plugins.Popup.Extensions;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_CountrySetPage : ContentPage
    {
        /// <summary>
        /// Null until the constructor fills it through FunctionTable.CopyString from the table that
        /// matches Global.LanguageSet. Change_Language reads it, so it must be set before that
        /// call.
        /// </summary>
        string[] Lang_Output;
        /// <summary>
        /// Filled in the constructor together with Lang_Output, always from the alert table of the
        /// same language.
        /// </summary>
        string[] Lang_Display;
        /// <summary>
        /// Reads Lang_Output indexes 2 to 5, so every language table must keep the same order.
        /// </summary>
        public void Change_Language()
        {
            // With the English table the title becomes "Initial setting" (index 4), the label
            // "*Country Name:" (2), the button "SET" (3) and every picker "Select Country" (5).
            Title = Lang_Output[4];
            Country_label.Text = Lang_Output[2];
            IntallSettings_btn.Text = Lang_Output[3];

            // All ten pickers get the same title from index 5. The ten pickers match the ten slots
            // of model_enable_list.
            Country_picker_1.Title = Lang_Output[5];
            Country_picker_2.Title = Lang_Output[5];
            Country_picker_3.Title = Lang_Output[5];
            Country_picker_4.Title = Lang_Output[5];
            Country_picker_5.Title = Lang_Output[5];
            Country_picker_6.Title = Lang_Output[5];
            Country_picker_7.Title = Lang_Output[5];
            Country_picker_8.Title = Lang_Output[5];
            Country_picker_9.Title = Lang_Output[5];
            Country_picker_10.Title = Lang_Output[5];
        }

        #region Language

		#region Output
		/// <summary>
		/// All Output tables share this index order: 4 is the page title, 5 the picker title, 8 the
		/// ID error prefix.
		/// </summary>
		public string[] Lang_EN = new string[] {

            "Model",
            "ID list:",
            "*Country Name:",
            "SET",
            "Initial setting",
            "Select Country",
            "Loading Country List",
            "Updating settings",
            "Inverter ID error: ",
            "Success",
        };

        /// <summary>
        /// Used when Global.LanguageSet is 1. It keeps the same length and index order as Lang_EN.
        /// </summary>
        public string[] Lang_CH = new string[] {

            "Model",
            "ID list:",
            "*Country Name:",
            "SET",
            "Initial setting",
            "Select Country",
            "Loading Country List",
            "Updating settings",
            "Inverter ID error: ",
            "Success",
        };

        /// <summary>
        /// Used when Global.LanguageSet is 2. Index 4 becomes the page title, so the German page
        /// reads "Grundeinstellung".
        /// </summary>
        public string[] Lang_DE = new string[] {

            "Modell",
            "ID-Liste:",
            "*Land:",
            "Speichern",
            "Grundeinstellung",
            "Land auswählen",
            "Lade Länderliste …",
            "Einstellungen werden aktualisiert",
            "Fehler bei Wechselrichter-ID: ",
            "Erfolgreich",
        };

        /// <summary>
        /// Used when Global.LanguageSet is 3. It must keep the ten entries in Lang_EN's order,
        /// because Change_Language reads by index.
        /// </summary>
        public string[] Lang_FR = new string[] {

            "Modèle",
            "Liste des ID :",
            "*Pays:",
            "Enregistrer",
            "Réglages de base",
            "Sélection du pays",
            "Chargement de la liste des pays en cours …",
            "Mise à jour des paramètres",
            "Erreur d'ID: ",
            "Réussi",
        };

        /// <summary>
        /// Used when Global.LanguageSet is 4. Index 3 fills the button text through
        /// Change_Language.
        /// </summary>
        public string[] Lang_JP = new string[] {

            "型式",
            "機器IDリスト",
            "*国名:",
            "次へ",
            "初期設定",
            "国を選択",
            "国リストの読み込み",
            "Updating settings",
            "Inverter ID error: ",
            "成功",
        };

		#endregion
		#region DisplayAlert
	
		/// <summary>
		/// All DisplayAlert tables share this index order. Index 10 is the load-failed message this
		/// page shows.
		/// </summary>
		public string[] Lang_EN_DisplayAlert = new string[] {
            "Set Country failed",
            "Set failed",
            "Retrofit mode has been successfully activated! Please switch the Gateway to the Solivia protocol and connect it to the DC1. The DC1 will then start searching for inverters. IMPORTANT: Make sure that there is an inverter with ID 1 on the RS485 bus. The search process can take up to 6 minutes.",
            "Loading countryList complete!",
            "Please select a country",
            "Set MonitorOn failed",
            "Which interface will this Data Collector use to connect to the ObroLix Cloud Server?",
            "Ethernet",
            "WiFi Router",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "Loading country list failed. If the country settings cannot be complete in this page, please go to GridSetting page to finish it after the commission.",
            "Country setting failed for Inverter ID: ",
			"Setting the country failed !\nPress 'Set' to try again. Or press 'Skip' to set the country later in the grid settings.",

        };

        /// <summary>
        /// Paired with Lang_CH in the constructor, so both are chosen for Global.LanguageSet 1.
        /// </summary>
        public string[] Lang_CH_DisplayAlert = new string[] {
            "Set Country failed",
            "Set failed",
            "Retrofit mode has been successfully activated! Please switch the Gateway to the Solivia protocol and connect it to the DC1. The DC1 will then start searching for inverters. IMPORTANT: Make sure that there is an inverter with ID 1 on the RS485 bus. The search process can take up to 6 minutes.",
            "Loading countryList complete!",
            "Please select a country",
            "Set MonitorOn failed",
            "Which interface will this Data Collector use to connect to the ObroLix Cloud Server?",
            "Ethernet",
            "WiFi Router",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "Loading country list failed. If the country settings cannot be complete in this page, please go to GridSetting page to finish it after the commission.",
            "Country setting failed for Inverter ID: ",
            "Setting the country failed !\nPress 'Set' to try again. Or press 'Skip' to set the country later in the grid settings.",
        };

        /// <summary>
        /// Paired with Lang_DE for Global.LanguageSet 2. Its entries must stay at the same indexes
        /// as the English alert table.
        /// </summary>
        public string[] Lang_DE_DisplayAlert = new string[] {
            "Einstellen des Landes fehlgeschlagen",
            "Speichern fehlgeschlagen",
            "Der Retrofit-Modus wurde erfolgreich aktiviert! Bitte schalten Sie das Gateway auf das Solivia-Protokoll um und verbinden Sie es mit dem DC1. Der DC1 beginnt dann mit der Suche nach Wechselrichtern. WICHTIG: Stellen Sie sicher, dass ein Wechselrichter mit der ID 1 am RS485-Bus angeschlossen ist. Der Suchvorgang kann bis zu 6 Minuten dauern.",
            "Laden der Länderliste abgeschlossen!",
            "Bitte ein Land auswählen",
            "Monitor moed konnte nicht eingeschaltet werden",
            "Über welche Schnittstelle wird sich der Datenkollektor mit dem ObroLix Cloud Server verbinden?",
            "Ethernet",
            "WLAN-Router",
            "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.",
            "Loading country list failed. If the country settings cannot be complete in this page, please go to GridSetting page to finish it after the commission.",
            "Das Einstellen des Landes fehlgeschlagen bei Wechselrichter-ID:",
            "Einstellen des Landes fehlgeschlagen!\nDrücken Sie auf 'Einstellen', um es erneut zu versuchen. Oder drücken Sie auf 'Überspringen', um das Land später in den Netzeinstellungen einzustellen.",
        };

        /// <summary>
        /// Paired with Lang_FR for Global.LanguageSet 3.
        /// </summary>
        public string[] Lang_FR_DisplayAlert = new string[] {
            "Echec de l'application des paramètres pays",
            "Echec lors de l'enregistrement",
            "Le mode rétrofit a été activé avec succès ! Veuillez allumer la Gateway au protocol Solivia et la connecter au DC1. Le DC1 commence alors la recherche d'onduleurs. IMPORTANT : assurez vous qu'il y a un onduleur avec ID 1 sur le bus RS485. Le processus de recherche peut prendre jusqu'à 6 minutes.",
            "Chargement de la liste des pays terminé !",
            "Veuillez sélectionner un pays",
            "Le mode 'moniteur' n'a pas pu être allumé",
            "Quelle interface le collecteur de données utilisera-t-il pour se connecter au serveur ObroLix Cloud Server ?",
            "Ethernet",
            "Routeur Wi-Fi",
            "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.",
            "Loading country list failed. If the country settings cannot be complete in this page, please go to GridSetting page to finish it after the commission.",
            "Le paramétrage du pays a échoué pour l'onduleur portant l'ID: ",
            "Le paramétrage du code pays a échoué ! En l'absence de code pays, l'onduleur ne se connectera pas au réseau. \n Appuyez sur 'Set' pour réessayer ou 'Skip' pour abandonner la requête. Vous pouvez définir le code pays manuellement, dans la page 'Paramètres du réseau'.",
        };

        /// <summary>
        /// Paired with Lang_JP for Global.LanguageSet 4.
        /// </summary>
        public string[] Lang_JP_DisplayAlert = new string[] {
            "国の設定に失敗しました。",
            "設定失敗",
            "レトロフィットモードの設定に成功しました！ Soliviaゲートウェイの電源を入れて、DC1に接続してください。 次に、ゲートウェイはインバーターの検索を開始します。 RS485バス上にID 1のインバーターがあることを確認してください。 スキャンプロセスには約6分かかります。",
            "国リストの読み込みが完了しました。",
            "国を選択してください。",
            "モニターをオンに設定できませんでした",
            "インターネットの接続はどのインターフェイスを選択しますか？",
            "イーサネット",
            "無線LAN",
            "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.",
            "Loading country list failed. If the country settings cannot be complete in this page, please go to GridSetting page to finish it after the commission.",
            "Country setting failed for Inverter ID: ",
            "Setting the country failed !\nPress 'Set' to try again. Or press 'Skip' to set the country later in the grid settings.",
        };

        #endregion
		#endregion

        /// <summary>
        /// grid_index, value and id are swapped for new empty lists by clear_set_data.
        /// </summary>
        List<int> grid_index = new List<int>(); //register
        List<int> value = new List<int>(); //register
        List<int> id = new List<int>(); //register
        List<string> model_name_list = new List<string>();
        List<int> model_type_list = new List<int>();
        List<List<int>> model_id_list = new List<List<int>>();
        /// <summary>
        /// Ten slots, matching the ten country pickers.
        /// </summary>
        string[] model_enable_list = new string[10]; //max 10
        List<List<int>> model_write_result_list = new List<List<int>>();
        List<string> model_write_result_conclusion_list = new List<string>();
        List<int> Inv_Country_Fail_List = new List<int>();
        /// <summary>
        /// Built once from Global.DC1_IP when the page is created. Later changes to Global.DC1_IP
        /// in test_dc1 and Go_To_Next_Page do not change the URLs this page uses.
        /// </summary>
        string URL_GET = Global.DC1_IP + "/";
        /// <summary>
        /// 256 bytes hold 2048 bits.
        /// </summary>
        byte[] all_country_BitMap = new byte[256];
        ushort usr_choose_id = 1;
        string choose_model;
        int choose_model_type;
        int all_country_index;
        BitArray country_bits;
        List<Tuple<int, string, int, int>> All_info_list = new List<Tuple<int, string, int, int>>(); //id, model name, model type, set country success or not

        Modbus conn = new Modbus();
        StackLayout Stack;
        Label Label_Name;
        Picker Picker_Name;

        int DC1_FW_Main_Version;
        int DC1_FW_Sub_Version;

        //ui json
        grid_get_res Get_res_data;
        Model_Info model_data;
        int[] inv_id_array;
        grid_set_status_res set_status_data ;
        Net_Info Net_Info_data;

        /// <summary>
        /// Shared defaults returned on HTTP failure. Every call returns the same instance, so a
        /// change to one persists.
        /// </summary>
        RES_Info no_res = new RES_Info();
        register_req no_register_req = new register_req();
        grid_get_res grid_get_res_no_data = new grid_get_res();
        Model_Info no_model_data = new Model_Info();
        /// <summary>
        /// Of the shared failure defaults, this is the only one built with a field set: action
        /// starts at 0.
        /// </summary>
        grid_set_status_res grid_set_status_res_no_data = new grid_set_status_res() { action = 0 };

        /// <summary>
        /// The language is fixed once here. Later changes to Global.LanguageSet do not reach this
        /// page, because only the constructor fills Lang_Output and Lang_Display.
        /// </summary>
        public DC1_CountrySetPage()
        {
            // Must run before Change_Language, because it creates the named controls, such as
            // Country_label and the pickers, that Change_Language writes to.
            InitializeComponent();

            // Values outside 0 to 4 fall back to English.
            switch (Global.LanguageSet)
            {
                case 0: //EN
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
                case 1: //CH
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;
                // Example: with Global.LanguageSet at 2, Change_Language sets the title to
                // "Grundeinstellung" and the picker titles to "Land auswählen".
                case 2: //DE
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;
                case 3: //FR
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                case 4: //JP
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
                default: //EN
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
            }

            // Must follow the switch, since it reads Lang_Output.
            Change_Language();

        }

        /// <summary>Each time the page shows, the models of the inverters and their countries are loaded.</summary>
        protected override void OnAppearing()
        {
            // The base call runs first, then the loading step starts on every appearance, not just
            // the first one.
            base.OnAppearing();
            // Called as a plain method with the page as sender and empty event args, so the
            // handler must not rely on sender being a button.
            InstallSetting_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resets only the three register request lists. The model, ID and result lists, and
        /// All_info_list, keep their contents.
        /// </summary>
        public void clear_set_data()
        {
            // Replaces the lists with new instances instead of clearing them, so any earlier
            // reference keeps the old contents.
            grid_index = new List<int>();
            value = new List<int>();
            id = new List<int>();



        }


        /// <summary>
        /// Compares the lengths of the EN, DE, FR and JP tables. The alert appears only when a
        /// length differs or the comparison throws.
        /// </summary>
        void Check_Language_Array(){

            try{

                // The CH tables are not part of this comparison, so a CH table of a different
                // length raises no alert.
                if( Lang_EN.Length != Lang_DE.Length ||  Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length || 
                    Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length ||  Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length ){
                    // Not awaited, so the method returns while the alert is still open.
                    DisplayAlert("", "Language loading complete", "OK");
                }
               
            }catch {
                // This alert differs from the one for mismatched lengths only in its button text,
                // "OK!" instead of "OK".
                DisplayAlert("", "Language loading complete", "OK!");

            }
               
        }





        /// <summary>
        /// Only writes a debug line. The chosen index is not stored here, so code that needs the
        /// selection must read it from the picker.
        /// </summary>
        private void Country_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            Debug.WriteLine("Country_pickerSelectedIndexChanged!");
        }

        /// <summary>
        /// Each call creates its own HttpClient and disposes it when the using block ends. No
        /// timeout is set, so HttpClient's default of 100 seconds applies. Exceptions such as a
        /// failed connection are not caught here and reach the caller.
        /// </summary>
        async Task<string> Http_Get_Request(string Get_url)
        {
            // The body is returned for any status code, so error responses also reach the JSON
            // parser.
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                // Get_url is used exactly as passed in. Callers must supply the full address,
                // including the host.
                var response = await httpClient.GetAsync(Get_url);
                // The body is read as text whatever the status code, so an error page comes back
                // the same way as a valid answer.
                var jsonString = await response.Content.ReadAsStringAsync();
                return jsonString;
            }
        }











        /// <summary>
        /// Returning true tells Xamarin.Forms the hardware back press is handled, so this page is
        /// not popped. Leaving it has to go through navigation in code.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
            //Return True if you don't want to go back
            //Return False if you want to go back
        }


    }
}
