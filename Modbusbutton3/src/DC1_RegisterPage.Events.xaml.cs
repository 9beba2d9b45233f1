/*
 * Validates a registration form, registers the account with or without a cloud plant over HTTP,
 * saves the credentials and chooses the next page. Registration_Events attaches one async handler
 * to the email entry's Completed event and makes the REGISTER button raise that same event, so
 * both run one path. The handler checks fields in a fixed order, either throwing one of the shared
 * exception fields or showing an alert and returning. It then brings up Wi-Fi and internet through
 * the WiFi_Control_Center popup, posts the form, and on a "0" reply stores settings and replaces
 * MainPage. btn_isRunning, the loading indicator and the button's enabled state are set together
 * at the start, and most exits clear them together. OnAppearing marks DC1 commissioning as started
 * and calls Btn_qq.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



using XLabs.Forms;

using System.Net.Http;
using ModernHttpClient;

using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace Modbusbutton3
{
    public partial class DC1_RegisterPage : ContentPage
    {
        /// <summary>
        /// Each instance is created once per page and thrown as is. The catch block compares by
        /// reference (err == exN), so only these exact objects select their message. Any other
        /// exception falls to the generic branch.
        /// </summary>
        Exception ex0 = new Exception("Internet fail exception");
        Exception ex1 = new Exception("reg_email length exception");
        Exception ex2 = new Exception("reg_email format exception");
        Exception ex3 = new Exception("pwd length exception");
        Exception ex4 = new Exception("reg_pw rule check exception");
        Exception ex5 = new Exception("Did not choose whether want to cloud");
        Exception ex6 = new Exception("Country Picker do not set index");
        Exception ex7 = new Exception("Invert Type or Country Picker do not set index");
        Exception ex8 = new Exception("Plant Name length exception");
        Exception ex9 = new Exception("Plant name and Email already registed!!");
        Exception ex10 = new Exception("Location information is wrong!!");
        Exception ex11 = new Exception("The password and Check Password is different!!");
        Exception ex12 = new Exception("Plant Name can't have symbol.");

        /// <summary>
        /// Reentrancy guard. While one registration run is in progress, another Completed or button
        /// press returns early instead of starting a second run.
        /// </summary>
        Boolean btn_isRunning = false;

        /// <summary>Wires the registration (the email's Completed and the REGISTER button); the constructor calls it.</summary>
        void Registration_Events()
        {
            // The lambda only queues the real work on the main thread and returns at once. The
            // queued async action keeps running across its awaits until it finishes.
            reg_email.Completed += (object sender, EventArgs e) =>
            {
                Device.BeginInvokeOnMainThread(new Action(async () =>
                {
                    // Scan_Target is chosen before the reentrancy check, so it is reassigned even
                    // when a run is already in progress. Picker index 0 gives 6. Any other index,
                    // including -1 (nothing chosen), gives 7 and marks DC1 commissioning as
                    // started. Without first installation the target is 4.
                    if (Need_First_Installation)
                    {
                        if (Choose_DC1_H3A_Picker.SelectedIndex == 0)
                        {
                            WiFi_Control_Center.Scan_Target = 6;
                        }
                        else
                        {
                            Global.Is_Starting_DC1_Commission = true;
                            WiFi_Control_Center.Scan_Target = 7;
                        }
                    }
                    else
                    {
                        WiFi_Control_Center.Scan_Target = 4;
                    }

                    if (btn_isRunning)
                    {
                        return;
                    }

                    // These four settings form the busy state. Every alert-and-return below must
                    // restore all four, because those returns bypass the reset at the end of the
                    // try.
                    btn_isRunning = true;
                    loading.IsRunning = true;
                    loading.IsVisible = true;
                    Btn_RegPost.IsEnabled = false;

                    try
                    {
                        reg_email.TextColor = Color.Black;
                        if (ASCII.IsValidMail(reg_email.Text))
                        {
                            if ((reg_email.Text.Length < 5) || (reg_email.Text.Length > 64))
                            {
                                reg_email.TextColor = Color.Red;

                                throw ex1;
                            }

                            if ((reg_email.Text.Length % 2) == 1)
                            {
                                ASCII.ASC(reg_email.Text + Convert.ToChar(0));
                            }
                            else
                            {
                                ASCII.ASC(reg_email.Text);
                            }
                        }
                        else
                        {
                            reg_email.TextColor = Color.Red;

                            throw ex2;
                        }


                        Byte[] mydata_PW_8_16;

                        reg_pw.TextColor = Color.Black;
                        // The length must be within 8..16 before the asynchronous rule check runs.
                        // Seven characters throws ex3, and the Lang_Display[7] message shown here
                        // for a failed Check_Password is the same one ex3 uses.
                        if ((reg_pw.Text.Length < 8) || (reg_pw.Text.Length > 16))
                        {
                            reg_pw.TextColor = Color.Red;

                            throw ex3;
                        }
                        //---20181008 檢查 密碼正確性
                        var pw_check_pass = await Check_Password(reg_pw.Text);
                        // A failed check shows an alert instead of throwing, so the busy state is
                        // reset by hand before returning.
                        if (pw_check_pass.Item1 == false)
                        {
                            reg_pw.TextColor = Color.Red;
                            loading.IsRunning = false;
                            loading.IsVisible = false;
                            Btn_RegPost.IsEnabled = true;
                            btn_isRunning = false;

                            await DisplayAlert("", Lang_Display[7], "OK");
                            return;
                        }


                        // A space or control character is refused (a non-ASCII one reads as '?'),
                        // and the letter and digit counts below require at least one of each.
                        // "abcdefgh" fails the digit check, and "12345678" fails the letter check.
                        int digit_count = 0, alphabet_count = 0, symbol_count = 0;
                        List<Int32> chk_alpha_list = new List<Int32>();  //可以放在class里，風格比較緊湊，讓用者知道哪些符號可用
                        chk_alpha_list.Add(Convert.ToInt32('@'));
                        chk_alpha_list.Add(Convert.ToInt32('.'));


                        // Each byte of the converted password must pass IsValidCharAndSymbol. The
                        // first failing byte throws ex4, and no later checks run.
                        mydata_PW_8_16 = ASCII.ASC(reg_pw.Text);
                        for (int i = 0; i < mydata_PW_8_16.Length; i++)
                        {
                            if (ASCII.IsValidCharAndSymbol((Byte)mydata_PW_8_16[i]) == false)
                            {
                                reg_pw.TextColor = Color.Red;

                                throw ex4;
                            }
                        }


                        // This loop counts ASCII letters, digits and '@' or '.' characters, using
                        // chk_alpha_list as the symbol set. Other accepted symbols are counted in
                        // none of the three totals.
                        for (int i = 0; i < reg_pw.Text.Length; i++)
                        {
                            char chCur = reg_pw.Text[i];

                            if (((chCur >= 'a') && (chCur <= 'z')) || ((chCur >= 'A') && (chCur <= 'Z')))
                            {
                                alphabet_count++;
                            }
                            else if ((chCur >= '0') && (chCur <= '9'))
                            {
                                digit_count++;
                            }
                            else if (chk_alpha_list.IndexOf(Convert.ToInt32(chCur)) != -1)
                            {
                                symbol_count++;
                            }


                        }

                        // The letter check comes before the digit check, so "12345678" shows
                        // Lang_Display[28] and "abcd1234" passes both.
                        if (alphabet_count == 0)
                        {
                            await DisplayAlert("", Lang_Display[28], "OK");

                            loading.IsRunning = false;
                            loading.IsVisible = false;
                            Btn_RegPost.IsEnabled = true;
                            btn_isRunning = false;

                            return;
                        }

                        if (digit_count == 0)
                        {
                            await DisplayAlert("", Lang_Display[29], "OK");

                            loading.IsRunning = false;
                            loading.IsVisible = false;
                            Btn_RegPost.IsEnabled = true;
                            btn_isRunning = false;

                            return;
                        }

                        // The confirmation field is compared only after the content rules pass. A
                        // nonzero result from string.Compare means the two entries differ, and
                        // ex11 is thrown.
                        if (string.Compare(reg_pw.Text, reg_pw2.Text) != 0)
                        {
                            throw ex11;
                        }


                        //---20180322 Add ComboBox to ask user whether want to cloud
                        if (WantToCloudPicker.SelectedIndex == -1)
                        {
                            // -1 means nothing was chosen. Index 1 means cloud and index 0 means
                            // no cloud. From here on the code uses both SelectedIndex and
                            // is_wantToCloud to mean the same choice.
                            throw ex5;
                        }

                        int is_wantToCloud = -1;

                        if (WantToCloudPicker.SelectedIndex == 1)
                        {
                            is_wantToCloud = 1;
                            Global.WantToCloud = 1;
                        }
                        else if (WantToCloudPicker.SelectedIndex == 0)
                        {
                            is_wantToCloud = 0;
                            Global.WantToCloud = 0;
                        }


                        //撰寫註冊 Plant_number 選 Y的狀況
                        if (WantToCloudPicker.SelectedIndex == 1)
                        {
                            plant_name.TextColor = Color.Black;
                            // Cloud registration requires a plant name of 1..16 characters with no
                            // special characters. Text "" throws ex8, and a 17-character name also
                            // throws ex8.
                            if ((plant_name.Text.Length < 1) || (plant_name.Text.Length > 16))
                            {
                                plant_name.TextColor = Color.Red;

                                throw ex8;
                            }

                            if (Check_Plant_Name_Special_Character(plant_name.Text) == false)
                            {
                                plant_name.TextColor = Color.Red;

                                throw ex12;
                            }

                            if (WantToCloudPicker.SelectedIndex == 1)
                            {
                                //---20181008 plant type picker
                                if (PlantTypePicker.SelectedIndex <= 0)
                                {
                                    await DisplayAlert("", Lang_Display[37], "ok");

                                    loading.IsRunning = false;
                                    loading.IsVisible = false;
                                    Btn_RegPost.IsEnabled = true;
                                    btn_isRunning = false;

                                    return;
                                }

                                //---20180322 時區picker
                                if (TimeZone_picker.SelectedIndex < 0)
                                {
                                    await DisplayAlert("", Lang_Display[38], "OK");

                                    loading.IsRunning = false;
                                    loading.IsVisible = false;
                                    Btn_RegPost.IsEnabled = true;
                                    btn_isRunning = false;

                                    return;
                                }


                                // The time zone is stored as the picker's item text, and the plant
                                // type is stored as its index.
                                Global.Time_Zone = (string)TimeZone_picker.SelectedItem;

                                //---20181008 plant type picker
                                Global.Plant_Type = PlantTypePicker.SelectedIndex;
                            }
                        }



                        //country檢查
                        string myCountry = "Null";

                        if (country_picker.SelectedIndex >= 0)
                        {
                            myCountry = country_picker.Items[country_picker.SelectedIndex];
                            Settings.cloud_country = myCountry;
                            Global.cloud_country = myCountry;
                        }
                        else
                        {
                            // Only cloud registration gets here, because index -1 already threw
                            // ex5. So a missing country throws ex6 only when cloud is chosen.
                            if (WantToCloudPicker.SelectedIndex != 0)
                            {
                                throw ex6;

                            }
                        }


                        //country or model is not picked
                        if (model_picker.SelectedIndex == -1 || country_picker.SelectedIndex == -1)
                        {
                            if (WantToCloudPicker.SelectedIndex != 0)
                            {
                                throw ex7;

                            }
                        }

                        //---20180322 是否需要設定 Location
                        if (WantToCloudPicker.SelectedIndex == 1)
                        {

                            // Cloud mode requires a location mode, then normalises both
                            // coordinates.
                            if (LocationRadioGroup.SelectedIndex < 0)
                            {
                                await DisplayAlert("", Lang_Display[39], "OK");

                                loading.IsRunning = false;
                                loading.IsVisible = false;
                                Btn_RegPost.IsEnabled = true;
                                btn_isRunning = false;

                                return;

                            }

                            try
                            {
                                // The coordinate is parsed with invariant culture (a '.' decimal
                                // point) and rounded to 6 decimals. For example, "25.0330123"
                                // becomes "25.033012" and "121.5" becomes "121.500000".
                                latitude.Text = Math.Round(Convert.ToDouble(latitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                // On a parse failure the field turns red and Press() runs with
                                // Is_Press_By_Manual cleared. Only a false result aborts with
                                // ex10. On true, the field's current text is used as is.
                                latitude.TextColor = Color.Red;

                                Is_Press_By_Manual = false;

                                if (await Press() == false)
                                {
                                    throw ex10;
                                }
                            }


                            try
                            {
                                longitude.Text = Math.Round(Convert.ToDouble(longitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                longitude.TextColor = Color.Red;

                                Is_Press_By_Manual = false;

                                if (await Press() == false)
                                {
                                    throw ex10;
                                }
                            }



                        }


                        //---20180322 沒選換流器就進行註冊
                        if (Need_First_Installation && (Choose_DC1_H3A_Picker.SelectedIndex < 0))
                        {
                            await DisplayAlert("", Lang_Display[40], "OK");

                            loading.IsRunning = false;
                            loading.IsVisible = false;
                            Btn_RegPost.IsEnabled = true;
                            btn_isRunning = false;

                            return;
                        }


                        // For targets 6 and 7 the popup is opened first. This method then polls
                        // Is_Selecting_Device once per second, so the popup must clear that flag
                        // or this run never continues.
                        if (WiFi_Control_Center.Scan_Target != 4)
                        {
                            await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                            while (WiFi_Control_Center.Is_Selecting_Device)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }

                        }


                        // There is no retry limit. The page stays in this loop, reopening the
                        // popup with target 4, until test_internet returns 200 (online).
                        while (await test_internet() != 200)
                        {
                            WiFi_Control_Center.Scan_Target = 4;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);


                            while (WiFi_Control_Center.Is_Selecting_Device)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }

                        }



                        string action = "none";


                        // Both name fields are overwritten with the literal two-apostrophe text
                        // before posting, so whatever the user typed there is not sent.
                        string FB_first = "''";
                        string FB_last = "''";

                        username.Text = FB_first;
                        family_name.Text = FB_last;

                        string Data;


                        // The cloud request also carries the plant name, action, country and
                        // coordinates. The no-cloud request sends only the account fields and the
                        // cloud flag. Both post to rm_app_reg.php, and the reply text decides what
                        // follows.
                        if (is_wantToCloud == 1)
                        {
                            //撰寫註冊 Plant_number 選 Y的狀況
                            Data = await Reg_PostRequest(WebURL.URL + "rm_app_reg.php", gender.SelectedIndex.ToString(), this.username.Text, this.family_name.Text, this.reg_email.Text,
                                                          this.reg_pw.Text, is_wantToCloud.ToString(), this.plant_name.Text, action, myCountry, this.latitude.Text, this.longitude.Text);
                        }
                        else
                        {
                            //撰寫註冊 Plant_number 選 N的狀況
                            Data = await Reg_PostRequest_NoCloud(WebURL.URL + "rm_app_reg.php", gender.SelectedIndex.ToString(), this.username.Text, this.family_name.Text, this.reg_email.Text,
                                                                this.reg_pw.Text, is_wantToCloud.ToString());
                        }


                        // A reply of "99" shows Lang_Display[3] and reopens the Wi-Fi popup with
                        // target 4, then falls through. Any reply other than "0" ends at the
                        // busy-state reset with nothing saved.
                        if (string.Compare(Data, "99") == 0)
                        {
                            await DisplayAlert("", Lang_Display[3], "ok");

                            WiFi_Control_Center.Scan_Target = 4;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                            while (WiFi_Control_Center.Is_Selecting_Device)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                        }

                        if (string.Compare(Data, "0") == 0)
                        {
                            // The plant id is requested with the same email and plant name. The
                            // returned id goes into Global.cloud_plantname, while
                            // Settings.cloud_plantname keeps the typed name.
                            string Plant_id = await AskPlantID_PostRequest(WebURL.URL + "/includes/app_get_plt_id.php", this.reg_email.Text, this.plant_name.Text);

                            //---20180803 保存Inverter的重要資訊至Setting內
                            Settings.Cloud_Email = this.reg_email.Text;
                            Settings.Cloud_Pw = this.reg_pw.Text;

                            Global.cloud_email = this.reg_email.Text;
                            Global.cloud_pw = this.reg_pw.Text;

                            Settings.cloud_gender = gender.SelectedIndex.ToString();
                            Settings.cloud_username = this.username.Text;
                            Settings.cloud_familyname = this.family_name.Text;
                            Settings.cloud_plantname = this.plant_name.Text;
                            Global.cloud_plantname = Plant_id;


                            // Indices up to 7 give Choose_Model 0, and 8 or more give 1. An
                            // unpicked model (-1), possible only without cloud, also gives 0.
                            if (model_picker.SelectedIndex <= 7)
                            {
                                Global.Choose_Model = 0;
                            }
                            else if (model_picker.SelectedIndex >= 8)
                            {
                                Global.Choose_Model = 1;
                            }


                            Global.Add_Inverter_or_Plant = 1;


                            if (is_wantToCloud == 1)
                            {
                                // Reading Items[SelectedIndex] is reached only in cloud mode,
                                // where ex7 already ensured a model was picked.
                                Settings.cloud_Model = model_picker.Items[model_picker.SelectedIndex];
                                Settings.cloud_countryIndex = country_picker.SelectedIndex;
                                Global.cloud_latitude = this.latitude.Text;
                                Global.cloud_longitude = this.longitude.Text;
                                Settings.WantToCloud = 1;  //1=true
                            }
                            else
                            {
                                Settings.WantToCloud = 0;
                            }



                            Global.cloud_inv_number = "1";
                            // An empty Remember_Password is stored after a successful
                            // registration.
                            Settings.Remember_Password = "";

                            if (Need_First_Installation)
                            {
                                Global.Main_Entry = 3;    // 匯出DC1後直接進到設定監控各項數值頁面
                                Global.IsLogged = 1;  //1=true --- 開啟OnAppearing要判斷Plant_id 是否存在

                                // The guard is cleared before navigating. The final reset still
                                // runs after the navigation branches unless a return skips it.
                                btn_isRunning = false;
                                if (is_wantToCloud == 1)
                                {
                                    Settings.First_INSTALL = 1;
                                    // This branch uses the stored Settings.Choose_DC1_H3A, not the
                                    // picker. A value other than 0 or 1 leads to no navigation,
                                    // and the run ends at the reset below.
                                    if (Settings.Choose_DC1_H3A == 0)
                                    {
                                        // A nonzero result from test_inverter shows
                                        // Lang_Display[41] and opens the Wi-Fi popup with target
                                        // 2. Execution then waits until the selection finishes.
                                        if (test_inverter() != 0)  //代表換流器存在
                                        {
                                            await DisplayAlert("", Lang_Display[41], "ok");

                                            WiFi_Control_Center.Scan_Target = 2;
                                            await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                                            while (WiFi_Control_Center.Is_Selecting_Device)
                                            {
                                                await Task.Delay(TimeSpan.FromSeconds(1));
                                            }

                                        }


                                        // When an upgrade is needed this returns at once.
                                        // btn_isRunning is already false, but the loading
                                        // indicator stays on and the button stays disabled.
                                        if (await CheckNeedCAUpgrade())
                                        {
                                            return;
                                        }
                                        else
                                        {
                                            Modbus ModbusPostclass = new Modbus();  //使用Modbus古法
                                            // A nonzero value read back leads to
                                            // Check_Reconnect (registration and clock into the inverter). Zero opens AllCountryPage.
                                            ModbusPostclass.RecieveAndCheck(1, 3, 797, 1);
                                            // The value read back selects between Check_Reconnect,
                                            // called with this page as sender, and a fresh
                                            // AllCountryPage.
                                            if (ModbusPostclass.bytetovalue(ModbusPostclass.recievedata, 1) != 0)
                                            {
                                                Check_Reconnect(this, EventArgs.Empty);
                                            }
                                            else
                                            {
                                                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new AllCountryPage());
                                            }
                                        }
                                    }
                                    else if (Settings.Choose_DC1_H3A == 1)
                                    {
                                        Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new DC1_Connection_InverterPage());
                                    }



                                }
                                else
                                {
                                    // Without cloud, Main_Entry becomes 1, replacing the 3 set
                                    // above. Value 0 opens MainPage and value 1 opens the DC1
                                    // connection page.
                                    Settings.First_INSTALL = 1;
                                    Global.Main_Entry = 1;

                                    if (Settings.Choose_DC1_H3A == 0)
                                    {
                                        Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new MainPage());
                                    }
                                    else if (Settings.Choose_DC1_H3A == 1)
                                    {
                                        Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new DC1_Connection_InverterPage());
                                    }

                                }

                            }
                            else
                            {
                                // When this is not a first installation, any successful
                                // registration goes back to the login page.
                                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new LoginPage());

                                //在Login 判斷是否有Plant_id -------20180803
                            }


                        }

                        // Normal completion, including the error-reply and navigation paths,
                        // clears the busy state and ends DC1 commissioning. The catch block does
                        // not clear Is_Starting_DC1_Commission.
                        btn_isRunning = false;
                        loading.IsRunning = false;
                        loading.IsVisible = false;
                        Btn_RegPost.IsEnabled = true;
                        Global.Is_Starting_DC1_Commission = false;
                    }
                    catch (Exception err)
                    {
                        // Reference comparison maps each thrown field to its Lang_Display message.
                        // ex12 uses index 44, and the others use 4 through 15 in order.
                        if (err == ex0)
                        {
                            await DisplayAlert("", Lang_Display[4], "ok");
                        }
                        else if (err == ex1)
                        {
                            await DisplayAlert("", Lang_Display[5], "ok");
                        }
                        else if (err == ex2)
                        {
                            await DisplayAlert("", Lang_Display[6], "ok");
                        }
                        else if (err == ex3)
                        {
                            await DisplayAlert("", Lang_Display[7], "ok");
                        }
                        else if (err == ex4)
                        {
                            await DisplayAlert("", Lang_Display[8], "ok");
                        }
                        else if (err == ex5)
                        {
                            await DisplayAlert("", Lang_Display[9], "ok");
                        }
                        else if (err == ex6)
                        {
                            await DisplayAlert("", Lang_Display[10], "ok");
                        }
                        else if (err == ex7)
                        {
                            await DisplayAlert("", Lang_Display[11], "ok");
                        }
                        else if (err == ex8)
                        {
                            await DisplayAlert("", Lang_Display[12], "ok");
                        }
                        else if (err == ex9)
                        {
                            await DisplayAlert("", Lang_Display[13], "ok");
                        }
                        else if (err == ex10)
                        {
                            await DisplayAlert("", Lang_Display[14], "ok");
                        }
                        else if (err == ex11)
                        {
                            await DisplayAlert("", Lang_Display[15], "ok");
                        }
                        else if (err == ex12)
                        {
                            await DisplayAlert("", Lang_Display[44], "ok");
                        }
                        else
                        {
                            // Any other exception, such as one raised by the HTTP requests or
                            // Check_Password, shows Lang_Display[16] and reopens the Wi-Fi popup
                            // with target 4. Execution waits until the selection ends.
                            await DisplayAlert("", Lang_Display[16], "ok");

                            WiFi_Control_Center.Scan_Target = 4;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                            while (WiFi_Control_Center.Is_Selecting_Device)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                        }

                        // These lines restore the busy state after every handled exception, so the
                        // form can be submitted again.
                        btn_isRunning = false;
                        loading.IsRunning = false;
                        loading.IsVisible = false;
                        Btn_RegPost.IsEnabled = true;
                    }

                }));
            };




            // The button raises the email entry's Completed event, so clicking REGISTER and
            // finishing the email entry run the same handler and share the same reentrancy guard.
            Btn_RegPost.Clicked += (object sender, EventArgs e) =>
            {
                reg_email.SendCompleted();
            };



        }





        protected override void OnAppearing()
        {
            // The flag is set before Btn_qq runs, on every appearance of the page, so the handler
            // that reads it sees commissioning as started.
            Global.Is_Starting_DC1_Commission = true;  //For Choose_DC1_H3A_Picker Event
            
            // Btn_qq is called directly like an event handler, with this page as sender and empty
            // event arguments.
            Btn_qq(this, EventArgs.Empty);
        }


    }
}
