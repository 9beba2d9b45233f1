/*
 * Registers a plant with a cloud service over HTTP form posts, then writes the current time to an
 * inverter over Modbus and switches the app to its main page. NewCloudPlantRegister posts the
 * account, plant, inverter type, country and coordinates, shows a localized alert picked by the
 * numeric reply, and returns either the raw reply or a marker string. CreateNewPlant sets
 * Is_Press_By_Manual only for the duration of its awaited check_gps_status call. CloudRegister
 * posts an email and plant name and returns the body. Synchronize_Inverter_Time writes the seconds
 * since 1970 into two registers, and on any exception opens the WiFi device picker and waits until
 * the selection ends.
 */
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Modbusbutton3
{
    public partial class CloudNewPlantPage : ContentPage
    {
        /// <summary>
        /// Returns the response body when the status is a success, "no response" for any other
        /// status, and "99" when anything in the try throws, including the timeout and a body that
        /// is not a whole number from 0 to 255.
        /// </summary>
        async Task<string> NewCloudPlantRegister(string eml, string pwd, string pltnm, string invtp, string country, string lat, string lon, string URL)
        {
            string sRetVal;

            try
            {
                var formContent = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("eml", eml),
                        new KeyValuePair<string, string>("pwd", pwd),
                        new KeyValuePair<string, string>("pltnm", pltnm),
                        new KeyValuePair<string, string>("invtp", invtp),
                        new KeyValuePair<string, string>("country", country),
                        new KeyValuePair<string, string>("lat", lat),
                        new KeyValuePair<string, string>("lon", lon),
                });

                HttpResponseMessage message;

                HttpClient NP_client = new HttpClient();
                // Ten seconds; a timeout throws and is handled by the catch below, giving "99".
                NP_client.Timeout = new TimeSpan(0, 0, 10);

                message = await NP_client.PostAsync(URL, formContent);

                if (message.IsSuccessStatusCode)
                {
                    var jsonResult = await message.Content.ReadAsStringAsync();

                    // The reply must be a plain integer that fits in a byte; text such as "OK" or
                    // "300" throws here, so the user sees Lang_Display[28] instead of a code
                    // alert.
                    byte Result_Code = Convert.ToByte(jsonResult);

                    // The escaped "\\" is a single backslash that separates entries in this
                    // running log string.
                    Settings.Log_Plant_Name += "12-json: " + jsonResult + "\\";

                    switch (Result_Code)
                    {
                        // These codes return without an alert. Any other code shows its own
                        // message: for example, "7" shows Lang_Display[10], and an unlisted "16"
                        // reaches the default and shows Lang_Display[3].
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 12:
                        case 13:
                        case 14:
                            break;

                        case 6:
                            await DisplayAlert("", Lang_Display[5], "ok");

                            break;

                        case 7:
                            await DisplayAlert("", Lang_Display[10], "ok");

                            break;

                        case 8:
                            await DisplayAlert("", Lang_Display[20], "ok");

                            break;

                        case 9:
                            await DisplayAlert("", Lang_Display[21], "ok");

                            break;

                        case 10:
                            await DisplayAlert("", Lang_Display[22], "ok");

                            break;

                        case 11:
                            await DisplayAlert("", Lang_Display[23], "ok");

                            break;

                        case 15:
                            await DisplayAlert("", Lang_Display[36], "ok");

                            break;

                        case 100:
                            await DisplayAlert("", Lang_Display[27], "ok");

                            break;

                        default:
                            await DisplayAlert("", Lang_Display[3], "OK");

                            break;
                    }

                    // The unparsed body is returned, so callers compare against the text, such as
                    // "0", rather than the byte.
                    sRetVal = jsonResult;
                }
                else
                {
                    Settings.Log_Plant_Name += "12[IsSuccessStatusCode=False]-";

                    // This marker is not numeric, so it cannot be confused with a server code.
                    sRetVal = "no response";
                }
            }
            catch (Exception)
            {
                Settings.Log_Plant_Name += "13-";

                await DisplayAlert("", Lang_Display[28], "ok");

                sRetVal = "99";
            }

            return sRetVal;
        }

        public async void CreateNewPlant(object sender, EventArgs e)
        {
            // True only while check_gps_status runs from this button.
            Is_Press_By_Manual = true;

            await check_gps_status();

            Is_Press_By_Manual = false;
        }

        /// <summary>
        /// Unlike NewCloudPlantRegister, this does not check the status code, so the body of an
        /// error response is returned as well. Only an exception gives the fallback "2".
        /// </summary>
        async Task<string> CloudRegister(string email, string plant_name, string URL)
        {
            string retStr;

            try
            {
                var formContent = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("email", email),
                        new KeyValuePair<string, string>("plant_name", plant_name),
                });

                HttpResponseMessage response;

                HttpClient client = new HttpClient();
                client.Timeout = new TimeSpan(0, 0, 10);

                response = await client.PostAsync(URL, formContent);

                var responseContent = await response.Content.ReadAsStringAsync();

                retStr = responseContent;

            }
            catch (Exception)
            {
                retStr = "2";
            }

            return retStr;
        }

        async void Synchronize_Inverter_Time()
        {
            try
            {
                loading_text.IsVisible = true;
                loading_text.Text = Lang_Output[13];

                // Seconds are counted from this base to DateTime.Now, and both values are local
                // time.
                DateTime m_Time = Convert.ToDateTime("1970-01-01 00:00:00");

                Modbus m;
                m = new Modbus();

                m.RecieveAndCheck(1, 4, 40963, 1);

                string Firmware_Version = "";
                // Each of the two received bytes is padded to two digits, so the bytes 2 and 12
                // give "02.12".
                Firmware_Version = m.recievedata[3].ToString("00") + "." + m.recievedata[4].ToString("00");

                m.RecieveAndCheck(1, 6, 60515, 21930);

                // Firmware 02.12 and 02.13 run the same time write but skip the write of
                // cloud_inv_number to register 48163.
                if (string.Compare(Firmware_Version, "02.12") == 0 || string.Compare(Firmware_Version, "02.13") == 0)
                {
                    TimeSpan ts = DateTime.Now - m_Time;

                    // The seconds are split into high and low 16-bit words. For example,
                    // 1,700,000,000 s gives 25939 here (the cast truncates) and 61696 in the next
                    // line, because 25939 × 65536 + 61696 = 1,700,000,000.
                    m.RecieveAndCheck(1, 6, 784, (ushort)(ts.TotalSeconds / 65536));
                    m.RecieveAndCheck(1, 6, 785, (ushort)(ts.TotalSeconds % 65536));

                    // This blocks the calling thread for half a second before the two registers
                    // are read back.
                    Task.Delay(500).Wait();

                    m.RecieveAndCheck(1, 3, 784, 2);

                    if (await Write() == true)
                    {
                        // Only a successful Write sets these global login values and replaces the
                        // root page.
                        Global.Main_Entry = 3;
                        Global.IsLogged = 1;

                        Application.Current.MainPage = new MainPage();

                        loading_text.IsVisible = false;
                    }
                    else
                    {
                        loading.IsRunning = false;
                        loading_text.IsVisible = false;
                    }
                }
                else
                {
                    TimeSpan ts = DateTime.Now - m_Time;

                    m.RecieveAndCheck(1, 6, 784, (ushort)(ts.TotalSeconds / 65536));
                    m.RecieveAndCheck(1, 6, 785, (ushort)(ts.TotalSeconds % 65536));

                    Task.Delay(500).Wait();

                    m.RecieveAndCheck(1, 3, 784, 2);

                    // Convert.ToInt32 throws on non-numeric text, which sends control to the catch
                    // and the device picker.
                    m.RecieveAndCheck(1, 6, 48163, (ushort)Convert.ToInt32(Global.cloud_inv_number));

                    if (await Write() == true)
                    {
                        Global.Main_Entry = 3;
                        Global.IsLogged = 1;

                        Application.Current.MainPage = new MainPage();

                        loading_text.IsVisible = false;
                    }
                    else
                    {
                        loading.IsRunning = false;
                        loading_text.IsVisible = false;
                    }
                }
            }
            catch (Exception)
            {
                loading_text.IsVisible = false;

                // Any failure in the Modbus sequence ends here. The method opens the picker with
                // target 2 and then polls once a second until the selection finishes; it does not
                // retry the synchronization.
                WiFi_Control_Center.Scan_Target = 2;

                await Navigation.PushPopupAsync(new WiFi_Control_Center());

                while (WiFi_Control_Center.Is_Selecting_Device == true)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
        }
    }
}
