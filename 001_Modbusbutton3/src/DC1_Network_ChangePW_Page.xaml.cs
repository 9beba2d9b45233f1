using System;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Settings;
using System.Net.Http;


namespace Modbusbutton3
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DC1_Network_ChangePW_Page : ContentPage
	{
		int ScreenWidth;
		PW_Set_Info response = null;
		PW_Set_Result_Info inv_result = null;
		bool Inv_Password_Revise_Is_Done = false;
		string[] Lang_Output;
		string[] Lang_Display;
		string failed_ID = "";
		public string[] Lang_EN = new string[]{	"CHANGE Wi-Fi PASSWORD OF DATA COLLECTOR", 										//0	
													"Use same password as for ObroLix Cloud", 	//1
													"Use a different password",											//2						
													"New Password:",													//3
													"Confirm Password:",												//4
													"Your password must have:",											//5
													"8 to 16 characters", 												//6
													"CHANGE INVERTER Wi-Fi PASSWORD",									//7
													"ID",
													"Please wait for DC1 to modify wifi setting...", 					//9
													"Show Password"								//		
													};
		public string[] Lang_CH = new string[]{"CHANGE Wi-Fi PASSWORD OF DATA COLLECTOR", 										//0	
													"Use same password as for ObroLix Cloud", 	//1
													"Use a different password",											//2						
													"New Password:",													//3
													"Confirm Password:",												//4
													"Your password must have:",											//5
													"8 to 16 characters", 												//6
													"CHANGE INVERTER Wi-Fi PASSWORD",									//7
													"ID",
													"Please wait for DC1 to modify wifi setting...", 					//9
													"Show Password"								//		
													};
		public string[] Lang_DE = new string[]{"WLAN (Wi-Fi)-PASSWORT DES DATENKOLLEKTORS ÄNDERN", 					 						//0	
													"Gleiches Passwort wie für ObroLix Cloud verwenden",							//1
													"Anderes Passwort verwenden",														//2						
													"Neues Passwort:",																	//3
													"Passwort wiederholen:",															//4
													"Länge des Passworts:",																//5
													"8 bis 16 Zeichen", 																//6
													"WLAN (Wi-Fi)-PASSWORT DES WECHSELRICHTERS ÄNDERN",									//7
													"ID",
													"Bitte warten Sie, bis der DC1 die Wi-Fi-Einstellung geändert hat ...", 					//9
													"Password anzeigen"								//			
													};
		public string[] Lang_FR = new string[]{"CHANGEMENT DU MOT DE PASSE  Wi-Fi DU COLLECTEUR DE DONNÉES", 					 						//0	
													"Utilisation du mot de passe défini pour ObroLix Cloud.",							//1
													"Utilisation d'un mot de passe différent",														//2						
													"Nouveau mot de passe :",																	//3
													"Confirmez le mot de passe :",															//4
													"Le mot de passe doit avoir entre :",																//5
													"8 à 16 caractères", 																//6
													"CHANGEMENT DU MOT DE PASSE  Wi-Fi DE L'ONDULEUR",									//7
													"ID",
													"Veuillez patienter que le DC1 ai modifié les  règlages Wi-Fi...", 					//9
													"Afficher le mot de passe"								//				
													};
		public string[] Lang_JP = new string[]{"データコレクターのWi-Fiパスワード変更", 					 						//0	
													"ログインパスワードと同じにする",							//1
													"別のパスワードを設定する",														//2						
													"新しいパスワード:",																	//3
													"パスワードの確認",															//4
													"パスワードの長さ:",																//5
													"8 - 16文字", 																//6
													"パワコンのWi-Fiパスワードの変更",									//7
													"ID",
													"Please wait for DC1 to modify wifi setting...",				
													"Show Password"				
													};
		public string[] Lang_EN_DisplayAlert = new string[]{"Click on 'OK'. The APP will automatically direct "+
																			"you to the page for Data Collector connection.", //0
																			"Change Password",//1
																			"The password of the data collector has been updated! "+
																			"Please use the new password the next time you connect to the data collector.",//2
																			"The inverter password has been updated! "+
																			"Please use the new password the next time you connect to the inverter.",//3	
																			"The WLAN (Wi-Fi) password of the data collector has been changed! "+
																			"Please reconnect to the data collector!",//4
																			"The password must be 8 to 16 characters long!",//5
																			"Please select an Inverter ID!",//6
																			"Which interface will this Data Collector use to connect to the ObroLix Cloud Server?",//7
																			"Ethernet",//8
																			"WiFi Router",//9
																			"The password in 'Confirm Password' must be the same as in 'New Password'",//10
																			"Inverter ID with xxx change password failed",//11
																			"The password cannot have the word with ",
																			"Please restart the Wi-Fi in the following pop-up widget to continue the process."
																		};
		public string[] Lang_CH_DisplayAlert = new string[]{"Click on 'OK'. The APP will automatically direct "+
																			"you to the page for Data Collector connection.", //0
																			"Change Password",//1
																			"The password of the data collector has been updated! "+
																			"Please use the new password the next time you connect to the data collector.",//2
																			"The inverter password has been updated! "+
																			"Please use the new password the next time you connect to the inverter.",//3	
																			"The WLAN (Wi-Fi) password of the data collector has been changed! "+
																			"Please reconnect to the data collector!",//4
																			"The password must be 8 to 16 characters long!",//5
																			"Please select an Inverter ID!",//6
																			"Which interface will this Data Collector use to connect to the ObroLix Cloud Server?",//7
																			"Ethernet",//8
																			"WiFi Router",//9
																			"The password in 'Confirm Password' must be the same as in 'New Password'",//10
																			"Inverter ID with xxx change password failed",//11
																			"The password cannot have the word with ",
																			"Please restart the Wi-Fi in the following pop-up widget to continue the process."
																		};
		public string[] Lang_DE_DisplayAlert = new string[]{"Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die "+
																			"Verbindung zum Datenkollektor weiter.", //0
																			"Passwort ändern",//1
																			"Das Passwort des Datenkollektors wurde aktualisiert! "+
																			"Bitte benutzen Sie das neue Passwort, wenn Sie sich das nächste Mal "+
																			"mit Datenkollektor verbinden",//2
																			"Das Passwort des Wechselrichters wurde aktualisiert! "+
																			"Bitte benutzen Sie das neue Passwort, wenn Sie sich das nächste Mal "+
																			"mit dem Wechselrichter verbinden.",//3	
																			"Das WLAN (Wi-Fi)-Passwort des Datenkollektors wurde geändert! "+
																			"Bitte verbinden Sie sich erneut mit dem Datenkollektor!",//4
																			"Das Passwort muss 8 bis 16 Zeichen lang sein!",//5
																			"Bitte wählen Sie eine Wechselrichter-ID!",//6	
																			"Über welche Schnittstelle wird sich der Datenkollektor mit dem ObroLix Cloud Server verbinden?",//7
																			"Ethernet",//8
																			"WLAN-Router",//9
																			"Das Passwort im Feld 'Passwort bestätigen' muss mit dem Passwort in 'Neues Passwort' übereinstimmen.",//10
																			"Inverter ID with xxx change password failed",//11
																			"The password cannot have the word with ",
																			"Please restart the Wi-Fi in the following pop-up widget to continue the process."
																		};
		public string[] Lang_FR_DisplayAlert = new string[]{"Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données.", //0
																			"Modifiez le mot de passe",//1
																			"Le mot de passe du collecteur de données a été mis à jour ! Veuillez utiliser le nouveau mot de passe lors de la prochaine connexion au collecteur de données.",//2
																			"Le mot de passe de l'onduleur a été mis à jour ! Veuillez utiliser le nouveau mot de passe pour votre prochaine connexion.",//3	
																			"Le mot de passe Wi-Fi du DC1 a été modifié ! Veuillez vous reconnecter.",//4
																			"Le mot de passe doit comporter entre 8 et 16 caractères !",//5
																			"Veuillez sélectionner un ID d'onduleur",//6
																			"Quelle interface le collecteur de données utilisera-t-il pour se connecter au serveur ObroLix Cloud Server ?",//7
																			"Ethernet",//8
																			"Routeur Wi-Fi",//9
																			"Le mot de passe de confirmation doit être iddentique au nouveau mot de passe.",//10
																			"Inverter ID with xxx change password failed",//11
																			"The password cannot have the word with ",
																			"Please restart the Wi-Fi in the following pop-up widget to continue the process."
																		};

		public string[] Lang_JP_DisplayAlert = new string[]{"Click on 'OK'. The APP will automatically direct "+
																			"you to the page for Data Collector connection.", //0
																			"パスワードの変更",//1
																			"D1Jのパスワードが更新しました。新しいパスワードで再登録してください。",//2
																			"パワコンのパスワードが更新ました！ \n"+
																			" 次回ログイン時は新しいパスワードを使用してください。",//3
																			"Wi-Fiパスワードが変更したので、D1Jを再接続してください。",//4
																			"パスワードの長さが８～１６にしてください。",//5
																			"パワコンIDを選択してください。",//6
																			"インターネットの接続はどのインターフェイスを選択しますか？",//7
																			"イーサネット",//8
																			"無線LAN",//9
																			"The password in 'Confirm Password' must be the same as in 'New Password'",//10
																			"Inverter ID with xxx change password failed",//11
																			"The password cannot have the word with ",
																			"Please restart the Wi-Fi in the following pop-up widget to continue the process."
																		};

		WiFi_Info wifi_data = null;
		WiFi_Info WiFi_Info_no_result = new WiFi_Info();
		RS485_Info RS485_Info_no_result = new RS485_Info();
		bool Changing_Password = false;
		ushort id;
		RS485_Info rs485_data = null;
		Net_Info Net_Info_data = null;
		register_req no_register_req = new register_req();
		RES_Info2 no_res = new RES_Info2();
		string show = "";

		public DC1_Network_ChangePW_Page ()
		{
			//      Use bind radio group     
			InitializeComponent ();
			Global.nowpage = 4;  //記錄現在的頁面
			for (int i = 1; i <= 32; i++ )
			{
				id_picker.Items.Add(i.ToString());
			} 

			switch (Global.LanguageSet )
			{
			case (int)Global.Language.en://english  
				FunctionTable.CopyString(Lang_EN,ref  Lang_Output );
				FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);

				break;      
			case (int)Global.Language.ch://chinese
				FunctionTable.CopyString(Lang_CH , ref Lang_Output );
				FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
				break;
			case (int)Global.Language.de://German 
				FunctionTable .CopyString(Lang_DE, ref Lang_Output );
				FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
				pwset_DC1.Source = "set_de.png";
				pwreset.Source = "reset_de.png";
				pwreset_DC1.Source = "reset_de.png";
				pwset.Source = "set_de.png";
				break;
			case (int)Global.Language.fr://French
				FunctionTable.CopyString(Lang_FR , ref Lang_Output );
				FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
				pwset_DC1.Source = "set_fr.png";
				pwreset.Source = "reset_fr.png";
				pwreset_DC1.Source = "reset_fr.png";
				pwset.Source = "set_fr.png";
				break;  

			case (int)Global.Language.jp://Japanese
				FunctionTable.CopyString(Lang_JP, ref Lang_Output );
				FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
				pwset_DC1.Source = "set_jp.png";
				pwreset.Source = "reset_jp.png";
				pwreset_DC1.Source = "reset_jp.png";
				pwset.Source = "set_jp.png";
				break;    			
			default:
				FunctionTable.CopyString(Lang_EN , ref Lang_Output );
				FunctionTable.CopyString (Lang_EN_DisplayAlert ,ref Lang_Display);
				break;   
			}
 
			Change_Language(); 
		}

		public void Change_Language()
		{
			changepwtitle_DC1.Text = Lang_Output[0];
			newpw_label_DC1.Text = Lang_Output[3];
			reepw_DC1.Text = Lang_Output[4];
			urpwmust_DC1.Text = Lang_Output[5];
			characters_DC1.Text = Lang_Output[6];
			changepwtitle.Text = Lang_Output[7];
			Title_ID.Text = Lang_Output[8];
			newpw_label.Text = Lang_Output[3];
			reepw.Text = Lang_Output[4];
			urpwmust.Text = Lang_Output[5];
			characters.Text = Lang_Output[6];
			ShowPassword.Text = Lang_Output[10];

			if (Device.RuntimePlatform == "iOS")
			{
				Icon = "Network_Change_Pwd_EN.png";
				return;
			}
			if (Device.RuntimePlatform == "Android")
			{
				Title = Lang_Display[1];
			}
		}

		public async Task<int> test_inverter()
		{
			Modbus a = new Modbus ();
			int rt = await a.RecieveAndCheckd_101_1 (1);

			if ( rt == 0 ) {
				return a.recievedata [8];

			} else {
				return 40;  //逾时 等待 MB return 是 101.1
			}
		}


		void Check_Language_Array()
		{
			try
			{
				if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length ||
					Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length ||
					Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
				{
					//一定不能進來
					this.DisplayAlert("", "Language loading complete", "OK");
				}
			}catch
			{
				this.DisplayAlert("", "Language loading complete", "OK!");
			}
		}

		async protected override void OnAppearing()
		{
			if (Settings.Cloud_Pw != null)
			{
				show_marked_PW();
				urpw_DC1.Text = Settings.Cloud_Email + "\n" + show;
			}

			int result = await test_inverter() ;

			OnPicker ("PowerUnit", PowerUnitPicker);                        
			if (Settings.PowerUnit == string.Empty) { 
				// default to kW on mobile 
				PowerUnitPicker.SelectedIndex = 0; 
			} 

			OnPicker ("TemperatureUnit", TemperatureUnitPicker);                        
			if (Settings.TemperatureUnit == string.Empty) { 
				// default to °C on mobile
				TemperatureUnitPicker.SelectedIndex = 0; 
			} 
		}

		public void show_marked_PW()
		{
			try
			{
				show = "";
				string pw = Settings.Cloud_Pw;
				if (!string.IsNullOrEmpty(pw))
				{
					String firstAlpha = pw.Substring(0, 2);
					string temp = "";
					for (int i = 0; i < Settings.Cloud_Pw.Length - 2; i++)
					{
						temp += "*";
					}                    
					show = firstAlpha + temp;
				}
			}
			catch (Exception)
			{
				
			}
			
		}         

		public void PW_Picker_CheckedChanged_DC1(object sender, EventArgs e)
		{
			//Here the Radio Button status is changed
			if (PW_Picker_DC1.SelectedIndex == 1)
			{//Differnet password      

				newpw_DC1.Text = "";
				confirmpw_DC1.Text = "";
				newpw_DC1.IsEnabled = true;
				newpw_DC1.IsPassword = true;
				confirmpw_DC1.IsEnabled = true;
				confirmpw_DC1.IsPassword = true;

				if (Switch_Show_Password.IsToggled)
				{
					SL_ConfirmPassword.IsVisible = false;
					newpw_DC1.IsPassword = false;
				}
				else
				{
					SL_ConfirmPassword.IsVisible = true;
					newpw_DC1.IsPassword = true;
				}
			}
			else if (PW_Picker_DC1.SelectedIndex == 0)
			{//Same password  
				newpw_DC1.IsPassword = false;
				confirmpw_DC1.IsPassword = false;
				newpw_DC1.Text = Settings.Cloud_Pw;
				confirmpw_DC1.Text = Settings.Cloud_Pw;
				newpw_DC1.IsEnabled = false;
				confirmpw_DC1.IsEnabled = false;
				SL_ShowPassword.IsVisible = true;

				SL_ConfirmPassword.IsVisible = true;
				if (Switch_Show_Password.IsToggled)
				{
					SL_ConfirmPassword.IsVisible = false;
					newpw_DC1.IsPassword = false;
				}
				else
				{
					SL_ConfirmPassword.IsVisible = false;
					newpw_DC1.IsPassword = true;
				}
			}

			//Disable changeing password function for DC1SE. 20171103
			Modbus a = new Modbus();
			a.RecieveAndCheckd(1, 3, 101, 1);
			if (a.recievedata[10] == (byte)10)
			{
				newpw_DC1.IsEnabled = false;
				confirmpw_DC1.IsEnabled = false;
			}
		}

		async public void PW_Picker_CheckedChanged(object sender, EventArgs e)
		{
			if (PW_Picker.SelectedIndex == 1)
			{//Differnet password
				wifi_data = await PostRequest_all_info_wifi (Global.last_inverter_url, "1");
				if (wifi_data.status == 1) {
					urpw.Text = "Seems unable to connect with Inverter.\nPassword can be anything then.";
					allow("pa0",true);
					allow("pa1",false);

				}else if (wifi_data.status ==2){
					allow("pa0",true);
					allow("pa1",false);
					urpw.Text = wifi_data.show_pw;
				}else if (wifi_data.status ==4){
					allow("pa0",true);
					allow("pa1",false);
					urpw.Text = wifi_data.show_pw;
				}else if (wifi_data.status ==3){
					allow("pa0",false);
					allow("pa1",false);
					urpw.Text = wifi_data.show_pw;
				}
				else if (wifi_data.status ==0){
					allow("pa0",true);
					allow("pa1",true);
					urpw.Text = wifi_data.show_pw;
				}

			}
			else if (PW_Picker.SelectedIndex == 0) 
			{
				urpw.Text = Settings.Cloud_Pw;
			}         
		}

		void TapPwReset_DC1(object sender, EventArgs args)
		{
			if (PW_Picker_DC1.SelectedIndex == 1)
			{
				newpw_DC1.Text = null;
				confirmpw_DC1.Text = null;
			}
		}

		void TapPwReset(object sender, EventArgs args)
		{ 
			if (PW_Picker.SelectedIndex == 1) {
				newpw.Text = null;
				confirmpw.Text = null;
			}
		}

		async void TapPwSet_DC1(object sender, EventArgs args)
		{
			try
			{
				
				if (PW_Picker_DC1.SelectedIndex == 1)
				{
					if (newpw_DC1.Text != confirmpw_DC1.Text)
					{
						await DisplayAlert("", Lang_Display[10], Lang_Display[1]);
						return;
					}

					if (newpw_DC1.Text.Length < 8 || newpw_DC1.Text.Length > 16)
					{
						await DisplayAlert("", Lang_Display[5], Lang_Display[1]);
						return;
					}
			 
				}

				if (Switch_quick.IsToggled)
				{  
					string result;
					bool cloud_check_ans = await CrossConnectivity.Current.IsRemoteReachable("https://v2.solar-cloud.example/easyFindMinisiteAPI/api/checkUser");
					if (cloud_check_ans == true)
					{  
						result = await PostRequest_PW_Info_set(Global.last_inverter_url, "/devices/dcs/@self/@self/@self", urpw_DC1.Text);
						if (result == "Success")
						{
							tickcross_1.Source = "1.png";
							tickcross_2.Source = "1.png";
							tickcross_3.Source = "1.png";
							await DisplayAlert(Lang_Display[1], Lang_Display[2], "OK");
						}
						else
						{
							tickcross_1.Source = "2.png";
							tickcross_2.Source = "2.png";
							tickcross_3.Source = "2.png";
						}
					}
					else
					{ 
						result = await PostRequest_PW_Info_set(Global.last_inverter_url, "/devices/dcs/@self/@self/@self", urpw_DC1.Text);
						if (result == "Success")
						{
							tickcross_1.Source = "1.png";
							tickcross_2.Source = "1.png";
							tickcross_3.Source = "1.png";
							await DisplayAlert(Lang_Display[1], Lang_Display[2], "OK");
						}
						else
						{
							tickcross_1.Source = "2.png";
							tickcross_2.Source = "2.png";
							tickcross_3.Source = "2.png";
						}
					}
					TapPwSet_DC1_new();
					return;
				}
				TapPwSet_DC1_new();
			}
			catch (Exception e)
			{

			}
		}

		async void TapPwSet(object sender, EventArgs args)
		{    
			try
			{
				if (PW_Picker.SelectedIndex == 1)
				{
					if (newpw.Text != confirmpw.Text)
					{
						await DisplayAlert("", Lang_Display[10], Lang_Display[1]);
						return;
					}

					if (newpw.Text.Length < 8 || newpw.Text.Length > 16)
					{
						await DisplayAlert("", Lang_Display[5], Lang_Display[1]);
						return;
					}

		 		}

				if (Switch_quick.IsToggled)
				{
					string result;
					bool cloud_check_ans = await CrossConnectivity.Current.IsRemoteReachable("https://v2.solar-cloud.example/easyFindMinisiteAPI/api/checkUser");
					if (cloud_check_ans == true) {
						result = await PostRequest_PW_Info_set (Global.last_inverter_url, "/devices/dcs/@self/@self/@self",  urpw.Text);
						if (result == "Success") {
							tickcross_1.Source = "1.png";
							tickcross_2.Source = "1.png";
							tickcross_3.Source = "1.png";
						} else {
							tickcross_1.Source = "2.png";
							tickcross_2.Source = "2.png";
							tickcross_3.Source = "2.png";
						}
					} else {
						result = await PostRequest_PW_Info_set (Global.last_inverter_url, "/devices/dcs/@self/@self/@self", urpw.Text);
						if (result == "Success") {
							tickcross_1.Source = "1.png";
							tickcross_2.Source = "1.png";
							tickcross_3.Source = "1.png";
						} else {
							tickcross_1.Source = "2.png";
							tickcross_2.Source = "2.png";
							tickcross_3.Source = "2.png";
						}
					}
				
					TapPwSet_new ();
					return;
				}
             
				TapPwSet_new ();

			}
			catch (Exception e)
			{

			}
		}

		private async Task<string> PostRequest_PW_Info_set(string URL, string url, string pw)
		{
			var BaseURL = "http://" + URL + ":8484";
			var client = new HttpClient();
			await client.GetStringAsync(BaseURL + url);
			return "Success";
		}

		async Task<string> PostRequest_INV_PW_Info_set(string URL, string url, string pw,int inv_id)
		{
			PW_Set_Input obj = new PW_Set_Input();
			obj.confPass = pw;
			obj.id = inv_id;
			var BaseURL = "http://" + URL + ":8484";
			var jsonstring = JsonConvert.SerializeObject(obj);
			var client = new HttpClient();
			HttpContent contentPost = new StringContent(jsonstring, Encoding.UTF8, "application/json");
			var responseString = await client.PostAsync(BaseURL + url, contentPost);
			var data = await responseString.Content.ReadAsStringAsync();
			var result = JsonConvert.DeserializeObject<PW_Set_Info>(data);
			if (result.status  == 0)
			{
				return "Success";
			}
			return "Failed";
		}

		void id_pickerSelectedIndexChanged(object sender, EventArgs e)
		{
		}

		async Task<string> PostRequest_Set_Net_Info(string URL, string url, string Interface, string Protocol,  
														string IP_addr, string Subnet_Mask, string Gateway_IP,
														string DNS1, string DNS2)
		{
			Net_Set_Input obj = new Net_Set_Input();
			obj.Interface = Interface;
			obj.Protocol = Protocol;
			obj.IP_addr = IP_addr;
			obj.Subnet_Mask = Subnet_Mask;
			obj.Gateway_IP = Gateway_IP;
			obj.DNS1 = DNS1;
			obj.DNS2 = DNS2;

			var BaseURL = "http://" + URL + ":8484";
			var jsonstring = JsonConvert.SerializeObject(obj);
			var client = new HttpClient();
			HttpContent contentPost = new StringContent(jsonstring, Encoding.UTF8, "application/json");
			var responseString = await client.PostAsync(BaseURL + url, contentPost);
			return "Success";
		}




		//Responds according to the switches "show password" setting      
		void Switch_Show_Password_Toggled(object sender, ToggledEventArgs e)
		{
			try
			{
				if (Switch_Show_Password.IsToggled)
				{ //Show password 
					newpw_DC1.IsPassword = false;
					SL_ConfirmPassword.IsVisible = false;
				}
				else
				{
					if (PW_Picker_DC1.SelectedIndex == 0)
					{//Same password
						newpw_DC1.IsPassword = true;
						SL_ConfirmPassword.IsVisible = false;
					}
					else
					{//Different password
						newpw_DC1.IsPassword = true;
						SL_ConfirmPassword.IsVisible = true;
					}
				}
			}
			catch
			{
			}
		}

		async Task<bool> PW_Set_Process()
		{
			bool ans = false;
			if (Switch_quick.IsToggled) {

				int count_down = 0;
				Modbus test_s = new Modbus();
				Device.BeginInvokeOnMainThread(async () =>
					{
						while (true)
						{
							
							test_s.RecieveAndCheckd(1, 3, 101, 1);
							if (test_s.recievedata_final[8] == 0)
							{
								ans = true;
								tickcross_4.Source = "1.png";
								tickcross_5.Source = "1.png";
								tickcross_6.Source = "1.png";
								break;
							}
							else if (test_s.recievedata_final[8] == 10)
							{
								//don't need to operate any action  
								break;
							}

							await Task.Delay(3000); //Making countdown CPU no noisy         
							if (count_down > 50)
							{
								//You can't pair the inverter no matter what ,so give up   
								break;
							}
							count_down++;
						}
					});

			}

			return ans;

		}

		void PW_Picker_CheckedChanged_DC1(object sender, int e)
		{
		} 

		protected override bool OnBackButtonPressed()
		{
			// Return true if you don't want to close this page.
			return true;
		}
		async Task<string> PostRequest_INV_PW_Info_set_result(string URL, string url)
		{
			var BaseURL = "http://" + URL + ":8484";

			await Task.Delay(2000);
			var client = new HttpClient();


			var responseString = await client.GetAsync(BaseURL + url);
			var data = await responseString.Content.ReadAsStringAsync();



			var result = JsonConvert.DeserializeObject<PW_Set_Result_Info>(data);
			if (result.status == 0)
			{
				return "Success";
			}
			return "Failed";
		}

		public async Task<bool> Check_Inv_Pwd_Result()
		{
			await Task.Delay(4000);  //就照原本的探針內容
			string result2 = await PostRequest_INV_PW_Info_set_result(Global.last_inverter_url,
									"/devices/@self/@self/@self/@self");
			if (result2 == "Success")
			{
				tickcross_4.Source = "1.png";
				tickcross_5.Source = "1.png";
				tickcross_6.Source = "1.png";
				await DisplayAlert("", Lang_Display[3], "OK");
				return true;
			}
			else
			{
				failed_ID += "," + id;
				tickcross_4.Source = "2.png";
				tickcross_5.Source = "2.png";
				tickcross_6.Source = "2.png";
				return false;
			}
		}
	}
}
