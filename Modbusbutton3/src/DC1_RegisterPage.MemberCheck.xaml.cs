/*
 * Sends a new-member registration form to a URL given by the caller and shows a localized alert
 * chosen by the numeric code the server sends back. Get_new_member_check url-encodes the eleven
 * fields and posts them. It parses the response body as a byte and uses a switch to pick a message
 * from the page's Lang_Display collection by index. It returns the raw body after a success status
 * and "no response" after a non-success status. When any step throws it returns "99" instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Threading;

namespace Modbusbutton3
{
    public partial class DC1_RegisterPage : ContentPage
    {
		/* new member registration */
        public async Task<string> Get_new_member_check(string gender,
                                        string username,
                                        string fanm,
                                        string eml,
                                        string pwd,
                                        string usecloud,
                                        string pltnm,
                                        string invtp,
                                        string country,
                                        string lat,
                                        string lon,
                                        string URL)
        {
            // Every path below assigns result before the return: the response body, "no response",
            // or "99" from the catch.
            string result = null;
             try
             {
                 var httpClient = new HttpClient();
                 // If the request runs past ten seconds, PostAsync throws; the catch below then
                 // shows Lang_Display[32] and returns "99".
                 httpClient.Timeout = TimeSpan.FromSeconds((10));
                 
                 // The keys are the form field names the server reads, and each value is passed
                 // exactly as the caller gave it.
                 var content = new FormUrlEncodedContent(new[]
                    {
                     new KeyValuePair<string, string>("gender", gender),
                     new KeyValuePair<string, string>("username", username),
                     new KeyValuePair<string, string>("fanm", fanm),
                     new KeyValuePair<string, string>("eml", eml),
                     new KeyValuePair<string, string>("pwd", pwd),
                     new KeyValuePair<string, string>("usecloud", usecloud),
                     new KeyValuePair<string, string>("pltnm", pltnm),
                     new KeyValuePair<string, string>("invtp", invtp),
                     new KeyValuePair<string, string>("country", country),
                     new KeyValuePair<string, string>("lat", lat),
                     new KeyValuePair<string, string>("lon", lon)                  
                    });

                 var response = await httpClient.PostAsync(URL, content);

                 // A non-2xx status skips parsing and shows no alert; only the returned string
                 // reports it.
                 if (response.IsSuccessStatusCode)
                 {
                     result = await response.Content.ReadAsStringAsync();

                     // Convert.ToByte accepts leading and trailing whitespace, so a body such as
                     // "3\n" parses to 3. A non-numeric body, or one above 255 such as "300",
                     // throws, so the method returns "99" rather than that body.
                     Byte result_val = Convert.ToByte(result);

                     switch (result_val)
                     {
                         // Codes 1 to 14 map in order to Lang_Display[17] through [30], always the
                         // code plus 16. For example, code 5 shows Lang_Display[21].
                         case 1: // If already created
                             {
                                 await DisplayAlert("", Lang_Display[17], "ok");
                                 break;
                             }
                         case 2: // Empty values 
                             {
                                 await DisplayAlert(" ", Lang_Display[18], "ok");
                                 break;
                             }
                         case 3: // if mail already register
                             {
                                 await DisplayAlert("", Lang_Display[19], "ok");
                                 break;
                             }
                         case 4:  // empty gender
                             {
                                 await DisplayAlert("", Lang_Display[20], "ok");
                                 break;
                             }
                         case 5:  // empty username
                             {
                                 await DisplayAlert("", Lang_Display[21], "ok");
                                 break;
                             }
                         case 6:  // empty fanm
                             {
                                 await DisplayAlert("", Lang_Display[22], "ok");
                                 break;
                             }
                         case 7:  // empty eml
                             {
                                 await DisplayAlert("", Lang_Display[23], "ok");
                                 break;
                             }
                         case 8:  // empty pwd
                             {
                                 await DisplayAlert("", Lang_Display[24], "ok");
                                 break;
                             }
                         case 9:  // usecloud
                             {
                                 await DisplayAlert("", Lang_Display[25], "ok");
                                 break;
                             }
                         case 10:  // pltnm
                             {
                                 await DisplayAlert("", Lang_Display[26], "ok");
                                 break;
                             }
                         case 11: // invtp
                             {
                                 await DisplayAlert("", Lang_Display[27], "ok");
                                 break;
                             }
                         case 12:  // Contry
                             {
                                 await DisplayAlert("", Lang_Display[28], "ok");
                                 break;
                             }
                         case 13: // lat
                             {
                                 await DisplayAlert("", Lang_Display[29], "ok");
                                 break;
                             }
                         case 14: // lon
                             {
                                 await DisplayAlert("", Lang_Display[30], "ok");
                                 break;
                             }
                         // Code 15 breaks that pattern and reuses Lang_Display[2].
                         case 15: // DB error
                             {
                                 await DisplayAlert("", Lang_Display[2], "ok");
                                 break;
                             }
                         // Code 100 shows Lang_Display[31], and the body "100" is returned
                         // unchanged.
                         case 100:
                             {
                                 // success register
                                 await DisplayAlert("", Lang_Display[31], "ok");
                                 break;
                             }
                         // Any other value from 0 to 255, such as 0 or 50, shows no alert, but the
                         // method still returns the body as received.
                         default:
                             {                               
                                 break;
                             }
                     }
                 }
                 else
                 {
                     // This fixed text lets the caller tell a failed HTTP status apart from the
                     // numeric codes the server sends.
                     result = ("no response").ToString();
                 }
             }
             catch (Exception E) 
             {
                 // The discard only marks the exception as used; its details are neither kept nor
                 // shown.
                 _ = E;

                 // The same alert covers timeouts, network errors and unparsable bodies, so the
                 // user cannot tell these causes apart.
                 await DisplayAlert("", Lang_Display[32], "ok");
                 // "99" replaces any body already read, so after a parse failure the caller never
                 // sees what the server sent.
                 result = "99";
             }

             return result;
        }
    }
}
