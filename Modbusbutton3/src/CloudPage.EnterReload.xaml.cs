/*
 * Validates the cloud-account form on CloudPage and writes each field to the connected device, and
 * rebuilds the app's main page after an online request. Enter checks the fields in a fixed order.
 * The first bad field throws one of the page's shared exception objects, and the catch matches
 * that object by reference to choose the message. The cloud address is written as soon as it
 * passes. The other fields are all checked, saved to Settings, and then written. Each write puts a
 * selector on 0xEC96 and then the text, two ASCII bytes per word, into registers from 0xEC97
 * upward. Reload sets Global.Main_Entry and replaces MainPage whether its request succeeds or
 * fails.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Net.Http;
using ModernHttpClient;
using System.Runtime.CompilerServices;

using Rg.Plugins.Popup.Extensions;


namespace Modbusbutton3
{
	public partial class CloudPage : ContentPage
	{
		/// <summary>
		/// Runs as a button handler, and its register writes are synchronous calls. When a field
		/// fails, its entry turns red and one of the page's shared exception instances is thrown,
		/// so control jumps to the final catch with no further writes.
		/// </summary>
		private async void Enter(object sender, EventArgs args)
		{
			// Returns before any device traffic while Global.updating or Global.scanning is set.
			// The alerts are not awaited, so the method returns at once.
			if (Global.updating)

			{
				DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
				return;
			}

			if (Global.scanning)

			{
				DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
				return;
			}

			try

			{

				// Two values are written to 0xEC00 in turn before any field is sent. A
				// communication failure here or in any later write matches none of the checked
				// exceptions, so it ends in the catch's last branch.
				connect.RecieveAndCheck(1, 6, 0xEC00, 0x0200);
				connect.RecieveAndCheck(1, 6, 0xEC00, 0x8800);

				//URL
				byte[] checkurl = new byte[64];
				for (int i = 0; i < 64; i++)
				{
					checkurl[i] = 0;
				}

				// Picker index 0 sends URL under selector 2, and index 1 sends the typed cloudurl
				// text under selector 19. Any other index throws ex4, which the catch does not
				// match, so it is reported like a connection failure.
				if (cloudPicker.SelectedIndex == 0)

				{
					if (URL.Length < 3 || URL.Length > 63)
					{
						throw ex3;
					}

					for (int i = 0; i < checkurl.Length; i++)
					{
						if (!ASCII.IsValidPw(checkurl[i]))
						{
							cloudurl.TextColor = Color.Red;
							throw ex;
						}
					}

					// The word loop reads checkurl[i + 1], so the text is first padded with a NUL
					// character to an even length. For example, a 5-character address becomes 6
					// bytes, written as three words at 0xEC97 to 0xEC99.
					if (URL.Length % 2 == 1)
					{
						URL += Convert.ToChar(0).ToString();
					}

					checkurl = ASCII.ASC(URL);
					connect.RecieveAndCheck(1, 6, 0xEC96, 2);
					for (int i = 0; i < checkurl.Length; i += 2)
					{
						// Each byte pair becomes one word with the first byte high. For example,
						// "ab" gives 0x61 * 256 + 0x62 = 0x6162 at 0xEC97, and the next pair goes
						// to 0xEC98.
						connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checkurl[i] * 256 + checkurl[i + 1]));
					}
				}

				else if (cloudPicker.SelectedIndex == 1)

				{
					// Same length, character and padding steps as the branch above, but on the
					// cloudurl entry. Here the NUL is appended to the entry's own text.
					if (cloudurl.Text.Length < 3 || cloudurl.Text.Length > 63)
					{
						cloudurl.TextColor = Color.Red;
						throw ex3;
					}

					checkurl = ASCII.ASC(cloudurl.Text);
					for (int i = 0; i < checkurl.Length; i++)
					{
						if (!ASCII.IsValidPw(checkurl[i]))
						{
							cloudurl.TextColor = Color.Red;
							throw ex;
						}
					}

					if (cloudurl.Text.Length % 2 == 1)
					{
						cloudurl.Text += Convert.ToChar(0).ToString();
					}

					checkurl = ASCII.ASC(cloudurl.Text);
					connect.RecieveAndCheck(1, 6, 0xEC96, 19);
					for (int i = 0; i < checkurl.Length; i += 2)
					{
						connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checkurl[i] * 256 + checkurl[i + 1]));
					}
				}

				else
				{
					throw ex4;
				}

				//USERNAME

				byte[] checkusername = new byte[64];
				username.TextColor = Color.Black;

				// The username must pass IsValidMail and be 5 to 64 characters long. Padding goes
				// onto a copy, so the entry text stays unchanged. These bytes are sent under
				// selector 6 and reused for selector 10 when MailCheckBox1 is checked.
				if (ASCII.IsValidMail(username.Text))
				{
					if (username.Text.Length < 5 || username.Text.Length > 64)
					{
						username.TextColor = Color.Red;
						throw ex3;
					}

					if (username.Text.Length % 2 == 1)
					{
						checkusername = ASCII.ASC(username.Text + Convert.ToChar(0).ToString());
					}

					else
					{
						checkusername = ASCII.ASC(username.Text);
					}
				}

				else
				{
					username.TextColor = Color.Red;
					throw ex5;
				}

				//PASSWORD

				byte[] checkpassword = new byte[16];
				password.TextColor = Color.Black;

				// The password must be 8 to 16 characters. pwText keeps the entry unchanged, and
				// the character loop covers only the typed characters, not the pad byte.
				if (password.Text.Length < 8 || password.Text.Length > 16)

				{
					password.TextColor = Color.Red;
					throw ex3;
				}

				string pwText = password.Text;
				if (pwText.Length % 2 == 1)

				{
					pwText += Convert.ToChar(0).ToString();
				}

				checkpassword = ASCII.ASC(pwText);
				for (int i = 0; i < password.Text.Length; i++)

				{
					if (!ASCII.IsValidCharAndSymbol(checkpassword[i]))
					{
						password.TextColor = Color.Red;
						throw ex;
					}
				}

				//PLANT NAME

				byte[] checknickname = new byte[16];
				plantname.TextColor = Color.Black;

				// Plant name must be 3 to 16 characters. The pad is appended to the entry itself,
				// so an odd-length name is saved to Settings with its trailing NUL.
				if (plantname.Text.Length < 3 || plantname.Text.Length > 16)

				{
					plantname.TextColor = Color.Red;
					throw ex3;
				}

				if (plantname.Text.Length % 2 == 1)

				{
					plantname.Text += Convert.ToChar(0).ToString();
				}

				checknickname = ASCII.ASC(plantname.Text);
				for (int i = 0; i < checknickname.Length; i++)

				{
					if (!ASCII.IsValidPlant(checknickname[i]))
					{
						plantname.TextColor = Color.Red;
						throw ex;
					}
				}

				//INV NUM

				byte checkinv;
				InvNum.TextColor = Color.Black;

				// Checks run in order: Convert.ToByte rejects non-numbers and values outside
				// 0..255 (ex5), then more than two characters fails (ex3), then anything outside
				// 1..80 fails (ex6). For example, "005" has value 5 but still fails the length
				// check.
				try
				{
					checkinv = Convert.ToByte(InvNum.Text);
				}
				catch
				{
					InvNum.TextColor = Color.Red;
					throw ex5;
				}

				if (InvNum.Text.Length > 2)
				{
					InvNum.TextColor = Color.Red;
					throw ex3;
				}

				if (checkinv > 80 || checkinv < 1)
				{
					InvNum.TextColor = Color.Red;
					throw ex6;
				}


				//TARIFF

				byte[] checktariff = new byte[8];
				tariff.TextColor = Color.Black;


				try
				{
					// The tariff is rounded to two places and rewritten as "0.00", so "5" becomes
					// "5.00", 4 characters with no pad. The 3 to 8 character limit applies to this
					// rewritten text, which admits values up to 99999.99.
					tariff.Text = Math.Round(Convert.ToDouble(tariff.Text), 2).ToString("0.00");
				}
				catch
				{
					tariff.TextColor = Color.Red;
					throw ex5;
				}

				if (tariff.Text.Length < 3 || tariff.Text.Length > 8)
				{
					tariff.TextColor = Color.Red;
					throw ex3;
				}

				if (tariff.Text.Length % 2 == 1)

				{
					tariff.Text += Convert.ToChar(0).ToString();
				}

				checktariff = ASCII.ASC(tariff.Text);

				//LATITUDE

				byte[] checklatitude = new byte[10];
				latitude.TextColor = Color.Black;

				try
				{
					// Latitude is parsed with the invariant culture, rounded to six places and
					// rewritten with six decimals. For example, 35.5 becomes "35.500000", which is
					// 9 characters and gets padded to 10. An out-of-range ex6 thrown inside this
					// try is caught here and leaves as ex5.
					double temp1 = Math.Round(Convert.ToDouble(latitude.Text, CultureInfo.InvariantCulture), 6);
					if (temp1 < -90 || temp1 > 90)
					{
						throw ex6;
					}

					latitude.Text = temp1.ToString("0.000000", CultureInfo.InvariantCulture);
				}
				catch
				{
					latitude.TextColor = Color.Red;
					throw ex5;
				}

				if (latitude.Text.Length < 1 || latitude.Text.Length > 10)
				{
					latitude.TextColor = Color.Red;
					throw ex3;
				}

				if (latitude.Text.Length % 2 == 1)

				{
					latitude.Text += Convert.ToChar(0).ToString();
				}


				checklatitude = ASCII.ASC(latitude.Text);

			

				//LONGITUDE

				byte[] checklongitude = new byte[10];
				longitude.TextColor = Color.Black;

				try
				{
					// The 10-character limit applies to the formatted text. For example, 120 gives
					// "120.000000", 10 characters, and passes. -120 gives "-120.000000", 11
					// characters, and is rejected with ex3.
					double temp2 = Math.Round(Convert.ToDouble(longitude.Text, CultureInfo.InvariantCulture), 6);
					if (temp2< -180 || temp2 > 180)
					{
						throw ex6;
					}

					longitude.Text = temp2.ToString("0.000000", CultureInfo.InvariantCulture);
				}
				catch
				{
					longitude.TextColor = Color.Red;
					throw ex5;
				}

				if (longitude.Text.Length < 1 || longitude.Text.Length > 10)
				{
					longitude.TextColor = Color.Red;
					throw ex3;
				}

				if (longitude.Text.Length % 2 == 1)

				{
					longitude.Text += Convert.ToChar(0).ToString();
				}


				checklongitude = ASCII.ASC(longitude.Text);



				//MAIL2 and MAIL3
				byte[] checkmail2 = new byte[64];
				// When its box is unchecked, each mail array stays 64 zero bytes, and the write
				// section does not send it.
				byte[] checkmail3 = new byte[64];

	

				if (MailCheckBox2.IsChecked)

				{

					Mail2.TextColor = Color.Black;
					if (ASCII.IsValidMail(Mail2.Text))
					{
						if (Mail2.Text.Length < 5 || Mail2.Text.Length > 64)
						{
							Mail2.TextColor = Color.Red;
							throw ex3;
						}
						if (Mail2.Text.Length % 2 == 1)
						{
							checkmail2 = ASCII.ASC(Mail2.Text + Convert.ToChar(0).ToString());
						}
						else
						{
							checkmail2 = ASCII.ASC(Mail2.Text);
						}
					}
					else
					{
						Mail2.TextColor = Color.Red;
						throw ex5;
					}
				}


				if (MailCheckBox3.IsChecked)

				{

					Mail3.TextColor = Color.Black;
					if (ASCII.IsValidMail(Mail3.Text))
					{
						if (Mail3.Text.Length < 5 || Mail3.Text.Length > 64)
						{
							Mail3.TextColor = Color.Red;
							throw ex3;
						}
						if (Mail3.Text.Length % 2 == 1)
						{
							checkmail3 = ASCII.ASC(Mail3.Text + Convert.ToChar(0).ToString());
						}
						else
						{
							checkmail3 = ASCII.ASC(Mail3.Text);
						}
					}
					else
					{
						Mail3.TextColor = Color.Red;
						throw ex5;
					}
				}

				// Settings change only after every check has passed but before the field writes,
				// so they are kept even if a write below fails. Plant name, tariff and coordinates
				// are stored in their padded, reformatted form.
				Settings.cloud_username = username.Text;
				Settings.cloud_password = password.Text;
				Settings.cloud_plantname = plantname.Text;
				Settings.cloud_planttype = planttype.SelectedIndex;
				Settings.cloud_inv_number = InvNum.Text;
			
				Settings.cloud_tariff = tariff.Text;
				Settings.cloud_latitude = latitude.Text;
				Settings.cloud_longitude = longitude.Text;

				if (MailCheckBox1.IsChecked)

				{
					Settings.cloud_mail1check = true;
				}

				else

				{
					Settings.cloud_mail1check = false;
				}

				if (MailCheckBox2.IsChecked)

				{
					Settings.cloud_mail2 = Mail2.Text;
					Settings.cloud_mail2check = true;
				}

				else

				{
					Settings.cloud_mail2check = false;
				}

				if (MailCheckBox3.IsChecked)

				{
					Settings.cloud_mail3 = Mail3.Text;
					Settings.cloud_mail3check = true;
				}

				else

				{
					Settings.cloud_mail3check = false;
				}
				//WRITE

				connect.RecieveAndCheck(1, 6, 0xEC96, 6);
				// Field selectors on 0xEC96 are: username 6, password 7, plant name 8, tariff 9,
				// mail slots 10 to 12, longitude 13, latitude 14, plant type 15, InvNum 16 and
				// tariff picker 18.
				for (int i = 0; i < checkusername.Length; i += 2)
				{
					connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checkusername[i] * 256 + checkusername[i + 1]));
				}

				connect.RecieveAndCheck(1, 6, 0xEC96, 7);
				for (int i = 0; i < checkpassword.Length; i += 2)
				{
					connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checkpassword[i] * 256 + checkpassword[i + 1]));
				}

				connect.RecieveAndCheck(1, 6, 0xEC96, 8);
				for (int i = 0; i < checknickname.Length; i += 2)
				{
					connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checknickname[i] * 256 + checknickname[i + 1]));
				}


				connect.RecieveAndCheck(1, 6, 0xEC96, 15);
				// Plant type is sent one-based, so SelectedIndex 0 is written as 1. The
				// Tariff_picker index further down is sent unchanged.
				connect.RecieveAndCheck(1, 6, 0xEC97, (ushort)(planttype.SelectedIndex + 1));

				connect.RecieveAndCheck(1, 6, 0xEC96, 16);
				connect.RecieveAndCheck(1, 6, 0xEC97, (ushort)checkinv);


				connect.RecieveAndCheck(1, 6, 0xEC96, 9);
				for (int i = 0; i < checktariff.Length; i += 2)
				{
					connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checktariff[i] * 256 + checktariff[i + 1]));
				}

				connect.RecieveAndCheck(1, 6, 0xEC96, 18);
				int tariffPicker = Tariff_picker.SelectedIndex;
				connect.RecieveAndCheck(1, 6, 0xEC97, (ushort)tariffPicker);

				connect.RecieveAndCheck(1, 6, 0xEC96, 14);
				for (int i = 0; i < checklatitude.Length; i += 2)
				{
					connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checklatitude[i] * 256 + checklatitude[i + 1]));
				}


				connect.RecieveAndCheck(1, 6, 0xEC96, 13);
				for (int i = 0; i < checklongitude.Length; i += 2)
				{
					connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checklongitude[i] * 256 + checklongitude[i + 1]));
				}

				// Slot 10 reuses the username bytes when MailCheckBox1 is checked. Otherwise a
				// single zero word goes to 0xEC97, because the loop runs once with i = 0.
				if (MailCheckBox1.IsChecked)

				{
					connect.RecieveAndCheck(1, 6, 0xEC96, 10);
					for (int i = 0; i < checkusername.Length; i += 2)
					{
						connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checkusername[i] * 256 + checkusername[i + 1]));
					}
				}

				else

				{
					connect.RecieveAndCheck(1, 6, 0xEC96, 10);
					for (int i = 0; i < 2; i += 2)
					{
						connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), 0);
					}
				}

				if (MailCheckBox2.IsChecked)

				{
					connect.RecieveAndCheck(1, 6, 0xEC96, 11);
					for (int i = 0; i < checkmail2.Length; i += 2)
					{
						connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checkmail2[i] * 256 + checkmail2[i + 1]));
					}
				}

				else

				{
					connect.RecieveAndCheck(1, 6, 0xEC96, 11);
					// For an unchecked slot 11, one register at 0xEC97 is read back. Up to two
					// characters are taken from recievedata indexes 3 and 4, stopping at a zero
					// byte. A zero word is written only if text was found, so an already empty
					// slot gets no write.
					connect.RecieveAndCheck(1, 3, 0xEC97, 1);

					string temp1 = "";
					for (int i = 3; i < 3+2; i++)

					{
						if (connect.recievedata[i] == 0)

						{
							break;
						}
						temp1 += ASCII.Chr(connect.recievedata[i]);
					}

					if (!string.IsNullOrEmpty(temp1))

					{
						connect.RecieveAndCheck(1, 6, 0xEC96, 11);
						for (int i = 0; i < 2; i += 2)
						{
							connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), 0);
						}
					}
					
				}

				if (MailCheckBox3.IsChecked)

				{
					connect.RecieveAndCheck(1, 6, 0xEC96, 12);
					for (int i = 0; i < checkmail3.Length; i += 2)
					{
						connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), (ushort)(checkmail3[i] * 256 + checkmail3[i + 1]));
					}
				}

				else

				{
					connect.RecieveAndCheck(1, 6, 0xEC96, 12);
					// Slot 12 is handled the same way as slot 11.
					connect.RecieveAndCheck(1, 3, 0xEC97, 1);

					string temp1 = "";
					for (int i = 3; i < 3 + 2; i++)

					{
						if (connect.recievedata[i] == 0)

						{
							break;
						}
						temp1 += ASCII.Chr(connect.recievedata[i]);
					}

					if (!string.IsNullOrEmpty(temp1))

					{
						connect.RecieveAndCheck(1, 6, 0xEC96, 12);
						for (int i = 0; i < 2; i += 2)
						{
							connect.RecieveAndCheck(1, 6, (ushort)(0xEC97 + i / 2), 0);
						}
					}
				}


				

				// This success alert is the only awaited call in the method.
				await DisplayAlert(Lang_Display[5], Lang_Display[6], "OK");


			}

			catch (Exception ex2)

			{
				// The catch matches the shared instances by reference: ex for bad characters, ex3
				// for length, ex5 for parse or mail-format failures, and ex6 for range. Each one
				// selects its own Lang_Display entry.
				if (ex2 == ex)
				{
					DisplayAlert(lang.Lang_Display[10], Lang_Display[1], "OK");
				}


				else if (ex2 == ex3)
				{
					DisplayAlert(lang.Lang_Display[10], Lang_Display[3], "OK");
				}

				else if (ex2 == ex5)

				{
					DisplayAlert(lang.Lang_Display[10], Lang_Display[0], "OK");
				}

				else if (ex2 == ex6)

				{
					DisplayAlert(lang.Lang_Display[10], Lang_Display[12], "OK"); 
				}

				else

				{
					// Covers everything else, including ex4 and device errors. The extra alert
					// appears only while Global.firstopen is still set, and the flag is cleared
					// after it. Global.Refresh is set to OFFLINE every time.
					if (Global.firstopen)
					{
						Global.firstopen = false;

						DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
					}

					Global.Refresh.Text = "OFFLINE";
					DisplayAlert(lang.Lang_Display[10], lang.Lang_Display[13], "OK");
				}
			}

		}





		//Reload
		private async void Reload()
		{
			// Sends a GET with a 10-second timeout and never reads the body. A timeout, a network
			// failure or a non-success status, through EnsureSuccessStatusCode, all land in the
			// catch.
			try
			{
				string check_url = "https://cloud.example/upgrade/modellist.txt"; 
				HttpClient client = new HttpClient(new NativeMessageHandler()) { Timeout = TimeSpan.FromSeconds(10) };
				var response = await client.GetAsync(check_url);

				response.EnsureSuccessStatusCode();
				if (response.IsSuccessStatusCode)
				{
					if (Global.LanguageSet == 4)

					{
						// The login URL carries the stored email and password, each escaped with
						// Uri.EscapeDataString and with null treated as empty. LanguageSet 4
						// selects ja-jp, and any other value selects en-us.
						Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(Settings.Cloud_Email ?? string.Empty) +
														"&password=" + Uri.EscapeDataString(Settings.Cloud_Pw ?? string.Empty) +
														"&lang=" + "ja-jp";
					}

					else

					{
						Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(Settings.Cloud_Email ?? string.Empty) +
													"&password=" + Uri.EscapeDataString(Settings.Cloud_Pw ?? string.Empty) +
													"&lang=" + "en-us";
					}

					
					// Main_Entry is 0 on this path and 1 in the catch. Assigning
					// Application.Current.MainPage replaces the whole page stack with a new
					// MainPage.
					Global.Main_Entry = 0;
					Application.Current.MainPage = new MainPage();
				}
				else
				{
					WiFi_Control_Center.Scan_Target = 4;
					await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
					while (WiFi_Control_Center.Is_Selecting_Device)
					{
						await Task.Delay(TimeSpan.FromSeconds(1));
					}
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert("", "No internet,back to APP Home", "OK");
				Global.Main_Entry = 1;
				Application.Current.MainPage = new MainPage();
			}
		}
	}


	
}
