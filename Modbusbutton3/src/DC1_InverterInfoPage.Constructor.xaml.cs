/*
 * Sets up the inverter information page. It holds matching label, alert and inverter-state tables
 * for five language settings. The constructor copies the set chosen by Global.LanguageSet into the
 * page's output arrays and then calls Change_Language. The page also reads one connection byte
 * over Modbus and stops listening for the main page's refresh messages when it leaves the screen.
 * It warns the user if the home control is tapped during an update, and it keeps the hardware back
 * button from leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Modbusbutton3
{
	public partial class DC1_InverterInfoPage : ContentPage
	{
		List<int> connectornot = new List<int>();


		/// <summary>
		/// Labels are picked by position. The constructor takes one language's table whole, so
		/// every language table must keep the same order and length, with each index naming the
		/// same field in each language.
		/// </summary>
		public string[] Lang_EN = { "Information", "Data Collector Info", "Data Collector FW Version:", "Serial Number:", "Connection Interface:",  "Energy Today:","All Energy Total:", "All Energy Today:", "All Total Power:", "All Total VA:",    "Inverter Info", "Inverter ID:",    "General Info", "Model Name:", "Serial Number:", "Inverter status:", "Energy Today:" ,"Total Energy:" ,    "Input", "Voltage:", "Current: ", "Power:", "Output", "Voltage:", "Current:", "Power:", "Operation Data", "Maximum DC Voltage:",    "Maximum AC Voltage:",   "Min/Maximum Temperature:", "String current", "MPPT1:", "MPPT2:", "MPPT3:", "MPPT4:", "MPPT5:", "MPPT6:", "De-rating Log", "AC Overvoltage:", "AC Undervoltage:", "DC Overvoltage:", "Overtemperature:","FW version",   "COMM:", "DSP:", "RED:", "ARC/DSP2:", "CS:","Warning: ","Maximum Power:"};
        /// <summary>
        /// Chosen for language setting 1. Its entries repeat the English text of Lang_EN.
        /// </summary>
        public string[] Lang_CH = { "Information", "Data Collector Info", "Data Collector FW Version:", "Serial Number:", "Connection Interface:",  "Energy Today:","All Energy Total:", "All Energy Today:", "All Total Power:", "All Total VA:",    "Inverter Info", "Inverter ID:",    "General Info", "Model Name:", "Serial Number:", "Inverter status:","Energy Today:" ,"Total Energy:" ,    "Input", "Voltage:", "Current: ", "Power:", "Output", "Voltage:", "Current:", "Power:", "Operation Data", "Maximum DC Voltage:",    "Maximum AC Voltage:",  "Min/Maximum Temperature:", "String current", "MPPT1:", "MPPT2:", "MPPT3:", "MPPT4:", "MPPT5:", "MPPT6:", "De-rating Log", "AC Overvoltage:", "AC Undervoltage:", "DC Overvoltage:", "Overtemperature:","FW version",   "COMM:", "DSP:", "RED:", "ARC/DSP2:", "CS:","Warning: ","Maximum Power:"};
        public string[] Lang_DE = { "Informationen", "Informationen zum Datenkollektor", "Datenkollektor FW-Version:", "Seriennummer:", "Verbindungsschnittstelle:",  "Energie Heute:","Energie Gesamt:", "Energie Heute:", "Gesamtleistung:", "Gesamt VA:",    "Wechselrichter-Info", "Wechselrichter-ID:",    "Allgemeine Informationen", "Modellbezeichnung:", "Seriennummer:", "Status Wechselrichter:", "Energie Heute:" ,"Gesamtenergie:" ,    "Input", "Spannung:", "Strom: ", "Leistung:", "Output", "Spannung:", "Strom:", "Leistung:", "Betriebsdaten", "Maximale Gleichspannung:",  "Maximale Wechselspannung:",  "Min./Max. Temperatur:", "Strangstrom", "MPPT1:", "MPPT2:", "MPPT3:", "MPPT4:", "MPPT5:", "MPPT6:", "Protokoll der Abwertung", "AC-Überspannung:", "AC-Unterspannung:", "DC-Überspannung:", "Übertemperatur:","FW-Version",     "COMM:", "DSP:", "ROT:", "ARK/DSP2", "CS:","Warnung: ","Maximale Leistung:"};
        public string[] Lang_FR = { "Informations", "À propos du collecteur de données", "Version du logiciel:", "Numéro de série:", "Interface de connexion:",  "Production du jour:","Énergie produite globale:", "Énergie produite globale du jour:", "Puissance Active globale:", "Puissance Apparante globale:",    "À propos de l'onduleur", "ID de l'onduleur:",    "Informations générales", "Nom du modèle:", "Numéro de série:", "État de l'onduleur:", "Énergie produite du jour:" ,"Énergie totale produite:" ,    "Entrées (DC)", "Tension:", "Courant: ", "Puissance:", "Sortie (AC)", "Tension:", "Courant: ", "Puissance:", "Informations courantes", "Tension DC maximale:",  "Tension AC maximale:",  "Température Min/Maximum:", "Courant de chaîne", "MPPT1:", "MPPT2:", "MPPT3:", "MPPT4:", "MPPT5:", "MPPT6:", "Historique des déclassements", "Surtension AC:", "Sous-tension AC:", "Surtension DC:", "Surchauffe:","Composants logiciel", "COMM:", "DSP:", "RED:", "ARC/DSP2:", "CS:","Avertissements: ","Puissance maximale:"};
        public string[] Lang_JP = { "情報", "D1J 情報", "D1J FWバージョン:", "シリアル番号:", "状態:",  "今日の発電量:","積算発電量:", "今日の積算発電量:", "総電力:", "総皮相電力:",    "パワコン情報", "機器ID:",    "一般的な情報:", "モデル名:", "シリアル番号:", "状態:", "今日の発電量:" ,"積算発電量:" ,    "入力", "電圧:", "電流:", "電力:", "出力", "電圧:", "電流:", "電力:", "最高値", "最大直流電圧:",  "最大交流電圧:",  "最低/最高温度:", "電流", "MPPT1:", "MPPT2:", "MPPT3:", "MPPT4:", "MPPT5:", "MPPT6:", "出力抑制", "AC過電圧:", "AV不足電圧:", "DC過電圧:", "最大温度:","FWバージョン",    "COMM:", "DSP:", "RED:", "ARC/DSP2:", "CS:","警告: ","Maximum Power:"};

		/// <summary>
		/// Two alert texts per language. The first entry is English in every table; the second is
		/// translated, except in the EN and CH tables.
		/// </summary>
		public string[] Lang_EN_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please connect the data collector to an inverter first." };
		public string[] Lang_CH_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please connect the data collector to an inverter first." };
		public string[] Lang_DE_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Bitte verbinden Sie den Datenkollektor zuerst mit einem Wechselrichter." };
		public string[] Lang_FR_DisplayAlert = { "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Veuillez d'abord connecter le collecteur de données à un onduleur." };
		public string[] Lang_JP_DisplayAlert = { @"Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", @"このD1Jがパワコンと接続しておりません。接続画面に戻ってパワコンとの接続してください." };

		/// <summary>
		/// Eight inverter state names per language, in one shared order, so the same position names
		/// the same state in every table.
		/// </summary>
		public string[] Lang_EN_Inverterstate = { "STANDBY", "RECL_COUNTDOWN", "ON", "NO_DC", "ALARM", "Reserved", "STAND_ALONE", "UNKNOWN" };
		public string[] Lang_CH_Inverterstate = { "STANDBY", "RECL_COUNTDOWN", "ON", "NO_DC", "ALARM", "Reserved", "STAND_ALONE", "UNKNOWN" };
		public string[] Lang_DE_Inverterstate = { "STANDBY", "COUNTDOWN", "EIN", "KEIN DC", "ALARM", "Reserviert", "STANDALONE", "UNBEKANNT" };
		public string[] Lang_FR_Inverterstate = { "EN VEILLE", "Compte à rebours", "En marche", "Pas de DC", "ALARME", "Réservé", "STAND_ALONE", "INCONNUE" };
		public string[] Lang_JP_Inverterstate = { "待機", "カウントダウン", "起動", "無DC", "アラーム", "予約済み", "自立運転", "不明" };

        double Idc_fac = 1;
        double Iac_fac = 1;
        double power_fac = 1;

		grid_get_res grid_get_res_no_data = new grid_get_res();

		public DC1_InverterInfoPage()
		{
			InitializeComponent();
			Global.nowpage = 2;

			// Picks one table set by Global.LanguageSet: 0 English, 1 CH, 2 German, 3 French, 4
			// Japanese. Any other value, for example 7 or -1, falls to the default branch and uses
			// English. All three arrays in a branch come from the same language, so labels, alerts
			// and state names always match each other.
			switch (Global.LanguageSet)
			{
				case 0:
					FunctionTable.CopyString(Lang_EN, ref Lang_Output);
					FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
					FunctionTable.CopyString(Lang_EN_Inverterstate, ref Lang_Inverterstate);
					break;
				case 1:
					FunctionTable.CopyString(Lang_CH, ref Lang_Output);
					FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
					FunctionTable.CopyString(Lang_CH_Inverterstate, ref Lang_Inverterstate);
					break;
				case 2:
					FunctionTable.CopyString(Lang_DE, ref Lang_Output);
					FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
					FunctionTable.CopyString(Lang_DE_Inverterstate, ref Lang_Inverterstate);
					break;
				case 3:
					FunctionTable.CopyString(Lang_FR, ref Lang_Output);
					FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
					FunctionTable.CopyString(Lang_FR_Inverterstate, ref Lang_Inverterstate);
					break;
				case 4:
					FunctionTable.CopyString(Lang_JP, ref Lang_Output);
					FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
					FunctionTable.CopyString(Lang_JP_Inverterstate, ref Lang_Inverterstate);
					break;
				default:
					FunctionTable.CopyString(Lang_EN, ref Lang_Output);
					FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
					FunctionTable.CopyString(Lang_EN_Inverterstate, ref Lang_Inverterstate);
					break;
			}
            // Called only after the switch has filled Lang_Output, Lang_Display and
            // Lang_Inverterstate with the selected language.
            Change_Language();
		}


		/// <summary>
		/// Makes one exchange through a new Modbus instance and returns byte 10 of its received
		/// buffer. Any exception, whether from the exchange or from reading that buffer position,
		/// is caught and turned into 255. The caller therefore always gets a byte and never an
		/// exception.
		/// </summary>
		protected byte Get_Connection_Type()
		{
			try
			{
				Modbus Mod = new Modbus();
				Mod.RecieveAndCheckd(1, 3, 101, 1);
				return Mod.recievedata[10];
			}
			catch
			{
				return 255;
			}
		}
	   
		/// <summary>
		/// When the page leaves the screen, removes its subscription to "DC1_InverterInfo_Refresh"
		/// messages from DC1_MainPage, so those refreshes stop reaching it. All exceptions are
		/// swallowed. base.OnDisappearing sits after the unsubscribe inside the same try, so it
		/// runs only if the unsubscribe returns normally.
		/// </summary>
		protected override void OnDisappearing()
		{
			try
			{
				MessagingCenter.Unsubscribe<DC1_MainPage, string>(this, "DC1_InverterInfo_Refresh");
                base.OnDisappearing();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Compares the lengths of the EN, DE, FR and JP label tables and of their alert tables.
		/// The CH tables and the inverter-state tables are not checked. If any compared pair
		/// differs, the method shows an alert reading "Language loading complete" with an "OK"
		/// button. If the check itself throws, it shows the same text with "OK!". When all lengths
		/// match, nothing is shown.
		/// </summary>
		void Check_Language_Array()
		{
			try
			{
				if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length
					|| Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length
					|| Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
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
		/// Tap handler. While Global.updating is true, it shows an alert whose title, message and
		/// button text come from entries 3, 4 and 2 of lang.Lang_Display. Otherwise it does
		/// nothing. Every exception, such as an index outside that array, is swallowed, so a tap
		/// never throws.
		/// </summary>
		private void TapHomePage(object sender, EventArgs args)
		{
			try
			{
				if (Global.updating)
				{
					DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
				}
			}
			catch
			{
			}
		}



		/// <summary>
		/// Returning true tells Xamarin.Forms that the back press has been handled. The hardware
		/// back button therefore never pops this page, and leaving it depends on the page's own
		/// controls.
		/// </summary>
		protected override  bool OnBackButtonPressed()
		{
			return true;
		}

	}
}
