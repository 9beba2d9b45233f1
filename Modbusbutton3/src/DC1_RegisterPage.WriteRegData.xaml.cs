/*
 * Pushes a login and cloud setup to a device over Modbus, then checks whether the device needs an
 * upgrade, reads the phone's location and escapes a password. Check_Reconnect reads a version,
 * writes the clock and then calls Write_RegDATA, which writes each text field into a block of
 * registers through a write, verify and retry loop. Only after that succeeds does it set the
 * Global login flags and replace the main page. Each method builds its own Modbus object and
 * shares page state only through the loading indicator, Settings and Global.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using OxyPlot.Xamarin.Forms;
using OxyPlot;
using Plugin.Settings;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace Modbusbutton3
{
	public partial class DC1_RegisterPage : ContentPage
	{
		/// <summary>
		/// Each Modbus call here can throw; any failure hides the spinner and opens the Wi-Fi
		/// device popup instead of reporting an error.
		/// </summary>
		async void Check_Reconnect(object sender, EventArgs e)
		{

			loading.IsRunning = true;
			loading_text.IsVisible = true;
			loading_text.Text = Lang_Output[31];

			try
			{
				// Time base for the clock written below; DateTime.Now is local, so the seconds
				// count is taken from local time.
				DateTime Determine_Time = Convert.ToDateTime("1970-01-01 00:00:00");
				Modbus md = new Modbus();
				string check_ver;



				md.RecieveAndCheck(1, 4, 40963, 1);
				check_ver = "";
				// Builds the version from two reply bytes with two digits each, so bytes 2 and 12
				// give "02.12".
				check_ver = md.recievedata[3].ToString("00") + "." + md.recievedata[4].ToString("00");
				md.RecieveAndCheck(1, 6, 60515, 21930);
				// Versions "02.12" and "02.13" take the same path as the else branch except that
				// they skip the write to register 48163.
				if (string.Compare(check_ver, "02.12") == 0 || string.Compare(check_ver, "02.13") == 0)
				{
					TimeSpan ts = (DateTime.Now) - Determine_Time;


					// Splits the seconds count across two registers, high word first; for example
					// 100000 seconds gives 1 (100000 / 65536, truncated) and 34464 (100000 %
					// 65536).
					md.RecieveAndCheck(1, 6, 784, unchecked((ushort)((ts.TotalSeconds) / 65536)));
					md.RecieveAndCheck(1, 6, 785, unchecked((ushort)((ts.TotalSeconds) % 65536)));

					// Blocks for half a second before reading the two clock registers back; the
					// read result is not checked.
					Task.Delay(500).Wait();
					md.RecieveAndCheck(1, 3, 784, 2);
					// Main_Entry is set to 3 only after this returns, so whether Write_RegDATA
					// writes the cloud fields depends on the value Main_Entry had before.
					if(await Write_RegDATA())
					{
						Global.Main_Entry = 3;
						Global.IsLogged = 1;
						Application.Current.MainPage = new MainPage();
						loading.IsRunning = false;
						loading_text.IsVisible = false;
					}
					else
					{
						loading.IsRunning = false;
						loading_text.IsVisible = false;
					}
				}
				else
				{
					TimeSpan ts = (DateTime.Now) - Determine_Time;


					md.RecieveAndCheck(1, 6, 784, unchecked((ushort)((ts.TotalSeconds) / 65536)));
					md.RecieveAndCheck(1, 6, 785, unchecked((ushort)((ts.TotalSeconds) % 65536)));

					Task.Delay(500).Wait();
					md.RecieveAndCheck(1, 3, 784, 2);

					// Global.cloud_inv_number must parse as an integer, or Convert.ToInt32 throws
					// and the catch below runs.
					md.RecieveAndCheck(1, 6, 48163, unchecked((ushort)(Convert.ToInt32(Global.cloud_inv_number))));

					if (await Write_RegDATA())
					{
						Global.Main_Entry = 3;
						Global.IsLogged = 1;
						Application.Current.MainPage = new MainPage();
						loading.IsRunning = false;
						loading_text.IsVisible = false;
					}
					else
					{
						loading.IsRunning = false;
						loading_text.IsVisible = false;
					}
				}
			}
			catch (Exception)
			{
				loading.IsRunning = false;
				loading_text.IsVisible = false;
				// Polls every second until the popup clears Is_Selecting_Device, so this handler
				// finishes only after the user has picked a device.
				WiFi_Control_Center.Scan_Target = 2;
				await Navigation.PushPopupAsync(new WiFi_Control_Center(),true);

				while(WiFi_Control_Center.Is_Selecting_Device)
				{
					await Task.Delay(TimeSpan.FromSeconds(1));
				}

			}
			
		}
		/// <summary>
		/// Returns false after the sixth straight mismatch on a field, showing a field-specific
		/// Lang_Display message, or when any call throws; the caller then hides the spinner.
		/// </summary>
		public async Task<bool> Write_RegDATA()
		{
			try
			{
				loading.IsRunning = true;
				loading_text.IsVisible = true;
				loading_text.Text = Lang_Output[32];
				int value = 0;
				Byte count = 0;
				Modbus md = new Modbus();
				// These two writes to 60416 run even when Main_Entry is not 3, and in that case
				// they are the only writes the method makes.
				md.RecieveAndCheck(1, 6, 60416, 512);
				md.RecieveAndCheck(1, 6, 60416, 34816);
				if (Global.Main_Entry == 3)
				{
					Byte[] cloud_email = new Byte[64];
					// If the mail check fails, the 64-byte zero buffer stays in place and is
					// written as 32 zero registers.
					if (ASCII.IsValidMail(Settings.Cloud_Email))
					{
						// The loop reads bytes in pairs, so an odd-length text gets a NUL byte
						// appended to complete its last register.
						if (Settings.Cloud_Email.Length % 2 == 1)
						{
							cloud_email = ASCII.ASC(Settings.Cloud_Email + Convert.ToChar(0x00));
						}
						else
						{
							cloud_email = ASCII.ASC(Settings.Cloud_Email);
						}
					}
                    // A selector value goes into 60566 before each field, and the field data then
                    // fills 60567 upward; the selector must come first.
                    md.RecieveAndCheck(1, 6, 60566, 6);
                    for (int i = 0; i < cloud_email.Length; i += 2)
					{
						// Packs two bytes per register, first byte high; "ab" gives 97 * 256 + 98
						// = 24930.
						md.RecieveAndCheck(1, 6, (ushort)(60567 + (i / 2)), (ushort)((cloud_email[i] * 256) + cloud_email[i + 1]));
						md.RecieveAndCheck(1, 3, 25338, 1);
						// Data is read back for verification only when register 25338 is not 4352;
						// otherwise each register is written once with no check.
						if (md.bytetovalue(md.recievedata, 1) != 4352)
						{
							md.RecieveAndCheck(1, 3, (ushort)(60567 + (i / 2)), 1);
							value = md.bytetovalue(md.recievedata, 1);

							if (value != (cloud_email[i] * 256) + cloud_email[i + 1])
							{
								// count is not reset between fields, so mismatches carry into the
								// next field until a matching read-back sets it to 0.
								count++;
								if (count > 5)
								{
									DisplayAlert("", Lang_Display[5], "ok");
									return false;
								}
								else
								{
									// Undoes the loop's i += 2 so the same register pair is
									// written again.
									i -= 2;
								}
							}
							else
							{
								count = 0;
							}
						}
					}

					Byte[] cloud_pwd = new Byte[16];
					string pwd = Settings.Cloud_Pw;
					if(pwd.Length %2 == 1)
					{
						pwd = pwd + Convert.ToChar(0x00);
					}
					cloud_pwd = ASCII.ASC(pwd);
					md.RecieveAndCheck(1, 6, 60566, 7);
					for (int i = 0; i < cloud_pwd.Length; i += 2)
					{
						md.RecieveAndCheck(1, 6, (ushort)(60567 + (i / 2)), (ushort)((cloud_pwd[i] * 256) + cloud_pwd[i + 1]));
						md.RecieveAndCheck(1, 3, 25338, 1);
						if (md.bytetovalue(md.recievedata, 1) != 4352)
						{
							md.RecieveAndCheck(1, 3, (ushort)(60567 + (i / 2)), 1);
							value = md.bytetovalue(md.recievedata, 1);

							if (value != (cloud_pwd[i] * 256) + cloud_pwd[i + 1])
							{
								count++;
								if (count > 5)
								{
									DisplayAlert("", Lang_Display[6], "ok");
									return false;
								}
								else
								{
									i -= 2;
								}
							}
							else
							{
								count = 0;
							}
						}
					}

					Byte[] cloud_plantname = new Byte[16];
					string plant_name = Global.cloud_plantname;

					if (plant_name.Length % 2 == 1)
					{
						plant_name = plant_name + Convert.ToChar(0x00);
					}
					cloud_plantname = ASCII.ASC(plant_name);
					md.RecieveAndCheck(1, 6, 60566, 8);
					for (int i = 0; i < cloud_plantname.Length; i += 2)
					{
						md.RecieveAndCheck(1, 6, (ushort)(60567 + (i / 2)), (ushort)((cloud_plantname[i] * 256) + cloud_plantname[i + 1]));
						md.RecieveAndCheck(1, 3, 25338, 1);
						if (md.bytetovalue(md.recievedata, 1) != 4352)
						{
							md.RecieveAndCheck(1, 3, (ushort)(60567 + (i / 2)), 1);
							value = md.bytetovalue(md.recievedata, 1);

							if (value != (cloud_plantname[i] * 256) + cloud_plantname[i + 1])
							{
								count++;
								if (count > 5)
								{
									DisplayAlert("", Lang_Display[7], "ok");
									return false;
								}
								else
								{
									i -= 2;
								}
							}
							else
							{
								count = 0;
							}
						}
					}

					

					// Writes 1 under selector 16. The loop below tests the same read value on each
					// pass, so the check passes when it is 1 or the character '1' (49) and fails
					// at i == 5 for any other value.
					md.RecieveAndCheck(1, 6, 60566, 16);
					md.RecieveAndCheck(1, 6, 60567, 1);
					md.RecieveAndCheck(1, 3, 25338, 1);
					if (md.bytetovalue(md.recievedata, 1) != 4352)
					{
						md.RecieveAndCheck(1, 3, 60567, 1);
						value = md.bytetovalue(md.recievedata, 1);

						for (int i = 0; i <= 6; i++)
						{
							if (value != 1 && i == 5)
							{
								DisplayAlert("", Lang_Display[8], "ok");
								return false;
							}
							else if (value == '1')
							{
								break;
							}
						}
					}

					Byte[] cloud_power = new Byte[8];
					// Writes the fixed text "0.00" as two registers under selector 9.
					cloud_power = ASCII.ASC("0.00");
					md.RecieveAndCheck(1, 6, 60566, 9);
					for (int i = 0; i < cloud_power.Length; i += 2)
					{
						md.RecieveAndCheck(1, 6, (ushort)(60567 + (i / 2)), (ushort)((cloud_power[i] * 256) + cloud_power[i + 1]));
						md.RecieveAndCheck(1, 3, 25338, 1);
						if (md.bytetovalue(md.recievedata, 1) != 4352)
						{
							md.RecieveAndCheck(1, 3, (ushort)(60567 + (i / 2)), 1);
							value = md.bytetovalue(md.recievedata, 1);

							if (value != (cloud_power[i] * 256) + cloud_power[i + 1])
							{
								count++;
								if (count > 5)
								{
									DisplayAlert("", Lang_Display[9], "ok");
									return false;
								}
								else
								{
									i -= 2;
								}
							}
							else
							{
								count = 0;
							}
						}
					}

					md.RecieveAndCheck(1, 6, 60566, 18);

					// Time zone is fixed at 0; as with selector 16, the loop accepts a read-back
					// equal to tzone and fails at i == 5 otherwise.
					int tzone = 0;

					md.RecieveAndCheck(1, 6, 60567, (ushort)tzone);
					md.RecieveAndCheck(1, 3, 25338, 1);
					if (md.bytetovalue(md.recievedata, 1) != 4352)
					{
						md.RecieveAndCheck(1, 3, 60567, 1);
						value = md.bytetovalue(md.recievedata, 1);

						for (int i = 0; i <= 6; i++)
						{
							if (value != tzone && i == 5)
							{
								DisplayAlert("", Lang_Display[10], "ok");
								return false;
							}
							else if (value == tzone)
							{
								break;
							}
						}
					}

					// Value 1 writes the stored latitude and longitude texts, value 2 writes
					// placeholder zeros, and any other value writes no coordinates.
					if (Global.Add_Inverter_or_Plant == 1)
					{
						Byte[] cloud_lat = new Byte[10];
						string lat = Global.cloud_latitude;
						if (Global.cloud_latitude.Length % 2 == 1)
						{
							lat = lat + Convert.ToChar(0x00);
						}
						cloud_lat = ASCII.ASC(lat);
						md.RecieveAndCheck(1, 6, 60566, 14);

						for (int i = 0; i < cloud_lat.Length; i += 2)
						{
							md.RecieveAndCheck(1, 6, (ushort)(60567 + (i / 2)), (ushort)((cloud_lat[i] * 256) + cloud_lat[i + 1]));
							md.RecieveAndCheck(1, 3, 25338, 1);
							if (md.bytetovalue(md.recievedata, 1) != 4352)
							{
								md.RecieveAndCheck(1, 3, (ushort)(60567 + (i / 2)), 1);
								value = md.bytetovalue(md.recievedata, 1);

								if (value != (cloud_lat[i] * 256) + cloud_lat[i + 1])
								{
									count++;
									if (count > 5)
									{
										DisplayAlert("", Lang_Display[11], "ok");
										return false;
									}
									else
									{
										i -= 2;
									}
								}
								else
								{
									count = 0;
								}
							}
						}

						Byte[] cloud_lon = new Byte[10];
						string lon = Global.cloud_longitude;
						if (Global.cloud_longitude.Length % 2 == 1)
						{
							lon = lon + Convert.ToChar(0x00);
						}
						cloud_lon = ASCII.ASC(lon);
						md.RecieveAndCheck(1, 6, 60566, 13);
						for (int i = 0; i < cloud_lon.Length; i += 2)
						{
							md.RecieveAndCheck(1, 6, (ushort)(60567 + (i / 2)), (ushort)((cloud_lon[i] * 256) + cloud_lon[i + 1]));
							md.RecieveAndCheck(1, 3, 25338, 1);
							if (md.bytetovalue(md.recievedata, 1) != 4352)
							{
								md.RecieveAndCheck(1, 3, (ushort)(60567 + (i / 2)), 1);
								value = md.bytetovalue(md.recievedata, 1);

								if (value != (cloud_lon[i] * 256) + cloud_lon[i + 1])
								{
									count++;
									if (count > 5)
									{
										DisplayAlert("", Lang_Display[12], "ok");
										return false;
									}
									else
									{
										i -= 2;
									}
								}
								else
								{
									count = 0;
								}
							}
						}
					}
					else if (Global.Add_Inverter_or_Plant == 2)
					{
						Byte[] cloud_lat = new Byte[10];
						// "0" plus NUL packs into one register, 48 * 256 + 0 = 12288.
						cloud_lat = ASCII.ASC("0" + Convert.ToChar(0x00));

						md.RecieveAndCheck(1, 6, 60566, 14);

						for (int i = 0; i < cloud_lat.Length; i += 2)
						{
							md.RecieveAndCheck(1, 6, (ushort)(60567 + (i / 2)), (ushort)((cloud_lat[i] * 256) + cloud_lat[i + 1]));
							md.RecieveAndCheck(1, 3, 25338, 1);
							if (md.bytetovalue(md.recievedata, 1) != 4352)
							{
								md.RecieveAndCheck(1, 3, (ushort)(60567 + (i / 2)), 1);
								value = md.bytetovalue(md.recievedata, 1);

								if (value != (cloud_lat[i] * 256) + cloud_lat[i + 1])
								{
									count++;
									if (count > 5)
									{
										DisplayAlert("", Lang_Display[11], "ok");
										return false;
									}
									else
									{
										i -= 2;
									}
								}
								else
								{
									count = 0;
								}
							}
						}

						Byte[] cloud_lon = new Byte[10];
						cloud_lon = ASCII.ASC("0" + Convert.ToChar(0x00));
						md.RecieveAndCheck(1, 6, 60566, 13);
						for (int i = 0; i < cloud_lon.Length; i += 2)
						{
							md.RecieveAndCheck(1, 6, (ushort)(60567 + (i / 2)), (ushort)((cloud_lon[i] * 256) + cloud_lon[i + 1]));
							md.RecieveAndCheck(1, 3, 25338, 1);
							if (md.bytetovalue(md.recievedata, 1) != 4352)
							{
								md.RecieveAndCheck(1, 3, (ushort)(60567 + (i / 2)), 1);
								value = md.bytetovalue(md.recievedata, 1);

								if (value != (cloud_lon[i] * 256) + cloud_lon[i + 1])
								{
									count++;
									if (count > 5)
									{
										DisplayAlert("", Lang_Display[12], "ok");
										return false;
									}
									else
									{
										i -= 2;
									}
								}
								else
								{
									count = 0;
								}
							}
						}
					}
				}
				// The spinner is hidden here only on success; on an exception the caller hides it.
				loading.IsRunning = false;
				loading_text.IsVisible = false;
				
				return true;
			}
			catch (Exception)
			{

				return false;
			}
		}

		/// <summary>
		/// Async void and called without await, so callers carry on while the alert is shown; the
		/// page is replaced once the user dismisses it.
		/// </summary>
		async void Start_CA_Upgrade()
		{
			await DisplayAlert("", Lang_Display[42], "OK");
			Application.Current.MainPage = new NavigationPage(new CA_Upgrade_Page());
		}

		/// <summary>
		/// Reads three registers and compares the firmware word with a threshold that depends on
		/// the value of 25338. Returns true only after it has started the upgrade flow; any
		/// exception or any other value of 25338 gives false.
		/// </summary>
		async Task<bool> CheckNeedCAUpgrade()
		{
			try
			{
				int value = 0;

				Modbus md = new Modbus();
				md.RecieveAndCheck(1, 3, 25338, 1);
				value = md.bytetovalue(md.recievedata, 1);

				int wifiFw = 0;
				md.RecieveAndCheck(1, 4, 40963, 1);
				wifiFw = md.bytetovalue(md.recievedata, 1);

				int hmi_sw_version = 0;
				md.RecieveAndCheck(1, 3, 797, 1);
				hmi_sw_version = md.bytetovalue(md.recievedata, 1);

				if (value == 256) //CA
				{
					if (wifiFw < 538)
					{
						// With hmi_sw_version 33 or 34, no upgrade starts even when the firmware
						// is below 538.
						if (hmi_sw_version == 33 || hmi_sw_version == 34) //Busying Upload
							return false;
						else
						{
							// Start_CA_Upgrade is not awaited, so true is returned while its alert
							// is still open.
							Start_CA_Upgrade();
							return true;
						}
					}
				}
				else if (value == 257) //SolarCell
				{
					md.RecieveAndCheck(1, 3, 40963, 1);
					if (wifiFw < 516)
					{
						Start_CA_Upgrade();
						return true;
					}
				}
				else if (value == 4352) //Modbus
				{
					md.RecieveAndCheck(1, 3, 40963, 1);
					if (wifiFw < 286)
					{
						Start_CA_Upgrade();
						return true;
					}
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Hides the four coordinate views and does not show them again. It fills the latitude and
		/// longitude text only when a fix arrives, and alerts only when Is_Press_By_Manual is set.
		/// </summary>
		private async Task<bool> Press()
		{
			lattext.IsVisible=false;
			latitude.IsVisible=false;
			lontext.IsVisible=false;
			longitude.IsVisible=false;
			try
			{
				// Any failure, including the timeout, is caught below and returns false.
				Position position = await CrossGeolocator.Current.GetPositionAsync(10000);

				// Six decimals with invariant culture, so -121.5 becomes "-121.500000", with a dot
				// whatever the phone's locale.
				latitude.Text = position.Latitude.ToString("N6", CultureInfo.InvariantCulture);
				longitude.Text = position.Longitude.ToString("N6", CultureInfo.InvariantCulture);
				if (Is_Press_By_Manual)
				{
					await DisplayAlert("", Lang_Display[34], "OK");
				}
				return true;

			}
			catch(Exception)
			{
				if (Is_Press_By_Manual)
				{
					await DisplayAlert("", Lang_Display[46], "OK");
				}
				return false;
			}
		}

		/// <summary>
		/// Contains no await, so the returned task is already complete. Returns the escaped text
		/// and whether it fits in 15 characters.
		/// </summary>
		public async Task<Tuple<bool,string>> Check_Password(string pwd)
		{
			Boolean isvalid = true;
			string datahandle="";

			try
			{
                for (int i = 0; i < pwd.Length; i++)
				{
					// The first two entries of Cloud_Invalid_Char map to "%2B" and "%26", and any
					// other entry maps to "%25".
					if(Cloud_Invalid_Char.Contains(pwd[i]))
					{
						if(pwd[i] == Cloud_Invalid_Char[0])
						{
							datahandle = datahandle + "%2B";
						}
						else if(pwd[i] == Cloud_Invalid_Char[1])
						{
							datahandle = datahandle + "%26";
						}
						else
						{
							datahandle = datahandle + "%25";
						}
					}
					else
					{
						datahandle = datahandle + pwd[i].ToString();
					}
				}

				// The limit counts the escaped length, so each escaped character uses three of the
				// 15; 13 plain characters plus one escaped character make 16 and are rejected.
				if (datahandle.Length > 15)
					isvalid = false;
				else
					isvalid = true;
			}
			catch
			{
				// On an exception, such as a null pwd, the raw input is returned and isvalid keeps
				// its initial true.
				datahandle = pwd;
			}
			return Tuple.Create(isvalid, datahandle);
		}
	}
}
