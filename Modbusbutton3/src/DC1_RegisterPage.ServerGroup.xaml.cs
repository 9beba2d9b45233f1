using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class DC1_RegisterPage : ContentPage
    {
        private async void Navigate_BACK()
        {
            try
            {
                // Navigation errors are only logged, so the page stays where it is.
                await Navigation.PopAsync();
            }
            catch (Exception e)
            {
                Debug.WriteLine(@"[Error] DC1_RegisterPage. Navigate_TO: " + e);
            }//do nothing
        }

        private async void AbortCodeTrigger() {
            // The flag is true only while Press runs, so it can tell this call from
            // other callers.
            Is_Press_By_Manual = true;
			await Press();
			Is_Press_By_Manual = false;
        }
        private async Task<String> HTTP_Message_Get(string gender, string username, string fanm, string eml, string pwd, string usecloud, string URL)
        {
            string temp;
            try
            {
                // A reply slower than 10 seconds cancels the request, and it is handled like any
                // other failure.
                HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
                var values = new[]
                {
                new KeyValuePair<string, string>("gender", gender),
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("fanm", fanm),
                new KeyValuePair<string, string>("eml", eml),
                new KeyValuePair<string, string>("pwd", pwd),
                new KeyValuePair<string, string>("usecloud", usecloud)
                };
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(URL, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    temp = responseString;

                    // Throws for any body that is not a whole number from 0 to 255; the catch
                    // below then shows Lang_Display[32] and returns "99" instead of the body.
                    Byte Return_Code = Convert.ToByte(responseString);
                    switch (Return_Code)
                    {
						// Codes 1 to 14 map to Lang_Display[code + 16], so code 5 shows entry 21,
						// and 14 shows entry 30.
						case 1:
							await DisplayAlert("", Lang_Display[17], "ok"); //signup passed!
							break;
						case 2:
							await DisplayAlert(" ", Lang_Display[18], "ok"); //your application is sent.\n Please wait for processing!
							break;
						case 3:
							await DisplayAlert("", Lang_Display[19], "ok"); // wrong emal format!!
							break;
						case 4:
							await DisplayAlert("", Lang_Display[20], "ok"); //user name has spacebar! (please remove spacebar!)
							break;
						case 5:
							await DisplayAlert("", Lang_Display[21], "ok"); //email is already used
							break;
						case 6:
							await DisplayAlert("", Lang_Display[22], "ok"); //email need to be verified!
							break;
						case 7:
							await DisplayAlert("", Lang_Display[23], "ok"); // Password must be 8 to 15 characters long \n One characters must be [a-z]\n One characters must be [A-Z]\n One characters must be [0-9]
							break;
						case 8:
							await DisplayAlert("", Lang_Display[24], "ok"); //\"Incorrect format of Password\n A character must be [a-zA-Z]\nOne characters must be [a-z]\nOne characters must be [A-Z]\nOne characters must be [0-9]
							break;
						case 9:
							await DisplayAlert("", Lang_Display[25], "ok");// Password confirmation is fail! (please try again!)
							break;
						case 10:
							await DisplayAlert("", Lang_Display[26], "ok"); // Password length is too short!
							break;
						case 11:
							await DisplayAlert("", Lang_Display[27], "ok"); // Password length is too big!
							break;
						case 12:
							await DisplayAlert("", Lang_Display[28], "ok"); // Your name length is too short!
							break;
						case 13:
							await DisplayAlert("", Lang_Display[29], "ok"); // Your name length is too big!
							break;
						case 14:
							await DisplayAlert("", Lang_Display[30], "ok"); // Your email length is too short!
							break;
						case 100:
							await DisplayAlert("", Lang_Display[31], "ok"); // We found a database error on your request!.\n Please wait until it fixed!
							break;

                        // Code 0 and any code not listed, such as 15 or 200, return the body
                        // without showing an alert.
                        case 0:
                        default:
                            break;
                    }
                }
                else
                {
                    // A non-success HTTP status shows no alert; callers get "no response" rather
                    // than a numeric code.
                    temp = "no response".ToString();
                }

            }
            catch (Exception ex)
            {
                // Network failures, timeouts and unparsable codes all end here with the same
                // message.
                await DisplayAlert("", Lang_Display[32], "ok");
                temp = "99";
            }
            return temp;
        }

        private async Task<String> Server_Group_Post_failure_count_Get(string email, string password, string pltnm, string ID,String URL)
        {
            string temp;
            try
            {
                HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
                var values = new[]
                {
                new KeyValuePair<string, string>("email", email),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("pltnm", pltnm),
                new KeyValuePair<string, string>("ID", ID)
            };
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(URL, content);
                // The body is read whatever the HTTP status, so an error page is returned as the
                // result text.
                var responseString = await response.Content.ReadAsStringAsync();
                temp = responseString;

            }
            catch (Exception ex)
            {
                await DisplayAlert("", Lang_Display[32], "ok");
                // Any failure returns "2" after showing the error alert.
                temp = "2";
            }
            return temp;
        }

        private async Task<String> Server_Group_Plant_name_check(string email, string plant_name,String URL)
        {
            string temp;
            try
            {
                HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
                var values = new[]
                {
                new KeyValuePair<string, string>("email", email),
                new KeyValuePair<string, string>("plant_name", plant_name),
            };
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(URL, content);
                var responseString = await response.Content.ReadAsStringAsync();
                temp = responseString;
            }
            catch (Exception ex)
            {
                // Unlike the other requests, a failure here shows no alert and only returns "2".
                temp = "2";
            }
            return temp;
        }

        //=======================================================================
        //
        //       Picker selct!!
        //    
        //=======================================================================

        private async void Choose_DC1_H3A_Picker_Changed(object sender, int e)
        {

            // Global and Settings get the same value; any other index, such as -1 when nothing is
            // selected, leaves both unchanged.
            if (Choose_DC1_H3A_Picker.SelectedIndex == 0)
            {
                Global.Choose_DC1_H3A = 0;
                Settings.Choose_DC1_H3A = 0;
            }
            else if (Choose_DC1_H3A_Picker.SelectedIndex == 1)
            {
                Global.Choose_DC1_H3A = 1;
                Settings.Choose_DC1_H3A = 1;
            }
        }

        //_________________________________________________________


    }
        //_________________main class
}
