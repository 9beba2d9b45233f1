// Kept out of the build: members of RegisterPage that belong to another app of the same name
// (login flow through Login_Root, Page_1, RouterPage, Global.navigation; the account form with
// first_name, phone, PasswordSecure) and the old version's members that clash with the built ones
// (constructor, btn_isRunning, ex0-ex11, Lang_Display) or serve only them.
using Plugin.Geolocator;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using XLabs.Forms.Controls;
using ModernHttpClient;
using Newtonsoft.Json;
using XLabs.Enums;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class RegisterPage
    {
        // ---- moved from RegisterPage.xaml.cs, lines 418-611 ----
        public async void Btn_RegPostClicked(object sender, EventArgs e)
        {
             
            string response = "-4";
            string response_string = "";
            int response_code = -1;

            // While an earlier tap is still awaiting, btn_isRunning is true and a second tap does
            // nothing. The flag is cleared again only after all of the work below has finished.
            if (btn_isRunning == false)
            {
                btn_isRunning = true;
                // When validation returns false, no request is sent. Control goes straight to
                // clearing the flag and restoring the password field.
                if (await CheckInputDataValidity1())
                {
                    //2. Prepare & Send

                    if(Global.isInternetConnection == true)
                    {
                        // 3. Post Request (Login)
                        response = await LoginPostRequest(WebURL.Login_Root, Global.user_email, Global.user_password);

                        // 4. Client Process /Interpretation
                        try
                        {

                            // The reply is read as "code:payload". For example, "0:a,b,c" gives
                            // code 0 and payload "a,b,c". Text after a second colon is lost. A
                            // reply with no colon, or a non-numeric code, throws and ends in the
                            // empty catch below.
                            string[] buff = response.Split(':');
                            response_code = Convert.ToInt32(buff[0]);
                            response_string = buff[1];

                            if (response_code == 0)
                            {

                                // The payload is split on commas and fields 16 and 17 are read. A
                                // payload with fewer than 18 fields throws an index exception,
                                // which the empty catch absorbs.
                                string[] temp_data1 = response_string.Split(',');

                                // Field 16 equal to "2" asks the user a question using
                                // Lang_Display[16]. DisplayAlert returns true for "OK" and false
                                // for "Cancel".
                                if (temp_data1[16] == "2"){

                                    bool value = await DisplayAlert("", Lang_Display[16], "OK", "Cancel");
                                    if (value == true)
                                    {
                                        // This page is popped first. Field 17 is then stored in
                                        // Global.change_deviceName for use once navigation has
                                        // moved on.
                                        await Navigation.PopAsync();
                                        Global.change_deviceName = temp_data1[17];

                                        // ProgramMode 0, or mode 1 with IsFromGlobalPage 3, does
                                        // nothing more. Every other combination replaces the top
                                        // page of Global.navigation with a new RouterPage.
                                        if ((Global.ProgramMode == 0))
                                        {

                                        }
                                        else if((Global.ProgramMode == 1) && (Global.IsFromGlobalPage == 3))
                                        {

                                        }
                                        else{
                                            await Global.navigation.PopAsync();
                                            await Global.navigation.PushAsync(new RouterPage());
                                        }

                                    }else{
                                        // On "Cancel" the top page is removed with RemovePage
                                        // instead of PopAsync. In the final else branch a second
                                        // removal follows, which takes off the page that is now on
                                        // top, so two pages go.
                                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);

                                        if ((Global.ProgramMode == 0))
                                        {

                                        }
                                        else if((Global.ProgramMode == 1) && (Global.IsFromGlobalPage == 3))
                                        {

                                        }
                                        else{

                                            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);


                                        }
                                    }

                                }else{
                                  
                                    // Count is read after the pop, so this removes the page that
                                    // was beneath this one. Two pages leave the stack in total.
                                    await Navigation.PopAsync();
                                    int a = Navigation.NavigationStack.Count-1;
                                    Navigation.RemovePage(Navigation.NavigationStack[a]);


                                    // need_show_createplant is cleared only in the branch that
                                    // pushes RouterPage. In the two empty branches it stays true
                                    // for the next login.
                                    if (Global.need_show_createplant)
                                    {

                                        // Unlike the matching checks above, mode 0 here also
                                        // requires IsFromGlobalPage to be 2. Mode 0 from any other
                                        // page therefore falls through to the RouterPage push.
                                        if ((Global.ProgramMode == 0) && (Global.IsFromGlobalPage == 2))
                                        {

                                        }
                                        else if((Global.ProgramMode == 1) && (Global.IsFromGlobalPage == 3))
                                        {

                                        }
                                        else{
                                            await Global.navigation.PopAsync();
                                            await Global.navigation.PushAsync(new RouterPage());
                                            Global.need_show_createplant = false;
                                        }
                                    }
                                    else
                                    {
                                        if (!(Global.IsFromGlobalPage==3)){

                                            // If from homepage but not globalpoge.
                                        }

                                    }
                                }
                            }

                            else if (response_code == 3 || response_code == 2)
                            {

                                // Codes 2 and 3 replace the top of Global.navigation with a Page_1
                                // built from the comma-split payload.
                                await Global.navigation.PopAsync();

                                await Global.navigation.PushAsync(new Page_1(response_string.Split(',')));
                            }

                            else
                            {

                                // Every other code clears the password field and throws into the
                                // same catch as a parse failure. Because the field is then empty,
                                // the check at the end of the method refills it from the stored
                                // "CloudUserPassword".
                                reg_pw.Text = "";
                                throw new Exception();
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                    }
                    else
                    {
                        // With no connection, the stored "WorldLoginSuccess" flag decides what
                        // happens. It reads as false when it was never saved.
                        Global.world_logined = false;
                        Global.world_logined = CrossSettings.Current.GetValueOrDefault("WorldLoginSuccess", false);

                        // The stored "CloudUserEmail" setting is used, or "" when it is absent.
                        Global.user_email = CrossSettings.Current.GetValueOrDefault("CloudUserEmail", ""); ;
                        //In theory, Global.world_logined == true
                        if (Global.world_logined == true)
                        {
                            // When "LoginSuccess" was already stored as true, Page_1 is built from
                            // the saved "Home_Response_string". If that string is missing, ""
                            // split on commas gives a one-element array holding an empty string.
                            if (CrossSettings.Current.GetValueOrDefault("LoginSuccess", false))
                            {
                                CrossSettings.Current.AddOrUpdateValue("LoginSuccess", true);
                                await Navigation.PushAsync(new Page_1(CrossSettings.Current.GetValueOrDefault("Home_Response_string", "").Split(',')));

                            }
                            else
                            {
                                // Not yet linked to any router
                                CrossSettings.Current.AddOrUpdateValue("LoginSuccess", true);

                                // These two navigation calls are not awaited. The handler
                                // therefore goes on to clear btn_isRunning while the navigation is
                                // still in progress.
                                Global.navigation.PopAsync();
                                Global.navigation.PushAsync(new RouterPage());
                            }
                        }
                    }

                }
                btn_isRunning = false;
                // This also runs after a failed or cancelled attempt, so the field shows the saved
                // password again whenever it is left empty.
                if (reg_pw.Text == "")
                    reg_pw.Text = CrossSettings.Current.GetValueOrDefault("CloudUserPassword", "");
            }
        }

        // ---- moved from RegisterPage.xaml.cs, lines 624-690 ----
        public async void Btn_loginPostClicked(object sender, EventArgs e)
        {
            string response = "-4";
            string response_string = "";
            int response_code = -1;

            // The picker is read before the running check, on every tap. Only the exact item "Mr."
            // maps to "1", and any other item maps to "0".
            string gender_index = gender.Items[gender.SelectedIndex];
            if (gender_index == "Mr.")
                gender_string = "1";
            else
                gender_string = "0";

            if (btn_isRunning == false)
            {
                btn_isRunning = true;
                if (await CheckInputDataValidity())
                {
                    //2. Prepare & Send

                    // 3. Post Request (Login)
                    response = await LoginPostRequest(WebURL.Login_Root, gender_string, username.Text, family_name.Text, reg_email.Text, reg_pw.Text, "0", "", "1", "Afghanistan", "0", "0");
                    // 4. Client Process /Interpretation
                    try
                    {

                        // Parsed the same way as in Btn_RegPostClicked: a missing colon or a
                        // non-numeric code throws into the empty catch.
                        string[] buff = response.Split(':');
                        response_code = Convert.ToInt32(buff[0]);
                        response_string = buff[1];

                        if (response_code == 0)
                        {

                            // Code 0 pushes Page_1 on top of the current page. Codes 2 and 3 first
                            // pop a page from Global.navigation.
                            await Global.navigation.PushAsync(new Page_1(response_string.Split(',')));

                        }

                        else if (response_code == 3 || response_code == 2)
                        {

                            await Global.navigation.PopAsync();

                            await Global.navigation.PushAsync(new Page_1(response_string.Split(',')));
                        }

                        else
                        {

                            // The password field is cleared, and unlike Btn_RegPostClicked nothing
                            // refills it afterwards.
                            reg_pw.Text = "";
                            throw new Exception();
                        }
                    }
                    catch (Exception ex)
                    {


                    }
                }
                btn_isRunning = false;
            }
        }

        // ---- moved from RegisterPage.Pickers.xaml.cs, lines 141-328 ----
        public async void Btn_create_accountClicked(object sender, System.EventArgs e)
        {
            await Task.Delay(10);

            // Connectivity is checked before any field is read. When offline, the handler only
            // shows the alert.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("Alert", "Cannot create account. Please Check internet connection.", "OK");
                return;
            }

            // Each test_ flag is true for a null or empty field. A value made only of spaces
            // counts as filled.
            bool test_first_name = String.IsNullOrEmpty(first_name.Text);
            bool test_last_name = String.IsNullOrEmpty(last_name.Text);

            string gender_string1;
            if (gender_string == "Mr.")
                gender_string1 = "male";
            else
                gender_string1 = "female";

            bool test_email = String.IsNullOrEmpty(email.Text);
            bool test_password = String.IsNullOrEmpty(password.Text);
            bool test_password_confirmation = String.IsNullOrEmpty(password_confirmation.Text);
            bool test_phone = String.IsNullOrEmpty(phone.Text);

            bool test_plant_name;
            bool test_latitude;
            bool test_longitude;
            bool test_country;


            // Only the IsGeolocationAvailable and IsGeolocationEnabled flags of the locator are
            // read below.
            var locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 50;

            double latitude_double;
            double longitude_double;

            // Index 0 forces both coordinates to zero, in the text fields and in the parsed
            // values.
            if (LocationRadioGroup.SelectedIndex == 0)
            {
                latitude.Text = "0";
                longitude.Text = "0";
                latitude_double = 0;
                longitude_double = 0;
            }
            else
            {
                // When geolocation is unavailable or disabled, the radio is moved to index 1 and
                // the coordinate text is cleared. The parses below then give 0, and with cloud
                // upload chosen the empty-text checks fail, which brings up "Please enter all
                // data".
                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    LocationRadioGroup.SelectedIndex = 1;
                    latitude.Text = "";
                    longitude.Text = "";
                    latitude_double = 0;
                    longitude_double = 0;
                }
                // TryParse writes 0 when parsing fails. For example, "12.5" gives 12.5, while
                // "abc" or "" gives 0.
                double.TryParse(latitude.Text, out latitude_double);
                double.TryParse(longitude.Text, out longitude_double);
            }

            // The plant name, coordinates and country are checked only when cloud upload (index 1)
            // is chosen. Otherwise their flags are false, so they never block.
            if (WantToCloudPicker.SelectedIndex == 1)
            {
                test_plant_name = String.IsNullOrEmpty(plant_name.Text);
                test_latitude = String.IsNullOrEmpty(latitude.Text);
                test_longitude = String.IsNullOrEmpty(longitude.Text);
                // The test on SelectedIndex runs first and short-circuits, so Items is indexed
                // only when something is selected. No selection (-1) counts as missing.
                test_country = country_picker.SelectedIndex < 0 || String.IsNullOrEmpty(country_picker.Items[country_picker.SelectedIndex]);
            }
            else
            {
                test_plant_name = false;
                test_latitude = false;
                test_longitude = false;
                test_country = false;
            }

            // Both branches show the same alert and stop. They differ only in which flags are
            // included, and with index 1 all ten fields must be filled.
            if (WantToCloudPicker.SelectedIndex == 1) { 
                if (test_first_name || test_last_name || test_email || test_password || test_password_confirmation || test_phone || test_plant_name
                    || test_latitude || test_longitude || test_country)
            {
                        await DisplayAlert("Alert", " Please enter all data.", "OK");
                return;
            }
            } else
            {
                if (test_first_name || test_last_name || test_email || test_password || test_password_confirmation || test_phone)
                {
                    await DisplayAlert("Alert", " Please enter all data.", "OK");
                    return;
                }
            }
            
            
            await Task.Delay(100);
            string Plant_id;
            

            if (WantToCloudPicker.SelectedIndex == 1)
            {
                // The plant name is sent with every space removed, so "My Plant" goes out as
                // "MyPlant". The register call below still sends plant_name.Text exactly as typed.
                Plant_id = await AskPlantID_PostRequest(WebURL.URL + "mobile_app_service/askPlantID.php", email.Text, plant_name.Text.Replace(" ", ""));
                // The reply is matched against fixed strings. This one sets the picker back to
                // index 0 and ends with no message. The other matches show an alert and stop
                // before registration.
                if (Plant_id == "NumberOf±0.0001")
                {
                    WantToCloudPicker.SelectedIndex = 0;
                    return;
                }
                else if (Plant_id == "AlreadyCloudClub")
                {
                    await DisplayAlert("Alert", "Your email is already associated with ClouldClub. Want to change plant name, please login first then go to setting page", "ok");
                    return;
                }
                else if (Plant_id == "PlantAlreadyUsed")
                {
                    await DisplayAlert("Alert", "Your plant name is already used. Please change plant name.", "ok");
                    return;
                }
                else if (Plant_id == "")
                {
                    await DisplayAlert("Alert", "Cannot send request to server at this time. Please, check internet connection or Report that you cannot access internet by . To report, please click Settings > Report Problem. Then, send your report to developer with this Error message.", "ok");
                    return;
                }
            }
            else
            {
                // Without cloud upload, the ID sent to the register service is the literal text
                // "null", not a null reference.
                Plant_id = "null";
            }

            string server_response = await Reg_SuccessTest_PostRequest(WebURL.URL + "mobile_app_service/register.php", email.Text, password.Text, plant_name.Text, Plant_id);

            // Only exact matches on these four replies produce a reaction. Any other reply leaves
            // the page unchanged and shows nothing.
            if (server_response == "RegisterSuccess")
            {
                // App.state, App.login_email and App.login_plant_name are stored before the alert.
                // They are therefore already set when open_main_page runs after the user dismisses
                // it.
                App.state = "Register";
                App.login_email = email.Text;
                App.login_plant_name = plant_name.Text;

                await DisplayAlert("Alrert","Register Success.","OK");

                ((App)Xamarin.Forms.Application.Current).open_main_page();
            }
            else if (server_response == "MaxUser")
            {
                await DisplayAlert("Alert", "Already max users for this plant. Please use another plant or create another plant.", "OK");
            }
            else if (server_response == "EmailAlreadyRegister")
            {
                await DisplayAlert("Alert", "Already register email. please log in and go to setting page to change device.", "OK");
            }
            else if (server_response == "")
            {
                await DisplayAlert("Alert", "Cannot send request to server at this time. Please, check internet connection or Report that you cannot access internet by . To report, please click Settings > Report Problem. Then, send your report to developer with this Error message.", "ok");
            }
        }

        /// <summary>
        /// Posts the registration form and returns the response body as text. It returns "" when
        /// the post throws or the status is not a success code, so callers cannot tell a network
        /// failure from a server error.
        /// </summary>
        private async Task<string> Reg_SuccessTest_PostRequest(string URL, string email, string password, string pltnm, string ID)
        {
            // A new HttpClient is created for each call and disposed when the using block ends.
            using (HttpClient httpClient = new HttpClient())
            {
                Uri uri = new Uri(string.Format(URL));

                // The password goes through PasswordSecure.CalculateMD5Hash twice, the second call
                // hashing the first call's output. The "uid" field is always "0".
                HttpContent content = new FormUrlEncodedContent(new[]
                {
                                    new KeyValuePair<string,string>("email",email),
                                    new KeyValuePair<string,string>("password",PasswordSecure.CalculateMD5Hash(PasswordSecure.CalculateMD5Hash(password))),
                                    new KeyValuePair<string,string>("pltnm",pltnm),
                                    new KeyValuePair<string,string>("uid","0"),
                                    new KeyValuePair<string,string>("ID",ID)

                                });


                HttpResponseMessage httpResponseMessage;
                try
                {
                    // Any exception from the post is written to the debug output and turned into
                    // "". The caller's empty-reply branch then shows the connection alert.
                    httpResponseMessage = await httpClient.PostAsync(uri, content);
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e + "");
                    return "";
                }


                // On a success status the whole body is returned unchanged. The caller then
                // compares it with strings such as "RegisterSuccess", so extra whitespace in the
                // body would match none of them.
                if (httpResponseMessage != null && httpResponseMessage.IsSuccessStatusCode)
                {
                    string responseInString = await httpResponseMessage.Content.ReadAsStringAsync();

                    return responseInString;
                }
                else
                    return "";

            }
        }
        // ---- moved from RegisterPage.Register.xaml.cs, lines 25-50 ----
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
		/// <summary>
		/// load_cloud_setting appends 17 entries, indexes 0 to 16, in whichever language is chosen.
		/// Btn_RegPostClicked reads index 16, so it depends on the constructor having filled this
		/// list.
		/// </summary>
		List<string> Lang_Display = new List<string>();

		public string HTTPTest = "http://cloud-portal.example/";
		/// <summary>
		/// InitializeComponent has to run first, because the next two calls touch controls created
		/// from the XAML. Deactivate_Except_Errors then puts the form into its non-cloud state.
		/// load_cloud_setting copies stored settings into Global and fills Lang_Display.
		/// </summary>
		public RegisterPage ()
		{
			InitializeComponent ();
			Deactivate_Except_Errors ();
            load_cloud_setting();

		}
        // ---- moved from RegisterPage.Register.xaml.cs, lines 286-435 ----


		async void OnButtonClicked2(object sender, EventArgs args)
		{
			// Sends a fixed set of values to a fixed address and discards whatever comes back.
			await Reg_SuccessTest_PostRequest ("http://cloud-portal.example/includes/app_check_reg.php", "field@cloud-portal.example", "<DEMO_PASSWORD>", "MultiH3A", "3");
		}

		void OnWantToCloudChanged(object sender, EventArgs e)
		{
			var picker = (Picker)sender;

			// Index 1 shows and enables the cloud fields. Any other index, including -1 for no
			// selection, hides and disables them and resets the coordinates to "0".
			if (WantToCloudPicker.SelectedIndex == 1) {
				
				Active_ToCloud ();
			}
			else {
				Deactivate_ToCloud ();
			}


		}


		/// <summary>
		/// Does the same as Deactivate_ToCloud, but first forces WantToCloudPicker to index 0, so
		/// the picker and the fields agree when the page opens.
		/// </summary>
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

		/// <summary>
		/// Sets the picker to 1 and calls Active_ToCloud itself, rather than relying on a change
		/// handler to update the fields.
		/// </summary>
		public void Activate_Cloud ()
		{
			WantToCloudPicker.SelectedIndex = 1;
			Active_ToCloud ();
		}
		/// <summary>
		/// Does not touch the coordinate text. The "0" left by a deactivation stays there, so the
		/// cloud checks in Btn_create_accountClicked pass unless the user clears a field.
		/// </summary>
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

		/// <summary>
		/// Copies each stored setting into its Global counterpart, then uses Global.language to
		/// choose the message set. "zh" and "cn" select their own lists, and any other value,
		/// including an empty one, selects English.
		/// </summary>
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



			// Each branch adds its messages in the same index order, so an index such as [16]
			// plays the same role whatever the language. Since every call appends, calling this
			// method twice would double the list.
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
