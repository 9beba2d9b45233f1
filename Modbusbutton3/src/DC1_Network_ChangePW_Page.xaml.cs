/*
 * Sets up the form for a new Wi-Fi password for the data collector (DC1) and for an inverter
 * picked from IDs 1 to 32. The constructor picks one label array and one message array from
 * Global.LanguageSet. Change_Language then writes the labels by fixed index, so every language
 * array must keep the same order. The picker, switch and reset handlers keep the DC1 entries'
 * enabled, masked and visible states in step with the chosen password mode. The fields inv_result,
 * failed_ID and Inv_Password_Revise_Is_Done are shared with Wait_Inv_Password_Revise_Result, which
 * polls inverter results and reads Lang_Display[11].
 */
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
		/// <summary>
		/// Holds the latest parsed inverter result reply. The polling loop reads result[i] for each
		/// index of id, so result must be at least as long as id; otherwise the index throws and
		/// the poll ends as a failure.
		/// </summary>
		PW_Set_Result_Info inv_result = null;
		/// <summary>
		/// Loop flag for Wait_Inv_Password_Revise_Result. It is reset to false before polling, set
		/// true at the start of each poll, and cleared by any inverter still reporting 0.
		/// </summary>
		bool Inv_Password_Revise_Is_Done = false;
		/// <summary>
		/// Label strings for the active language, read by Change_Language at index 0 and at indexes
		/// 3 to 10.
		/// </summary>
		string[] Lang_Output;
		/// <summary>
		/// Alert and message strings for the active language. Index 1 becomes the Android page
		/// title, and index 11 is the template for the inverter failure message.
		/// </summary>
		string[] Lang_Display;
		/// <summary>
		/// Comma-separated IDs of inverters that reported 2 in the last poll, such as "3,7," before
		/// the trailing comma is cut.
		/// </summary>
		string failed_ID = "";
		/// <summary>
		/// Eleven label entries: index 8 is "ID" and index 10 is the Show Password text.
		/// Change_Language reads by position, so an entry added to one language array must be added
		/// at the same index in all of them.
		/// </summary>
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
		/// <summary>
		/// Fourteen message entries. Entry 11 keeps the literal token "xxx", which the polling
		/// method replaces with the failed IDs, giving for example "Inverter ID with 3,7 change
		/// password failed". A translation must keep that token, or the IDs are not shown.
		/// </summary>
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
		bool Changing_Password = false;
		ushort id;
		RS485_Info rs485_data = null;
		Net_Info Net_Info_data = null;
		register_req no_register_req = new register_req();
		string show = "";

		public DC1_Network_ChangePW_Page ()
		{
			//      Use bind radio group     
			InitializeComponent ();
			Global.nowpage = 4;  //記錄現在的頁面
			// IDs are added as the strings "1" to "32", so SelectedIndex 0 holds "1" and the
			// chosen ID is the index plus one.
			for (int i = 1; i <= 32; i++ )
			{
				id_picker.Items.Add(i.ToString());
			} 

			// Values 0 to 4 select English, Chinese, German, French and Japanese, and any other
			// value falls back to English. Only German, French and Japanese replace the set and
			// reset button images with language-specific files. English, Chinese and the fallback
			// keep the sources the buttons already have.
			switch (Global.LanguageSet )
			{
			case 0://english  
				FunctionTable.CopyString(Lang_EN,ref  Lang_Output );
				FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);

				break;      
			case 1://chinese
				FunctionTable.CopyString(Lang_CH , ref Lang_Output );
				FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
				break;
			case 2://German 
				FunctionTable .CopyString(Lang_DE, ref Lang_Output );
				FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
				pwset_DC1.Source = "set_de.png";
				pwreset.Source = "reset_de.png";
				pwreset_DC1.Source = "reset_de.png";
				pwset.Source = "set_de.png";
				break;
			case 3://French
				FunctionTable.CopyString(Lang_FR , ref Lang_Output );
				FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
				pwset_DC1.Source = "set_fr.png";
				pwreset.Source = "reset_fr.png";
				pwreset_DC1.Source = "reset_fr.png";
				pwset.Source = "set_fr.png";
				break;  

			case 4://Japanese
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
 
			// Must run after both arrays are filled, because Change_Language indexes Lang_Output
			// and Lang_Display directly.
			Change_Language(); 
		}

		public void Change_Language()
		{
			// Labels 3 to 6 are written twice, once to the DC1 section and once to the inverter
			// section, so both sections always show the same wording.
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

			// On iOS the page gets an icon and returns before any title is set. On Android the
			// title comes from Lang_Display[1]. Other platforms get neither.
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



		void Check_Language_Array()
		{
			try
			{
				// The chained checks pass only when the English, German, French and Japanese label
				// arrays share one length and their message arrays share another. Any mismatch
				// shows an alert.
				if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length ||
					Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length ||
					Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
				{
					//一定不能進來
					this.DisplayAlert("", "Language loading complete", "OK");
				}
			}catch
			{
				// An exception raises the same alert text, with a different button label.
				this.DisplayAlert("", "Language loading complete", "OK!");
			}
		}


		/// <summary>
		/// Builds a masked copy of Settings.Cloud_Pw in show: the first two characters, then one
		/// asterisk per remaining character. For example, "secret12" becomes "se******". With a
		/// one-character password, Substring throws and the exception is swallowed, so show stays
		/// empty; a null or empty password also leaves it empty.
		/// </summary>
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

		public void PW_Picker_CheckedChanged_DC1(object sender, int e)
		{
			//Here the Radio Button status is changed
			if (PW_Picker_DC1.SelectedIndex == 1)
			{//Differnet password      

				// Different-password mode: both entries are emptied, made editable and masked, so
				// the user must type and confirm a new value.
				newpw_DC1.Text = "";
				confirmpw_DC1.Text = "";
				newpw_DC1.IsEnabled = true;
				newpw_DC1.IsPassword = true;
				confirmpw_DC1.IsEnabled = true;
				confirmpw_DC1.IsPassword = true;

				// With the switch on, the first entry shows plain text and the confirm row is
				// hidden. With it off, the row is shown and both entries stay masked.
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
				// Same-password mode copies the stored cloud password into both entries and locks
				// them against editing.
				newpw_DC1.IsPassword = false;
				confirmpw_DC1.IsPassword = false;
				newpw_DC1.Text = Settings.Cloud_Pw;
				confirmpw_DC1.Text = Settings.Cloud_Pw;
				newpw_DC1.IsEnabled = false;
				confirmpw_DC1.IsEnabled = false;
				SL_ShowPassword.IsVisible = true;

				// Both branches below hide the row again, so in this mode the confirm row always
				// ends hidden. Only the masking of the first entry follows the switch.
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
			// Runs after either branch on every picker change, so it overrides the enabling done
			// for a different password. When element 10 of the Modbus reply equals 10, both DC1
			// entries are disabled.
			a.RecieveAndCheckd(1, 3, 101, 1);
			if (a.recievedata[10] == 10)
			{
				newpw_DC1.IsEnabled = false;
				confirmpw_DC1.IsEnabled = false;
			}
		}


		void TapPwReset_DC1(object sender, EventArgs args)
		{
			// Clears the DC1 entries only in different-password mode, so the copied cloud password
			// in same-password mode is never wiped by a reset tap.
			if (PW_Picker_DC1.SelectedIndex == 1)
			{
				newpw_DC1.Text = null;
				confirmpw_DC1.Text = null;
			}
		}

		void TapPwReset(object sender, EventArgs args)
		{ 
			// Same rule for the inverter entries, keyed on PW_Picker instead of PW_Picker_DC1.
			if (PW_Picker.SelectedIndex == 1) {
				newpw.Text = null;
				confirmpw.Text = null;
			}
		}



		void id_pickerSelectedIndexChanged(object sender, EventArgs e)
		{
		}





		//Responds according to the switches "show password" setting      
		void Switch_Show_Password_Toggled(object sender, ToggledEventArgs e)
		{
			try
			{
				// Matches the picker handler. A shown password hides the confirm row. A hidden
				// password shows the row unless same-password mode (index 0) is selected. Any
				// other index, including -1 when nothing is selected, is treated as
				// different-password mode. Exceptions are swallowed.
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


		/// <summary>
		/// The Android hardware back press is consumed, so this page can only be left through
		/// navigation calls in code.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			// Return true if you don't want to close this page.
			return true;
		}
	}
}
