/*
 * Posts a registration form to the given URL and turns the server's numeric reply into a localized
 * alert. It sends eleven form fields with a ten-second timeout and reads the body as a byte code.
 * It then shows the matching Lang_Display message: indexes 17 to 31 for the listed codes, or 32 on
 * any exception. It returns the raw body, "no response", or the exception text.
 */
using Android.Telephony;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Geolocator;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Contracts;

namespace Modbusbutton3
{
    public partial class DC1_RegisterPage : ContentPage
    {	
        //註冊

        public async Task<String> Reg_SuccessTest_PostRequest(String URL, String gender, String username, String fanm, String eml, String pwd, String usecloud, String pltnm, String invtp, String country, String lat, String lon)
        {
			try
            {
				var req = new[]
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
					};

				// A new client is made on each call. If the server stalls past ten seconds, the
				// request is cancelled and the catch below handles it.
				var httpClient = new HttpClient()
				{
					Timeout = TimeSpan.FromSeconds(10)
				};
				var Response = await httpClient.PostAsync(URL, new FormUrlEncodedContent(req));

				if (Response.IsSuccessStatusCode)
				{
					var results = await Response.Content.ReadAsStringAsync();
					// A body that is not a number, or is above 255, makes Convert.ToByte throw, so
					// it ends in the catch. A code n from 1 to 14 shows Lang_Display[n+16]; for
					// example, 5 shows index 21.
					switch (Convert.ToByte(results))
					{
						// Zero and any unlisted code in range show no alert, but the body is still
						// returned.
						case 0: break;
						case 1: await DisplayAlert("", Lang_Display[17], "ok"); break;
						case 2: await DisplayAlert(" ", Lang_Display[18], "ok"); break;
						case 3: await DisplayAlert("", Lang_Display[19], "ok"); break;
						case 4: await DisplayAlert("", Lang_Display[20], "ok"); break;
						case 5: await DisplayAlert("", Lang_Display[21], "ok"); break;
						case 6: await DisplayAlert("", Lang_Display[22], "ok"); break;
						case 7: await DisplayAlert("", Lang_Display[23], "ok"); break;
						case 8: await DisplayAlert("", Lang_Display[24], "ok"); break;
						case 9: await DisplayAlert("", Lang_Display[25], "ok"); break;
						case 10: await DisplayAlert("", Lang_Display[26], "ok"); break;
						case 11: await DisplayAlert("", Lang_Display[27], "ok"); break;
						case 12: await DisplayAlert("", Lang_Display[28], "ok"); break;
						case 13: await DisplayAlert("", Lang_Display[29], "ok"); break;
						case 14: await DisplayAlert("", Lang_Display[30], "ok"); break;
						case 100: await DisplayAlert("", Lang_Display[31], "ok"); break;

					}

					return results;
				}
				else
				{
					// A non-success status shows no alert.
					return "no response";
				}
			}
			catch(Exception e)
            {
				await DisplayAlert("", this.Lang_Display[32], "ok");
				// The error comes back as a string instead of being thrown, so callers must check
				// the returned text.
				return e.ToString(); ;
			}
			
           
        }

    }
}
