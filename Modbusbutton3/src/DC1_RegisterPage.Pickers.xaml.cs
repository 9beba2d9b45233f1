/*
 * Handlers and helpers for the register page: they validate plant names, show or hide the cloud,
 * location and picker fields as the pickers change, and post registration data as form fields to
 * the server. Each post helper builds its own HttpClient, sends a form-encoded POST and hands back
 * the raw response body. On an exception, each one returns the text "no server" or "network fail"
 * instead, so callers must compare the returned string rather than catch errors. The gender
 * handler stores the chosen item in the shared gender_string field, and test_inverter reports
 * through its return code whether a Modbus read went through.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using XLabs.Forms.Controls;
using Plugin.Connectivity;
using System.Collections.Generic;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;


namespace Modbusbutton3
{
    public partial class DC1_RegisterPage : ContentPage
    {
		#region Check a string for plant name includes special characters

		/// <summary>
		/// Returns false as soon as any listed character appears in the name and true otherwise;
		/// "Sun Farm" gives true, "Sun.Farm" gives false because "." is listed, and an empty name
		/// gives true. A null name throws on Contains.
		/// </summary>
		public bool Check_Plant_Name_Special_Character(String Plant_name)
		{
			// Each entry is matched as a substring, so multi-character entries would also work;
			// the list covers ASCII punctuation plus full-width and symbol forms.
			String[] strArray = new String[] { "&", "'", "\"", "<", ">", "!", "%", "#", "$", "@", "=", "?", "/", "(", ")", "[", "]", "{", "}", ".", "+", "*", ",", ";", "`", "~", "|",
				"₩","¥","£","€","¢","$","§", "′", "‵", "‘", "’", "＂", "…", "、", "‥", "←", "→", "↑", "↓", "↗", "↙", "∥", "︴", "≒", "±", "≡", "≦", "≧", "≠", "÷"
			};

			for (int i = 0; i < strArray.Length; i++)
			{
				if (Plant_name.Contains(strArray[i]))
					return false;
			}

			return true;
		}
		#endregion

		#region Clear username & email_address & serial number and password
		/// <summary>
		/// Clears the Text for username & email_address & serial number and password
		/// </summary>
		public void Btn_RegClearClicked(object sender, EventArgs e)
		{
			// Only the username, email and both password entries are emptied; pickers and plant
			// fields keep their values.
			username.Text = "";
			reg_email.Text = "";
			reg_pw.Text = "";
			reg_pw2.Text = "";
		}
		#endregion
		#region Create account for no cloud user

		#endregion
		#region Create account for cloud user
		/// <summary>
		/// for cloud user
		/// Posts to the server with the username and password and save username and password
		/// </summary>
		/// <returns>The login post request.</returns>
		/// <param name="URL">URL.</param>
		/// <param name="username">Username.</param>
		/// <param name="pwd">Password.</param>
		/// <param name="eml">eml.</param>
		async Task<string> Reg_PostRequest(string URL, string gender, string username, string fanm, string eml, string pwd, string usecloud, string pltnm, string invtp, string country, string lat, string lon)
		{
			// Sends eleven form fields; the family-name argument goes out under the key "fnm", so
			// the server-side names differ from the parameter names here.
			Debug.WriteLine("Reg_PostRequest between C# and PHP.");
			try
			{
				var webRequest = new HttpClient();
				var postData = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("gender", gender),
					new KeyValuePair<string, string>("username", username),
					new KeyValuePair<string, string>("fnm", fanm),
					new KeyValuePair<string, string>("eml", eml),
					new KeyValuePair<string, string>("pwd", pwd),
					new KeyValuePair<string, string>("usecloud", usecloud),
					new KeyValuePair<string, string>("pltnm", pltnm),
					new KeyValuePair<string, string>("invtp", invtp),
					new KeyValuePair<string, string>("country", country),
					new KeyValuePair<string, string>("lat", lat),
					new KeyValuePair<string, string>("lon", lon),
				};

				var content = new FormUrlEncodedContent(postData);

				// The body is read whatever the HTTP status is, so an error page from the server
				// is returned as if it were a normal reply.
				var response2 = await webRequest.PostAsync(URL, content);

				var responseString = await response2.Content.ReadAsStringAsync();

				Debug.WriteLine(responseString);

				return responseString;
			}
			catch (System.Net.WebException)
			{
				// 시간 초과시
				return "no server";
			}
			catch
			{
				// Any other exception is reduced to this fixed text, and its details are lost.
				return "network fail";
			}
		}
		/// <summary>
		/// for no cloud user
		/// Posts to the server with the username and password and save username and password
		/// </summary>
		/// <returns>The login post request.</returns>
		/// <param name="URL">URL.</param>
		/// <param name="username">Username.</param>
		/// <param name="pwd">Password.</param>
		/// <param name="eml">eml.</param>
		async Task<string> Reg_PostRequest_NoCloud(string URL, string gender, string username, string fanm, string eml, string pwd, string usecloud)
		{
			// Same form as Reg_PostRequest but without the plant, inverter type, country and
			// coordinate fields, for accounts that do not use the cloud.
			Debug.WriteLine("Reg_PostRequest between C# and PHP.");
			try
			{
				var webRequest = new HttpClient();
				var postData = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("gender", gender),
					new KeyValuePair<string, string>("username", username),
					new KeyValuePair<string, string>("fnm", fanm),
					new KeyValuePair<string, string>("eml", eml),
					new KeyValuePair<string, string>("pwd", pwd),
					new KeyValuePair<string, string>("usecloud", usecloud),
				};

				var content = new FormUrlEncodedContent(postData);

				var response2 = await webRequest.PostAsync(URL, content);

				var responseString = await response2.Content.ReadAsStringAsync();

				Debug.WriteLine(responseString);

				return responseString;
			}
			catch (System.Net.WebException)
			{
				// 시간 초과시
				return "no server";
			}
			catch
			{
				return "network fail";
			}
		}
		#endregion
		#region Use Cloud Picker

		public void WantToCloudPicker_CheckedChanged(object sender, int e)
		{
			// Index 1 shows the cloud-only inputs and index 0 hides them; any other index, such as
			// -1 with nothing chosen, changes nothing.
			if (WantToCloudPicker.SelectedIndex == 1)
			{
				plant_name_label.IsVisible = true;
				plant_name.IsVisible = true;

				location1.IsVisible = true;
				LocationRadioGroup.IsVisible = true;
				Btn_Auto.IsVisible = true;
				// Btn_Manual stays hidden in both branches.
				Btn_Manual.IsVisible = false;
				

				Plant_label.IsVisible = true;
				PlantTypePicker.IsVisible = true;

				TimeZone_Label.IsVisible = true;
				TimeZone_picker.IsVisible = true;
				country_label.IsVisible = true;
				// Model picker and coordinate entries are not shown here; the hide branch below
				// does hide them, so the two branches are not mirror images.
				country_picker.IsVisible = true;
			}
			else if (WantToCloudPicker.SelectedIndex == 0)
			{
				plant_name_label.IsVisible = false;
				plant_name.IsVisible = false;

				location1.IsVisible = false;
				LocationRadioGroup.IsVisible = false;
				Btn_Auto.IsVisible = false;
				Btn_Manual.IsVisible = false;
			
				Plant_label.IsVisible = false;
				PlantTypePicker.IsVisible = false;

				TimeZone_Label.IsVisible = false;
				TimeZone_picker.IsVisible = false;
				model_label.IsVisible = false;
				model_picker.IsVisible = false;
				country_label.IsVisible = false;
				country_picker.IsVisible = false;

				lattext.IsVisible = false;
				latitude.IsVisible = false;
				lontext.IsVisible = false;
				longitude.IsVisible = false;
			}
		}
		#endregion

		#region Model Picker
		void model_pickerSelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Emptying the country list forces it to be filled again after each model change;
			// until it is, the enabled picker has no items.
			country_picker.Items.Clear();
			country_picker.IsEnabled = true;
        }
		#endregion

		#region Country Picker
		void country_pickerSelectedIndexChanged(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region gender picker
		void gender_pickerSelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Throws ArgumentOutOfRangeException if the event fires with SelectedIndex at -1; the
			// stored string is read later as the gender value.
			gender_string = gender.Items[gender.SelectedIndex];
		}
		#endregion

		#region Location Info
		public void LocationRadioGroup_CheckedChanged(object sender, int e)
		{
			// Auto writes "0" into both coordinates so the later post still carries numeric lat
			// and lon values, then hides the manual entry controls.
			if (LocationRadioGroup.SelectedIndex == 0)  //Auto
			{
				latitude.Text = "0";
				longitude.Text = "0";

				Btn_Auto.IsVisible = false;
				Btn_Manual.IsVisible = false;

				lattext.IsVisible = false;
				latitude.IsVisible = false;
				lontext.IsVisible = false;
				longitude.IsVisible = false;
			}
			else if (LocationRadioGroup.SelectedIndex == 1)    //Manual
			{
				Btn_Auto.IsVisible = true;
				Btn_Manual.IsVisible = false;

				// Manual blanks the coordinates so the user must type them; the entry fields
				// become visible only through Btn_ManualClicked.
				latitude.Text = "";
				longitude.Text = "";

			}
		}
		/// <summary>
		/// Btn_Manual
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Btn_ManualClicked(object sender, EventArgs e)
		{
			//Manual
			lattext.IsVisible = true;
			// The entries are only shown here; their text is not validated as numbers.
			latitude.IsVisible = true;
			lontext.IsVisible = true;
			longitude.IsVisible = true;
		}
		#endregion
		/// <summary>
		/// Btn_forget_passwordClicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void Btn_forget_passwordClicked(object sender, EventArgs e)
		{
			// The base URL is joined to the path by plain concatenation, so WebURL.URL must end
			// with its own separator.
			Device.OpenUri(new System.Uri(WebURL.URL + "index.php?p=forget"));
		}


		#region cloud check ID & Password Check Valid
		/// <summary>
		/// Registers
		/// </summary>

		/// <param name="ID">ID.</param>
		/// <param name="password">Password.</param>
		async Task<string> Reg_SuccessTest_PostRequest(string URL, string email, string password, string pltnm, string ID)
		{
			Debug.WriteLine("Reg_Success_PostRequest between C# and PHP.");
			try
			{
				// Sends the serial number under the key "serialnum" together with the email,
				// password and plant name.
				var webRequest = new HttpClient();
				var postData = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eml", email),
					new KeyValuePair<string, string>("pwd", password),
					new KeyValuePair<string, string>("pltnm", pltnm),
					new KeyValuePair<string, string>("serialnum", ID),
				};

				var content = new FormUrlEncodedContent(postData);

				var response2 = await webRequest.PostAsync(URL, content);

				var responseString = await response2.Content.ReadAsStringAsync();

				Debug.WriteLine(responseString);

				return responseString;
			}
			catch (System.Net.WebException)
			{
				// 시간 초과시
				return "no server";
			}
			catch
			{
				return "network fail";
			}

		}

		async Task<string> AskPlantID_PostRequest(string URL, string email, string plant_name)
		{
			Debug.WriteLine("Ask Plant ID_PostRequest between C# and PHP.");
			try
			{
				// Only the email and plant name are posted; whatever the server returns comes back
				// unparsed as a string.
				var webRequest = new HttpClient();
				var postData = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("eml", email),
					new KeyValuePair<string, string>("pltnm", plant_name),
				};

				var content = new FormUrlEncodedContent(postData);

				var response2 = await webRequest.PostAsync(URL, content);

				var responseString = await response2.Content.ReadAsStringAsync();

				Debug.WriteLine(responseString);

				return responseString;
			}
			catch (System.Net.WebException)
			{
				// 시간 초과시
				return "no server";
			}
			catch
			{
				return "network fail";
			}
		}


		#endregion

		#region Check Picker for DC1 or H3A
		#endregion

		/// <summary>
		/// Test the sever.
		/// </summary>
		/// <returns>The test inverter.</returns>
		public int test_inverter()   //서버 연결 확인
		{
			try
			{
				// Returns 0 when the read and the byte conversion finish without throwing and 1
				// when either throws; the values read are not checked.
				Modbus Modbussend = new Modbus();

				// Arguments go to RecieveAndCheck as given; the result is taken from the object's
				// recievedata field by the next call.
				Modbussend.RecieveAndCheck(1, 4, 0xC000, 1);
				Modbussend.bytetovalue(Modbussend.recievedata, 1);
				return 0;
			}
			catch
			{
				Modbus Modbussend = new Modbus();
				return 1;
			}

		}

		/// <summary>
		/// Returning true marks the hardware back press as handled, so the platform does not pop
		/// this page.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			// Always return true because we don't want them to go back.
			return true;
		}





        public void OpenAppSettings()
        {
        }
	}
}
