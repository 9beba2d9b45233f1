/*
 * Changes a device password over HTTP and holds helpers that post JSON requests to a device
 * address. The click handler waits until TestPort reports 0, opening a device-selection popup as
 * often as needed. It then checks the picker selection, the length and match of the two entries,
 * and Check_Password_Validity before posting. Each POST helper serializes a request object on a
 * worker thread and sends it with a short-timeout HttpClient. It returns the raw reply body, "0"
 * for a non-success status, or "-1" when the request throws, and the handler reads the reply's res
 * field to choose a confirmation.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
	public partial class DC1_Network_ChangePW_Page : ContentPage
	{

        /// <summary>
        /// PW_Picker picks the target: index 0 sends inv_id 0, and index 1 sends the number shown
        /// in id_picker. Any other index sends nothing. An exception anywhere, such as a failed
        /// int.Parse, ends the handler without a message.
        /// </summary>
        private async void btn_PW_Set_Click(object sender, EventArgs e)
        {
            try
            {
                // After each failed test it shows Lang_Display[0] and opens WiFi_Control_Center
                // with Scan_Target set to 1, so the port is retested only after the user has
                // chosen a device.
                while (await TestPort() != 0)
                {
                    await DisplayAlert("", Lang_Display[0], "ok");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    // The popup is pushed without waiting for it to close, so this polls
                    // Is_Selecting_Device once per second to learn when the selection has ended.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }



                if (id_picker.SelectedItem != null)
                {
                    // The length bounds are inclusive: "abcd1234" (8 characters) passes, while a
                    // 17-character entry falls to the Lang_Display[5] branch below.
                    if (newpw.Text.Length >= 8 && newpw.Text.Length <= 16 && (String.Compare(newpw.Text, confirmpw.Text)) == 0)
                    {
                        // Item1 tells whether the password is accepted, and Item2 is appended to
                        // Lang_Display[12] to explain a rejection.
                        var Check_PW_Valid = Check_Password_Validity(newpw.Text);

                        if(Check_PW_Valid.Item1)
                        {
                            if (PW_Picker.SelectedIndex == 0)
                            {
                                string pw_Info = await PostRequest_INV_PW_Info_set(Global.DC1_IP, "inv_change_pw", newpw.Text, 0);
                                response = JsonConvert.DeserializeObject<PW_Set_Info>(pw_Info);
                                if (response.res == 0)
                                {
                                    await DisplayAlert(Lang_Display[1], Lang_Display[3], "ok");
                                }
                                else if (response.res == 1)
                                {
                                    // A res of 1 shows success only if
                                    // Wait_Inv_Password_Revise_Result returns true. Any res other
                                    // than 0 or 1 shows nothing.
                                    if (await Wait_Inv_Password_Revise_Result())
                                        await DisplayAlert(Lang_Display[1], Lang_Display[3], "ok");
                                }
                            }

                            if(PW_Picker.SelectedIndex == 1)
                            {
                                string pw_Info = await PostRequest_INV_PW_Info_set(Global.DC1_IP, "inv_change_pw", newpw.Text, int.Parse(id_picker.SelectedItem.ToString()));
                                response = JsonConvert.DeserializeObject<PW_Set_Info>(pw_Info);
                                if (response.res == 0)
                                {
                                    await DisplayAlert(Lang_Display[1], Lang_Display[3], "ok");
                                }
                                else if (response.res == 1)
                                {
                                    if (await Wait_Inv_Password_Revise_Result())
                                        await DisplayAlert(Lang_Display[1], Lang_Display[3], "ok");
                                }
                            }

                        }
                        else
                        {
                            await DisplayAlert("", Lang_Display[12] + Check_PW_Valid.Item2, "OK");
                        }

                    }

                    else if (newpw.Text.Length < 8 || newpw.Text.Length > 16)
                        await DisplayAlert("", Lang_Display[5], "ok");

                    else if ((String.Compare(newpw.Text, confirmpw.Text)) != 0)
                        await DisplayAlert("", Lang_Display[10], "ok");
                }
                else
                    await DisplayAlert("", Lang_Display[6], "ok");
            }

            catch { }

        }


        public async Task<string> PostRequest_SN(string url, string pw)
        {
            // The request always goes to Global.DC1_IP, and the url argument appears only as the
            // "url" field of the JSON body.
            string URL = Global.DC1_IP;

            string jsonString = null;

            // The serialization is awaited, so jsonString is set before the content below is
            // built.
            await Task.Run(() =>
            {
                PW_Set PW_Info_set = new PW_Set
                {
                    url = url,
                    pw = pw,
                };

                jsonString = JsonConvert.SerializeObject(PW_Info_set);
            });

            var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
            try
            {
                HttpResponseMessage response; // Holds our response!

                // A new client is made for each call with a 5-second timeout. A timeout raises an
                // exception, which the catch turns into "-1".
                HttpClient httpClient = new HttpClient{ Timeout = TimeSpan.FromSeconds(5) };
                response = await httpClient.PostAsync(URL, content);

                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    var RES_Result = JsonConvert.DeserializeObject<RES_Info>(response.Content.ReadAsStringAsync().Result);

                    return result;
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception)
            {
                return "-1";
            }
        }

        public async Task<string> PostRequest_INV_PW_Info_set(string url, string cmd, string pw, int inv_id)
        {
            // Unlike PostRequest_SN, the target here is the url argument, and cmd fills the JSON
            // "url" field. The click handler passes Global.DC1_IP and "inv_change_pw".
            string URL = url;

            string jsonString = null;

            await Task.Run(() =>
            {
                INV_PW_Set INV_PW_Set = new INV_PW_Set
                {
                    url = cmd,
                    pw = pw,
                    inv_id = inv_id
                };

                jsonString = JsonConvert.SerializeObject(INV_PW_Set);
            });

            var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
            try
            {
                HttpResponseMessage response; // Holds our response!

                HttpClient httpClient = new HttpClient{ Timeout = TimeSpan.FromSeconds(5) };
                response = await httpClient.PostAsync(URL, content);

                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    var RES_Result = JsonConvert.DeserializeObject<RES_Info>(response.Content.ReadAsStringAsync().Result);

                    return result;
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception)
            {
                return "-1";
            }
        }


        public async Task<string> PostRequest_Net_Info_set(string url, string Interface, string Protocol, string IP_addr, string Subnet_Mask, string Gateway_IP, string DNS1, string DNS2)
        {
            // Like PostRequest_SN, this posts to Global.DC1_IP and places all seven string
            // arguments into the body unchanged.
            string URL = Global.DC1_IP;

            string jsonString = null;

            await Task.Run(() =>
            {
                Net_Info_Set Net_Info_Set_Data = new Net_Info_Set
                {
                    url = url,
                    Interface = Interface,
                    Protocol = Protocol,
                    IP_addr = IP_addr,
                    Subnet_Mask = Subnet_Mask,
                    Gateway_IP = Gateway_IP,
                    DNS1 = DNS1,
                    DNS2 = DNS2
                };

                jsonString = JsonConvert.SerializeObject(Net_Info_Set_Data);
            });

            var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
            try
            {
                HttpResponseMessage response; // Holds our response!

                // This uses a 3-second timeout, shorter than the password helpers, but gives the
                // same "0" and "-1" results on failure.
                HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
                response = await httpClient.PostAsync(URL, content);

                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    var RES_Result = JsonConvert.DeserializeObject<Net_Info>(response.Content.ReadAsStringAsync().Result);

                    return result;
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception)
            {
                return "-1";
            }
        }

    }
}
