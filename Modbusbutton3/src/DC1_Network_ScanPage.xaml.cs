/*
 * Builds a Xamarin.Forms page whose constructor selects one language from Global.LanguageSet and
 * loads the matching tables into the working arrays Lang_Output, Lang_Display, Register_Result,
 * Error_Code_Router and Error_Code_Cloud. Change_Language then writes some of that text onto the
 * page heading, the show-password label and the platform tab title or icon. For German, French and
 * Japanese, the constructor also swaps the scan and connect button images and the password
 * placeholder. Two handlers react to the user: one moves focus to the password entry, and one
 * switches password masking on or off. The remaining fields hold the module address, empty default
 * response objects and state flags.
 */
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Modbusbutton3
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_Network_ScanPage : ContentPage
	{
		/// <summary>
		/// Working copy of the router error texts. The constructor fills it through
		/// FunctionTable.CopyString from the table that matches Global.LanguageSet. The other unset
		/// arrays below are filled the same way, so all of them stay unset until the constructor's
		/// switch runs.
		/// </summary>
		string[] Error_Code_Router;
		string[] Error_Code_Cloud;
		string[] Lang_Output;
		string[] Lang_Display;
		string[] Register_Result;
		/// <summary>
		/// Each router error table holds two entries in the same order: 0 for no router connection
		/// and 1 for an already registered serial number. The same index therefore gives the same
		/// message in every language. The CH and JP tables carry the English text.
		/// </summary>
		public string[] Error_Code_Router_EN = { "Cannot connect to the router", "This serial number is already registered." };
		public string[] Error_Code_Router_CH = { "Cannot connect to the router", "This serial number is already registered." };
		public string[] Error_Code_Router_DE = { "Verbindung mit dem Router nicht möglich.", "Diese Seriennummer ist bereits registriert." };
		public string[] Error_Code_Router_FR= { "Impossible de se connecter au routeur.", "Ce numéro de série est déjà enregistré." };
		public string[] Error_Code_Router_JP = { "Cannot connect to the router", "This serial number is already registered." };

		/// <summary>
		/// Cloud error tables follow the same two-slot layout: 0 is a format error and 1 is an
		/// already registered serial number. CH and JP again hold the English wording.
		/// </summary>
		public string[] Error_Code_Cloud_EN = { "Format Error", "This serial number is already registered." };
		public string[] Error_Code_Cloud_CH = { "Format Error", "This serial number is already registered." };
		public string[] Error_Code_Cloud_DE = { "Formatfehler", "Diese Seriennummer ist bereits registriert." };
		public string[] Error_Code_Cloud_FR = { "Erreur de format", "Ce numéro de série est déjà enregistré." };
		public string[] Error_Code_Cloud_JP = { "Format Error", "This serial number is already registered." };

		//Block1
		public string[] Lang_EN = { "INTERNET CONNECTION", "Status of Registration:", "Status of ObroLix Cloud:", "Show password", "Connection to the Internet established. The ObroLix APP now checks the status of the registration.", "Changes saved.", "Verifying the registered result with ObroLix Cloud", "Wi-Fi searching is ongoing by DC1",
		"Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No", "DC1 is not able to connect to router. Please check the password and signal of the router.", "No internet access. Please check the internet ability of this ethernet cable",
		"Please restart the Wi-Fi in the following pop-up widget to continue the process."};
		/// <summary>
		/// Every Lang_ table has 14 entries in one order, because code reads them by position.
		/// Change_Language uses 0 for the heading and 3 for the show-password label. Adding or
		/// removing an entry in one table shifts every later index for that language only. The CH
		/// table holds the same English text as EN.
		/// </summary>
		public string[] Lang_CH = {"INTERNET CONNECTION", "Status of Registration:", "Status of ObroLix Cloud:", "Show password", "Connection to the Internet established. The ObroLix APP now checks the status of the registration.", "Changes saved.", "Verifying the registered result with ObroLix Cloud", "Wi-Fi searching is ongoing by DC1",
		"Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No", "DC1 is not able to connect to router. Please check the password and signal of the router.", "No internet access. Please check the internet ability of this ethernet cable",
		"Please restart the Wi-Fi in the following pop-up widget to continue the process."};
		/// <summary>
		/// Entries 0 to 7 are German, and entries 8 to 13 stay in English.
		/// </summary>
		public string[] Lang_DE = { "INTERNETVERBINDUNG", "Status der Registrierung:", "Status der ObroLix Cloud:", "Passwort anzeigen", "Internetverbindung aufgebaut. Die ObroLix APP prüft jetzt den Status der Registrierung.", "Änderungen wurden gespeichert.", "Verifizierung des registrierten Ergebnisses mit der ObroLix Cloud", "DC1 durchsucht Wi-Fi",
		"Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No", "DC1 is not able to connect to router. Please check the password and signal of the router.", "No internet access. Please check the internet ability of this ethernet cable",
		"Please restart the Wi-Fi in the following pop-up widget to continue the process."};
		/// <summary>
		/// Entries 0 to 7 are French, and entries 8 to 13 stay in English.
		/// </summary>
		public string[] Lang_FR = { "CONNEXION A INTERNET", "État de l'enregistrement :", "Ètat de fonctionnement de ObroLix Cloud :", "Affichez le mot de passe", "Connexion à Internet établie. L'APP ObroLix vérifie maintenant l'état de l'enregistrement.", "Modifications sauvegardées avec succès.", "Vérification du résultat enregistré avec ObroLix Cloud", "DC1 en cours d'exploration du Wi-Fi",
		"Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No", "DC1 is not able to connect to router. Please check the password and signal of the router.", "No internet access. Please check the internet ability of this ethernet cable",
		"Please restart the Wi-Fi in the following pop-up widget to continue the process."};
		/// <summary>
		/// Entries 0 to 5 are Japanese, and entries 6 to 13 stay in English.
		/// </summary>
		public string[] Lang_JP = { "インターネットに接続します", "レジスタ状態", "クラウド状態", "パスワードを表示する", "インターネットへの接続成功、APPは登録ステータスを確認しています...", "設定が成功しました。", "Verifying the registered result with ObroLix Cloud", "Wi-Fi searching is ongoing by DC1",
		"Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No", "DC1 is not able to connect to router. Please check the password and signal of the router.", "No internet access. Please check the internet ability of this ethernet cable",
		"Please restart the Wi-Fi in the following pop-up widget to continue the process."};
		//Block1_DisplayAlert
		public string[] Lang_EN_DisplayAlert = {"Select router for internet connection", "ObroLix Cloud Registration",
 "Registration at ObroLix Cloud successful. Press 'OK' to open the ObroLix Cloud.", "Registration at ObroLix Cloud failed.", "Request timeout", "Please check your internet connection", "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please fill in the missing information for registration.", "Would you like to use the ObroLix Cloud?", "Scan failed",
			"Will the data collector use the same router to connect to the ObroLix Cloud?\nSSID:", "Yes", "No"};
		/// <summary>
		/// Each DisplayAlert table has 13 entries in one fixed order. Entries 11 and 12 are the yes
		/// and no answers, and entry 10 ends with a newline and an SSID label. The CH table is
		/// identical to EN.
		/// </summary>
		public string[] Lang_CH_DisplayAlert = {"Select router for internet connection", "ObroLix Cloud Registration",
 "Registration at ObroLix Cloud successful. Press 'OK' to open the ObroLix Cloud.", "Registration at ObroLix Cloud failed.", "Request timeout", "Please check your internet connection", "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please fill in the missing information for registration.", "Would you like to use the ObroLix Cloud?", "Scan failed",
			"Will the data collector use the same router to connect to the ObroLix Cloud?\nSSID:", "Yes", "No"};
		/// <summary>
		/// Entry 0 here is a longer instruction about choosing a connection type for registration,
		/// not a direct translation of the short English entry 0. Entries 11 and 12 carry the
		/// German yes and no.
		/// </summary>
		public string[] Lang_DE_DisplayAlert = {"Um den Registrierungsprozess auf ObroLix Cloud zu ermöglichen, wählen Sie Ihre bevorzugte Verbindungsart, mit der Sie die APP und Ihr Mobilgerät mit der ObroLix Cloud verbinden möchten.", "Registrierung bei der ObroLix Cloud",
 "Registrierung bei der ObroLix Cloud erfolgreich. Drücken Sie 'OK'  um die ObroLix Cloud zu öffnen.", "Registrierung bei der ObroLix Cloud fehlgeschlagen.", "Zeitüberschreitung der Anforderung", "Bitte überprüfen Sie die Internetverbindung.", "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.", "Bitte füllen Sie die fehlenden Informationen für die Registrierung aus.", "Möchten Sie die ObroLix Cloud nutzen?", "Suche fehlgeschlagen",
			"Wird der Datenkollektor den gleichen Routher benutzen, um sich mit der ObroLix Cloud zu verbinden?\nSSID:", "Ja", "Nein"};
		/// <summary>
		/// French table with the same 13 positions. Entry 0 is the longer instruction text, and
		/// entries 11 and 12 are the French yes and no.
		/// </summary>
		public string[] Lang_FR_DisplayAlert = {"Pour permettre le test de complétude du processus d'enregistrement à ObroLix Cloud, sélectionnez le type de connexion qui permettra la connexion de l'appareil mobile (et donc de l'application) à ObroLix Cloud.", "Enregistrement sur ObroLix Cloud",
 "Enregistrement auprès de ObroLix Cloud réussi. Appuyez sur 'OK' pour accéder à ObroLix Cloud.", "Échec d'enregistrement sur  ObroLix Cloud.", "Fin du délai d'attente pour l'obtention d'une réponse", "Veuillez vérifier votre connexion à Internet.", "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.", "Les informations pour l'enregistrement sont incomplètes. Complètez les informations manquantes er relancez l'opération.", "Souhaitez-vous utiliser le ObroLix Cloud ?", "Abandon de la recherche",
			"Le collecteur de données utilisera-t-il le même routeur pour se connecter au nuage ObroLix ? \nSSID:", "Oui", "Non"};
		/// <summary>
		/// Japanese table with English text kept at positions 0, 6 and 10 to 12. The others are
		/// translated.
		/// </summary>
		public string[] Lang_JP_DisplayAlert = {"To allow the registration process on the ObroLix Cloud, select your preferred connection type to connect the APP and your Mobile device to te ObroLix Cloud.", "クラウドへ登録",
 "クラウドへ登録成功しました!\u3000OKを押してクラウドページに移動します", "クラウドへの登録が失敗しました。", "リクエストタイムアウト", "タイムアウト。インターネット接続を確認してください。", "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "データコレクターの情報が未完全ので、登録作業を完成してください。", "Delta solar cloudを使用しますか", "検索失敗",
			"Will the data collector use the same router to connect to the ObroLix Cloud?\nSSID:", "Yes", "No"};
		//Register_Result
		public string[] Register_Message_EN = { "Register successful", "Post data format error", "Email format error", "Password length error", "Serial Number format error", "MAC format error", "Plant name is too long or contains illegal", "Reserved",
		"Capacity format error", "tariff format error", "Inverter ID format error", "Reserved", "GPS info format error", "Plant type format error", "Inv num format error", "Serial Number and/or MAC address are already registered.", "Already registered",
		"Error in e-mail address and/or password", "Reserved", "Reserved", "Error in choice of currency", "Inverter Serial Number format error", "Error in the number of sensors", "Inconsistency in the number of sensors.", "Timezone format error", "Reserved", "Reserved", "Reseved", "Reserved", "Reserved",
		"No information is available for this data collector."};
		/// <summary>
		/// Each registration message table has 31 entries. Position 0 is the success text and 30 is
		/// the no-information text. The "Reserved" slots keep every later message at the same
		/// position in all languages. The CH table repeats the English text.
		/// </summary>
		public string[] Register_Message_CH = { "Register successful", "Post data format error", "Email format error", "Password length error", "Serial Number format error", "MAC format error", "Plant name is too long or contains illegal", "Reserved",
		"Capacity format error", "tariff format error", "Inverter ID format error", "Reserved", "GPS info format error", "Plant type format error", "Inv num format error", "Serial Number and/or MAC address are already registered.", "Already registered",
		"Error in e-mail address and/or password", "Reserved", "Reserved", "Error in choice of currency", "Inverter Serial Number format error", "Error in the number of sensors", "Inconsistency in the number of sensors.", "Timezone format error", "Reserved", "Reserved", "Reseved", "Reserved", "Reserved",
		"No information is available for this data collector."};
		/// <summary>
		/// German table with the same 31 positions as the English one.
		/// </summary>
		public string[] Register_Message_DE = {"Registrierung erfolgreich", "Formatfehler bei gesendeten Daten", "Formatfehler bei E-Mail", "Fehler bei Passwort-Länge", "Formatfehler bei Seriennummer", "Formatfehler bei MAC-Adresse", "Anlagenname ist zu lang oder enthält unzulässige Zeichen", "Reserviert",
		"Formatfehler bei Anlagenkapazität", "Formatfehler bei Tarif", "Formatfehler bei Wechselrichter-ID", "Reserviert", "Formatfehler bei GPS-Informationen", "Formatfehler bei Anlagentyp", "Formatfehler bei Anzahl der Wechselrichter", "Seriennummer und/oder MAC-Adresse sind schon registriert.", "Schon registriert",
		"Fehler bei E-Mail-Adresse und/oder Passwort", "Reserviert", "Reserviert", "Fehler bei der Wahl der Währung", "Formatfehler bei Seriennummer des Wechselrichters", "Fehler bei der Anzahl der Sensoren", "Inkonsistenz in der Anzahl der Sensoren", "Formatfehler bei Zeitzone", "Reserviert", "Reserviert", "Reserviert", "Reserviert", "Reserviert",
		"Für diesen Datenkollektor liegen keine Informationen vor."};
		/// <summary>
		/// French table with the same 31 positions as the English one.
		/// </summary>
		public string[] Register_Message_FR = {"Inscription réussie", "Erreur de format dans les données Eransmises", "Erreur de format dans l'adresse E-Mail", "Longueur du mot de passe incorrecte", "Erreur de format du numéro de série", "Erreur de format pour l'adresse MAC", "Le nom de la plante est trop long ou contient des caractères illégaux", "Réservé",
		"Erreur de format sur la taille du système", "Erreur de format du tarif", "Erreur de format sur l'ID de l'onduleur", "Réservé", "Erreur de format au niveau des informations GPS", "Erreur de format pour le type de système", "Erreur de format sur le numéro d'onduleurs", "Le numéro de série et/ou l'adresse MAC sont déjà utilisés.", "Déjà enregistré",
		"Erreur dans l'adresse électronique et/ou le mot de passe", "Réservé", "Réservé", "Erreur de choix de la monnaie", "Erreur de format sur numéro de série de l'onduleur", "Erreur sur le nombre de capteurs", "Incohérence sur le nombre de capteurs", "Erreur de format de fuseau horaire", "Réservé", "Réservé", "Réservé", "Réservé", "Réservé",
		"Aucune information n'est disponible pour ce collecteur de données."};
		/// <summary>
		/// Japanese table, identical in content to the English one.
		/// </summary>
		public string[] Register_Message_JP = { "Register successful", "Post data format error", "Email format error", "Password length error", "Serial Number format error", "MAC format error", "Plant name is too long or contains illegal", "Reserved",
		"Capacity format error", "tariff format error", "Inverter ID format error", "Reserved", "GPS info format error", "Plant type format error", "Inv num format error", "Serial Number and/or MAC address are already registered.", "Already registered",
		"Error in e-mail address and/or password", "Reserved", "Reserved", "Error in choice of currency", "Inverter Serial Number format error", "Error in the number of sensors", "Inconsistency in the number of sensors.", "Timezone format error", "Reserved", "Reserved", "Reseved", "Reserved", "Reserved",
		"No information is available for this data collector."        };
		/// <summary>
		/// A field initializer, so it reads Global.DC1_IP once when the page is created. A later
		/// change to Global.DC1_IP does not update URL.
		/// </summary>
		string URL = @Global.DC1_IP + @"/";
		/// <summary>
		/// Starts as an empty list for each new page instance.
		/// </summary>
		private List<string> WiFi_Router_List = new List<string>();
		RES_Info no_res = new RES_Info();
		bool Is_OnAppearing;
		RES_list_str no_res_str = new RES_list_str();
		RES_list_str_2 no_res_str_2 = new RES_list_str_2();
		/// <summary>
		/// Default cloud status with both Action and Cloud_Status set to 0.
		/// </summary>
		Cloud_Register_Status Cloud_Register_Status_No_resp = new Cloud_Register_Status { Action = 0, Cloud_Status = 0 };
		/// <summary>
		/// The serial number and account strings start empty rather than null, so string
		/// concatenation and comparison on them work before any value is loaded.
		/// </summary>
		string sn = "";
		string DC1_Email = "";
		string DC1_Password = "";
		string DC1_PlantName = "";
		bool Is_Use_Cloud;
		int ScreenWidth;
		bool Is_Running_Register;
		bool Is_Tapped_Scan;
		register_req no_register_req = new register_req();
		CheckCloudInfo_RES no_CheckCloudInfo_RES = new CheckCloudInfo_RES();
		RES_list_str list_str;
		RES_list_str_2 list_str_2;
		bool Ask_Old_Cmd;
		bool APP_Support_API29;
		/// <summary>
		/// The page is created already localized. By the time the constructor returns, both the
		/// working arrays and the visible text reflect Global.LanguageSet.
		/// </summary>
		public DC1_Network_ScanPage ()
		{
			// Must run first. It creates the XAML elements (scanbtn, connectbtn, connectpw and the
			// labels) that the switch and Change_Language assign to.
			InitializeComponent ();
			// Records this page in Global.nowpage as value 4.
			Global.nowpage = 4;
			// Values 0 to 4 select EN, CH, DE, FR and JP. Any other value, such as 7, falls to
			// default and loads English. Only the DE, FR and JP cases replace the button images
			// and the placeholder. EN, CH and default keep whatever the XAML defines.
			switch (Global.LanguageSet)
			{
				case 0:
					{
						FunctionTable.CopyString(Lang_EN, ref Lang_Output);
						FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
						FunctionTable.CopyString(Register_Message_EN, ref Register_Result);
						FunctionTable.CopyString(Error_Code_Router_EN, ref Error_Code_Router);
						FunctionTable.CopyString(Error_Code_Cloud_EN, ref Error_Code_Cloud);
						break;
					}
				case 1:
					{
						FunctionTable.CopyString(Lang_CH, ref Lang_Output);
						FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
						FunctionTable.CopyString(Register_Message_CH, ref Register_Result);
						FunctionTable.CopyString(Error_Code_Router_CH, ref Error_Code_Router);
						FunctionTable.CopyString(Error_Code_Cloud_CH, ref Error_Code_Cloud);
						break;
					}
				case 2:
					{
						FunctionTable.CopyString(Lang_DE, ref Lang_Output);
						FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
						FunctionTable.CopyString(Register_Message_DE, ref Register_Result);
						FunctionTable.CopyString(Error_Code_Router_DE, ref Error_Code_Router);
						FunctionTable.CopyString(Error_Code_Cloud_DE, ref Error_Code_Cloud);
						// The image names follow a scan_ or connect_ prefix plus a language
						// suffix. French and Japanese use the same pattern.
						scanbtn.Source = "scan_de.png";
						connectbtn.Source = "connect_de.png";
						connectpw.Placeholder = "Passwort";
						break;
					}
				case 3:
					{
						FunctionTable.CopyString(Lang_FR, ref Lang_Output);
						FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
						FunctionTable.CopyString(Register_Message_FR, ref Register_Result);
						FunctionTable.CopyString(Error_Code_Router_FR, ref Error_Code_Router);
						FunctionTable.CopyString(Error_Code_Cloud_FR, ref Error_Code_Cloud);
						scanbtn.Source = "scan_fr.png";
						connectbtn.Source = "connect_fr.png";
						connectpw.Placeholder = "Mot de passe";
						break;
					}
				case 4:
					{
						FunctionTable.CopyString(Lang_JP, ref Lang_Output);
						FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
						FunctionTable.CopyString(Register_Message_JP, ref Register_Result);
						FunctionTable.CopyString(Error_Code_Router_JP, ref Error_Code_Router);
						FunctionTable.CopyString(Error_Code_Cloud_JP, ref Error_Code_Cloud);
						scanbtn.Source = "scan_jp.png";
						connectbtn.Source = "connect_jp.png";
						connectpw.Placeholder = "パスワード";
						break;
					}
				default:
					{
						FunctionTable.CopyString(Lang_EN, ref Lang_Output);
						FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
						FunctionTable.CopyString(Register_Message_EN, ref Register_Result);
						FunctionTable.CopyString(Error_Code_Router_EN, ref Error_Code_Router);
						FunctionTable.CopyString(Error_Code_Cloud_EN, ref Error_Code_Cloud);
						break;
					}
			}
			// Must come after the switch, because it reads Lang_Output. If it ran earlier,
			// Lang_Output would still be unset and the indexing would throw.
			Change_Language();
		}
		/// <summary>
		/// Sets the heading label from entry 0 and the checkbox label from entry 3. On iOS it sets
		/// the tab icon, and on Android it sets the page Title to entry 0. On any other platform
		/// neither Icon nor Title is changed here.
		/// </summary>
		public void Change_Language()
		{
			wirelesstitle.Text = Lang_Output[0];
			ShowPW.Text = Lang_Output[3];
			if (Device.RuntimePlatform == "iOS")
            {
				// The switch has only a default branch, so every language gets the English router
				// icon on iOS.
				switch (Global.LanguageSet)
				{
					default:
						Icon = "Network_Scan_Router_EN.png";
						break;
				}
			}
			else if (Device.RuntimePlatform == "Android")
			{
				// On Android the title reuses the heading text, for example "INTERNETVERBINDUNG"
				// when German is selected.
				Title = Lang_Output[0];
			}

		}
		byte Check_Register_Status()
		{
			return 0;
		}
		/// <summary>
		/// Compares table lengths in a chain: EN with DE, DE with FR and FR with JP, first for the
		/// Lang_ tables and then for the DisplayAlert tables. It shows an alert when any pair
		/// differs. The CH tables are not part of the comparison. With the tables as written, all
		/// Lang_ tables have 14 entries and all alert tables have 13, so no alert appears.
		/// </summary>
		void Check_Language_Array()
		{
			try
			{
				if ((Lang_EN.Length != Lang_DE.Length) || (Lang_DE.Length != Lang_FR.Length) || (Lang_FR.Length != Lang_JP.Length) || (Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length) || (Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length) || (Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length))
				{
					DisplayAlert("", "Language loading complete", "OK");
				}
			}
			catch
			{
				// Any exception during the comparison shows the same message, but with an "OK!"
				// button.
				DisplayAlert("", "Language loading complete", "OK!");
			}
		}

		void TapStatus(object sender, EventArgs args)
		{
		}
		/// <summary>
		/// Runs on each change of the picker and moves keyboard focus to the password entry. The
		/// integer argument is not read.
		/// </summary>
		void ansPicker_CheckedChanged(object sender, int e)
        {
			connectpw.Focus();
		}
		/// <summary>
		/// Keeps the entry's masking in step with the checkbox. Checked shows the password as plain
		/// text, and unchecked masks it again.
		/// </summary>
		void ShowPWCheckBox_OnClicked(object sender, EventArgs e)
		{
			if (ShowPWCheckBox.IsChecked)
			{
				connectpw.IsPassword = false;
			}
			else
			{
				connectpw.IsPassword = true;
			}
		}
    }
}
