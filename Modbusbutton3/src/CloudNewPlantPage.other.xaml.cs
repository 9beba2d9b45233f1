// Kept out of the build: members of CloudNewPlantPage that belong to another app of the same name
// (a cloud API through ConstParameters, Tools.Myhttp, EnvVariables, Modbus.SECTION65C and a plant
// editor); this app's own versions of the same steps are built.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System.Collections;
using Xamarin;
using XLabs.Forms.Controls;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class CloudNewPlantPage
    {
        // ---- moved from CloudNewPlantPage.cs, lines 115-139 ----
        protected async override void OnAppearing()
        {
           
            if (First_OnAppearing)
            {
               if (Global.GotoAllCountryfromWifiSetting == false)
                {
                    if (CrossConnectivity.Current.IsConnected == false)
                    {

                        await DisplayAlert("", Lang_Display[28], "OK!"); //No Internet connection available
                        Navigation.PopAsync();
                    }


                }
                else
                {
                    Skip_AllCountryPage();
                    Global.GotoAllCountryfromWifiSetting = false;
                }
                First_OnAppearing = false;

            }
        }
        // ---- moved from CloudNewPlantPage.cs, lines 518-663 ----
        //註冊
        async public void Btn_RegPostClicked(object sender, EventArgs e)
        {
            loading.IsRunning = true;
            await loading.FadeTo(1, 1);
            loading_text.IsVisible = true;
            string date = "";
            //先判斷是否已經連接到該SSID的IP上
          
                int check_invr_counter = test_inverter(); //for busy inverter
                while (check_invr_counter != 0)
                {
                    check_invr_counter = test_inverter(); 
                    loading_text.Text = Lang_Display[34]; //Please connect your mobile device to the inverter
                    await Task.Delay(1000);
                }
            

            await Task.Delay(1000); ;
            //檢查網路
            int internet_resutl = await test_internet();

            while (internet_resutl == 1)
            {
                await DisplayAlert("", Lang_Display[28], "OK!"); //No Internet connection available. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.
                internet_resutl = await test_internet();
            }



#if NewNetworkSetting 
            try
            {
#endif

                //檢查要上傳的是否與APP端相同 }//使用「預設值」方法檢查
                if ((locattion_set != 0) && (locattion_set != 1))
                {
                    loading.IsRunning = false;
                    await loading.FadeTo(0, 1);
                    loading_text.IsVisible = false;
                    goto end;
                }
                //使用「預設值」方法檢查 end

                //檢查地點是否存在
                if (Have_GPS_Info == false)
                {
                    if (Is_Press_By_Manual == false)
                        await DisplayAlert("", Lang_Display[38], "OK!"); //Get location failed. Please press the button 'XXX' to get your location information
                    else
                        await DisplayAlert("", Lang_Display[29], "OK!"); //Please press 'Get current GPS location'

                    loading.IsRunning = false;
                    await loading.FadeTo(0, 1);
                    loading_text.IsVisible = false;
                    goto end;
                }


            bool result1 = await Write_RegDATA();

            if (result1 == false)
            {
#if NewNetworkSetting
                    goto reboot;
#elif OBROLIX_RW1
                goto end;
#endif
            }



            if (WantToCloudPicker.SelectedIndex == -1)
            {
                throw ex5;
            }
            else
            {
                connect.SECTION65C.ip = connect.SECTION65C.ip.Replace("\0", "");

                date = await Reg_PostRequest(Global.cloud_url + "plant/add", Global.customer_account, "", connect.SECTION65C.ip, Get_PLANT_TYPE(), country_picker.Items[country_picker.SelectedIndex], latitude.Text.ToString(), longitude.Text.ToString());
                


                if (date != Global.test_cloud_url)
                {
                    var mydata = JsonConvert.DeserializeObject<Result>(date);

                    if ((mydata.code == 0) && (mydata.message == "success"))
                    {
                        Global.local_customer_account = Global.customer_account;
 
                    }
                }

            }
            
                if ((date != Global.test_cloud_url) && (Is_Press_By_Manual == false))
                {
                    WantToCloudPicker.IsEnabled = false;
                    byte[] mode = BitConverter.GetBytes(1);
                    connect.sendcommands.value1[0] = mode[1];
                    connect.sendcommands.value1[1] = mode[0];
                    connect.RecieveAndCheck(17, 6, 0x9c5C, 1);
                }
#if NewNetworkSetting
            
            //檢查firmware版本
            if (await Need_Inv_CA_Upgrade() == true)
            {
                CA_Upgrade_Parameter parameter_s_for_MainPage = new CA_Upgrade_Parameter();
                parameter_s_for_MainPage.ip = connect.SECTION65C.ip;
                parameter_s_for_MainPage.password = Global.local_customer_account_pwd;
                Global.parameter_s_for_MainPage = parameter_s_for_MainPage;
                Global.From_CloudNewPlantPage_To_NetSetting = true;

                loading.IsRunning = false;
                await loading.FadeTo(0, 1);
                loading_text.IsVisible = false;
                await this.Navigation.PushAsync(new NetSetting());
                return;
            } 

            //檢驗及更新結束

reboot:
            connect.Local_upload_cloud_address_command();
            connect.reboot();
#endif

end:

#if NewNetworkSetting
            }
            catch
            {
                goto reboot;
            }
#endif

            loading.IsRunning = false;
            await loading.FadeTo(0, 1);
            loading_text.IsVisible = false;
            await Application.Current.MainPage.Navigation.PopAsync();

        }
        // ---- moved from CloudNewPlantPage.cs, lines 695-746 ----
        private async Task<string> Reg_PostRequest(string URL, string eml, string pwd,
            string pltnm, string invtp,
            string country, string lat, string lon)
        {

            string json = "";

            try
            {
                /*建立Httppost連線*/
                HttpClient httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(100);

                ///*要傳的資料*/
                var postData = new List<KeyValuePair<string, string>>();


                    //Add custom strings
                    postData.Add(new KeyValuePair<string, string>("email", eml));
                    if (pwd.Length > 0)
                        postData.Add(new KeyValuePair<string, string>("password", pwd));
                    postData.Add(new KeyValuePair<string, string>("plant_name", pltnm));
                    postData.Add(new KeyValuePair<string, string>("inv_model", invtp));
                    postData.Add(new KeyValuePair<string, string>("country", country));
                    postData.Add(new KeyValuePair<string, string>("lat", lat));
                    postData.Add(new KeyValuePair<string, string>("lon", lon));
                
               
                FormUrlEncodedContent content2 = new FormUrlEncodedContent(postData);
                

                string Display_Json_Data = "E:" + Global.customer_account + "PW:" + "" + "PN:" + Global.local_plant_name +
                   "IT:" + Get_PLANT_TYPE() + "CT:" + country + "x:" + latitude.Text.Replace(" ", "") + "y:" + longitude.Text.Replace(" ", "");
                Debug.WriteLine("Display_Json_Data   \n" + Display_Json_Data);
                HttpResponseMessage response = await httpClient.PostAsync(URL, content2);
                if (response.IsSuccessStatusCode)
                {
                    json = await response.Content.ReadAsStringAsync();
                    return json;
                }
                else
                {
                    Debug.WriteLine("NOT_OK:Exception caught    " + response.ToString());
                    return Global.test_cloud_url;
                }

            }
            catch (Exception)
            {
                return Global.test_cloud_url;
            }
        }
        // ---- moved from CloudNewPlantPage.cs, lines 780-789 ----
        async public void Btn_AutoClicked(object sender, EventArgs e)
        {
            if ((CrossConnectivity.Current.IsConnected == false) && (Device.RuntimePlatform == "Android"))
            {
                await DisplayAlert("", "Please check your file download network connection", "OK!");
                return;
            }

            await Check_Location_Info();
        }
        // ---- moved from CloudNewPlantPage.cs, lines 803-939 ----
        private async Task<string> AskPlantID_PostRequest(string URL, string email,
    string plant_name)
        {

            string json = "";

            try
            {
                /*建立Httppost連線*/
                HttpClient httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(300);

                ///*要傳的資料*/
                var postData = new List<KeyValuePair<string, string>>();

                //Add custom strings
                postData.Add(new KeyValuePair<string, string>("email", email));
                postData.Add(new KeyValuePair<string, string>("plant_name", plant_name));

                FormUrlEncodedContent content2 = new FormUrlEncodedContent(postData);

                String Display_Json_Data = "E:" + email + "PN:" + plant_name;
                Debug.WriteLine("Display_Json_Data   \n" + Display_Json_Data);


                HttpResponseMessage response = await httpClient.PostAsync(URL, content2);
                if (response.IsSuccessStatusCode)
                {
                    json = await response.Content.ReadAsStringAsync();
                    return json;
                }
                else
                {
                    Debug.WriteLine("NOT_OK:Exception caught    " + response.ToString());
                    return Global.test_cloud_url;
                }

            }
            catch (Exception)
            {
                return Global.test_cloud_url;
            }
        }

        bool skip_allcountry_flag = false;
        async private void Skip_AllCountryPage()
        {
            gettimezone timezone_data = new gettimezone();
            timezone_data.timezone_list = new all_country_data[Global.total_timezone_count];
            if ((FunctionTable.CheckEquivalent2String(Global.allcountry._allcountry_data, Global.allcountry_data._allcountry_data) == true) ||
                (FunctionTable.CheckEquivalent2String(Global.all_country_data_g._allcountry_data, Global.allcountry_data._allcountry_data) == true))
            {
                timezone_data = JsonConvert.DeserializeObject<gettimezone>(Global.allcountry_data._allcountry_data);
                skip_allcountry_flag = true;
            }
            else if (FunctionTable.CheckEquivalent2String(Global.allcountry._allcountry_data, Global.all_country_data_g._allcountry_data) == true)
            {
                timezone_data = JsonConvert.DeserializeObject<gettimezone>(Global.all_country_data_g._allcountry_data); //解析timezone資料
                skip_allcountry_flag = true;
            }
          bool target_flag = false;
          if (skip_allcountry_flag == true)
          {
              for (int i = 0; (i < Global.total_timezone_count) && (target_flag == false); i++)
              {
                  if (country_picker.Items[country_picker.SelectedIndex] == timezone_data.timezone_list[i].name)
                  {
                      await DisplayAlert("DEBUG Message", "Mika_Check:::" + timezone_data.timezone_list[i].name +
                          "CC:" + timezone_data.timezone_list[i].country_code +
                          "Capital :" + timezone_data.timezone_list[i].capital +
                          "Location :" + timezone_data.timezone_list[i].location, "OK");

                      string latitude_pre_change;
                      string longitude_pre_change;
                      //seperate the location data by 則取前半段和後半段
                      latitude_pre_change = timezone_data.timezone_list[i].location.Substring(0, timezone_data.timezone_list[i].location.IndexOf(','));
                      longitude_pre_change = timezone_data.timezone_list[i].location.Substring(timezone_data.timezone_list[i].location.IndexOf(',') + 1); // Start at after theplus sign.

                      //將經度的負號移除
                      longitude_pre_change = longitude_pre_change.Replace("-", "");
                      longitude.Text = longitude_pre_change; //將位置改為正的
                      latitude.Text = latitude_pre_change; //緯度不變

                      //debug message for achieve extract values
                      await DisplayAlert("DEBUG", "" + latitude.Text + longitude.Text + country_picker.SelectedIndex, "OK!");
                      target_flag = true;
                      break;
                  }
              }
          }
          containerForm.IsVisible = true;
          LocationRadioGroup.IsEnabled = true;
          country_picker.IsEnabled = true;
          Btn_SetPost.IsEnabled = true;
        }
        public async Task<bool> Write_RegDATA()
        {
            Modbus_Output_Log tmpdata3 = new Modbus_Output_Log();
            if (locattion_set == 0)
                tmpdata3.Set_Location = System.Text.Encoding.UTF8.GetBytes("Manual");
            else
                tmpdata3.Set_Location = System.Text.Encoding.UTF8.GetBytes("Automatic");
            tmpdata3.Plant_Name = Local_Plant_Name; //不要塞錯，這是代表案場名稱
            tmpdata3.latitude = float.Parse(latitude.Text, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
            tmpdata3.longitude = float.Parse(longitude.Text, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
            //Only save data after comfirming to send data
            DateTime timedate3 = DateTime.Now;
            tmpdata3.Time = (ushort)timedate3.Hour * 256 * 256 + (ushort)timedate3.Minute * 256 + (ushort)timedate3.Second;
            tmpdata3.Date = (ushort)timedate3.Year * 256 * 256 + (ushort)timedate3.Month * 256 + (ushort)timedate3.Day;
        re_register:
            if (connect.is_here_part1_busy == false)
            {
                connect.is_here_part1_busy = true;
                try
                {
                    connect.Write_Register_And_Check_Modbus_TCP(1, 16, Address.PlanetSetting_Set_Parameters_For_Network_Setting, MangeBit(tmpdata3.Set_Location, latitude.Text, longitude.Text, Local_Timezone));
                    //Remande to restart EMU after sending internet setting
                    connect.is_here_part1_busy = false;
                    return true;
                }
                catch
                {
                    connect.is_here_part1_busy = false; //put it after recovery the variable
                    await DisplayAlert("", Lang_Display[8], "OK!"); //Registration information writing in inverter is failed. Please try it again
                    loading.IsRunning = false;
                    await loading.FadeTo(0, 1);
                    loading_text.IsVisible = false;
                    return false;

                }
            }
            else
            {
                await Task.Delay(1000);
                goto re_register;
            }
        }
        // ---- moved from CloudNewPlantPage.cs, lines 946-1241 ----
        private async Task<bool> Need_Inv_CA_Upgrade()
        {
            bool return_flag = false;
            if (Global.local_web_ok == -1)
            {
                Global.local_firmware_version_to_xx = "0.0.0";
            }
            else if (Global.local_web_ok == 0)
            {
                try
                {
                    ca_upgrade_dlc_firmware_parser mydata =
                                                JsonConvert.DeserializeObject<ca_upgrade_dlc_firmware_parser>(Global.local_data_firmware_version_to_xx);
                    Global.local_firmware_version_to_xx = mydata.dlc_firmware.current_firmware_version.ToString();
                    Global.local_firmware_href_to_xx = mydata.dlc_firmware.firmware_download_url.ToString();
                }
                catch
                {
                    try
                    {
                        cloupgrade_dlc_firmware_parser mydata =
                                                    JsonConvert.DeserializeObject<cloupgrade_dlc_firmware_parser>(Global.local_data_firmware_version_to_xx);
                        Global.local_firmware_version_to_xx = mydata.dlc_firmware.current_firmware_version.ToString();
                        Global.local_firmware_href_to_xx = mydata.dlc_firmware.firmware_download_url.ToString();
                    }
                    catch
                    {
                        //cannot parser data
                         Global.local_firmware_version_to_xx = "0.0.0";
                    }
                }
                
            }
            

            short compare_result0 = FunctionTable.Firmware_Version_Compare(Global.local_firmware_version_to_xx, Global.local_db20_cloud_firmware_52399);
            short compare_result1 = FunctionTable.Firmware_Version_Compare(Global.local_firmware_version_to_54797, Global.local_firmware_version_to_52399);
            short compare_result2 = FunctionTable.Firmware_Version_Compare(Global.local_firmware_version_to_xx, Global.local_db20_cloud_firmware_54797);
            if ((compare_result0 == -1) || (compare_result0 == 0))
            {
                return_flag = true;
                Global.firmware_name_for_CA_Upgrade = "XX";
                Global.local_firmware_version_for_CA_Upgrade = Global.local_firmware_version_to_xx;
            }
            else if ((compare_result1 == -1) || (compare_result1 == 0))
            {
                if ((compare_result2 == -1) || (compare_result2 == 0))
                {
                    return_flag = true;
                    Global.firmware_name_for_CA_Upgrade = "XX";
                    Global.local_firmware_version_for_CA_Upgrade = Global.local_firmware_version_to_xx;
                }
            }

            Debug.WriteLine("db20" + Global.local_db20_cloud_firmware_52399 + "current_firmware_version" + Global.local_firmware_version_to_xx);
            Debug.WriteLine("db20" + Global.local_db20_cloud_firmware_54797 + "current_firmware_version" + Global.local_firmware_version_to_xx);
#if  OBROLIX_RW1
            return_flag = false;
#endif
            return return_flag;
        }


        public async void Start_CA_Upgrade()
        {
            Should_be_upgrade_version = Global.local_firmware_version_for_CA_Upgrade;
            try
            {
#if NewNetworkSetting
                if (true == connect.Switch_Modbusmaster(false))
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        await Task.Delay(2000);
                        IOS_Socket_ReConnect();
                        await Task.Delay(2000);
                    }
                    else
                    { await Task.Delay(2000); }
                }
#endif
                if (connect.is_here_part1_busy == false)
                {
                    var connect2 = new Modbus();

#if NewNetworkSetting

    re2:

                    connect.is_here_part1_busy = true;
                    while (true)
                    {
                        string ip_range;
                        if (CrossConnectivity.Current.IsConnected == true)
                            ip_range = Global.cloud_check_internet_status_ip;
                        else
                            ip_range = "8.8.8.8";
                        if (FunctionTable.isIpOnline(ip_range, 80) == true)
                        {
                            connect.is_here_part1_busy = false;
                            break;
                        }
                        else
                        {
                            await Task.Delay(8000);
                        }
                    }
                    if (false == connect.Switch_Modbusmaster(false))
                    {
                        goto re2;
                    }
#endif
                Panel_To_Upgrade:
                    //以不想寫的方式將Panel搬到寫入網路FW區
                    connect2.cloud = false;
                    connect2.CA_uploadUartFirmware();

                    while (true)
                    {

                        page_for_busy_check = FunctionTable.GetCurrentPage();

                        if (Global.is_connection_timeout == true)
                        {
                            Global.is_connection_timeout = false;
                            goto Panel_To_Upgrade;
                        }

                        if (connect.is_here_part1_busy == true)
                            await Task.Delay(10);
                        else
                        {
                            if (page_for_busy_check.GetType() == typeof(ClearFlash))
                                await Task.Delay(5000);

                            if ((page_for_busy_check.GetType() != typeof(DownLoadPage)) || (connect.Right_to_Upgrade_Firmware_State != 0)
                                || (connect.Last_Checksum_OK != 10))
                            {
                                if (connect.SECTION65C.fw_version == Convert.ToUInt32(Should_be_upgrade_version))
                                    break;
                            }
                            await Task.Delay(10);
                        }
                    }
                }
                else
                {
                    await DisplayAlert("", Lang_Display[63], "OK!"); //無法進入CleanUpgrade，因為is_here_busy == true
                }

                await DisplayAlert("", Lang_Display[64], "OK!"); //Update completed

#if NewNetworkSetting
#if OBROLIX_ES1
                connect.sendcommands.value1 = new byte[]
                    { 0x00, 0x02 };
                connect.Write_Register_And_Check(17, 6, Address.PlanetSetOpMode, connect.sendcommands.value1); // switch to planet mode
                connect.Write_Register_And_Check(17, 6, 0x9c5C, 2); // reset
                await Task.Delay(15000);
                NrtResultProcessing(0);  //new version can be connected by driect press back button
#elif OBROLIX_RW1
                await Task.Delay(8000);
                NrtResultProcessing(0);  //new version can be connected by driect press back button
#endif
#elif OBROLIX_ES1
                connect.RecieveAndCheck(17, 6, 0x9c5C, 0);
                EnvVariables.from_cloudsetting_b = 1;
                await Navigation.PushAsync(new LoadingPage());
#endif

            }
            catch (Exception ex)
            {
                await DisplayAlert(Lang_Display[56], Lang_Display[39] + " " + ex.Source + " " + ex.Message + " " + ex.ToString(), "OK!");
            }

        }

        public async Task<int> test_internet()
        {
            try
            {
                /*建立Httppost連線*/
                HttpClient httpClient = new HttpClient();

                Uri RequestUri = new Uri("http://www.microsoft.com");

                try
                {
                    HttpResponseMessage response = await httpClient.GetAsync(RequestUri);
                    if (response.IsSuccessStatusCode)
                        return 0;
                    else
                        return 1;
                }
                catch
                {
                    //exception the no internet
                }

                return 1;

            }
            catch
            {
                return 1;
            }
        }

        private async Task<bool> Check_Location_Info()
        {
            //首先檢查位置是否開啟或沒有同意

            if ((Device.RuntimePlatform == "Android"))
            {
                /*
                 * Gets the current GPS location of the mobile device 
                 */
#if GPS2_ENABLED
                GPS2 gpspr = new GPS2();
                try
                { gpspr.checkGPS(); }
                catch
                {
                    EnvVariables.readgps = "";
                    EnvVariables.readgpscount = 0;
                }
#elif GPS1_ENABLED
                MyLocation gpspr = new MyLocation();
                try
                { gpspr.checkGPS(); }
                catch
                {
                    EnvVariables.readgps = "";
                    EnvVariables.readgpscount = 0;
                }
          
#endif
                if (EnvVariables.readgps == "")
                {
                    await DisplayAlert("", Lang_Display[32], "OK!"); //Location determination failed
                    return false;
                }
                else
                {
                    EnvVariables.readgps = null;
                    EnvVariables.readgpscount = 0;
                }
            
            }


            if (Device.RuntimePlatform == "iOS")
            {
                /*
 * Gets the current GPS location of the mobile device 
 */
                try
                {
#if GPS2_ENABLED
                    GPS2 gpspr = new GPS2();
                    try
                    { gpspr.checkGPS(); }
                    catch
                    {
                        EnvVariables.readgps = "";
                        EnvVariables.readgpscount = 0;
                    }
#endif



                    await Task.Delay(1000);

                    if (EnvVariables.readgps == "")
                    {
                        await DisplayAlert("", Lang_Display[32], "OK!"); //Location determination failed
                        return false;
                    }
                    else
                    {
                        EnvVariables.readgps = null;
                        EnvVariables.readgpscount = 0;

                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("", Lang_Display[32], "OK!"); //Location determination failed
                    return false;
                }

            }


            return true;
        }
        // ---- moved from CloudNewPlantPage.xaml.cs, lines 34-45 ----
        public CloudNewPlantPage()
		{
			// Builds every control in code, so it has to run before the pickers below get their
			// sources.
			InitializeComponent();
            Title = "New Plant";
			
            //Picker Source
            model_picker.ItemsSource = ConstParameters.ModelArray;
            country_picker.ItemsSource = ConstParameters.CountryArray;

        }
        // ---- moved from CloudNewPlantPage.xaml.cs, lines 312-517 ----
		protected async override void OnAppearing()
		{
			base.OnAppearing();
			string setting_id= await Settings.Get(SettingKey.SelectedPlantId);
			// An empty stored id means a new plant. Otherwise the saved plant is loaded and its
			// fields are filled in for editing.
			if (setting_id != "")
			{
				querycloudplantResult theplant= await Tools.Myhttp.getOneCloudPlant(setting_id);
				plant_name.Text= theplant.plant_name;
				latitude.Text= theplant.lat;
				longitude.Text= theplant.lng;
				foreach (DictionaryEntry de in ConstParameters.ModelArray)
				{
					if (theplant.model == (string)de.Key)
					{
						// The plant's model key is matched against the array key, but the picker
						// shows the value. Setting it raises SelectedIndexChanged, which stores
						// the choice in ConstParameters.
						model_picker.SelectedItem = (string)de.Value;
						break;
					}
				}
				// Country Picker
				foreach (DictionaryEntry de in ConstParameters.CountryArray)
				{
					if (theplant.country== (string)de.Key)
					{
						country_picker.SelectedItem = (string)de.Value;
						break;
					}
				}
			}

		}
		
        void model_pickerSelectedIndexChanged(object sender, System.EventArgs e)
        {
            // SelectedIndex is -1 when nothing is picked, and indexing Items with it would throw.
            if (model_picker.SelectedIndex != -1)
            {
                string key = model_picker.Items[model_picker.SelectedIndex];
                // The choice lives in shared ConstParameters because the SET handler reads it from
                // there, not from the picker.
                ConstParameters.selectedModel = ConstParameters.ModelArray[key];
            }
        }
        void country_pickerSelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (country_picker.SelectedIndex != -1)
            {
                string key = country_picker.Items[country_picker.SelectedIndex];
                ConstParameters.selectedCountry = ConstParameters.CountryArray[key];
            }
        }

        public void LocationRadioGroup_CheckedChanged(object sender, int e)
        {
            // Compares against the button's visible text, so renaming "Auto" changes which choice
            // shows the Get/Manual buttons.
            if (LocationRadioGroup.rads[e].Text == "Auto")
            {
                SL_GetLocation.IsVisible = true;
			}
            else
            {
                SL_GetLocation.IsVisible = false;
            }
        }

        // Btn_Auto
        public async void Btn_AutoClicked(object sender, EventArgs e)
        {
            // Disabled while a lookup runs so a second request cannot start. Both exit paths below
            // turn them back on.
            LocationRadioGroup.IsEnabled = false;
            Btn_Auto.IsEnabled = false;
            var locator = DependencyService.Get<IGeolocator>();
            locator.DesiredAccuracy = 100;
            if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
            {
                //handle not available
                await DisplayAlert("Sorry", "Unable to get your position", "OK");
                LocationRadioGroup.IsEnabled = true;
                Btn_Auto.IsEnabled = true;
                return;

            }

            // A failure or a lookup that takes longer than 10 s ends up in the catch, and the
            // fields keep their old text.
            try
            {
                //Get Location
                var position = await locator.GetPositionAsync(timeoutMilliseconds: 10000);
                // F6 keeps six decimals, e.g. 25.0339639 becomes "25.033964".
                latitude.Text = position.Latitude.ToString("F6");
                longitude.Text = position.Longitude.ToString("F6");
            }
            catch
            {
                //Deal with error
                await DisplayAlert("Error", "Getting Location Fail", "OK");

            }
            LocationRadioGroup.IsEnabled = true;
            Btn_Auto.IsEnabled = true;
        }

        // Btn_Manual
        public async void Btn_ManualClicked(object sender, EventArgs e)
        {
            bool auto_check = await this.DisplayAlert("Confirm", "Correct your location may improve the accuracy of the weather radar forecast, and it is also important information for researching abnormal weather situations.", "April your location", "Cancel");
            if (!auto_check)
            {
                return;
            }

            var popPage_gmap = new popuppage_googlemap();
			// The map opens at the typed point only when both fields have text.
			if (latitude.Text != "" && longitude.Text != "")
			{
				popPage_gmap.Init_GoogleMap(Convert.ToDouble(latitude.Text), Convert.ToDouble(longitude.Text));
			}
			await Navigation.PushPopupAsync(popPage_gmap);
            // The coordinates are copied back only when cancel_flag is false.
            if (popPage_gmap.cancel_flag == false)
            {
                latitude.Text = popPage_gmap.latitude.Text;
                longitude.Text = popPage_gmap.longitude.Text;
            }
        }


        // Btn_SetPost
        async void Btn_RegPostClicked(object sender, EventArgs e)
        {
            // The owner picked at login supplies the account and token for the request.
            var selectedOwner = ConstParameters.opts[loginPage.uistatus.selectedOwnerIndex];
			// The first empty field raises an alert and nothing is sent.
			if (string.IsNullOrEmpty(plant_name.Text))
            {
                await this.DisplayAlert("Error", "No plant name entered", "OK");
            }
            else if (string.IsNullOrEmpty(latitude.Text))
            {
                await this.DisplayAlert("Error", "No latitude entered", "OK");
            }
            else if (string.IsNullOrEmpty(longitude.Text))
            {
                await this.DisplayAlert("Error", "No longitude entered", "OK");

            }
            else
            {
                // Kept disabled until the reply arrives so the same plant is not sent twice.
                Btn_SetPost.IsEnabled = false;

                loading.IsVisible = true;
                loading.IsRunning = true;

                loading_text.IsVisible = true;
                loading_text.Text = "Sending...";


                // An empty id registers a new plant, and a stored id edits that plant. Both use
                // action 1.
                var setting_id = await Settings.Get(SettingKey.SelectedPlantId);
                var myns = new SetPostRequest();
                myns.device_id = HardwareInformation.getModifiedDevideId();
                myns.account_id = selectedOwner.username;
                myns.token = selectedOwner.token;
                myns.action = 1;
                myns.model = ConstParameters.selectedModel.Key;
                myns.plant_name = EmojiConvert.ToMarkedEmojiString(plant_name.Text);
                myns.lat = latitude.Text;
                myns.lng = longitude.Text;
                myns.country = ConstParameters.selectedCountry.Key;
                myns.id = setting_id;

                string _url = ConstValues.URL_QUERYSETPOST;
				// Only urlInfo goes to the server. myns just gathers the values.
				var urlInfo = new UrlInfo(_url);
				urlInfo.AddField("device_id", HardwareInformation.getModifiedDevideId());
                urlInfo.AddField("account_id", selectedOwner.username);
                urlInfo.AddField("token", selectedOwner.token);
                urlInfo.AddField("action", 1);
                urlInfo.AddField("model", myns.model);
                urlInfo.AddField("plant_name", myns.plant_name);
                urlInfo.AddField("lat", myns.lat);
                urlInfo.AddField("lng", myns.lng);
                urlInfo.AddField("country", myns.country);
                urlInfo.AddField("id", myns.id);
                var res = await Tools.Myhttp.queryserverpost(urlInfo);

                loading.IsVisible = false;
                loading.IsRunning = false;
                loading_text.IsVisible = false;

                await this.DisplayAlert("Result", res.result, "OK");
                // Closes the page with PopModalAsync, so it must have been pushed modally.
                await Navigation.PopModalAsync();
                Btn_SetPost.IsEnabled = true;
            }

        }
    }
}
