/*
 * Code-behind for a registration page that moves to other pages, fills latitude and longitude from
 * the device's location and posts form-encoded data to a server URL. SendToSite sends the
 * registration fields and turns the numeric reply into an alert. SendToSiteBindPlant and GetStatus
 * post other fields and return the raw reply body. Each request builds its own HttpClient, so no
 * connection state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Xamarin.Forms;
using Newtonsoft.Json;
using XLabs.Forms.Controls;


namespace Modbusbutton3
{
	public partial class RegisterPage : ContentPage
	{


		public RegisterPage ()
		{
			InitializeComponent ();
		}

		async void OnLoginButtonClicked(object sender, EventArgs e) {
			try
			{
				// Pushes a fresh RegisterPage onto the navigation stack; any failure is swallowed
				// without a message.
				await Navigation.PushAsync (new RegisterPage ());
			}
			catch (Exception ex) {
			}
		}
		private async void OnLocButtonClicked(object sender, EventArgs e)
		{
			try {
				// The four location views are hidden before the lookup starts.
				lattext.IsVisible = false;
				latitude.IsVisible = false;
				lontext.IsVisible = false;
				longitude.IsVisible = false;
				// Waits up to 10000 milliseconds for a fix; a timeout or denied permission throws
				// and falls to the catch below.
				var position = await Plugin.Geolocator.CrossGeolocator.Current.GetPositionAsync(10000);
				// N6 gives six decimal places with culture grouping, e.g. 48.8583701 becomes
				// "48.858370".
				latitude.Text = position.Latitude.ToString("N6");
				longitude.Text = position.Longitude.ToString("N6");
				// Lang_Display entry 34 is shown on success and entry 35 on any failure.
				await DisplayAlert("", Lang_Display[34], "OK");
			}
			catch(Exception ex) {
				await DisplayAlert("", Lang_Display[35], "OK");
			}
		}
		private async void Handle_UploadImages(object sender, EventArgs e)
		{
			DisplayAlert ("", "upload images", "Ok");
		}
		private async void Handle_Completed(object sender, EventArgs e)
		{
			try
			{
				await Navigation.PushAsync(new RegisterPage2());
			}
			catch (Exception ex) {}
		}
		private async void OnButtonClicked(object sender, EventArgs e)
		{
			try
			{
				// Any exception that escapes SendToSite here shows Lang_Display entry 32.
				await SendToSite (gender, username, fanm, eml, pwd, usecloud, URL);
			}
			catch (Exception ex) {
				await DisplayAlert ("", Lang_Display [32], "ok");
			}
		}

		public async System.Threading.Tasks.Task<string> SendToSite(string gender, string username, string fanm, string eml, string pwd, string usecloud, string URL)
		{
			string result;
			try
			{
				var values = new Dictionary<string, string>{
					{ "gender", gender },
					{ "username", username },
					{ "fanm", fanm },
					{ "eml", eml },
					{ "pwd", pwd },
					{ "usecloud", usecloud } };
				var content = new FormUrlEncodedContent(values);
				var client = new HttpClient();
				// Caps the whole request at 10 seconds; a timeout throws and is handled by the
				// catch.
				client.Timeout = TimeSpan.FromSeconds(10); // 10s
				var response = await client.PostAsync(URL, content);
				if (response.IsSuccessStatusCode)
				{
					var responseString = await response.Content.ReadAsStringAsync();
					result = responseString;
					// The body must parse as a number from 0 to 255, or Convert.ToByte throws and
					// the method returns "99". For example, "6" shows "email already registered"
					// and the method returns "6". Codes with no case, such as 0, show nothing and
					// are returned unchanged.
					int i = Convert.ToByte(result);
					switch (i) {
					case 1:
						await DisplayAlert ("", "gender error", "ok");
						break;
					case 2:
						await DisplayAlert ("", "first name error", "ok");
						break;
					case 3:
						await DisplayAlert ("", "family name error", "ok");
						break;
					case 4:
						await DisplayAlert ("", "email error", "ok");
						break;
					case 5:
						await DisplayAlert ("", "password length error", "ok");
						break;
					case 6:
						await DisplayAlert ("", "email already registered", "ok");
						break;
					case 7:
						await DisplayAlert ("", "plant name error", "ok");
						break;
					case 8:
						await DisplayAlert("", "country error","ok");
						break;
					case 9:
						await DisplayAlert("", "latitude error","ok");
						break;
					case 10:
						await DisplayAlert ("", "longitude error", "ok");
						break;
					case 11:
						await DisplayAlert ("", "plant can not create", "ok");
						break;
					case 12:
						await DisplayAlert ("", "password must contain one letter", "ok");
						break;
					case 13:
						await DisplayAlert ("", "password must contain one digit", "ok");
						break;
					case 14:
						await DisplayAlert ("", "password must contain one special character", "ok");
						break;
					case 100:
						await DisplayAlert ("", "upload format error", "ok");
						break;
					}
				}
				else
				{
					// Non-success statuses give "no response" without any alert.
					result = "no response";
				}
			}
			catch(Exception ex) { 
				await DisplayAlert ("", Lang_Display [32], "ok");
				result = "99";
			}
			return result;
		}
		public async System.Threading.Tasks.Task<string> SendToSiteBindPlant(String email, String password, String pltnm, String ID, String URL)
		{
			string result;
			try
			{
				var values = new Dictionary<string, string>{
					{ "email", email },
					{ "password", password },
					{ "pltnm", pltnm },
					{ "ID", ID} };
				var content = new FormUrlEncodedContent(values);
				var client = new HttpClient();
				client.Timeout = TimeSpan.FromSeconds(10); // 10s
				var response = await client.PostAsync(URL, content);
				// The body is read and returned whatever the HTTP status is. Only an exception,
				// such as the 10 second timeout, leads to the alert and "2".
				var responseString = await response.Content.ReadAsStringAsync();
				result = responseString;
			}
			catch(Exception ex) { 
				await DisplayAlert ("", "No Internet connection available. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.", "ok");
				result = "2";
			}
			return result;
		}

		private async System.Threading.Tasks.Task<String> GetStatus(String email, String plant_name, String URL)
		{
			var values = new Dictionary<string, string>{
				{ "email", email },
				{ "plant_name", plant_name } };

			var content = new FormUrlEncodedContent(values);

			var client = new HttpClient();

			// No timeout is set here and there is no catch, so network errors reach the caller.
			var response = await client.PostAsync(URL, content);

			var responseString = await response.Content.ReadAsStringAsync();
			return responseString;
		}
	}
}
