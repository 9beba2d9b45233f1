/*
 * Registers a new cloud plant from the page's form and then moves the app on to the inverter
 * connection step. Action_SetPost checks the plant name, country and coordinates, waits until
 * check_internet_connection reports 0, and posts the plant. On a "0" result it fetches the plant
 * id, stores the values in Settings and Global, connects through WiFi_Control_Center and reads a
 * value from the device. That value decides whether the app synchronizes time or replaces the main
 * page with AllCountryPage. Each step appends a numbered marker to Settings.Log_Plant_Name, and
 * validation failures are thrown as shared exception instances that the outer catch turns into
 * alerts.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class CloudNewPlantPage : ContentPage
    {

        /// <summary>
        /// Click handler that runs the whole registration in one pass; the button stays disabled
        /// and the spinner runs until the run ends, and each exit path shown re-enables the button
        /// and stops the spinner before leaving.
        /// </summary>
        async void Action_SetPost(object sender, EventArgs e)
        {
            try
            {
                int kk9;
                string return_plant_name;
                string cloud_country;

                // Starts a log entry with a timestamp, the typed name and a backslash; later steps
                // append "N-" markers. For example, a 20-character name adds "1-", jumps to the
                // outer catch for "25-", then adds "27-", leaving "\1-25-27-".
                Settings.Log_Plant_Name = Settings.Log_Plant_Name + "\n------" + System.DateTime.Now + "------\n" + plant_name.Text + @"\";

                Btn_SetPost.IsEnabled = false;
                loading.IsRunning = true;

                try
                {
                    plant_name.TextColor = Color.Black;

                    // Length counts UTF-16 characters, so an empty name (0) or one of 17 or more
                    // fails and becomes ex8.
                    if (plant_name.Text.Length < 1 || plant_name.Text.Length > 16)
                    {
                        Settings.Log_Plant_Name = Settings.Log_Plant_Name + "1-";
                        plant_name.TextColor = Color.Red;
                        Btn_SetPost.IsEnabled = true;
                        loading.IsRunning = false;
                        // ex8 and ex12 are thrown inside this try, but the filter below excludes
                        // them, so they reach the outer catch unchanged.
                        throw ex8;
                    }

                    if(Check_Plant_Name_Special_Character(plant_name.Text) == false)
                    {
                        Settings.Log_Plant_Name = Settings.Log_Plant_Name + "2-";
                        plant_name.TextColor = Color.Red;
                        Btn_SetPost.IsEnabled = true;
                        loading.IsRunning = false;
                        throw ex12;
                    }

                }
                catch (System.Exception name_error) when (name_error != ex8 && name_error != ex12)
                {
                    Settings.Log_Plant_Name = Settings.Log_Plant_Name + "3-";
                    Btn_SetPost.IsEnabled = true;
                    loading.IsRunning = false;
                    throw ex9;
                }

                // -1 means no country is selected, which aborts with ex10.
                if(country_picker.SelectedIndex == -1)
                {
                    Settings.Log_Plant_Name = Settings.Log_Plant_Name + "4-";
                    Btn_SetPost.IsEnabled = true;
                    loading.IsRunning = false;
                    throw ex10;
                }

                Settings.Log_Plant_Name = Settings.Log_Plant_Name + "5-";
                // The country is written to Settings and Global before the coordinates are
                // checked, so it stays saved even if a later step aborts.
                cloud_country = country_picker.Items[country_picker.SelectedIndex];
                Settings.cloud_country = cloud_country ;
                Global.cloud_country = cloud_country ;

                kk9 = 0;
                try
                {
                    Settings.Log_Plant_Name = Settings.Log_Plant_Name + "6-";
                    // Normalizes the text to exactly six decimals with invariant culture. For
                    // example, "12.3456789" rounds to 12.345679 and "45" becomes "45.000000".
                    // Non-numeric or empty text throws a FormatException and sets kk9.
                    latitude.Text = String.Format(CultureInfo.InvariantCulture, "{0:0.000000}", Math.Round(Convert.ToDouble(latitude.Text, CultureInfo.InvariantCulture), 6));
                }
                catch
                {
                    kk9 = 1;
                }

                // Text that failed to parse is not rejected outright. check_gps_status gets a
                // chance to supply it, and only a false result aborts with ex11.
                if (kk9 == 1)
                {
                    Settings.Log_Plant_Name = Settings.Log_Plant_Name + "7-";
                    latitude.TextColor = Color.Red;
                    Is_Press_By_Manual = false;
                    if (!await check_gps_status())
                    {
                        Btn_SetPost.IsEnabled = true;
                        loading.IsRunning = false;
                        throw ex11;
                    }
                }

                kk9 = 0;
                try
                {
                    Settings.Log_Plant_Name = Settings.Log_Plant_Name + "8-";
                    // Same normalization as latitude. A failure here also goes through
                    // check_gps_status before ex11 is thrown.
                    longitude.Text = String.Format(CultureInfo.InvariantCulture, "{0:0.000000}", Math.Round(Convert.ToDouble(longitude.Text, CultureInfo.InvariantCulture), 6));
                }
                catch
                {
                    kk9 = 1;
                }

                if (kk9 == 1)
                {
                    Settings.Log_Plant_Name = Settings.Log_Plant_Name + "9-";
                    longitude.TextColor = Color.Red;
                    Is_Press_By_Manual = false;
                    if (!await check_gps_status())
                    {
                        Btn_SetPost.IsEnabled = true;
                        loading.IsRunning = false;
                        throw ex11;
                    }
                }

                // There is no retry limit. Each pass alerts, opens WiFi_Control_Center with
                // Scan_Target 4 and polls once a second until Is_Selecting_Device clears. The loop
                // only exits when check_internet_connection returns 0.
                while (await check_internet_connection() != 0)
                {
                    Settings.Log_Plant_Name = Settings.Log_Plant_Name + "10-";
                    await DisplayAlert("", Lang_Display[9], "ok");
                    WiFi_Control_Center.Scan_Target = 4;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }

                Settings.Log_Plant_Name = Settings.Log_Plant_Name + "11-";

                string str_post;
                // The registration always receives the fixed value "none" for this argument.
                str_post = "none";

                string Reg_result;
                Reg_result = await NewCloudPlantRegister(Settings.Cloud_Email, Settings.Cloud_Pw, plant_name.Text, str_post, cloud_country, latitude.Text, longitude.Text, "https://solar-portal.example/rm_app_new_plant.php");

                // Only the exact string "0" continues. Any other result skips to the final reset
                // with no alert, leaving the page ready for another attempt.
                if (String.Compare(Reg_result, "0") == 0)
                {
                    Settings.Log_Plant_Name = Settings.Log_Plant_Name + "14-";
                    // The country index is saved as soon as the post succeeds, even if the plant
                    // id lookup below returns "2".
                    Settings.cloud_countryIndex = country_picker.SelectedIndex;

                    return_plant_name = "";

                    return_plant_name = await CloudRegister(Settings.Cloud_Email, plant_name.Text, WebURL.URL + "/includes/app_get_plt_id.php");

                    // A "2" reply shows the same alert and WiFi popup (Scan_Target 4) as the
                    // connectivity loop. The handler then returns without storing any plant
                    // globals.
                    if (String.Compare(return_plant_name, "2") == 0)
                    {
                        Settings.Log_Plant_Name = Settings.Log_Plant_Name + "15-";
                        await DisplayAlert("", Lang_Display[9], "ok");
                        WiFi_Control_Center.Scan_Target = 4;
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }

                        Btn_SetPost.IsEnabled = true;
                        loading.IsRunning = false;
                        return;
                    }
                    else
                    {
                        Settings.Log_Plant_Name = Settings.Log_Plant_Name + "16-";
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            if(!loading.IsRunning)
                                loading.IsRunning = true;
                        }
                        Settings.cloud_plantname = plant_name.Text;
                        // Settings keeps the typed name, while Global keeps the string returned by
                        // CloudRegister.
                        Global.cloud_plantname = return_plant_name;
                        Global.cloud_latitude = latitude.Text;
                        Global.cloud_longitude = longitude.Text;
                        Global.cloud_inv_number = "1";
                        // These Global flags are set before the device connection is attempted, so
                        // they stay set even if Connect_To_Inv throws.
                        Global.Add_Inverter_or_Plant = 1;
                        Global.Main_Entry = 3;
                        Global.first_open_app = true;
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            if (!loading.IsRunning)
                                loading.IsRunning = true;
                        }
                        Settings.Log_Plant_Name = Settings.Log_Plant_Name + "17-";
                        // RequestNetwork_Is_Working is true only while Connect_To_Inv runs. The
                        // finally block clears it even on an exception, which then goes to the
                        // outer catch. Is_Selecting_Device is cleared only on success.
                        Global.RequestNetwork_Is_Working = true;

                        WiFi_Control_Center w = new WiFi_Control_Center();
                        try
                        {
                            await w.Connect_To_Inv();
                            WiFi_Control_Center.Is_Selecting_Device = false;
                        }
                        finally
                        {
                            Global.RequestNetwork_Is_Working = false;
                        }

                        Settings.Log_Plant_Name = Settings.Log_Plant_Name + "18-";
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            if (!loading.IsRunning)
                                loading.IsRunning = true;
                        }
                        // A nonzero test_inverter result gets a single alert and a WiFi popup with
                        // Scan_Target 2, then the code waits for the selection to end. Unlike the
                        // internet loop, it does not test again and continues to the read below
                        // regardless.
                        if (test_inverter() !=0)
                        {
                            Settings.Log_Plant_Name = Settings.Log_Plant_Name + "19-";
                            await DisplayAlert("", Lang_Display[34], "ok");
                            WiFi_Control_Center.Scan_Target = 2;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center());
                            while (WiFi_Control_Center.Is_Selecting_Device)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                        }

                        Settings.Log_Plant_Name = Settings.Log_Plant_Name + "20-";
                        // The received bytes are converted with bytetovalue. A nonzero value leads
                        // to Synchronize_Inverter_Time, and zero replaces the whole MainPage with
                        // a new NavigationPage rooted at AllCountryPage.
                        connect.RecieveAndCheck(1, 3, 797, 1);
                        read_country_id = connect.bytetovalue(connect.recievedata, 1);
                        if (read_country_id != 0)
                        {
                            Settings.Log_Plant_Name = Settings.Log_Plant_Name + "21-";
                            Synchronize_Inverter_Time();
                        }
                        else
                        {
                            Settings.Log_Plant_Name = Settings.Log_Plant_Name + "22-";
                            Application.Current.MainPage = new NavigationPage(new AllCountryPage());
                        }

                        Settings.Log_Plant_Name = Settings.Log_Plant_Name + "23-";
                        // Manual_Registration is cleared on both branches once the plant id was
                        // obtained.
                        Global.Manual_Registration = false;
                    }
                }

                Settings.Log_Plant_Name = Settings.Log_Plant_Name + "24-";
                Btn_SetPost.IsEnabled = true;
                loading.IsRunning = false;
            }
            catch (System.Exception mye)
            {
                Settings.Log_Plant_Name = Settings.Log_Plant_Name + "25-";
                if (mye == ex0)
                {
                    await DisplayAlert("", Lang_Display[4], "ok");
                }
                else if (mye == ex1)
                {
                    await DisplayAlert("", Lang_Display[5], "ok");
                }
                else if (mye == ex2)
                {
                    await DisplayAlert("", Lang_Display[6], "ok");
                }
                else if (mye == ex3)
                {
                    await DisplayAlert("", Lang_Display[7], "ok");
                }
                else if (mye == ex4)
                {
                    await DisplayAlert("", Lang_Display[8], "ok");
                }
                else if (mye == ex5)
                {
                    await DisplayAlert("", Lang_Display[32], "ok");
                }
                else if (mye == ex8)
                {
                    await DisplayAlert("", Lang_Display[10], "ok");
                }
                else if (mye == ex9)
                {
                    await DisplayAlert("", Lang_Display[11], "ok");
                }
                else if (mye == ex10)
                {
                    await DisplayAlert("", Lang_Display[12], "ok");
                }
                else if (mye == ex11)
                {
                    await DisplayAlert("", Lang_Display[29], "ok");
                }
                else if(mye == ex12)
                {
                    await DisplayAlert("", Lang_Display[37], "ok");
                }
                else
                {
                    Settings.Log_Plant_Name = Settings.Log_Plant_Name + "26-";
                    await DisplayAlert("", Lang_Display[9], "ok");
                    WiFi_Control_Center.Scan_Target = 4;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                // The button and spinner are reset here for every exception that reaches this
                // catch, including ones whose throw site had already reset them.
                Settings.Log_Plant_Name = Settings.Log_Plant_Name + "27-";
                Btn_SetPost.IsEnabled = true;
                loading.IsRunning = false;
            }

        }

    }


}
