/*
 * Posts a registration form to a server and shows the server's numeric reply as an alert on the
 * register page. SendRequest URL-encodes the user's fields, posts them with a ten-second timeout,
 * and maps reply codes 1–14 and 100 to entries 17–31 of Lang_Display. It returns the raw reply
 * text, or "no response" on a non-success status, or the exception text after any failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using ModernHttpClient;
using Newtonsoft.Json;

using System.Net.Http;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Modbusbutton3
{
	public partial class RegisterPage : ContentPage
	{
		
		public async Task<string> SendRequest(string gender,string username, string fanm, string eml, string pwd, string usecloud, string pltnm, string invtp,
											  string country, string lat, string lon,string URL )
		{
			string returnStr;
			try
			{
				var values = new Dictionary<string, string>
				{
					{ "gender", gender},
					{ "username",username},
					{ "fanm", fanm},
					{ "eml", eml},
					{ "pwd", pwd},
					{ "usecloud", usecloud},
					{ "pltnm", pltnm},
					{ "invtp", invtp},
					{ "country", country},
					{ "lat", lat},
					{ "lon", lon }
				};

		
				var content = new FormUrlEncodedContent(values);

				// A post that runs past ten seconds throws, and the catch block below handles it.
				HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

				var response = await client.PostAsync(URL,content);


				if (response.IsSuccessStatusCode)
				{
					String result = await response.Content.ReadAsStringAsync();

					String statusCode = result;

					// Convert.ToByte parses the body as text, so a reply outside 0–255 or not a
					// whole number, such as "256" or "ok", throws and ends in the connection
					// alert. A reply of "3" shows Lang_Display[19], which is code plus 16, while
					// 100 maps to 31. Other codes show nothing but are still returned.
					switch (Convert.ToByte(statusCode))
					{
						case 1:
							await DisplayAlert("", Lang_Display[17], "ok");
							break;
						case 2:
							await DisplayAlert(" ", Lang_Display[18], "ok");
							break;
						case 3:
							await DisplayAlert("", Lang_Display[19], "ok");
							break;
						case 4:
							await DisplayAlert("", Lang_Display[20], "ok");
							break;
						case 5:
							await DisplayAlert("", Lang_Display[21], "ok");
							break;
						case 6:
							await DisplayAlert("", Lang_Display[22], "ok");
							break;
						case 7:
							await DisplayAlert("", Lang_Display[23], "ok");
							break;
						case 8:
							await DisplayAlert("", Lang_Display[24], "ok");
							break;
						case 9:
							await DisplayAlert("", Lang_Display[25], "ok");
							break;
						case 10:
							await DisplayAlert("", Lang_Display[26], "ok");
							break;
						case 11:
							await DisplayAlert("", Lang_Display[27], "ok");
							break;
						case 12:
							await DisplayAlert("", Lang_Display[28], "ok");
							break;
						case 13:
							await DisplayAlert("", Lang_Display[29], "ok");
							break;
						case 14:
							await DisplayAlert("", Lang_Display[30], "ok");
							break;
						case 100:
							await DisplayAlert("", Lang_Display[31], "ok");
							break;
					
						default:
							break;

					}

					
					returnStr = result;


				}
				else
				{
					// A non-success status returns without showing any alert.
					returnStr = "no response";
				}

			}
			catch (Exception ex)
			{
				// Every exception gets this same message, including a reply that cannot be parsed.
				await DisplayAlert("", "No Internet connection available. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.", "ok");
				returnStr = ex.ToString();
			}
			return returnStr;

		}
	}
}
