/*
 * Runs the retrofit password step of the inverter page. It checks the new password, reads a serial
 * code over Modbus, makes sure test_inverter reports 0, posts the password change, and waits. It
 * then reconnects through WiFi_Control_Center to the network named "DELTA-" plus that serial code,
 * and replaces the password form with the per-row WiFi inputs. Static fields on
 * WiFi_Control_Center, Running_UI and Global carry state between this page and the popups.
 * Func_Retrofit_Connection_Mode posts a small JSON request and falls back to Retrofit_Info_no_pw
 * on any failure.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Sockets;
using System.Threading;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http;
using Rg.Plugins.Popup.Extensions;


using Rg.Plugins.Popup.Services;
using ModernHttpClient;
using System.Security.Cryptography;
using Plugin.Geolocator;
using Plugin.Settings.Abstractions;
using Plugin.Settings;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {
      
        async void SLAVE_NEXT(object sender, EventArgs args)
        {
            //security checl
            newpw_DC1.Text = newpw_DC1.Text ?? "";
            // Length must be 8 to 16 inclusive and match the confirmation, so 8 and 16 characters
            // pass but 7 or 17 do not; a null confirmation compares as unequal.
            if ((newpw_DC1.Text.Length>=8 ) &&(newpw_DC1.Text.Length <= 16) && (string.Compare(newpw_DC1.Text, confirmpw_DC1.Text) == 0))
            {
                //step1: get the SN code
                Modbus obj_retrofit_pw_check = new Modbus();
                obj_retrofit_pw_check.RecieveAndCheckd(1, 3, 120, 10);
                String Retrofit_SN_code = "";
                // Reads at most 22 bytes from offset 9 of the reply and stops at the first zero
                // byte, so the bytes 0x41, 0x42, 0x00 give "AB".
                for (int i = 0; i < 22; i++)
                {
                    if (obj_retrofit_pw_check.recievedata[i + 9] == 0)
                    {
                        break;
                    }
                    else
                    {
                        Retrofit_SN_code += ASCII.Chr(obj_retrofit_pw_check.recievedata[i + 9]).ToString();
                    }
                }
                // Lets the catch block pop the progress popup only when this method actually
                // pushed it.
                bool Running_UI_Shown = false;
                try
                {
                    //step2: check the wifi is connect to dc1's wifi, otherwise scan wifi
                    int WiFi_Index = await test_inverter();
                    // Loops until test_inverter returns 0: each pass shows an alert, opens the
                    // WiFi picker with Scan_Target 1, polls once a second while
                    // Is_Selecting_Device is true, and tests again, with no other exit except an
                    // exception.
                    while (WiFi_Index != 0)
                    {
                        await DisplayAlert("", Lang_Display[5], "ok");
                        WiFi_Control_Center.Scan_Target = 1;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device == true)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                        WiFi_Index = await test_inverter();
                    }

                    // The static text is set before the popup is pushed so the new Running_UI
                    // shows it.
                    Running_UI.Is_Running_Text = Lang_Output[38];
                    await Navigation.PushPopupAsync(new Running_UI());
                    Running_UI_Shown = true;
                    //step5. changed pw
                    String set = await PostRequest_pw_info("dc1_change_pw", newpw_DC1.Text, Global.DC1_IP);
                    //等待60sec
                    //20151116:通訊延遲比較長
                    loading.IsRunning = true;
                    await Task.Delay(60000);

                    Global.RequestNetwork_Is_Working = true;
                    WiFi_Control_Center obj_wificontrol = new WiFi_Control_Center();
                    // Target SSID and password are stored in statics before the connection
                    // attempts run.
                    WiFi_Control_Center.Target_DC1_SSID = "DELTA-" + Retrofit_SN_code;
                    WiFi_Control_Center.Update_Password = newpw_DC1.Text;
                    WiFi_Control_Center.Scan_Target = 1;

                    //step6. 嘗試連線更改後的 dc1 , 
                    await obj_wificontrol.Wait_For_DC1_Connection();

                    //若步驟6. fail則第二次嘗試
                    int WiFi_Index_connect_again = await test_inverter();
                    // Second connection attempt, made only when the first left test_inverter
                    // returning non-zero.
                    if (WiFi_Index_connect_again != 0)
                    {
                        await obj_wificontrol.Wait_For_DC1_Connection();
                    }

                    //step7. 若 step6 是連線到別的wifi則再嘗試一次
                    int WiFi_Index_check = await test_inverter();
                    // Final fallback, which calls Connect_To_DC1 instead of waiting again.
                    if (WiFi_Index_check != 0)
                    {
                        await obj_wificontrol.Connect_To_DC1();

                    }

                    Global.RequestNetwork_Is_Working = false;

                    await Task.Delay(TimeSpan.FromSeconds(3));


                    // Saves the SSID and new password in the WiFi history, so a later connection
                    // can reuse them.
                    WiFi_Control_Center.Update_SSID_History_Public(0, "DELTA-" + Retrofit_SN_code, newpw_DC1.Text);
                    // Adds five one-second delays, five seconds in all, only when the page was not
                    // opened from registration.
                    if (Global.Enter_From_Registeration == false)
                    {
                        Running_UI.Is_Running_Text = Lang_Output[38];
                        for (int i = 1; i <= 5; i++)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }

                    // Pops the top popup without animation, and only if the stack is not empty.
                    if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);
                    }
                    loading.IsRunning = false;

                // Hides every password-form control before the WiFi bar and retrofit controls are
                // shown.
                SL_Retrofit_PwdInfo.IsVisible = false;
                changepwtitle_DC1.IsVisible = false;
                newpw_label_DC1.IsVisible = false;
                newpw_DC1.IsVisible = false;
                reepw_DC1.IsVisible = false;
                confirmpw_DC1.IsVisible = false;
                SL_Retrofit_PwdNotice.IsVisible = false;
                urpwmust_DC1.IsVisible = false;
                characters_DC1.IsVisible = false;
                SL_Retrofit_SetPwd.IsVisible = false;
                pwreset_DC1.IsVisible = false;
                pwset_DC1.IsVisible = false;
                BoxView1_DC1.IsVisible = false;
                Show_WiFi_Bar();



                Show_All_Retro_Fit_UI();


                if (Global.Enter_From_Registeration == true)
                {


                     Auto_Fill_In_WiFi_Inverter();

                }
                else
                {
                    // Rows 1 to 20 are found by joining a base name and the index, for example
                    // Wifi_Stack_Name + "3"; every control in a row is made visible.
                    for (int i = 1; i <= 20; i++)
                    {

                        StackStart.FindByName<StackLayout>(Wifi_Stack_Name + i.ToString()).IsVisible = true;
                        StackStart.FindByName<Label>(Wifi_Label_Name + i.ToString()).IsVisible = true;
                        StackStart.FindByName<CheckBox>(Wifi_CheckBox_Name + i.ToString()).IsVisible = true;
                        StackStart.FindByName<Label>(Wifi_SN_Name + i.ToString()).IsVisible = true;
                        StackStart.FindByName<Entry>(Wifi_PW_Name + i.ToString()).IsVisible = true;
                        StackStart.FindByName<Picker>(Wifi_ID_Name + i.ToString()).IsVisible = true;
                        StackStart.FindByName<Picker>(Wifi_SECTION_Name + i.ToString()).IsVisible = true;

                    }
                }
                   
                    obj_wificontrol = null;
                }
                catch (Exception)
                {
                    Global.RequestNetwork_Is_Working = false;
                    loading.IsRunning = false;
                    if (Running_UI_Shown && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);
                    }
                    // Not awaited, so the method goes on while the error alert is still showing.
                    DisplayAlert(Lang_Display[21], Lang_Display[22], "ok");
                }
                Retrofit_SN_code = null;

            }
            else if (newpw_DC1.Text.Length < 8 || newpw_DC1.Text.Length >16)
            {
                // Length is checked first, so a 7-character entry shows this message even when the
                // confirmation also differs.
                await DisplayAlert("", Lang_Display[35], "ok");
            }
            else if (string.Compare(newpw_DC1.Text, confirmpw_DC1.Text) != 0)
            {
                // Reached only when the length is valid but the two entries differ.
                await DisplayAlert("", Lang_Display[36], "ok");
            }
        }
        /// <summary>
        /// Serialized by Json.NET as {"url": value}.
        /// </summary>
        public class retrofit_connection_request
        {
            public string url { get; set; }
        }

        /// <summary>
        /// The mode argument becomes the url field of the JSON body, and URL is the address the
        /// body is posted to.
        /// </summary>
        public async Task<Retrofit_pw> Func_Retrofit_Connection_Mode(String mode, String URL)
        {
            try
            {
                String json_request = await Task.Run(() =>
                {
                    retrofit_connection_request app_connection_request = new retrofit_connection_request
                    {
                        url = mode
                    };
                    return JsonConvert.SerializeObject(app_connection_request);
                });
                var content = new StringContent(json_request, Encoding.UTF8, "application/json");

                var httpClient = new HttpClient();
                // A request that runs past 15 seconds throws, and the catch returns the fallback.
                httpClient.Timeout = TimeSpan.FromSeconds(15);

                var responseMsg = await httpClient.PostAsync(URL, content);

                // Only a success status is parsed into Retrofit_pw; any other status gives
                // Retrofit_Info_no_pw.
                if (responseMsg.IsSuccessStatusCode)
                {
                    await responseMsg.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Retrofit_pw>(responseMsg.Content.ReadAsStringAsync().Result);


                }
                else
                {
                    return Retrofit_Info_no_pw;
                }

            }
            catch (Exception)
            {
                // Network errors, timeouts and JSON parse failures all land here and return the
                // same fallback object.
                return Retrofit_Info_no_pw;
            }
        }
    }
}
