/*
 * Posts registration form fields to a server as URL-encoded form data and reports the outcome.
 * Send_register_post sends the full field set, including plant and location values, and turns a
 * numeric reply into an alert on this page. Create_Register_account sends only the account fields
 * and returns the reply text unchanged. Both return the response body on success, "no response" on
 * a non-success status, and "99" after any exception, so callers must tell these three kinds of
 * string apart.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Net.Http;

using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class RegisterPage : ContentPage
    {
        async Task<string> Send_register_post(String gender, String username, String fanm, String eml, String pwd, String usecloud, String pltnm, String invtp, String country, String lat, String lon, String URL)
        {
            var responseCode = "";
            var client = new HttpClient();
            // Each argument becomes one form field under the key shown, and all of them go in a
            // single POST to the caller's URL.
            var values = new Dictionary<string, string>
            {
               {"gender", gender},
               {"username", username},
               {"fanm", fanm},
               {"eml", eml },
               { "pwd", pwd},
               { "usecloud", usecloud},
               {"pltnm", pltnm}, 
               {"invtp", invtp},
               {"country", country },
               {"lat", lat },
               {"lon", lon }

            };
            // When the timeout passes, the request throws, which lands in the catch below and
            // yields "99".
            client.Timeout = TimeSpan.FromSeconds(10); // Set timeout of 10 second
            try
            {
                var content = new FormUrlEncodedContent(values);
                var response = await client.PostAsync(URL, content);
                {
                    // A non-success status skips parsing and returns the literal "no response"
                    // instead of a code.
                    if (response.IsSuccessStatusCode == true)
                    {
                        responseCode = await response.Content.ReadAsStringAsync();
                        // The body must be a plain integer from 0 to 255. For example, "6" gives 6
                        // and the email-already-registered alert. Text such as "ok" or "300" makes
                        // Convert.ToByte throw, which the catch below reports with the connection
                        // alert and "99".
                        int a = System.Convert.ToByte(responseCode);
                        // Codes without a case, such as 0 or 15, show no alert, and the body is
                        // returned as read.
                        switch (a)
                        {
                            case 1:
                                await DisplayAlert("", "gender error", "ok");
                                break;
                            case 2:
                                await DisplayAlert(" ", "first name error", "ok");
                                break;

                            case 3:
                                await DisplayAlert("", "family name error", "ok");
                                break;
                            case 4:
                                await DisplayAlert("", "email error", "ok");
                                break;
                            case 5:
                                await DisplayAlert("", "password length error", "ok");
                                break;
            
                            case 6:
                                await DisplayAlert("", "email already registered", "ok");
                                break;
                            case 7:
                                await DisplayAlert("", "plant name error", "ok");
                                break;
                            case 8:
                                await DisplayAlert("", "country error", "ok");
                                break;
                            case 9:
                                await DisplayAlert("", "latitude error", "ok");
                                break;
                            case 10:
                                await DisplayAlert("", "longitude error", "ok");
                                break;
                            case 11:
                                await DisplayAlert("", "plant can not create", "ok");
                                break;
                            case 12:
                                await DisplayAlert("", "password must contain one letter", "ok");
                                break;
                            case 13:
                                await DisplayAlert("", "password must contain one digit", "ok");
                                break;
                            case 14:
                                await DisplayAlert("", "password must contain one special character", "ok");
                                break;
                            case 100:
                                await DisplayAlert("", "upload format error", "ok");
                                break;
                        }
                    }
                    else
                        return "no response";
                }

            }
            catch (Exception ex)
            {
                
                // Every exception ends here, whether it comes from the network, the timeout or the
                // parse above. The "99" it sets lies outside the codes the switch handles.
                await DisplayAlert("", "No Internet connection available. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.", "ok");
                responseCode = "99";
            }
            // On success this is the raw body text, not the parsed number.
            return responseCode;
        }

        /// <summary>
        /// Sends only the six account fields, without plant or location, and leaves interpreting
        /// the reply to the caller, so no alert is shown for server codes.
        /// </summary>
        async Task<string> Create_Register_account(String gender, String username, String fanm, String eml, String pwd, String usecloud, String URL)
        {
            var responseCode = "";
            var client = new HttpClient();
            var values = new Dictionary<string, string>
           {
               {"gender", gender},
               {"username", username},
               {"fanm", fanm},
               {"eml", eml },
               { "pwd", pwd},
               { "usecloud", usecloud}
           };
            client.Timeout = TimeSpan.FromSeconds(10); // Set timeout of 10 second
            try
            {
                var content = new FormUrlEncodedContent(values);
                // The using block disposes the response once the body has been read or the status
                // rejected.
                using (var response = await client.PostAsync(URL, content))
                {
                    if (response.IsSuccessStatusCode == true)
                    {
                        responseCode = await response.Content.ReadAsStringAsync();
                    }
                    else
                        return "no response";
                }

            }
            catch (Exception ex)
            {
                // This follows the same failure path as Send_register_post: any exception,
                // including a timeout, shows the alert and gives "99".
                await DisplayAlert("", "No Internet connection available. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.", "ok");
                responseCode = "99";
            }
            // On success this is the body text exactly as received.
            return responseCode;
        }

    }
}
