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
		string[] Error_Code_Router;
		string[] Error_Code_Cloud;
		string[] Lang_Output;
		string[] Lang_Display;
		string[] Register_Result;
		public string[] Error_Code_Router_EN = { "Cannot connect to the router", "This serial number is already registered." };
		public string[] Error_Code_Router_CH = { "Cannot connect to the router", "This serial number is already registered." };
		public string[] Error_Code_Router_DE = { "Verbindung mit dem Router nicht möglich.", "Diese Seriennummer ist bereits registriert." };
		public string[] Error_Code_Router_FR= { "Impossible de se connecter au routeur.", "Ce numéro de série est déjà enregistré." };
		public string[] Error_Code_Router_JP = { "Cannot connect to the router", "This serial number is already registered." };

		public string[] Error_Code_Cloud_EN = { "Format Error", "This serial number is already registered." };
		public string[] Error_Code_Cloud_CH = { "Format Error", "This serial number is already registered." };
		public string[] Error_Code_Cloud_DE = { "Formatfehler", "Diese Seriennummer ist bereits registriert." };
		public string[] Error_Code_Cloud_FR = { "Erreur de format", "Ce numéro de série est déjà enregistré." };
		public string[] Error_Code_Cloud_JP = { "Format Error", "This serial number is already registered." };

		//Block1
		public string[] Lang_EN = { "INTERNET CONNECTION", "Status of Registration:", "Status of ObroLix Cloud:", "Show password", "Connection to the Internet established. The ObroLix APP now checks the status of the registration.", "Changes saved.", "Verifying the registered result with ObroLix Cloud", "Wi-Fi searching is ongoing by DC1",
		"Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No", "DC1 is not able to connect to router. Please check the password and signal of the router.", "No internet access. Please check the internet ability of this ethernet cable",
		"Please restart the Wi-Fi in the following pop-up widget to continue the process."};
		public string[] Lang_CH = {"INTERNET CONNECTION", "Status of Registration:", "Status of ObroLix Cloud:", "Show password", "Connection to the Internet established. The ObroLix APP now checks the status of the registration.", "Changes saved.", "Verifying the registered result with ObroLix Cloud", "Wi-Fi searching is ongoing by DC1",
		"Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No", "DC1 is not able to connect to router. Please check the password and signal of the router.", "No internet access. Please check the internet ability of this ethernet cable",
		"Please restart the Wi-Fi in the following pop-up widget to continue the process."};
		public string[] Lang_DE = { "INTERNETVERBINDUNG", "Status der Registrierung:", "Status der ObroLix Cloud:", "Passwort anzeigen", "Internetverbindung aufgebaut. Die ObroLix APP prüft jetzt den Status der Registrierung.", "Änderungen wurden gespeichert.", "Verifizierung des registrierten Ergebnisses mit der ObroLix Cloud", "DC1 durchsucht Wi-Fi",
		"Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No", "DC1 is not able to connect to router. Please check the password and signal of the router.", "No internet access. Please check the internet ability of this ethernet cable",
		"Please restart the Wi-Fi in the following pop-up widget to continue the process."};
		public string[] Lang_FR = { "CONNEXION A INTERNET", "État de l'enregistrement :", "Ètat de fonctionnement de ObroLix Cloud :", "Affichez le mot de passe", "Connexion à Internet établie. L'APP ObroLix vérifie maintenant l'état de l'enregistrement.", "Modifications sauvegardées avec succès.", "Vérification du résultat enregistré avec ObroLix Cloud", "DC1 en cours d'exploration du Wi-Fi",
		"Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No", "DC1 is not able to connect to router. Please check the password and signal of the router.", "No internet access. Please check the internet ability of this ethernet cable",
		"Please restart the Wi-Fi in the following pop-up widget to continue the process."};
		public string[] Lang_JP = { "インターネットに接続します", "レジスタ状態", "クラウド状態", "パスワードを表示する", "インターネットへの接続成功、APPは登録ステータスを確認しています...", "設定が成功しました。", "Verifying the registered result with ObroLix Cloud", "Wi-Fi searching is ongoing by DC1",
		"Cloud register success.Do you want to go to cloud page?\n(To go to cloud page. The mobile phone need to connect to an wifi router or use 3G/4G)", "Yes", "No", "DC1 is not able to connect to router. Please check the password and signal of the router.", "No internet access. Please check the internet ability of this ethernet cable",
		"Please restart the Wi-Fi in the following pop-up widget to continue the process."};
		//Block1_DisplayAlert
		public string[] Lang_EN_DisplayAlert = {"Select router for internet connection", "ObroLix Cloud Registration",
 "Registration at ObroLix Cloud successful. Press 'OK' to open the ObroLix Cloud.", "Registration at ObroLix Cloud failed.", "Request timeout", "Please check your internet connection", "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please fill in the missing information for registration.", "Would you like to use the ObroLix Cloud?", "Scan failed",
			"Will the data collector use the same router to connect to the ObroLix Cloud?\nSSID:", "Yes", "No"};
		public string[] Lang_CH_DisplayAlert = {"Select router for internet connection", "ObroLix Cloud Registration",
 "Registration at ObroLix Cloud successful. Press 'OK' to open the ObroLix Cloud.", "Registration at ObroLix Cloud failed.", "Request timeout", "Please check your internet connection", "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "Please fill in the missing information for registration.", "Would you like to use the ObroLix Cloud?", "Scan failed",
			"Will the data collector use the same router to connect to the ObroLix Cloud?\nSSID:", "Yes", "No"};
		public string[] Lang_DE_DisplayAlert = {"Um den Registrierungsprozess auf ObroLix Cloud zu ermöglichen, wählen Sie Ihre bevorzugte Verbindungsart, mit der Sie die APP und Ihr Mobilgerät mit der ObroLix Cloud verbinden möchten.", "Registrierung bei der ObroLix Cloud",
 "Registrierung bei der ObroLix Cloud erfolgreich. Drücken Sie 'OK'  um die ObroLix Cloud zu öffnen.", "Registrierung bei der ObroLix Cloud fehlgeschlagen.", "Zeitüberschreitung der Anforderung", "Bitte überprüfen Sie die Internetverbindung.", "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter.", "Bitte füllen Sie die fehlenden Informationen für die Registrierung aus.", "Möchten Sie die ObroLix Cloud nutzen?", "Suche fehlgeschlagen",
			"Wird der Datenkollektor den gleichen Routher benutzen, um sich mit der ObroLix Cloud zu verbinden?\nSSID:", "Ja", "Nein"};
		public string[] Lang_FR_DisplayAlert = {"Pour permettre le test de complétude du processus d'enregistrement à ObroLix Cloud, sélectionnez le type de connexion qui permettra la connexion de l'appareil mobile (et donc de l'application) à ObroLix Cloud.", "Enregistrement sur ObroLix Cloud",
 "Enregistrement auprès de ObroLix Cloud réussi. Appuyez sur 'OK' pour accéder à ObroLix Cloud.", "Échec d'enregistrement sur  ObroLix Cloud.", "Fin du délai d'attente pour l'obtention d'une réponse", "Veuillez vérifier votre connexion à Internet.", "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.", "Les informations pour l'enregistrement sont incomplètes. Complètez les informations manquantes er relancez l'opération.", "Souhaitez-vous utiliser le ObroLix Cloud ?", "Abandon de la recherche",
			"Le collecteur de données utilisera-t-il le même routeur pour se connecter au nuage ObroLix ? \nSSID:", "Oui", "Non"};
		public string[] Lang_JP_DisplayAlert = {"To allow the registration process on the ObroLix Cloud, select your preferred connection type to connect the APP and your Mobile device to te ObroLix Cloud.", "クラウドへ登録",
 "クラウドへ登録成功しました!\u3000OKを押してクラウドページに移動します", "クラウドへの登録が失敗しました。", "リクエストタイムアウト", "タイムアウト。インターネット接続を確認してください。", "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", "データコレクターの情報が未完全ので、登録作業を完成してください。", "Delta solar cloudを使用しますか", "検索失敗",
			"Will the data collector use the same router to connect to the ObroLix Cloud?\nSSID:", "Yes", "No"};
		//Register_Result
		public string[] Register_Message_EN = { "Register successful", "Post data format error", "Email format error", "Password length error", "Serial Number format error", "MAC format error", "Plant name is too long or contains illegal", "Reserved",
		"Capacity format error", "tariff format error", "Inverter ID format error", "Reserved", "GPS info format error", "Plant type format error", "Inv num format error", "Serial Number and/or MAC address are already registered.", "Already registered",
		"Error in e-mail address and/or password", "Reserved", "Reserved", "Error in choice of currency", "Inverter Serial Number format error", "Error in the number of sensors", "Inconsistency in the number of sensors.", "Timezone format error", "Reserved", "Reserved", "Reseved", "Reserved", "Reserved",
		"No information is available for this data collector."};
		public string[] Register_Message_CH = { "Register successful", "Post data format error", "Email format error", "Password length error", "Serial Number format error", "MAC format error", "Plant name is too long or contains illegal", "Reserved",
		"Capacity format error", "tariff format error", "Inverter ID format error", "Reserved", "GPS info format error", "Plant type format error", "Inv num format error", "Serial Number and/or MAC address are already registered.", "Already registered",
		"Error in e-mail address and/or password", "Reserved", "Reserved", "Error in choice of currency", "Inverter Serial Number format error", "Error in the number of sensors", "Inconsistency in the number of sensors.", "Timezone format error", "Reserved", "Reserved", "Reseved", "Reserved", "Reserved",
		"No information is available for this data collector."};
		public string[] Register_Message_DE = {"Registrierung erfolgreich", "Formatfehler bei gesendeten Daten", "Formatfehler bei E-Mail", "Fehler bei Passwort-Länge", "Formatfehler bei Seriennummer", "Formatfehler bei MAC-Adresse", "Anlagenname ist zu lang oder enthält unzulässige Zeichen", "Reserviert",
		"Formatfehler bei Anlagenkapazität", "Formatfehler bei Tarif", "Formatfehler bei Wechselrichter-ID", "Reserviert", "Formatfehler bei GPS-Informationen", "Formatfehler bei Anlagentyp", "Formatfehler bei Anzahl der Wechselrichter", "Seriennummer und/oder MAC-Adresse sind schon registriert.", "Schon registriert",
		"Fehler bei E-Mail-Adresse und/oder Passwort", "Reserviert", "Reserviert", "Fehler bei der Wahl der Währung", "Formatfehler bei Seriennummer des Wechselrichters", "Fehler bei der Anzahl der Sensoren", "Inkonsistenz in der Anzahl der Sensoren", "Formatfehler bei Zeitzone", "Reserviert", "Reserviert", "Reserviert", "Reserviert", "Reserviert",
		"Für diesen Datenkollektor liegen keine Informationen vor."};
		public string[] Register_Message_FR = {"Inscription réussie", "Erreur de format dans les données Eransmises", "Erreur de format dans l'adresse E-Mail", "Longueur du mot de passe incorrecte", "Erreur de format du numéro de série", "Erreur de format pour l'adresse MAC", "Le nom de la plante est trop long ou contient des caractères illégaux", "Réservé",
		"Erreur de format sur la taille du système", "Erreur de format du tarif", "Erreur de format sur l'ID de l'onduleur", "Réservé", "Erreur de format au niveau des informations GPS", "Erreur de format pour le type de système", "Erreur de format sur le numéro d'onduleurs", "Le numéro de série et/ou l'adresse MAC sont déjà utilisés.", "Déjà enregistré",
		"Erreur dans l'adresse électronique et/ou le mot de passe", "Réservé", "Réservé", "Erreur de choix de la monnaie", "Erreur de format sur numéro de série de l'onduleur", "Erreur sur le nombre de capteurs", "Incohérence sur le nombre de capteurs", "Erreur de format de fuseau horaire", "Réservé", "Réservé", "Réservé", "Réservé", "Réservé",
		"Aucune information n'est disponible pour ce collecteur de données."};
		public string[] Register_Message_JP = { "Register successful", "Post data format error", "Email format error", "Password length error", "Serial Number format error", "MAC format error", "Plant name is too long or contains illegal", "Reserved",
		"Capacity format error", "tariff format error", "Inverter ID format error", "Reserved", "GPS info format error", "Plant type format error", "Inv num format error", "Serial Number and/or MAC address are already registered.", "Already registered",
		"Error in e-mail address and/or password", "Reserved", "Reserved", "Error in choice of currency", "Inverter Serial Number format error", "Error in the number of sensors", "Inconsistency in the number of sensors.", "Timezone format error", "Reserved", "Reserved", "Reseved", "Reserved", "Reserved",
		"No information is available for this data collector."        };
		string URL = @Global.DC1_IP + @"/";
		private List<string> WiFi_Router_List = new List<string>();
		RES_Info no_res = new RES_Info();
		bool Is_OnAppearing;
		RES_list_str no_res_str = new RES_list_str();
		RES_list_str_2 no_res_str_2 = new RES_list_str_2();
		Cloud_Register_Status Cloud_Register_Status_No_resp = new Cloud_Register_Status { Action = 0, Cloud_Status = 0 };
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
		public DC1_Network_ScanPage ()
		{
			InitializeComponent ();
			Global.nowpage = 4;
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
			Change_Language();
		}
		public void Change_Language()
		{
			wirelesstitle.Text = Lang_Output[0];
			ShowPW.Text = Lang_Output[3];
			if (Device.RuntimePlatform == "iOS")
            {
				switch (Global.LanguageSet)
				{
					default:
						Icon = "Network_Scan_Router_EN.png";
						break;
				}
			}
			else if (Device.RuntimePlatform == "Android")
			{
				Title = Lang_Output[0];
			}

		}
		byte Check_Register_Status()
		{
			return 0;
		}
		public async Task<register_req> PostRequest_GetRegInfo()
		{
			register_req res = new register_req();

			String URL = @Global.DC1_Cloud_IP + @"1/" + "Get/DC1_Register";
			int response = -1;
			using (HttpClient httpClient = new HttpClient())
			{
				try
				{
					using (HttpResponseMessage httpResponse = await httpClient.GetAsync(URL))
					{
						response = (int)httpResponse.StatusCode;
						response.ToString();
						String result = await httpResponse.Content.ReadAsStringAsync();
						res = JsonConvert.DeserializeObject<register_req>(result);

					}
					return res;
				}
				catch
				{
					return res;
				}

			}
		}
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
				DisplayAlert("", "Language loading complete", "OK!");
			}
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing();
			try
			{
				
				//Screen Width
				if (Device.RuntimePlatform == "iOS")
				{
					//iphone5
					ScreenWidth = Convert.ToInt32(Application.Current.Resources["ScreenWidth"]);
					if (ScreenWidth < 649)
					{
						Icon = "Network_Scan_Router_EN_5.png";
					}
				}
				//Ask Cloud First
				if (Global.Cloud_Status != 3 && Global.Ask_Start_Register == false)
				{
					Global.Ask_Start_Register = true;
					bool Accept_Register = await Auto_Start_Register();
					if (Accept_Register == true)
					{
						Get_Info();
					}
				}
				else
				{
					Get_Info();
				}
			}
			catch
			{

			}
		}
		async Task<bool> Auto_Fill_SSID()
		{
			try
			{
				loading.IsRunning = true;
				loading.IsVisible = true;
				loading_text.IsVisible = true;
				list_str = await PostRequest_Scan(URL, "scan_request");
				loading.IsRunning = false;
				loading.IsVisible = false;
				loading_text.IsVisible = false;
				for (int i = 0; i < list_str.router_count; i++)
				{
					WiFi_Router_List.Add(list_str.ssid[i]);
				}
				//Index out of arange
				if (list_str.ERR != -1)
				{
					if (list_str.ssid[list_str.ERR] == "")
						list_str.ERR = -1;
				}
				bool Error_Router_List = (list_str.ERR != -1) && (list_str.ssid[list_str.ERR] != "" && (list_str.ssid[list_str.ERR] != null) && (list_str.ssid[list_str.ERR] != "null"));
				if (Error_Router_List)
				{
					await DisplayAlert("Register process", @Error_Code_Router[list_str.ERR], "OK");
					ansPicker.ItemsSource = null;
				}
				else
				{
					ansPicker.ItemsSource = WiFi_Router_List;
					ansPicker.SelectedItem = list_str.ssid[0];

					ansPicker.NumColumns = 1;
				}
				return Error_Router_List;
			}
			catch
			{
				return false;
			}
		}
		void TapScan(object sender, EventArgs args)
		{
			Activate_Tapped_Scan();
		}
		async void Activate_Tapped_Scan()
		{
			if (Is_Tapped_Scan == false)
			{
				Is_Tapped_Scan = true;
				loading.IsRunning = true;
				loading.IsVisible = true;
				loading_text.IsVisible = true;
				no_res_str = await PostRequest_Scan(URL, "scan_request");
				loading.IsRunning = false;
				loading.IsVisible = false;
				loading_text.IsVisible = false;
				if (no_res_str != null)
				{
					for (int i = 0; i < no_res_str.router_count; i++)
					{
						WiFi_Router_List.Add(no_res_str.ssid[i]);
					}
					ansPicker.ItemsSource = WiFi_Router_List;
					ansPicker.SelectedItem = null;
					ansPicker.NumColumns = 1;
				}
				else
				{
					loading.IsRunning = true;
					loading.IsVisible = true;
					loading_text.IsVisible = true;
					test_internet();
				}
				Is_Tapped_Scan = false;
			}
		}
		public async Task<int> test_internet()
		{
			try
			{
				int Condition = 1;
				while (no_res_str == null)
				{
					if (Condition == 1)
						await DisplayAlert("Select router for internet connection", "Error :Cannot find any WiFi routers.", "OK");
					else if (Condition == 2)
						await DisplayAlert("Select router for internet connection", "This serial number is already registered.", "OK");
					else
						await DisplayAlert("Select router for internet connection", "DC1 Error.Cannot scan.", "OK");
					if (no_res_str == null)
					{
						try
						{
							loading.IsRunning = true;
							loading.IsVisible = true;
							loading_text.IsVisible = true;
							no_res_str = await PostRequest_Scan(URL, "scan_request");
						}
						catch
						{
							DisplayAlert("Request timeout", "Please check your internet connection", "OK");
							try
							{
								no_res_str = (list_str);
							}
							catch
							{
								try
								{
									no_res_str_2 = (list_str_2);
								}
								catch { }
							}
							if (no_res_str == null)
							{
								Condition = 3;
							}
						}
					}
				}
			}
			catch
			{
				Activate_Tapped_Scan();
			}
			finally
			{
				loading.IsRunning = false;
				loading.IsVisible = false;
				loading_text.IsVisible = false;
			}
			WiFi_Router_List.Clear();
			for (int i = 0; i < no_res_str.router_count; i++)
			{
				WiFi_Router_List.Add(no_res_str.ssid[i]);
			}
			ansPicker.ItemsSource = null;
			ansPicker.ItemsSource = WiFi_Router_List;
			ansPicker.SelectedItem = null;
			ansPicker.NumColumns = 1;
			return 1;
		}
		void Update_DC1_Register_Status(int action)
		{
			try
			{
				Cloud_Register_Status Temp;
				String URL, content, result, sn;
				URL = @"https://solar-portal.example/main_page/php/DC1_Check_Register_Status_action.php";
				content = "sn=" + DC1_Conn.sn;
				result = "ok";
				sn = DC1_Conn.sn;
				try
				{
					using (HttpClient httpClient = new HttpClient(new NativeMessageHandler()))
					{
						httpClient.MaxResponseContentBufferSize = 10000000;
						httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(DateTime.UtcNow.ToString());
						using (var request = new HttpRequestMessage(HttpMethod.Post, URL))
						{
							String Content_Str = JsonConvert.SerializeObject(new Cloud_Register_Status { Action = action });
							HttpContent content_ = new StringContent(Content_Str, System.Text.Encoding.UTF8, "text/html");
							request.Content = content_;
							var response = httpClient.PostAsync(URL, request.Content).ConfigureAwait(false);
							HttpContent http = response.GetAwaiter().GetResult().Content;
							result = http.ReadAsStringAsync().GetAwaiter().GetResult();
							try
							{
								Temp = JsonConvert.DeserializeObject<Cloud_Register_Status>(result);
							}
							catch
							{
							}
						}

					}
				}
				catch
				{
					Cloud_Register_Status Temp_Action = Cloud_Register_Status_No_resp;
					Temp_Action.Action = action;
					DC1_Conn.Status = Temp_Action;
				}
			}
			catch
			{
				Cloud_Register_Status Temp_Action = Cloud_Register_Status_No_resp;
				Temp_Action.Action = action;
				DC1_Conn.Status = Temp_Action;
			}
		}
		async Task<bool> Auto_Start_Register()
		{
			try
			{
				no_CheckCloudInfo_RES = await PostRequest_CheckCloudInfo();
				if (no_CheckCloudInfo_RES.Auto_Register == 1)
				{
					String Table_Id = "";
					DC1_Email = no_CheckCloudInfo_RES.Email;
					DC1_Password = no_CheckCloudInfo_RES.Password;
					DC1_PlantName = no_CheckCloudInfo_RES.PlantName;
					bool answer = await DisplayAlert(Lang_Display[8], "", Lang_Display[11], Lang_Display[12]);
					if (answer == true)
					{
						loading2.IsVisible = true;
						loading2.IsRunning = true;
						loading2_text.IsVisible = true;
						Update_DC1_Register_Status(1);
						await Task.Delay(Global.Register_Delay_Time);
						Cloud_Status sensor_res = await FunctionTable.StatusPostRequest();
						String result = await Reg_SuccessTest_PostRequest(Table_Id, DC1_Email, DC1_Password, DC1_PlantName, no_CheckCloudInfo_RES.sn);
						Update_DC1_Register_Status(0);
					}
					else
					{
						await Task.Delay(Global.Register_Delay_Time);
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}
		async void TapConnect(object sender, EventArgs args)
		{
			try
			{
				bool ok;
				if (FunctionTable.All_Email.Count == 0)
				{
					FunctionTable.Cloud_Login_Data login = await FunctionTable.PostRequest_GetUserEmail();
					FunctionTable.CreateEmail_Table(login.email.Length);
					FunctionTable.All_Email = login;
				}
				if ((ansPicker.SelectedItem == null) | (connectpw.Text == null) | ((sn.Length != 12) | (FunctionTable.All_Email.email.Contains(DC1_Email.Trim().ToLower()) == false)))
				{
					Is_Use_Cloud = false;
					if ((ansPicker.SelectedItem == null) | (connectpw.Text == null))
					{
						await DisplayAlert(Lang_Display[7], "", "OK");
						ok = false;
					}
					else
						ok = true;
				}
				else
				{
					Is_Use_Cloud = true;
					bool answer = await DisplayAlert(Lang_Display[8], "", Lang_Display[11], Lang_Display[12]);
					ok = answer;
					if (answer == false)
					{
						Is_Use_Cloud = false;
					}
				}
				if (ok == true)
				{
					loading2.IsVisible = true;
					loading2.IsRunning = true;
					loading2_text.IsVisible = true;
					int Internet_Result = await test_inverter();
					RES_Info res = await PostRequest_Connect(URL, (string)ansPicker.SelectedItem, connectpw.Text);
					var ans = false;
					if (res == null)
					{
						for (int circle = 0; circle < 10; circle++)
						{
							await Task.Delay(3000);
							res = await PostRequest_Connect(URL, (string)ansPicker.SelectedItem, connectpw.Text);
							if (res == null)
								break;
							else if (res.Mode == 2)
								break;
						}
					}
					try
					{
						ans = await DisplayAlert(Lang_Display[0], "", "OK", "Cancel");
					}
					catch
					{
						loading2.IsRunning = false;
						loading2.IsVisible = false;
						loading2_text.IsVisible = false;
						ans = await DisplayAlert(Lang_Display[9], Lang_Display[10] + (string)ansPicker.SelectedItem + "?", Lang_Display[11], Lang_Display[12]);
						if (ans == true)
							TapConnect(sender, args);
					}
					loading2.IsVisible = false;
					loading2.IsRunning = false;
					loading2_text.IsVisible = false;
					if (ans == true)
					{
						String result;
						int ERR_IDX = res.ERR;
						result = Error_Code_Router[ERR_IDX];
						if (Is_Use_Cloud == false)
						{
							result = "WI-FI Setting Success.";
						}
						//CheckCloud
						else
						{
							loading2.IsVisible = true;
							loading2.IsRunning = true;
							loading2_text.IsVisible = true;
							String Table_Id = "";
							Update_DC1_Register_Status(1);
							await Task.Delay(Global.Register_Delay_Time);
							Cloud_Status sensor_res = await FunctionTable.StatusPostRequest();
							result = await Reg_SuccessTest_PostRequest(Table_Id, DC1_Email, DC1_Password, DC1_PlantName, sn);
							Update_DC1_Register_Status(0);
						}
						Is_Use_Cloud = false;
						await DisplayAlert(Lang_Display[1], result, "OK");
					}
				}
				loading2.IsRunning = false;
				loading2.IsVisible = false;
				loading2_text.IsVisible = false;
			}
			catch
			{
				TapConnect(sender, args);
			}
		}
		public async Task<int> test_inverter()
		{
			try
			{
				Is_Running_Register = true;
				int Condition = 1;
				while ((no_res_str == null) | (no_res.Mode != 0))
				{
					//Restart
					if (no_res.Mode == 2)
						Condition = 4;
					//Searching
					else if (no_res.Mode == 3)
						Condition = 5;
					switch (Condition)
					{
						case 1:
							await DisplayAlert(Lang_Display[0], "Error :Cannot find any WiFi routers.", "OK");
							break;
						case 2:
							await DisplayAlert(Lang_Display[0], "Router Signal is Weak", "OK");
							break;
						case 3:
							await DisplayAlert("Request timeout", "Please check your internet connection", "OK");
							break;
						case 4:
							await DisplayAlert(Lang_Output[2], Lang_Output[10], "OK");
							break;
						case 5:
							await DisplayAlert(Lang_Output[8], Lang_Output[9], "OK");
							break;
					}
					if (no_res.Mode == 1)
					{
						bool answer3 = await DisplayAlert(Lang_Display[0], Error_Code_Router[no_res.ERR], Lang_Display[11], Lang_Display[12]);
						if (answer3 == false)
						{
							return 3;
						}
						else if (answer3 == true)
						{
							break;
						}
						else
						{
							break;
						}
					}
					if (no_res.Mode == 0)
						return 0;

					if ((no_res_str == null) | (no_res.Mode != 0))
					{
						await DisplayAlert(Lang_Display[0], "Default connection failed. Please check the connection with router.", "OK");
						await Task.Delay(2000);
						no_res = await PostRequest_Connect(URL, (string)ansPicker.SelectedItem, connectpw.Text);
					}
				}
				return 0;
			}
			catch
			{
				return -1;
			}
			finally
			{
				loading.IsRunning = false;
				loading.IsVisible = false;
				loading_text.IsVisible = false;
				Is_Running_Register = false;
			}
		}
		async Task<String> Reg_SuccessTest_PostRequest(String URL, String email, String password, String pltnm, String sn)
		{
			var result = "Register successful.";
			String URL2 = @Global.DC1_Cloud_IP + @"1/" + "Find/columns";
			String content = "email=" + email + "&sn=" + sn;
			String result2 = "nodata";
			int response = -1;
			using (var httpClient = new HttpClient())
			{
				try
				{
					using (var request = new HttpRequestMessage(new HttpMethod("POST"), URL2))
					{
						request.Content = new StringContent(content);
						request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");

						using (HttpResponseMessage httpResponse = await httpClient.SendAsync(request))
						{
							response = (int)httpResponse.StatusCode;
							response.ToString();
							result2 = await httpResponse.Content.ReadAsStringAsync();
							Cloud_Status[] sensor_sel = JsonConvert.DeserializeObject<Cloud_Status[]>(result2);
							try
							{
								if (sensor_sel[1].svr == "cloud.solar-portal.example")
								{
									result = "Register successful.";
								}
								else
								{
									result = "false";
								}
							}
							catch
							{
								var URL4 = @Global.BIN_getPHP;
								String COUNT_RETURN = "0";
								try
								{
									using (var httpClient4 = new HttpClient(new NativeMessageHandler()))
									{
										using (HttpResponseMessage httpResponse4 = await httpClient4.GetAsync(URL4 + "?dc1sn=" + sn))
										{
											COUNT_RETURN = await httpResponse4.Content.ReadAsStringAsync();
											BIN_Status response2 = JsonConvert.DeserializeObject<BIN_Status>(COUNT_RETURN);
											Global.Has_BIN_Result_1 = (response2.bin_result == "1");
										}
									}
								}
								catch { }

								result = "Cannot connect to ObroLix Cloud";
								if ((Global.BIN_PHP_Search_Num < 5) && (String.IsNullOrEmpty(COUNT_RETURN) == false) && (COUNT_RETURN != "0"))
								{
									for (int j = 0; j < 10; j++)
									{
										try
										{
											Cloud_Status sensor_res2 = await FunctionTable.Delayed_StatusPostRequest();
										}
										catch
										{
											result = "false";
											break;
										}
									}
								}
							}

						}
					}
				}
				catch
				{
					return result;
				}
			}
			return result;
		}
		async Task<String> Reg_FailStatus_PostRequest(String URL, String sn)
		{
			String Condition = "";
			var action = Cloud_Register_Status_No_resp.Action;
			var result = Cloud_Register_Status_No_resp.Cloud_Status.ToString();
			String response = "-1";
			try
			{
				using (HttpClient httpClient = new HttpClient(new NativeMessageHandler()))
				{
					using (HttpResponseMessage httpResponse = await httpClient.GetAsync(@URL))
					{
						response = ((int)httpResponse.StatusCode).ToString();
						String resl = await httpResponse.Content.ReadAsStringAsync();
						Cloud_Register_Status Temp = JsonConvert.DeserializeObject<Cloud_Register_Status>(resl);
						Condition = Temp.Conditions;
						action = Temp.Action;
						result = Temp.Cloud_Status.ToString();
						if (action != Cloud_Register_Status_No_resp.Action)
						{
							DC1_Conn.Status = Temp;
						}
						else
						{
							Condition = "";
						}
					}
				}
				return Condition;
			}
			catch
			{
				return Condition;
			}
		}
		void TapStatus(object sender, EventArgs args)
		{
		}
		void ansPicker_CheckedChanged(object sender, EventArgs e)
        {
			connectpw.Focus();
		}
		void ShowPWCheckBox_OnClicked(object sender, int e)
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

        #region Scan
        async Task<RES_list_str> PostRequest_Scan(String URL, String request)
        {
			RES_list_str RR = new RES_list_str();
			RES_list_str_2 RP = new RES_list_str_2();
            String content = "";
            String CS = request;
            content += CS;
            try
            {
                using (HttpClient httpClient = new HttpClient(new NativeMessageHandler()))
                using (var request2 = new HttpRequestMessage(new HttpMethod("POST"), URL))
                {
                    request2.Content = new StringContent(content);

                    request2.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");

                    var response2 = await httpClient.SendAsync(request2);

                    if (list_str != null)
                    {
                        return list_str;
                    }
                    else
                    {
                        String result = "";
                        try
                        {
                            HttpContent httpContent = response2.Content;
                            result = await httpContent.ReadAsStringAsync();
                            try
                            {
                                RR = JsonConvert.DeserializeObject<RES_list_str>(result);
                            }
                            catch
                            {
                                DC1_Errors Error_message = JsonConvert.DeserializeObject<DC1_Errors>(result);
                                await DisplayAlert("Request can not be finished.", Error_message.ERR.ToString(), "Send");
                                list_str.ssid[list_str.router_count - 1] = "";
                                throw;
                            }
                        }
                        catch
                        {
                            DC1_Errors Error_message = JsonConvert.DeserializeObject<DC1_Errors>(result);
                            await DisplayAlert("Request can not be finished.", Error_message.ERR.ToString(), "Send");
                        }
                    }


                }
            }
            catch
            {
                return RR;
            }
            return RR;
        }
        async Task<RES_Info> PostRequest_Connect(String URL, string connect_to, string pw)
		{
			RES_Info res = new RES_Info();
			String content = "";
			String CS = "_conn_set_=1\r\n|";
			CS += "apnam=" + connect_to;
			CS += "\r\n\r\n";
			CS += "_conn_set_=2\r\n|";
			CS += "appwd=" + pw;
			CS += "\r\n\r\n";
			CS += "_conn_set_=3\r\n|";
			CS += "apply=1";
			CS += "\r\n\r\n";
			content += CS;
			int response = -1;
			try
			{
				using (HttpClient httpClient = new HttpClient(new NativeMessageHandler()))
				using (var request = new HttpRequestMessage(new HttpMethod("POST"), URL))
				{
					request.Content = new StringContent(content);

					request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
					var response2 = await httpClient.SendAsync(request);
					HttpContent httpContent = response2.Content;
					String result;
					response = (int)(response2.StatusCode);
					try
					{
						result = await httpContent.ReadAsStringAsync();
						try
						{
							res = JsonConvert.DeserializeObject<RES_Info>(result);
						}
						catch
						{
							try
							{
								DC1_Errors Error_message = JsonConvert.DeserializeObject<DC1_Errors>(result);
							}
							catch
							{

							}
							return null;
						}
						res.print();
					}
					catch
					{
						result = await httpContent.ReadAsStringAsync();
						if ((result.Contains("{") == true) & (response != 200))
						{
							res = JsonConvert.DeserializeObject<RES_Info>(result);
							res.print();
						}
						else if (response != 200)
						{
							return null;
						}
						else
						{
							res = (DC1_conn.APP.GetRESInfo());
							res.print();
						}
					}
				}
				return res;
			}
			catch
			{
				return res;
			}
		}
        #endregion Scan
    }
}
