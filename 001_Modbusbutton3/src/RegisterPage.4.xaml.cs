using System;
using System.Net.Http;
using ModernHttpClient;
using Newtonsoft.Json;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using System.Collections.Generic;
using System.Threading.Tasks;
using XLabs.Enums;


using Xamarin.Forms.Xaml;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;


namespace Modbusbutton3
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegisterPage : ContentPage
	{
		bool btn_isRunning = false;
		public int timeout = 200;
		public int timeNowTest = 0;
		//Lang control
		Exception ex1 = new Exception ("");
		Exception ex2 = new Exception ("");
		Exception ex3 = new Exception ("");
		Exception ex4 = new Exception ("");
		Exception ex5 = new Exception ("");
		Exception ex6 = new Exception ("");
		Exception ex7 = new Exception ("");
		Exception ex8 = new Exception ("");
		Exception ex9 = new Exception ("");
		Exception ex10 = new Exception ("");
		Exception ex11 = new Exception ("");
		Exception ex0 = new Exception ("");
		List<string> Lang_Display = new List<string>();

		public string HTTPTest = "http://cloud-portal.example/";
		public RegisterPage ()
		{
			InitializeComponent ();
			Deactivate_Except_Errors ();
            load_cloud_setting();

		}

		async void OnButtonClicked(object sender, EventArgs args)
		{
			if (btn_isRunning)
				return;
			btn_isRunning = true;

			try {
				
				if (username.Text.Length < 1) {
				}
				else if (family_name.Text.Length < 1) {
					
				}
			

				string country_sel = "Null";
				//  who you live? (new)
				if (country_picker.SelectedIndex >= 0) {   
					country_sel = country_picker.Items [country_picker.SelectedIndex];

					Settings.cloud_country = country_sel;
					Global.cloud_country = country_sel;
				}
				else if (WantToCloudPicker.SelectedIndex != 0) {	//No city  selected
					throw ex6;
				}

				//  which model you used? (new)
				if (model_picker.SelectedIndex == -1 || country_picker.SelectedIndex == -1) {
					if (WantToCloudPicker.SelectedIndex != 0) 	//No model selected
						throw ex7;
				}


				if (WantToCloudPicker.SelectedIndex == -1) {	//no choice yowanttocloud
					throw ex5;
				}
				

				int toCloud = -1;

				if (WantToCloudPicker.SelectedIndex == 1) {
					toCloud = 1;
					Global.WantToCloud = 1;
				}
				else if (WantToCloudPicker.SelectedIndex == 0) {
					toCloud = 0;
					Global.WantToCloud = 0;
				}

					

				if (WantToCloudPicker.SelectedIndex == 1) {
					byte[] plant_char = new byte[16];


					plant_name.TextColor = Color.Black;
					if (plant_name.Text.Length < 1 || plant_name.Text.Length > 16) {		//no cph name (Also 16-char)
						plant_name.TextColor = Color.Red;
						throw ex8;
					} 

					try {
						latitude.Text = Math.Round(Convert.ToDouble(latitude.Text), 6).ToString("0.000000");
					} catch {
						latitude.TextColor = Color.Red;
						throw ex10;
					}

					try {
						longitude.Text = Math.Round(Convert.ToDouble(longitude.Text), 6).ToString("0.000000");
					} catch {
						longitude.TextColor = Color.Red;
						throw ex10;
					}
				}
				
				/*			Registration Info				*/
				byte[] email_char = new byte[64];

				reg_email.TextColor = Color.Black;
				if (ASCII.IsValidMail (reg_email.Text)) {
					if (reg_email.Text.Length < 5 || reg_email.Text.Length > 64) {
						reg_email.TextColor = Color.Red;
						throw ex1;
					} 

					if (reg_email.Text.Length % 2 == 1) {
						var efg = reg_email.Text + Convert.ToChar (0);
						ASCII.ASC (efg);
					} else {
						ASCII.ASC (reg_email.Text);
					}

				}  else {
					reg_email.TextColor = Color.Red;
					throw ex2;
				}

				byte[] password_char = new byte[16];
				reg_pw.TextColor = Color.Black;
				if (		(reg_pw.Text.Length < 8 || reg_pw.Text.Length > 16)) {
					reg_pw.TextColor = Color.Red;
					throw ex3;
				}

				for (int o = 0; o < password_char.Length; o++) {

					if (!ASCII.IsValidCharAndSymbol (password_char [o])) {
						reg_pw.TextColor = Color.Red;
						throw ex4;
					}
				}

				if (string.Compare (reg_pw.Text, reg_pw2.Text) != 0) {
					throw ex11;
				}
				//Password Same
				//Register Start

				string USER = "none";
				username.Text = "''";
				family_name.Text = "''";
				string result;
				if (toCloud == 1) {
					result = await Reg_PostRequest (WebURL.URL + "rm_app_reg.php", gender.SelectedIndex.ToString (), username.Text, family_name.Text, reg_email.Text, reg_pw.Text, toCloud.ToString (), plant_name.Text, USER, country_sel, latitude.Text, longitude.Text);
				} else {	
					result = await Reg_PostRequest_NoCloud (WebURL.URL + "rm_app_reg.php", gender.SelectedIndex.ToString (), username.Text, family_name.Text, reg_email.Text, reg_pw.Text, toCloud.ToString ());
				}

				if (string.Compare (result, "0") == 0) {
					string cph_name = await AskPlantID_PostRequest (WebURL.URL + "/includes/app_get_plt_id.php", reg_email.Text, plant_name.Text);

					Settings.Cloud_Email = reg_email.Text;
					Settings.Cloud_Pw = reg_pw.Text;

					Global.cloud_email = reg_email.Text;
					Global.cloud_pw = reg_pw.Text;

					Settings.cloud_gender = gender.SelectedIndex.ToString ();
					Settings.cloud_username = username.Text;
					Settings.cloud_familyname = family_name.Text;
					Settings.cloud_plantname = plant_name.Text;
					Global.cloud_plantname = cph_name;
				
					if (model_picker.SelectedIndex <= 7)
						Global.Choose_Model = 0;
					else if (model_picker.SelectedIndex >= 8)
						Global.Choose_Model = 1;
				
					Global.Add_Inverter_or_Plant = 1;

					if (toCloud == 1) {
						Settings.cloud_Model = model_picker.Items [model_picker.SelectedIndex];
						Settings.cloud_countryIndex = country_picker.SelectedIndex;

						Global.cloud_latitude = latitude.Text;
						Global.cloud_longitude = longitude.Text;

						Settings.WantToCloud = 1;				//有選擇進入cloud監控
					} else {
						Settings.WantToCloud = 0;			//非選擇進入cloud監控
					}

					Global.cloud_inv_number = 1.ToString();

					Global.Main_Entry = 3;

					Global.IsLogged = 1;
					btn_isRunning = false;

					if (toCloud == 1) {
						Application.Current.MainPage =  new NavigationPage(new AllCountryPage());
					} else {
						Global.Main_Entry = 1;
						Application.Current.MainPage = new MainPage ();
					}

				}	else if (string.Compare (result, "11") == 0) {
					await DisplayAlert ("", Lang_Display [0], "ok");
				} else if (string.Compare (result, "7") == 0) {
					await DisplayAlert ("", Lang_Display [1], "ok");
				} else if (string.Compare (result, "15") == 0) {
					await DisplayAlert ("", Lang_Display [2], "ok");
				} 
				else {
					await DisplayAlert ("", Lang_Display [3], "ok");
				}
				
				btn_isRunning = false;

			}
			catch (Exception e) {
				if (e == ex0)
					await DisplayAlert ("", Lang_Display [4], "ok");
				else if (e == ex1)
					await DisplayAlert ("", Lang_Display [5], "ok");
				else if (e == ex2)		//Email format wrong
					await DisplayAlert ("", Lang_Display [6], "ok");
				else if (e == ex3)		//Password length fail
					await DisplayAlert ("", Lang_Display [7], "ok");
				else if (e == ex4)		//Password no char or symbol
					await DisplayAlert ("", Lang_Display [8], "ok");
				else if (e == ex5)		//no choice yowanttocloud
					await DisplayAlert ("", Lang_Display [9], "ok");
				else if (e == ex6)		//no city
					await DisplayAlert ("", Lang_Display [10], "ok");
				else if (e == ex7)		//no inverter model
					await DisplayAlert ("", Lang_Display [11], "ok");
				else if (e == ex8)		//no plant name
					await DisplayAlert ("", Lang_Display [12], "ok");
				else if (e == ex9)
					await DisplayAlert ("", Lang_Display [13], "ok");
				else if (e == ex10)		//longitude + latitute is not number
					await DisplayAlert ("", Lang_Display [14], "ok");
				else if (e == ex11)		//password and password repeat is not the same
					await DisplayAlert ("", Lang_Display [15], "ok");
				else {
					await DisplayAlert ("", Lang_Display [16], "ok");		//other problem

					WiFi_Control_Center.Scan_Target = 4;
					await Navigation.PushPopupAsync (new WiFi_Control_Center (), true);

					while (WiFi_Control_Center.Is_Selecting_Device) {
						await Task.Delay (TimeSpan.FromSeconds (1));
					}
				}

				btn_isRunning = false;
			}


		}



		async void OnButtonClicked2(object sender, EventArgs args)
		{
			await Reg_SuccessTest_PostRequest ("http://cloud-portal.example/includes/app_check_reg.php", "field@cloud-portal.example", "<DEMO_PASSWORD>", "MultiH3A", "3");
		}

		void OnWantToCloudChanged(object sender, EventArgs e)
		{
			var picker = (Picker)sender;

			if (WantToCloudPicker.SelectedIndex == 1) {
				
				Active_ToCloud ();
			}
			else {
				Deactivate_ToCloud ();
			}


		}


		public void Deactivate_Except_Errors ()
		{
			WantToCloudPicker.SelectedIndex = 0;
			country_label.IsVisible = false;
			country_picker.IsVisible = false;
			model_picker.IsVisible = false;
			model_label.IsVisible = false;
			plant_label.TextColor = Color.Gray;
			plant_name.IsEnabled = false;
			latitude.IsEnabled = false;
			longitude.IsEnabled = false;
			latitude.Text = "0";
			longitude.Text = "0";

		}

		public void Activate_Cloud ()
		{
			WantToCloudPicker.SelectedIndex = 1;
			Active_ToCloud ();
		}
		void Active_ToCloud ()
		{
			country_label.IsVisible = true;
			country_picker.IsVisible = true;
			model_picker.IsVisible = true;
			model_label.IsVisible = true;
			plant_label.TextColor = Color.Black;
			plant_name.IsEnabled = true;
			latitude.IsEnabled = true;
			longitude.IsEnabled = true;
		}

		void Deactivate_ToCloud ()
		{
			
			country_label.IsVisible = false;
			country_picker.IsVisible = false;
			model_picker.IsVisible = false;
			model_label.IsVisible = false;
			plant_label.TextColor = Color.Gray;
			plant_name.IsEnabled = false;
			latitude.IsEnabled = false;
			longitude.IsEnabled = false;
			latitude.Text = "0";
			longitude.Text = "0";
		}

		private void load_cloud_setting(){

			Global.cloud_username = Settings.cloud_username;
			Global.cloud_familyname = Settings.cloud_familyname;
			Global.cloud_gender = Settings.cloud_gender;
			Global.cloud_plantname = Settings.cloud_plantname;
			Global.cloud_Model = Settings.cloud_Model;
			Global.cloud_countryIndex = Settings.cloud_countryIndex;
			Global.cloud_server = Settings.cloud_server;
			Global.cloud_email = Settings.Cloud_Email;
			Global.cloud_pw = Settings.Cloud_Pw;
			Global.cloud_latitude = Settings.CPH_Latitude;
			Global.cloud_longitude = Settings.CPH_Longitude;
			Global.cloud_country = Settings.cloud_country;
			Global.language = Settings.Lang;



			if (Global.language == "zh") {	//繁體
				Lang_Display.Add ("選擇至監測頁面 \n但是不在帳號註冊時選擇最大功率型號");			//[0] 
				Lang_Display.Add ("選擇至監測頁面 \n但是不在帳號註冊時選擇國家及城市");			//[1]
				Lang_Display.Add ("「是否上傳至雲端」想過很久再回答我更正回答");				//[2]
				Lang_Display.Add ("帳號註冊未知錯誤 \n請聯繫X59Support");				//[3]
				Lang_Display.Add ("請輸入欲註冊之電子信箱Email");					//[4] 
				Lang_Display.Add ("此電子信箱Email長度不符合");			//[5]
				Lang_Display.Add ("電子信箱Email格式有誤");						//[6]
				Lang_Display.Add ("密碼長度需為8~16字 \n不得含有特殊符號");	//[7]
				Lang_Display.Add ("密碼不得含有特殊符號");					//[8]
				Lang_Display.Add ("'是否上傳至雲端'需要選擇");				//[9]
				Lang_Display.Add ("請選擇所處縣市");					//[10]
				Lang_Display.Add ("請選擇變流器最大功率型號");			//[11]
				Lang_Display.Add ("請輸入發電場之電場名稱");			//[12]
				Lang_Display.Add ("電場已註冊 \n但與註冊國不符");		//[13]
				Lang_Display.Add ("經緯度為非數字格式");			//[14]
				Lang_Display.Add ("新密碼與再次強制不同");				//[15]
				Lang_Display.Add ("強制錯誤");					//[16]
			
			} else if (Global.language == "cn") {	//簡體

				Lang_Display.Add ("到监测页面\n但是注册时并没填写变流器最大功率型号");			//[0]
				Lang_Display.Add ("到监测页面\n但是注册时并没填写国家及城市");			//[1]
				Lang_Display.Add ("\"是否上传至云端\" 想过很久再回答我更正回答");				//[2]
				Lang_Display.Add ("注册未知错误请联系 X59Support");				//[3]
				Lang_Display.Add ("请输入欲注册之电子邮箱Email");					//[4]
				Lang_Display.Add ("此电子邮箱Email长度不符合");					//[5]
				Lang_Display.Add ("此电子邮箱Email格式有误");						//[6]
				Lang_Display.Add ("密码长度需为8~16字 \n不得含有特殊符号");	//[7]
				Lang_Display.Add ("密码不得含有特殊符号");					//[8]
				Lang_Display.Add ("\"是否上传至云端\"需要选择");				//[9]
				Lang_Display.Add ("请选择所处城市");					//[10]
				Lang_Display.Add ("请选择变流器最大功率型号");			//[11]
				Lang_Display.Add ("请输入发电场之发电场名称");			//[12]
				Lang_Display.Add ("电场已注册 \n但与注册国家不符");		//[13]
				Lang_Display.Add ("经纬度为非数字格式");			//[14]
				Lang_Display.Add ("新密码与再次强制不同");				//[15]
				Lang_Display.Add ("强制错误");					//[16]
			} else {	//英文
				Lang_Display.Add ("OK \nThe inverter before register didn't select inverter max power!");			//[0]
				Lang_Display.Add ("OK \nThe inverter before register didn't select country & city!");			//[1]
				Lang_Display.Add ("Please exit the app and change exception[3] to megasolar");				//[2]
				Lang_Display.Add ("Register fail, Please contact X59Support");				//[3]
				Lang_Display.Add ("Please input the email that you want to register");					//[4]
				Lang_Display.Add ("The length of the email is not right");					//[5]
				Lang_Display.Add ("The email format is not right");						//[6]

				Lang_Display.Add ("Password length should be 8~16 chars \n And don't have any symbol!");	//[7]
				Lang_Display.Add ("Password should not have any symbol");					//[8]
				Lang_Display.Add ("Please select that do you want to upload to cloud or not");				//[9]
				Lang_Display.Add ("Please select which country and city");					//[10]
				Lang_Display.Add ("Please select which inverter model your using");			//[11]

				Lang_Display.Add ("Please input the name of the PLANT");			//[12]
				Lang_Display.Add ("The plant is registered \nbut the country is not the same");		//[13]
				Lang_Display.Add ("Longitude & Latitude should be double");			//[14]
				Lang_Display.Add ("New Password & Repeat Password are not the same");				//[15]
				Lang_Display.Add ("Force Exception");					//[16]
			}

		}
	}
}
