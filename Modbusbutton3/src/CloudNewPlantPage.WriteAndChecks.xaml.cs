/*
 * Pushes cloud-registration settings to a connected inverter over Modbus and runs the checks the
 * new-plant page needs before that. Write selects each field by writing an index to register
 * 60566, then streams the field's text two bytes per register starting at 60567. After each word
 * it reads register 25338, and unless that reads 4352 it reads the word back and retries until it
 * matches or the mismatch limit is hit. test_wifi_setting reconnects to the inverter, reads status
 * and firmware registers and may hand control to the upgrade page through Start_CA_Upgrade, while
 * check_internet_connection and check_gps_status probe network reachability and the device
 * location.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Forms;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using ModernHttpClient;
using Rg.Plugins.Popup.Extensions;


namespace Modbusbutton3
{
    public partial class CloudNewPlantPage : ContentPage
    {
        /// <summary>
        /// Returns true when every field is written and verified, or at once when Global.Main_Entry
        /// is not 3; returns false after an alert when a field fails verification, or when any
        /// exception is thrown.
        /// </summary>
        public async Task<bool> Write()
        {
            try
            {
                // read_data holds the value read from register 25338, read_temp0 holds the value
                // read back from a data register, and j00 counts consecutive read-back mismatches.
                // j00 is only cleared by a matching read-back, so it is shared by every field
                // rather than restarted for each one.
                int read_data = 0, read_temp0 = 0, j00 = 0;

                loading.IsRunning = true;
                loading_text.IsVisible = true;
                // Shows the Lang_Output[14] text beside the spinner until the writes finish.
                loading_text.Text = Lang_Output[14];
                // Calls take slave 1, a Modbus function code (6 writes one register, 3 reads
                // holding registers, 4 reads input registers), an address and a value or count;
                // read results are decoded from mod.recievedata with bytetovalue.
                Modbus mod = new Modbus();

                // access clodu service 
                mod.RecieveAndCheck(1, 6, 60416, 512);
                // Both writes to 60416 run in this order before any field data, and neither result
                // is checked.
                mod.RecieveAndCheck(1, 6, 60416, 34816);


                // Only this entry mode writes fields; any other value goes straight to hiding the
                // spinner and returning true.
                if (Global.Main_Entry == 3) // new SS case
                {
                    // email
                    byte[] email_array = new byte[64];
                    // If the address fails the mail check, email_array stays 64 zero bytes and 32
                    // zero words are written. If it passes, the array is replaced by ASC's result,
                    // so the loop length follows the string.
                    if (ASCII.IsValidMail(Settings.Cloud_Email))
                    {
                        // The loop uses bytes in pairs (i and i + 1), so an odd-length string is
                        // padded with a NUL character to keep the last pair in range.
                        if (Settings.Cloud_Email.Length % 2 == 1)
                        {
                            email_array = ASCII.ASC(Settings.Cloud_Email + Convert.ToChar(0));
                        }
                        else
                        {
                            email_array = ASCII.ASC(Settings.Cloud_Email);
                        }
                    }

                    // Writing 6 to 60566 selects the email field before its data words. The other
                    // fields use the same step with 7, 8, 16, 9, 18, 14 and 13.
                    mod.RecieveAndCheck(1, 6, 60566, 6);

                    for (int i = 0; i < email_array.Length; i += 2)
                    {
                        // Packs two bytes high-first into one register. The bytes 97 and 98 give
                        // 97 * 256 + 98 = 24930. The address moves by one register per pair: i = 0
                        // writes 60567 and i = 2 writes 60568.
                        mod.RecieveAndCheck(1, 6, Convert.ToUInt16(60567 + i / 2), Convert.ToUInt16((int)email_array[i] * 256 + email_array[i + 1]));

                        // Register 25338 is read after every word. When it reads 4352, the
                        // read-back check for that word is skipped and the loop moves on.
                        mod.RecieveAndCheck(1, 3, 25338, 1);
                        read_data = mod.bytetovalue(mod.recievedata, 1);
                        if (read_data != 4352)
                        {

                            mod.RecieveAndCheck(1, 3, Convert.ToUInt16(60567 + i / 2), 1);
                            read_temp0 = mod.bytetovalue(mod.recievedata, 1);
                            // The read-back is compared with the same packed value that was just
                            // written.
                            if (read_temp0 != email_array[i] * 256 + email_array[i + 1])
                            {
                                j00 = j00 + 1;
                                // The sixth consecutive mismatch (j00 = 6) stops the whole write,
                                // shows the field's message and returns false.
                                if (j00 > 5)
                                {
                                    DisplayAlert("", Lang_Display[5], "ok");
                                    return false;
                                }
                                else
                                {
                                    // Subtracting 2 cancels the loop's i += 2, so the same word is
                                    // written and checked again.
                                    i = i - 2;
                                }
                            }
                            else
                            {
                                // A matching word clears the mismatch count, so only consecutive
                                // failures reach the limit.
                                j00 = 0;
                            }
                        }
                    }
                    // password
                    byte[] password_array = new byte[16];
                    // The password is not validated. A null value throws at .Length, and the outer
                    // catch returns false.
                    string test = Settings.Cloud_Pw;
                    if (test.Length % 2 == 1)
                    {
                        test = test + Convert.ToChar(0);
                    }
                    // The 16-byte array allocated above is replaced by ASC's result, so the loop
                    // length follows the padded password.
                    password_array = ASCII.ASC(test);


                    // Field 7 carries the password. It uses the same write, check and retry loop,
                    // and reports Lang_Display[6] on failure.
                    mod.RecieveAndCheck(1, 6, 60566, 7);

                    for (int i = 0; i < password_array.Length; i += 2)
                    {
                        mod.RecieveAndCheck(1, 6, Convert.ToUInt16(60567 + i / 2), Convert.ToUInt16((int)password_array[i] * 256 + password_array[i + 1]));

                        mod.RecieveAndCheck(1, 3, 25338, 1);
                        read_data = mod.bytetovalue(mod.recievedata, 1);
                        if (read_data != 4352)
                        {

                            mod.RecieveAndCheck(1, 3, Convert.ToUInt16(60567 + i / 2), 1);
                            read_temp0 = mod.bytetovalue(mod.recievedata, 1);
                            if (read_temp0 != password_array[i] * 256 + password_array[i + 1])
                            {
                                j00 = j00 + 1;
                                if (j00 > 5)
                                {
                                    DisplayAlert("", Lang_Display[6], "ok");
                                    return false;
                                }
                                else
                                {
                                    i = i - 2;
                                }
                            }
                            else
                            {
                                j00 = 0;
                            }
                        }
                    }

                    /// plant name
                    byte[] plant_array = new byte[16];
                    // Field 8 carries the plant name from Global.cloud_plantname, padded the same
                    // way, and reports Lang_Display[7] on failure.
                    string test2 = Global.cloud_plantname;
                    if (test2.Length % 2 == 1)
                    {
                        test2 = test2 + Convert.ToChar(0);
                    }
                    plant_array = ASCII.ASC(test2);


                    mod.RecieveAndCheck(1, 6, 60566, 8);

                    for (int i = 0; i < plant_array.Length; i += 2)
                    {
                        mod.RecieveAndCheck(1, 6, Convert.ToUInt16(60567 + i / 2), Convert.ToUInt16((int)plant_array[i] * 256 + plant_array[i + 1]));

                        mod.RecieveAndCheck(1, 3, 25338, 1);
                        read_data = mod.bytetovalue(mod.recievedata, 1);
                        if (read_data != 4352)
                        {

                            mod.RecieveAndCheck(1, 3, Convert.ToUInt16(60567 + i / 2), 1);
                            read_temp0 = mod.bytetovalue(mod.recievedata, 1);
                            if (read_temp0 != plant_array[i] * 256 + plant_array[i + 1])
                            {
                                j00 = j00 + 1;
                                if (j00 > 5)
                                {
                                    DisplayAlert("", Lang_Display[7], "ok");
                                    return false;
                                }
                                else
                                {
                                    i = i - 2;
                                }
                            }
                            else
                            {
                                j00 = 0;
                            }
                        }
                    }

                    // grid type (0: Uni-phase, 1: three phase(wye))
                    mod.RecieveAndCheck(1, 6, 60566, 16);
                    // Convert.ToByte("1") parses the text to the number 1, and that number is
                    // written as the grid-type value.
                    mod.RecieveAndCheck(1, 6, 60567, Convert.ToByte("1"));

                    mod.RecieveAndCheck(1, 3, 25338, 1);
                    read_data = mod.bytetovalue(mod.recievedata, 1);
                    if (read_data != 4352)
                    {

                        // This check reads the register once and then loops over that one value
                        // without reading again. A value of 49 breaks at the first pass. A value
                        // of 1 runs all seven passes and continues. Any other value fails at j01 =
                        // 5 with Lang_Display[8] and returns false.
                        mod.RecieveAndCheck(1, 3, 60567, 1);
                        read_temp0 = mod.bytetovalue(mod.recievedata, 1);
                        // total_times sets the pass count to 7, so the failure test fires on pass
                        // index 5.
                        int total_times = 7;
                        for (int j01 = 0; j01 <= (total_times - 1); j01++)
                        {
                            if ((read_temp0 != 1) && (j01 == (total_times - 2)))
                            {

                                DisplayAlert("", Lang_Display[8], "ok");
                                return false;
                            }
                            if (read_temp0 == 49)
                            {
                                break;
                            }
                        }
                    }

                    byte[] cap_array = new byte[8];
                    // "0.00" has four characters, so it is sent as two words to field 9 with no
                    // padding. A mismatch reports Lang_Display[9].
                    cap_array = ASCII.ASC("0.00");

                    mod.RecieveAndCheck(1, 6, 60566, 9);

                    for (int i = 0; i < cap_array.Length; i += 2)
                    {
                        mod.RecieveAndCheck(1, 6, Convert.ToUInt16(60567 + i / 2), Convert.ToUInt16((int)cap_array[i] * 256 + cap_array[i + 1]));

                        mod.RecieveAndCheck(1, 3, 25338, 1);
                        read_data = mod.bytetovalue(mod.recievedata, 1);
                        if (read_data != 4352)
                        {

                            mod.RecieveAndCheck(1, 3, Convert.ToUInt16(60567 + i / 2), 1);
                            read_temp0 = mod.bytetovalue(mod.recievedata, 1);
                            if (read_temp0 != cap_array[i] * 256 + cap_array[i + 1])
                            {
                                j00 = j00 + 1;
                                if (j00 > 5)
                                {
                                    DisplayAlert("", Lang_Display[9], "ok");
                                    return false;
                                }
                                else
                                {
                                    i = i - 2;
                                }
                            }
                            else
                            {
                                j00 = 0;
                            }
                        }
                    }

                    mod.RecieveAndCheck(1, 6, 60566, 18);
                    // The zone count is fixed at 0 and written to field 18. Its single read-back
                    // must equal 0, which breaks at the first pass; any other value fails at j01 =
                    // 5 with Lang_Display[10].
                    int for_total_zone = 0;
                    mod.RecieveAndCheck(1, 6, 60567, Convert.ToUInt16(for_total_zone));

                    mod.RecieveAndCheck(1, 3, 25338, 1);
                    read_data = mod.bytetovalue(mod.recievedata, 1);
                    if (read_data != 4352)
                    {

                        mod.RecieveAndCheck(1, 3, 60567, 1);
                        read_temp0 = mod.bytetovalue(mod.recievedata, 1);
                        int total_times = 7;
                        for (int j01 = 0; j01 <= (total_times - 1); j01++)
                        {
                            if ((read_temp0 != for_total_zone) && (j01 == (total_times - 2)))
                            {

                                DisplayAlert("", Lang_Display[10], "ok");
                                return false;
                            }
                            if (read_temp0 == for_total_zone)
                            {
                                break;
                            }
                        }
                    }


                    // A value of 1 writes the page's stored coordinates, 2 writes "0" for both,
                    // and any other value writes no coordinates.
                    if (Global.Add_Inverter_or_Plant == 1) // case for add plant
                    {
                        byte[] latitude_array = new byte[10];
                        string test1 = Global.cloud_latitude;
                        // The parity test reads Global.cloud_latitude, which is the same string as
                        // test1, so the padding rule matches the other fields.
                        if (Global.cloud_latitude.Length % 2 == 1)
                        {
                            test1 = test1 + Convert.ToChar(0);
                        }
                        latitude_array = ASCII.ASC(test1);

                        // Field 14 carries latitude and reports Lang_Display[11] after too many
                        // mismatches.
                        mod.RecieveAndCheck(1, 6, 60566, 14);

                        for (int i = 0; i < latitude_array.Length; i += 2)
                        {
                            mod.RecieveAndCheck(1, 6, Convert.ToUInt16(60567 + i / 2), Convert.ToUInt16((int)latitude_array[i] * 256 + latitude_array[i + 1]));

                            mod.RecieveAndCheck(1, 3, 25338, 1);
                            read_data = mod.bytetovalue(mod.recievedata, 1);
                            if (read_data != 4352)
                            {

                                mod.RecieveAndCheck(1, 3, Convert.ToUInt16(60567 + i / 2), 1);
                                read_temp0 = mod.bytetovalue(mod.recievedata, 1);
                                if (read_temp0 != latitude_array[i] * 256 + latitude_array[i + 1])
                                {
                                    j00 = j00 + 1;
                                    if (j00 > 5)
                                    {
                                        DisplayAlert("", Lang_Display[11], "ok");
                                        return false;
                                    }
                                    else
                                    {
                                        i = i - 2;
                                    }
                                }
                                else
                                {
                                    j00 = 0;
                                }
                            }
                        }

                        byte[] longitude_array = new byte[10];
                        string test3 = Global.cloud_longitude;
                        if (Global.cloud_longitude.Length % 2 == 1)
                        {
                            test3 = test3 + Convert.ToChar(0);
                        }
                        longitude_array = ASCII.ASC(test3);

                        // Field 13 carries longitude and reports Lang_Display[12] after too many
                        // mismatches.
                        mod.RecieveAndCheck(1, 6, 60566, 13);

                        for (int i = 0; i < longitude_array.Length; i += 2)
                        {
                            mod.RecieveAndCheck(1, 6, Convert.ToUInt16(60567 + i / 2), Convert.ToUInt16((int)longitude_array[i] * 256 + longitude_array[i + 1]));

                            mod.RecieveAndCheck(1, 3, 25338, 1);
                            read_data = mod.bytetovalue(mod.recievedata, 1);
                            if (read_data != 4352)
                            {

                                mod.RecieveAndCheck(1, 3, Convert.ToUInt16(60567 + i / 2), 1);
                                read_temp0 = mod.bytetovalue(mod.recievedata, 1);
                                if (read_temp0 != longitude_array[i] * 256 + longitude_array[i + 1])
                                {
                                    j00 = j00 + 1;
                                    if (j00 > 5)
                                    {
                                        DisplayAlert("", Lang_Display[12], "ok");
                                        return false;
                                    }
                                    else
                                    {
                                        i = i - 2;
                                    }
                                }
                                else
                                {
                                    j00 = 0;
                                }
                            }
                        }
                    }
                    else if (Global.Add_Inverter_or_Plant == 2) // case for add inverter
                    {
                        byte[] latitude_array = new byte[10];
                        // "0" plus a NUL makes exactly two bytes, so one word is written: 48 * 256
                        // + 0 = 12288.
                        latitude_array = ASCII.ASC("0" + Convert.ToChar(0));

                        mod.RecieveAndCheck(1, 6, 60566, 14);

                        for (int i = 0; i < latitude_array.Length; i += 2)
                        {
                            mod.RecieveAndCheck(1, 6, Convert.ToUInt16(60567 + i / 2), Convert.ToUInt16((int)latitude_array[i] * 256 + latitude_array[i + 1]));

                            mod.RecieveAndCheck(1, 3, 25338, 1);
                            read_data = mod.bytetovalue(mod.recievedata, 1);
                            if (read_data != 4352)
                            {

                                mod.RecieveAndCheck(1, 3, Convert.ToUInt16(60567 + i / 2), 1);
                                read_temp0 = mod.bytetovalue(mod.recievedata, 1);
                                if (read_temp0 != latitude_array[i] * 256 + latitude_array[i + 1])
                                {
                                    j00 = j00 + 1;
                                    if (j00 > 5)
                                    {
                                        DisplayAlert("", Lang_Display[11], "ok");
                                        return false;
                                    }
                                    else
                                    {
                                        i = i - 2;
                                    }
                                }
                                else
                                {
                                    j00 = 0;
                                }
                            }
                        }

                        byte[] longitude_array = new byte[10];
                        // The inverter path sends the same single "0" word for longitude, with the
                        // same check as the plant path.
                        longitude_array = ASCII.ASC("0" + Convert.ToChar(0));

                        mod.RecieveAndCheck(1, 6, 60566, 13);

                        for (int i = 0; i < longitude_array.Length; i += 2)
                        {
                            mod.RecieveAndCheck(1, 6, Convert.ToUInt16(60567 + i / 2), Convert.ToUInt16((int)longitude_array[i] * 256 + longitude_array[i + 1]));

                            mod.RecieveAndCheck(1, 3, 25338, 1);
                            read_data = mod.bytetovalue(mod.recievedata, 1);
                            if (read_data != 4352)
                            {

                                mod.RecieveAndCheck(1, 3, Convert.ToUInt16(60567 + i / 2), 1);
                                read_temp0 = mod.bytetovalue(mod.recievedata, 1);
                                if (read_temp0 != longitude_array[i] * 256 + longitude_array[i + 1])
                                {
                                    j00 = j00 + 1;
                                    if (j00 > 5)
                                    {
                                        DisplayAlert("", Lang_Display[12], "ok");
                                        return false;
                                    }
                                    else
                                    {
                                        i = i - 2;
                                    }
                                }
                                else
                                {
                                    j00 = 0;
                                }
                            }
                        }
                    }
                }

                // Hides the spinner and status text only when the write sequence reaches its end.
                loading.IsRunning = false;
                loading_text.IsVisible = false;
                return true;
            }

            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when an upgrade has been started. Returns false when no upgrade is
        /// needed, when the firmware status blocks one, or when an exception occurs.
        /// </summary>
        private async Task<bool> test_wifi_setting()
        {
            try
            {
                // Log_Ralletra gains a numbered marker at each stage, so the stored string shows
                // how far the sequence got.
                Settings.Log_Ralletra += "-2";
                // Marks a network request as in progress while Connect_To_Inv runs. The flag is
                // cleared after the connect and also in the catch.
                Global.RequestNetwork_Is_Working = true;
                WiFi_Control_Center q_s = new WiFi_Control_Center();
                await q_s.Connect_To_Inv();
                WiFi_Control_Center.Is_Selecting_Device = false;
                Global.RequestNetwork_Is_Working = false;
                Settings.Log_Ralletra += "-18";
                // Any non-zero result from test_inverter shows Lang_Display[34] and opens the
                // device-selection popup, so the user can pick a device before the registers are
                // read.
                if (test_inverter() != 0)
                {
                    Settings.Log_Ralletra += "-19";
                    await DisplayAlert("", Lang_Display[34], "ok");
                    // Scan_Target is static, so it is set before the popup is created and pushed.
                    WiFi_Control_Center.Scan_Target = 2;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);                
                    // Polls the static flag once a second after the popup opens. The wait lasts
                    // only while the flag reads true.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));                    
                    }
                    Settings.Log_Ralletra += "-20";
                }
                Settings.Log_Ralletra += "-21";
                int status_go = 0, firmware_go = 0, firmware_status = 0;
                Modbus mod = new Modbus();
                // Status comes from holding register 25338, the firmware value from input register
                // 40963, and the firmware status from holding register 797.
                mod.RecieveAndCheck(1, 3, 25338, 1);
                status_go = mod.bytetovalue(mod.recievedata, 1);
                mod.RecieveAndCheck(1, 4, 40963, 1);
                firmware_go = mod.bytetovalue(mod.recievedata, 1);
                mod.RecieveAndCheck(1, 3, 797, 1);
                firmware_status = mod.bytetovalue(mod.recievedata, 1);

                // The status value picks the firmware threshold: 256 needs at least 538, 257 needs
                // 516 and 4352 needs 286. With status 256 and firmware 530, a firmware status of
                // 33 or 34 returns false, and anything else starts the upgrade. Any other status,
                // or a firmware value at or above its threshold, returns false.
                if (status_go == 256)
                {
                    if (firmware_go < 538)
                    {
                        if (firmware_status == 33 || firmware_status == 34)
                        {
                            return false;
                        }
                        // Start_CA_Upgrade is async void and is not awaited, so this method
                        // returns true before its alert is dismissed.
                        Start_CA_Upgrade();
                        return true;
                    }
                }
                else if (status_go == 257)
                {
                    mod.RecieveAndCheck(1, 3, 40963, 1);
                    if (firmware_go < 516)
                    {
                        Start_CA_Upgrade();
                        return true;
                    }
                }
                else if (status_go == 4352)
                {
                    mod.RecieveAndCheck(1, 3, 40963, 1);
                    if (firmware_go < 286)
                    {
                        Start_CA_Upgrade();
                        return true;
                    }
                }
            }
            catch
            {
                // Clears the in-progress flag if connecting or reading throws, then falls through
                // to return false.
                Global.RequestNetwork_Is_Working = false;
            }
            return false;
        }

        /// <summary>
        /// Swaps the whole app onto the upgrade page. Setting MainPage to a new NavigationPage
        /// drops the current navigation stack.
        /// </summary>
        private async void Start_CA_Upgrade()
        {
            // Both global values are set before CA_Upgrade_Page is constructed, so the new page
            // can read them.
            Global.Back_From_Ca_Upgrade = true;
            await DisplayAlert("", Lang_Display[35], "OK");
            Global.CA_Upgrade_Direction_From_Page = "NewPlantPage";// in order to know go to which page
            Application.Current.MainPage = new NavigationPage(new CA_Upgrade_Page());
        }

        /// <summary>
        /// Returns 0 when the internet is reachable and 1 when it is not. A reachability probe with
        /// a 5000 ms timeout runs first, and an HTTP GET with a 10-second timeout is the fallback.
        /// </summary>
        public async Task<int> check_internet_connection()
        {
            try
            {
                if (await CrossConnectivity.Current.IsReachable("google.com", 5000) == true)
                    return 0;
                string uri = "https://solar-updates.example/upgrade/modellist.txt";
                try
                {
                    HttpClient client = new HttpClient(new NativeMessageHandler())
                    {
                        Timeout = TimeSpan.FromSeconds(10)
                    };

                    // A non-success status throws from EnsureSuccessStatusCode. The inner catch
                    // swallows that error and any network error, and execution falls through to
                    // the final return 1.
                    var response = await client.GetAsync(uri);
                    response.EnsureSuccessStatusCode();

                    if (response.IsSuccessStatusCode)
                        return 0;
                    else
                        return 1;

                }
                catch (Exception Ex) 
                {

                }                
            }
            catch
            {
                return 1;
            }
            return 1;
        }

        /// <summary>
        /// Returns true when a position is obtained within 10 seconds and false on any failure. It
        /// hides the four coordinate controls first and leaves them hidden even on success.
        /// </summary>
        private async Task<bool> check_gps_status()
        {
            try
            {
                // Log_Plant_Name gains a Location marker at the start, on success and on failure,
                // to record which way the lookup went.
                Settings.Log_Plant_Name += "Location1-";
                lattext.IsVisible = false;
                latitude.IsVisible = false;
                lontext.IsVisible = false;
                longitude.IsVisible = false;
                var locator = CrossGeolocator.Current;
                try
                {
                    var position = await locator.GetPositionAsync(timeoutMilliseconds: 10000);// Just wait some times, 10000 is 10 seconds

                    // "N6" gives six decimals: 25.03297 becomes "25.032970".
                    latitude.Text = position.Latitude.ToString("N6", CultureInfo.InvariantCulture);
                    // InvariantCulture keeps a '.' decimal separator whatever the device locale,
                    // so the text has the same form when it is later written to the inverter.
                    longitude.Text = position.Longitude.ToString("N6", CultureInfo.InvariantCulture);
                    Settings.Log_Plant_Name += "Location2-";
                    // Alerts appear only when Is_Press_By_Manual is set. Lang_Display[30] reports
                    // success here, and Lang_Display[39] reports failure in the catch below.
                    if (Is_Press_By_Manual)
                    {
                        await DisplayAlert("", Lang_Display[30], "OK");
                    }
                    return true;
                }
                catch (Exception)
                {
                    // A timeout or any location error lands here. The coordinate texts keep
                    // whatever they held before.
                    Settings.Log_Plant_Name += "Location3-";
                    if (Is_Press_By_Manual)
                    {
                        await DisplayAlert("", Lang_Display[39], "OK");
                    }
                    return false;
                }
            }
            catch
            {
                return false;
            }

        }
    }
}
