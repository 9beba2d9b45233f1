/*
 * Builds the network-settings page for a data collector and fills its text in the chosen language.
 * The constructor first creates the XAML controls and resets both pickers to their first item. It
 * then uses Global.LanguageSet to load one page-text array into Lang_Output and one
 * registration-message array into Register_Result. Change_Language writes Lang_Output onto the
 * labels, the set button and the page title or icon, so it must run only after a language has been
 * loaded. The remaining fields hold placeholder network, request and cloud-status objects, the
 * registration inputs and flags, and a helper reports whether a value contains a space.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Xml.Serialization;
using Xamarin.Forms;
using Plugin.Settings;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;

using System.Net.Http;
using System.Text.RegularExpressions;

//For 2nd split datas
using System.Threading.Tasks;

using Xamarin.Forms.Xaml;

namespace Modbusbutton3 {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_Network_SettingPage : ContentPage	{
		//language setup
		public void Change_Language() {
			//Content text
			Network_SETTINGS.Text = Lang_Output[0];
			// Each label reads a fixed position, so inserting or removing an entry in any Lang_
			// array shifts every text after it. While Lang_Output is still null these reads throw,
			// which is why the constructor loads a language before it calls this method.
			Interface_label.Text = Lang_Output[1];
			Protocol_label.Text = Lang_Output[2];
			IP_Label.Text = Lang_Output[3];
			SubnetMask_Label.Text = Lang_Output[4];
			GatewayIP_Label.Text = Lang_Output[5];
			DNS1_Label.Text = Lang_Output[6];
			DNS2_Label.Text = Lang_Output[7];
			// Position 9, the get-info text, is not placed on any control in this method; the
			// button label comes from position 8.
			Btn_set.Text = Lang_Output[8];

			//Page text		
			if (Device.RuntimePlatform == Device.iOS) {
				// Platforms other than iOS and Android match neither branch, so this method leaves
				// their title and icon unchanged.
				switch (Global.LanguageSet) {
					default:
						// On iOS the page shows an icon instead of a title, and every language
						// value currently falls through to the default case.
						Icon = "Network_Setting_EN.png";
						break;
				}
			}
			else if (Device.RuntimePlatform == Device.Android)
				Title = Lang_Output[0];
		}
		/// <summary>
		/// Stays null until the constructor loads one of the Lang_ arrays into it through
		/// FunctionTable.CopyString. Change_Language indexes this array, not a Lang_ array
		/// directly.
		/// </summary>
		private string[] Lang_Output = null;
		/// <summary>
		/// Positions are fixed across all languages. Entries 0 to 8 are read by Change_Language, 18
		/// and 19 by the no-internet alerts, and 12 and 17 by the registration prompt. Every
		/// language array holds 21 entries.
		/// </summary>
		public string[] Lang_EN = new string[] {"Network Setting",
												"Interface:",
												"Protocol:",
												"IP Address",
												"Subnet Mask",
												"Gateway IP",
												"DNS 1",
												"DNS 2",
												"SET INFO",
												"GET INFO",
												"Changes saved",
												"Please fill in the missing information for the registration of your data collector.",
												"Would you like to use the MyDeltaSolar Cloud?",
												"Registration failed",
												"Select router for internet connection",
												"Registration at MyDeltaSolar Cloud successful. Press \'OK\' to open the MyDeltaSolar Cloud.",
												"Verifying the registered result with MyDeltaSolar Cloud",
                                                "Please conenct your mobile device to Data Collector",
                                                "DC1 is not able to connect to router. Please check the password and signal of the router.",
                                                "No internet access. Please check the internet ability of this ethernet cable",
                                                "The value cannot contain white space." };
		/// <summary>
		/// Chosen when Global.LanguageSet is 1. Its entries are the same English texts as Lang_EN,
		/// so that setting shows English on this page.
		/// </summary>
		public string[] Lang_CH = new string[] {"Network Setting",
                                                "Interface:",
                                                "Protocol:",
                                                "IP Address",
                                                "Subnet Mask",
                                                "Gateway IP",
                                                "DNS 1",
                                                "DNS 2",
                                                "SET INFO",
                                                "GET INFO",
                                                "Changes saved",
                                                "Please fill in the missing information for the registration of your data collector.",
                                                "Would you like to use the MyDeltaSolar Cloud?",
                                                "Registration failed",
                                                "Select router for internet connection",
                                                "Registration at MyDeltaSolar Cloud successful. Press \'OK\' to open the MyDeltaSolar Cloud.",
                                                "Verifying the registered result with MyDeltaSolar Cloud",
                                                "Please conenct your mobile device to Data Collector",
                                                "DC1 is not able to connect to router. Please check the password and signal of the router.",
                                                "No internet access. Please check the internet ability of this ethernet cable",
                                                "The value cannot contain white space." };
        /// <summary>
        /// Chosen for setting 2. Positions 18 to 20 are still English text, so the router, cable
        /// and white-space messages appear in English for this language.
        /// </summary>
        public string[] Lang_DE = new string[] {"Netzwerkeinstellungen",
                                                "Schnittstelle:",
                                                "Protokoll:",
                                                "IP-Adresse",
                                                "Subnet-Maske",
                                                "IP Gateway",
                                                "DNS 1",
                                                "DNS 2",
                                                "SET INFO",
                                                "GET INFO",
                                                "Änderungen wurden gespeichert.",
                                                "Bitte füllen Sie die fehlenden Angaben für die Registrierung Ihres Datenkollektors aus.",
                                                "Möchten Sie die MyDeltaSolar Cloud nutzen?",
                                                "Registrierung fehlgeschlagen",
                                                "Um den Registrierungsprozess auf MyDeltaSolar Cloud zu ermöglichen, wählen Sie Ihre bevorzugte Verbindungsart, mit der Sie die APP und Ihr Mobilgerät mit der MyDeltaSolar Cloud verbinden möchten.",
                                                "Registrierung bei der MyDeltaSolar Cloud erfolgreich. Drücken Sie 'OK'  um die MyDeltaSolar Cloud zu öffnen.",
												"Verifizierung des registrierten Ergebnisses mit der MyDeltaSolar Cloud",
                                                "Bitte verbinden Sie Ihr Mobilgerät über WLAN (Wi-Fi) mit dem Datenkollektor.",
                                                "DC1 is not able to connect to router. Please check the password and signal of the router.",
                                                "No internet access. Please check the internet ability of this ethernet cable",
                                                "The value cannot contain white space." };
        /// <summary>
        /// Chosen for setting 3. As in the German array, positions 18 to 20 are English text.
        /// </summary>
        public string[] Lang_FR = new string[] {"Paramètres réseau",
                                                "Interface:",
                                                "Protocole:",
                                                "Adresse IP",
                                                "Masque de sous-réseau",
                                                "Passerelle IP",
                                                "DNS 1",
                                                "DNS 2",
                                                "ENREGISTREZ LES DONNÉES",
                                                "CHARGEMENT DES DONNÉES",
                                                "Modifications sauvegardées",
                                                "Les informations pour l'enregistrement du DC1 sont incomplètes. Complètez les informations manquantes er relancez l'opération.",
                                                "Souhaitez-vous utiliser le MyDeltaSolar Cloud ?",
                                                "Echec de l'enregistrement",
												"Pour permettre le test de complétude du processus d'enregistrement à MyDeltaSolar Cloud, sélectionnez le type de connexion qui permettra la connexion de l'appareil mobile (et donc de l'application) à MyDeltaSolar Cloud.",
                                                "Enregistrement auprès de MyDeltaSolar Cloud réussi. Appuyez sur 'OK' pour accéder à MyDeltaSolar Cloud.",
												"Vérification du résultat enregistré avec MyDeltaSolar Cloud",
                                                "Veuillez connecter votre appareil mobile au collecteur de données via Wi-Fi",
                                                "DC1 is not able to connect to router. Please check the password and signal of the router.",
                                                "No internet access. Please check the internet ability of this ethernet cable",
                                                "The value cannot contain white space." };
        /// <summary>
        /// Chosen for setting 4. Positions 14, 16 and 18 to 20 are English text, so those prompts
        /// appear in English even when Japanese is selected.
        /// </summary>
        public string[] Lang_JP = new string[] {"ネットワーク設定",
                                                "インターフェイス:",
                                                "プロトコル:",
                                                "IPアドレス",
                                                "サブネットマスク",
                                                "ゲートウェイIPアドレス",
                                                "DNS 1",
                                                "DNS 2",
                                                "情報の設定",
                                                "情報の取得",
                                                "設定が成功しました。",
                                                "データコレクターの情報が未完全ので、登録作業を完成してください。",
                                                "Delta solar cloudを使用しますか",
                                                "クラウドへの登録が失敗しました。",
												"To allow the registration process on the MyDeltaSolar Cloud, select your preferred connection type to connect the APP and your Mobile device to te MyDeltaSolar Cloud.",
                                                "クラウドへ登録成功しました!\u3000OKを押してクラウドページに移動します",
												"Verifying the registered result with MyDeltaSolar Cloud",
                                                "モバイル機器をデータコレクタに接続してください。",
                                                "DC1 is not able to connect to router. Please check the password and signal of the router.",
                                                "No internet access. Please check the internet ability of this ethernet cable",
                                                "The value cannot contain white space." };

        //Register_Message
        private string[] Register_Result = null;
		/// <summary>
		/// Each position is a registration status code reported by the collector or the cloud. All
		/// five language arrays must keep the same 31 entries in the same order, so that one code
		/// picks the matching text in every language.
		/// </summary>
		public string[] Register_Message_EN = new string[] {"Register successful",
															"Post data format error",
															"Email format error",
															"Password length error",
															"Serial Number format error",
															"MAC format error",
                                                            "Plant name is too long or contains illegal",
															"Reserved",
															"Capacity format error",
															"tariff format error",
															"Inverter ID format error",
															"Reserved",
															"GPS info format error",
															"Plant type format error",
															"Inv num format error",
															"Serial Number and/or MAC address are already registered.",
															"Already registered",
															"Error in e-mail address and/or password",
															"Reserved", "Reserved",
															"Error in choice of currency",
															"Inverter Serial Number format error",
															"Error in the number of sensors",
															"Inconsistency in the number of sensors.",
															"Timezone format error",
															"Reserved",
															"Reserved",
															"Reseved",
															"Reserved",
															"Reserved",
															"No information is available for this data collector." };
		/// <summary>
		/// Picked for setting 1 and identical to Register_Message_EN, so status texts stay English
		/// for that language.
		/// </summary>
		public string[] Register_Message_CH = new string[] {"Register successful",
															"Post data format error",
															"Email format error",
															"Password length error",
															"Serial Number format error",
															"MAC format error",
															"Plant name is too long or contains illegal",
															"Reserved",
															"Capacity format error",
															"tariff format error",
															"Inverter ID format error",
															"Reserved",
															"GPS info format error",
															"Plant type format error",
															"Inv num format error",
															"Serial Number and/or MAC address are already registered.",
															"Already registered",
															"Error in e-mail address and/or password",
															"Reserved", "Reserved",
															"Error in choice of currency",
															"Inverter Serial Number format error",
															"Error in the number of sensors",
															"Inconsistency in the number of sensors.",
															"Timezone format error",
															"Reserved",
															"Reserved",
															"Reseved",
															"Reserved",
															"Reserved",
															"No information is available for this data collector." };
        /// <summary>
        /// Picked for setting 2. A status code n shows entry n. For example, code 15 shows the
        /// message that the serial number or MAC address is already registered.
        /// </summary>
        public string[] Register_Message_DE = new string[] {"Registrierung erfolgreich",
                                                            "Formatfehler bei gesendeten Daten",
															"Formatfehler bei E-Mail",
															"Fehler bei Passwort-Länge",
															"Formatfehler bei Seriennummer",
															"Formatfehler bei MAC-Adresse",
															"Anlagenname ist zu lang oder enthält unzulässige Zeichen",
															"Reserviert",
															"Formatfehler bei Anlagenkapazität",
															"Formatfehler bei Tarif",
															"Formatfehler bei Wechselrichter-ID",
															"Reserviert",
                                                            "Formatfehler bei GPS-Informationen",
                                                            "Formatfehler bei Anlagentyp",
															"Formatfehler bei Anzahl der Wechselrichter",
															"Seriennummer und/oder MAC-Adresse sind schon registriert.",
															"Schon registriert",
															"Fehler bei E-Mail-Adresse und/oder Passwort",
															"Reserviert", "Reserviert",
															"Fehler bei der Wahl der Währung",
                                                            "Formatfehler bei Seriennummer des Wechselrichters",
                                                            "Fehler bei der Anzahl der Sensoren",
                                                            "Inkonsistenz in der Anzahl der Sensoren",
															"Formatfehler bei Zeitzone",
															"Reserviert",
															"Reserviert",
															"Reserviert",
															"Reserviert",
															"Reserviert",
															"Für diesen Datenkollektor liegen keine Informationen vor." };
        /// <summary>
        /// Picked for setting 3. The reserved entries sit at 7, 11, 18, 19 and 25 to 29, the same
        /// positions as in the other message arrays, so codes line up across languages.
        /// </summary>
        public string[] Register_Message_FR = new string[] {"Inscription réussie",
															"Erreur de format dans les données Eransmises",
															"Erreur de format dans l'adresse E-Mail",
															"Longueur du mot de passe incorrecte",
															"Erreur de format du numéro de série",
															"Erreur de format pour l'adresse MAC",
                                                            "Le nom de la plante est trop long ou contient des caractères illégaux",
															"Réservé",
															"Erreur de format sur la taille du système",
															"Erreur de format du tarif",
															"Erreur de format sur l'ID de l'onduleur",
															"Réservé",
                                                            "Erreur de format au niveau des informations GPS",
                                                            "Erreur de format pour le type de système",
															"Erreur de format sur le numéro d'onduleurs",
                                                            "Le numéro de série et/ou l'adresse MAC sont déjà utilisés.",
                                                            "Déjà enregistré",
                                                            "Erreur dans l'adresse électronique et/ou le mot de passe",
															"Réservé", "Réservé",
															"Erreur de choix de la monnaie",
                                                            "Erreur de format sur numéro de série de l'onduleur",
                                                            "Erreur sur le nombre de capteurs",
                                                            "Incohérence sur le nombre de capteurs",
															"Erreur de format de fuseau horaire",
															"Réservé",
															"Réservé",
															"Réservé",
															"Réservé",
															"Réservé",
															"Aucune information n'est disponible pour ce collecteur de données."};
		/// <summary>
		/// Picked for setting 4, yet its texts are the English ones, so registration messages
		/// appear in English when Japanese is selected.
		/// </summary>
		public string[] Register_Message_JP = new string[] {"Register successful",
															"Post data format error",
															"Email format error",
															"Password length error",
															"Serial Number format error",
															"MAC format error",
															"Plant name is too long or contains illegal",
															"Reserved",
															"Capacity format error",
															"tariff format error",
															"Inverter ID format error",
															"Reserved",
															"GPS info format error",
															"Plant type format error",
															"Inv num format error",
															"Serial Number and/or MAC address are already registered.",
															"Already registered",
															"Error in e-mail address and/or password",
															"Reserved", "Reserved",
															"Error in choice of currency",
															"Inverter Serial Number format error",
															"Error in the number of sensors",
															"Inconsistency in the number of sensors.",
															"Timezone format error",
															"Reserved",
															"Reserved",
															"Reseved",
															"Reserved",
															"Reserved",
															"No information is available for this data collector."};
		
		/// <summary>
		/// The steps run in a set order: controls first, then picker defaults, then the language
		/// arrays, and last the label texts. Each step uses what the one before it created.
		/// </summary>
		public DC1_Network_SettingPage () {
			
			// Creates the labels and pickers declared in the XAML. Touching any of them before
			// this call would hit null references.
			InitializeComponent();
			
			//Parameter for fresh.
			Global.nowpage =4;
			// Global.nowpage is set to 4 in the shared global state just above. Both pickers then
			// start on their first item.
			Interface_picker.SelectedIndex = 0;
			Protocol_picker.SelectedIndex =0;

			//Language setting
			switch (Global.LanguageSet) {
				// Each case loads both the page text and the registration messages from the same
				// language, so the two never mix. Only the numbers 0 to 4 have a case of their
				// own.
				case 0: //EN
					// The ref argument lets FunctionTable.CopyString set the Lang_Output field
					// from Lang_EN.
					FunctionTable.CopyString(Lang_EN, ref Lang_Output);
					FunctionTable.CopyString(Register_Message_EN, ref Register_Result);
					break;
				case 1: //CH
					FunctionTable.CopyString(Lang_CH, ref Lang_Output);
					FunctionTable.CopyString(Register_Message_CH, ref Register_Result);
					break;
				case 2: //DE
					FunctionTable.CopyString(Lang_DE, ref Lang_Output);
					FunctionTable.CopyString(Register_Message_DE, ref Register_Result);
					break;
				case 3: //FR
					FunctionTable.CopyString(Lang_FR, ref Lang_Output);
					FunctionTable.CopyString(Register_Message_FR, ref Register_Result);
					break;
				case 4: //JP
					FunctionTable.CopyString(Lang_JP, ref Lang_Output);
					FunctionTable.CopyString(Register_Message_JP, ref Register_Result);

					// Japanese builds its own interface list. The picker index is still sent to
					// the collector as conn_type_select, so the item order must match the one the
					// other languages use.
					Interface_picker.Items.Clear();
					Interface_picker.Items.Add("イーサネット");
					Interface_picker.Items.Add("Wi-Fi");
					break;
				// Any other value, such as 5 or a negative number, falls back to English for both
				// arrays. This way every value of Global.LanguageSet loads some language before
				// Change_Language runs.
				default:
					FunctionTable.CopyString(Lang_EN, ref Lang_Output);
					FunctionTable.CopyString(Register_Message_EN, ref Register_Result);
					break;
			}

			//For translation content
			Change_Language();

		}

        // Async automatically detect the dc1 ip and find the data.
        private Net_Info Net_Info_data;
        /// <summary>
        /// Created once per page with the type's default constructor and kept as its own field,
        /// apart from Net_Info_data.
        /// </summary>
        private Net_Info Net_Info_no_result = new Net_Info();
        /// <summary>
        /// Likewise a register_req built with its default constructor, made once per page instance.
        /// </summary>
        private register_req no_register_req = new register_req();
        /// <summary>
        /// A status with Action 0 is the "no answer yet" marker. The cloud wait loops compare only
        /// the Action field with this value.
        /// </summary>
        private Cloud_Register_Status Cloud_Register_Status_No_resp = new Cloud_Register_Status() { Action = 0, Cloud_Status = 0 };

        /// <summary>
        /// The four registration inputs start null and nothing in the constructor sets them. Code
        /// that reads them must handle null or set them first.
        /// </summary>
        private string sn;
        private string account;
        private string password;
        private string plant_name;

		/// <summary>
		/// Only array lengths are compared, in a chain that stops at the first mismatch. The
		/// content and order of the entries are not checked.
		/// </summary>
		void Check_Language_Array() {
			//English
			try {
				// Lengths are compared pair by pair along EN, DE, FR and JP. For example, if
				// Lang_DE had 20 entries against 21 in Lang_EN, this first branch would show the
				// alert. Lang_CH and Register_Message_CH take no part in the comparison.
				if (Lang_EN.Length != Lang_DE.Length) {
					// DisplayAlert returns a Task that is not awaited here, so the method returns
					// before the user answers the alert.
					DisplayAlert("", "Language loading complete", "OK");
				}
				else if (Lang_DE.Length != Lang_FR.Length) {
					DisplayAlert("", "Language loading complete", "OK");
				}
				else if (Lang_FR.Length != Lang_JP.Length) {
					DisplayAlert("", "Language loading complete", "OK");
				}
				//Error Message
				else if (Register_Message_EN.Length != Register_Message_DE.Length) {
					// Reached only when the EN, DE, FR and JP page arrays all have equal lengths.
					// With the arrays as written every pair matches, 21 page texts and 31 messages
					// each, so no branch fires.
					DisplayAlert("", "Language loading complete", "OK");
				}
				else if (Register_Message_DE.Length != Register_Message_FR.Length) {
					DisplayAlert("", "Language loading complete", "OK");
				}
				else if (Register_Message_FR.Length != Register_Message_JP.Length) {
					DisplayAlert("", "Language loading complete", "OK");
				}
			}
			catch {
				// Handles an exception from any length read, such as a Lang_ array set to null
				// through its public field. The button text "OK!" tells this alert apart from the
				// mismatch alerts.
				DisplayAlert("", "Language loading complete", "OK!");
			}
		}



		/// <summary>
		/// Every new page instance starts with this flag false and the retry count at 0.
		/// </summary>
		bool Is_Running_Register = false;
		/// <summary>
		/// As a byte the count ranges from 0 to 255. Unchecked increments past 255 wrap back to 0.
		/// </summary>
		byte retry_register = 0;

		/// <summary>
		/// OnAppearing sets this flag when the collector holds a registration or the user chooses the
		/// cloud, and Btn_set_Click reads it afterwards.
		/// </summary>
		bool Is_Use_Cloud = false;

		


		protected override bool OnBackButtonPressed() {
			// Returning true consumes the hardware back button, so this page cannot be left by
			// pressing back.
			return true;
		}

		//Check whether the string contains white space
		private bool Check_White_Space_Exist(string str) {
			// Only the ASCII space counts. Tabs, line breaks and other whitespace characters pass,
			// an empty string returns false, and a null string throws.
			bool is_exist = false;
			// Scans from the start and stops at the first space. "My Plant" returns true at index
			// 2, while "MyPlant" reads all 7 characters and returns false.
			for (int i = 0; i < str.Length; i++) {
				if (str[i] == ' ') {
					is_exist = true;
					break;
				}
			}
			// The result only says whether a space exists, not where it is or how many there are.
			return is_exist;
		}

	}
}
