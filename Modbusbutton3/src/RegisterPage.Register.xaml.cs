/*
 * Handles the registration button: it validates the form, posts the fields to the registration
 * endpoint with or without cloud data, and on success stores the account in Settings and Global
 * and replaces the main page. Each validation failure throws one of the prebuilt instances ex0 to
 * ex11, and the catch block matches it by reference to a Lang_Display message. The btn_isRunning
 * flag blocks re-entry while awaits are pending, and it is cleared on every path that reaches the
 * end of the try or the catch.
 */
using System;
using System.Globalization;
using System.Net.Http;
using ModernHttpClient;
using Newtonsoft.Json;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using System.Collections.Generic;
using System.Threading.Tasks;


using Xamarin.Forms.Xaml;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;


namespace Modbusbutton3
{
	public partial class RegisterPage : ContentPage
	{

		async void OnButtonClicked(object sender, EventArgs args)
		{
			// The flag is set before any await, so a second tap during registration returns here
			// at once.
			if (btn_isRunning)
				return;
			btn_isRunning = true;

			try {
				
				if (username.Text.Length < 1) {
				}
				else if (family_name.Text.Length < 1) {
					
				}
			

				// Stays "Null" only when WantToCloud index is 0, since any other index with no
				// country throws ex6.
				string country_sel = "Null";
				//  who you live? (new)
				if (country_picker.SelectedIndex >= 0) {   
					country_sel = country_picker.Items [country_picker.SelectedIndex];

					// Saved immediately, so the country persists even if a later check throws.
					Settings.cloud_country = country_sel;
					Global.cloud_country = country_sel;
				}
				else if (WantToCloudPicker.SelectedIndex != 0) {	//No city  selected
					throw ex6;
				}

				//  which model you used? (new)
				if (model_picker.SelectedIndex == -1 || country_picker.SelectedIndex == -1) {
					// With no country, ex6 has already been thrown, so this effectively rejects a
					// missing model unless the no-cloud choice (index 0) was made.
					if (WantToCloudPicker.SelectedIndex != 0) 	//No model selected
						throw ex7;
				}


				// Index -1 with a country but no model throws ex7 first, so ex5 is reached only
				// when country and model are both chosen.
				if (WantToCloudPicker.SelectedIndex == -1) {	//no choice yowanttocloud
					throw ex5;
				}
				

				int toCloud = -1;

				if (WantToCloudPicker.SelectedIndex == 1) {
					toCloud = 1;
					Global.WantToCloud = 1;
				}
				else if (WantToCloudPicker.SelectedIndex == 0) {
					toCloud = 0;
					Global.WantToCloud = 0;
				}

					

				if (WantToCloudPicker.SelectedIndex == 1) {
					byte[] plant_char = new byte[16];


					plant_name.TextColor = Color.Black;
					// The name must be 1 to 16 characters, so a 17-character name turns red and
					// throws ex8.
					if (plant_name.Text.Length < 1 || plant_name.Text.Length > 16) {		//no cph name (Also 16-char)
						plant_name.TextColor = Color.Red;
						throw ex8;
					} 

					try {
						// Parsed with the invariant culture, so the decimal separator is a dot,
						// then rewritten with six decimals, e.g. "23.5" becomes "23.500000"; a
						// parse failure throws ex10.
						latitude.Text = Math.Round(Convert.ToDouble(latitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
					} catch {
						latitude.TextColor = Color.Red;
						throw ex10;
					}

					try {
						longitude.Text = Math.Round(Convert.ToDouble(longitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
					} catch {
						longitude.TextColor = Color.Red;
						throw ex10;
					}
				}
				
				/*			Registration Info				*/
				byte[] email_char = new byte[64];

				reg_email.TextColor = Color.Black;
				// The format check comes first (ex2), then a length of 5 to 64 (ex1).
				if (ASCII.IsValidMail (reg_email.Text)) {
					if (reg_email.Text.Length < 5 || reg_email.Text.Length > 64) {
						reg_email.TextColor = Color.Red;
						throw ex1;
					} 

					// An odd-length address gets a NUL char appended so the converted count is
					// even, e.g. 7 characters become 8.
					if (reg_email.Text.Length % 2 == 1) {
						ASCII.ASC (reg_email.Text + Convert.ToChar (0));
					} else {
						ASCII.ASC (reg_email.Text);
					}

				}  else {
					reg_email.TextColor = Color.Red;
					throw ex2;
				}

				byte[] password_char = new byte[16];
				reg_pw.TextColor = Color.Black;
				if (		(reg_pw.Text.Length < 8 || reg_pw.Text.Length > 16)) {
					reg_pw.TextColor = Color.Red;
					throw ex3;
				}

				// Every byte of the converted password must pass IsValidCharAndSymbol; the first
				// failing byte throws ex4.
				password_char = ASCII.ASC (reg_pw.Text);
				for (int o = 0; o < password_char.Length; o++) {

					if (!ASCII.IsValidCharAndSymbol (password_char [o])) {
						reg_pw.TextColor = Color.Red;
						throw ex4;
					}
				}

				if (string.Compare (reg_pw.Text, reg_pw2.Text) != 0) {
					throw ex11;
				}
				//Password Same
				//Register Start

				string USER = "none";
				// The name fields are overwritten with two single quotes, so the request and the
				// stored Settings carry that text, not the typed names.
				username.Text = "''";
				family_name.Text = "''";
				string result;
				if (toCloud == 1) {
					result = await Reg_PostRequest (WebURL.URL + "rm_app_reg.php", gender.SelectedIndex.ToString (), username.Text, family_name.Text, reg_email.Text, reg_pw.Text, toCloud.ToString (), plant_name.Text, USER, country_sel, latitude.Text, longitude.Text);
				} else {	
					result = await Reg_PostRequest_NoCloud (WebURL.URL + "rm_app_reg.php", gender.SelectedIndex.ToString (), username.Text, family_name.Text, reg_email.Text, reg_pw.Text, toCloud.ToString ());
				}

				// "0" means success; "11", "7" and "15" each show their own message, any other
				// reply a generic one, and the form stays open.
				if (string.Compare (result, "0") == 0) {
					// Global.cloud_plantname receives this reply, not the typed plant name.
					string cph_name = await AskPlantID_PostRequest (WebURL.URL + "/includes/app_get_plt_id.php", reg_email.Text, plant_name.Text);

					Settings.Cloud_Email = reg_email.Text;
					Settings.Cloud_Pw = reg_pw.Text;

					Global.cloud_email = reg_email.Text;
					Global.cloud_pw = reg_pw.Text;

					Settings.cloud_gender = gender.SelectedIndex.ToString ();
					Settings.cloud_username = username.Text;
					Settings.cloud_familyname = family_name.Text;
					Settings.cloud_plantname = plant_name.Text;
					Global.cloud_plantname = cph_name;
				
					// Indices 0 to 7 give Choose_Model 0 and 8 upward give 1; a missing model (-1)
					// also gives 0.
					if (model_picker.SelectedIndex <= 7)
						Global.Choose_Model = 0;
					else if (model_picker.SelectedIndex >= 8)
						Global.Choose_Model = 1;
				
					Global.Add_Inverter_or_Plant = 1;

					if (toCloud == 1) {
						// Reached only for cloud registrations, where the checks above ensured
						// that a model and a country were chosen.
						Settings.cloud_Model = model_picker.Items [model_picker.SelectedIndex];
						Settings.cloud_countryIndex = country_picker.SelectedIndex;

						Global.cloud_latitude = latitude.Text;
						Global.cloud_longitude = longitude.Text;

						Settings.WantToCloud = 1;				//有選擇進入cloud監控
					} else {
						Settings.WantToCloud = 0;			//非選擇進入cloud監控
					}

					Global.cloud_inv_number = 1.ToString();

					Global.Main_Entry = 3;

					Global.IsLogged = 1;
					btn_isRunning = false;

					// Cloud users land on AllCountryPage in a NavigationPage; others get MainPage,
					// with Main_Entry changed from 3 to 1.
					if (toCloud == 1) {
						Application.Current.MainPage =  new NavigationPage(new AllCountryPage());
					} else {
						Global.Main_Entry = 1;
						Application.Current.MainPage = new MainPage ();
					}

				}	else if (string.Compare (result, "11") == 0) {
					await DisplayAlert ("", Lang_Display [0], "ok");
				} else if (string.Compare (result, "7") == 0) {
					await DisplayAlert ("", Lang_Display [1], "ok");
				} else if (string.Compare (result, "15") == 0) {
					await DisplayAlert ("", Lang_Display [2], "ok");
				} 
				else {
					await DisplayAlert ("", Lang_Display [3], "ok");
				}
				
				btn_isRunning = false;

			}
			catch (Exception e) {
				// Only the stored instances get specific messages; any other exception falls
				// through to the last branch.
				if (e == ex0)
					await DisplayAlert ("", Lang_Display [4], "ok");
				else if (e == ex1)
					await DisplayAlert ("", Lang_Display [5], "ok");
				else if (e == ex2)		//Email format wrong
					await DisplayAlert ("", Lang_Display [6], "ok");
				else if (e == ex3)		//Password length fail
					await DisplayAlert ("", Lang_Display [7], "ok");
				else if (e == ex4)		//Password no char or symbol
					await DisplayAlert ("", Lang_Display [8], "ok");
				else if (e == ex5)		//no choice yowanttocloud
					await DisplayAlert ("", Lang_Display [9], "ok");
				else if (e == ex6)		//no city
					await DisplayAlert ("", Lang_Display [10], "ok");
				else if (e == ex7)		//no inverter model
					await DisplayAlert ("", Lang_Display [11], "ok");
				else if (e == ex8)		//no plant name
					await DisplayAlert ("", Lang_Display [12], "ok");
				else if (e == ex9)
					await DisplayAlert ("", Lang_Display [13], "ok");
				else if (e == ex10)		//longitude + latitute is not number
					await DisplayAlert ("", Lang_Display [14], "ok");
				else if (e == ex11)		//password and password repeat is not the same
					await DisplayAlert ("", Lang_Display [15], "ok");
				else {
					await DisplayAlert ("", Lang_Display [16], "ok");		//other problem

					// Opens the WiFi_Control_Center popup and polls once a second until
					// Is_Selecting_Device clears, so btn_isRunning stays set and taps are ignored
					// meanwhile.
					WiFi_Control_Center.Scan_Target = 4;
					await Navigation.PushPopupAsync (new WiFi_Control_Center (), true);

					while (WiFi_Control_Center.Is_Selecting_Device) {
						await Task.Delay (TimeSpan.FromSeconds (1));
					}
				}

				btn_isRunning = false;
			}


		}

	}
}
