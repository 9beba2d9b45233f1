/*
 * These are the menu button handlers of MainPage. They switch the detail page, or replace the
 * whole app page with a web view or login page. Most handlers first reset Global.service_count and
 * check a connection through test_inverter, test_internet or Check_Internet. They show an alert
 * instead of navigating while Global.updating or Global.scanning is set. Global.buttonbusy is a
 * shared gate: a handler only navigates when it reads 0, and it sets the gate to 2 before doing
 * anything else.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;


namespace Modbusbutton3
{
	public partial class MainPage : MasterDetailPage
	{	
		async void mainpagebutton_home_clicked(object sender, EventArgs e)
		{		
			Global.service_count = 0;
			Global.count_HomeClicked = 1;
			if (Global.buttonbusy == 0)
			{
				// Setting buttonbusy to 2 makes every handler gated on buttonbusy == 0 do nothing
				// until this handler puts it back to 0.
				ToHome_busy=1; Global.buttonbusy=2;
				Global.count_HomeClicked++;
				// count_HomeClicked was set to 1 just above and is now incremented to 2. Since 2 %
				// 2 is 0, control goes to the else branch.
				if ((Global.count_HomeClicked % 2)==1)
				{
					try
					{
						if (await test_inverter() == 0)
						{	
							if (Global.updating)
							{
								await DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [4], lang.Lang_Display [2]);
							}
							else if (Global.scanning)
							{
								await DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [5], lang.Lang_Display [2]);
							}
							else if (Global.countrystate==0)
							{
								await DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [14], lang.Lang_Display [2]);
							}
							else
							{
								ChangeDetail(new HomePage ());
							}
							// Both gate flags are cleared here only after the alert is dismissed
							// or the detail page has changed, because each DisplayAlert above is
							// awaited.
							closeitem();ToHome_busy=0;Global.buttonbusy=0;
						}
					}
					catch(Exception error)
					{
						if (error != null)
						{
							ToHome_busy=0;Global.buttonbusy=0;
						}
					}
				}
				else
				{
					try
					{
						// A result of 0 means the internet check passed. Any other value goes to
						// the else branch, which only releases the gate.
						if (await test_internet() == 0) 
						{	
							if (Global.updating)
							{
								await DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [4], lang.Lang_Display [2]);
							}
							else if (Global.scanning)
							{
								await DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [5], lang.Lang_Display [2]);
							}
							else if (Global.countrystate==0)
							{
								await DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [14], lang.Lang_Display [2]);
							}
							else
							{
								// This replaces the application's root page, so the whole
								// master-detail page is swapped out for a navigation stack holding
								// the web view.
								App.Current.MainPage = new NavigationPage(new WebviewPage());
							}
							closeitem();ToHome_busy=0;Global.buttonbusy=0;
						}
						else
						{
							ToHome_busy=0;Global.buttonbusy=0;
						}
					}
					catch(Exception error)
					{
						if (error != null)
						{
							// If the check or the navigation throws, the gate is released and the
							// detail falls back to HomePage.
							ToHome_busy=0;Global.buttonbusy=0;
							ChangeDetail(new HomePage ());
						}
					}
				}
			}
		}

		
		/// <summary>
		/// Is_Going_To_Cloud keeps a second tap from starting another cloud flow while this one is
		/// still awaiting. It is cleared on every path that gets past the first check.
		/// </summary>
		async public void mainpagebutton_login_clicked(object sender, EventArgs e)
		{	
			if (Global.updating)
			{
				// This alert is not awaited, so the handler returns at once and leaves the cloud
				// flags untouched.
				DisplayAlert (Lang_Display [13], Lang_Display [14], "ok");
			}
			else if (Global.scanning)
			{
				DisplayAlert (Lang_Display [13], Lang_Display [15], "ok");
			}
			else
			{
					if (Is_Going_To_Cloud == false)
					{
						Is_Going_To_Cloud = true;
						// A nonzero ping result means there is no internet. The user is then sent
						// through the WiFi_Control_Center popup to pick a connection.
						int ping_ans = await Check_Internet();
						if (ping_ans != 0)
						{
							// A cancel request made while Check_Internet was running is consumed
							// here, and the flow stops without showing the popup.
							if (Want_To_Cancel_Go_To_Cloud == true)	
							{
								Want_To_Cancel_Go_To_Cloud = false;
								Is_Going_To_Cloud = false;
								return;
							}
							Global.WiFi_Control_Center_Need_Show_Cancel = true;
							await DisplayAlert ("",Lang_Display[0], "ok");
							WiFi_Control_Center.Scan_Target = 4;
							await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
							// The popup is pushed without waiting for it to close. This loop polls
							// once a second until Is_Selecting_Device goes false.
							while (WiFi_Control_Center.Is_Selecting_Device == true)	
							{
								await Task.Delay(TimeSpan.FromSeconds(1));
							}
							Global.WiFi_Control_Center_Need_Show_Cancel = false;
						}
						// If the popup was closed with its cancel button, that flag is consumed
						// and no cloud navigation happens.
						if (Global.WiFi_Control_Center_Cancel_By_Pressed == true)
						{
							Global.WiFi_Control_Center_Cancel_By_Pressed = false;
							Is_Going_To_Cloud = false;
						}
						else
						{
							Global.service_count = 0;
							try
							{
								if (Global.buttonbusy == 0) 
								{
									ToCloud_busy=1;Global.buttonbusy=2;
									// A logged-in user goes straight to the web view through a
									// login URL. Any other user gets the LoginPage.
									if(Global.IsLogged == 1)
									{
										//2014/07/28 show the webview setting
										if (Global.LanguageSet==4)
										{
											// Email and password are percent-escaped, and a null
											// setting becomes an empty value through ??.
											// LanguageSet 4 selects ja-jp; every other value
											// selects en-us.
											Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(Settings.Cloud_Email ?? "") + "&password=" + Uri.EscapeDataString(Settings.Cloud_Pw ?? "") + "&lang=ja-jp";
										}
										else
										{
												Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(Settings.Cloud_Email ?? "") + "&password=" + Uri.EscapeDataString(Settings.Cloud_Pw ?? "") + "&lang=en-us";
										}
										if (await test_internet() == 0) 
										{	
											if (Global.updating)
											{
												await DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [4], lang.Lang_Display [2]);
											}
											else if (Global.scanning)
											{
												await DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [5], lang.Lang_Display [2]);
											}
											else if (Global.countrystate==0)
											{
												await DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [14], lang.Lang_Display [2]);
											}
											else
											{
												App.Current.MainPage = new NavigationPage(new WebviewPage());
											}
											// This resets ToCloud_busy only. Global.buttonbusy
											// stays at the value set above.
											closeitem();ToCloud_busy=0;
										}
									}
									else
									{
										App.Current.MainPage = new NavigationPage(new LoginPage());	
									}
								}  
							}
							catch(Exception error)
							{
								if (error != null)
								{
									ToCloud_busy=0;
								}

							}
							// This runs whether the try block finished or threw, so a later tap
							// can start the cloud flow again.
							Is_Going_To_Cloud = false;
						}
					}
			}
		}

		/// <summary>
		/// This handler and the energy, monitor and settings handlers share one pattern. IsBusy is
		/// raised, a pool thread waits one second, then the navigation is posted to the main
		/// thread.
		/// </summary>
		async public void mainpagebutton_homepage_clicked(object sender, EventArgs e)
		{		
			Global.service_count = 0;
			if (await test_inverter() == 0)
			{
				IsBusy = true;
				bool ret = await Task.Run<bool>(() =>
					{
						// This blocking wait happens on a thread-pool thread, so the UI thread
						// stays free during the one-second pause.
						Task.Delay (1000).Wait();
						// BeginInvokeOnMainThread only queues the work. The lambda returns true
						// right away, so IsBusy can be cleared before the queued navigation runs.
						Xamarin.Forms.Device.BeginInvokeOnMainThread(()=>
							{
								try
								{
									// The queued work skips everything if another handler holds
									// the gate.
									if (Global.buttonbusy == 0)
									{	
										Global.buttonbusy = 2;
										if (Global.updating)
										{
											// The alert is not awaited inside this synchronous
											// callback, so closeitem runs right after it is shown.
											DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [4], lang.Lang_Display [2]);
										}
										else if (Global.scanning)
										{
											DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [5], lang.Lang_Display [2]);
										}
										else
										{
											ChangeDetail(new HomePage ());
										}
										closeitem();
									}
								}
								catch(Exception error)
								{
									// Exceptions from the queued navigation are caught and
									// ignored.
									if (error != null)
									{

									}
								}
						});
						// The lambda always returns true, so ret is always true and IsBusy is
						// always cleared.
						return true;
					});
				if (ret)
				{
					IsBusy = false;
				}	
			}
		}

		/// <summary>
		/// This follows the same delayed, gated pattern as the homepage handler, with EnergyPage as
		/// the target.
		/// </summary>
		async public void mainpagebutton_energy_clicked(object sender, EventArgs e)
		{		
			Global.service_count = 0;
			if (await test_inverter() == 0)
			{
				IsBusy = true;
				bool ret = await Task.Run<bool>(() =>
					{
						Task.Delay (1000).Wait();
						Xamarin.Forms.Device.BeginInvokeOnMainThread(()=>
							{
								try
								{
									if (Global.buttonbusy == 0)
									{	
										Global.buttonbusy = 2;
										if (Global.updating)
										{
											DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [4], lang.Lang_Display [2]);
										}
										else if (Global.scanning)
										{
											DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [5], lang.Lang_Display [2]);
										}
										else
										{
											ChangeDetail(new EnergyPage ());
										}
										closeitem();
									}
								}
								catch(Exception error)
								{
									if (error != null)
									{

									}
								}
						});
						return true;
					});
				if (ret)
				{
					IsBusy = false;
				}	
			}
		}

		/// <summary>
		/// This follows the same delayed, gated pattern, with MonitorPage as the target.
		/// </summary>
		async public void mainpagebutton_monitor_clicked(object sender, EventArgs e)
		{
			Global.service_count = 0;
			if (await test_inverter() == 0)
			{
				IsBusy = true;
				bool ret = await Task.Run<bool>(() =>
					{
						Task.Delay (1000).Wait();
						Xamarin.Forms.Device.BeginInvokeOnMainThread(()=>
							{
									try
									{
										if (Global.buttonbusy == 0)
										{
											Global.buttonbusy = 2;
											if (Global.updating)
											{
												DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [4], lang.Lang_Display [2]);
											}
											else if (Global.scanning)
											{
												DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [5], lang.Lang_Display [2]);
											}
											else
											{
												ChangeDetail(new MonitorPage ());
											}
											closeitem();
										}
									}
									catch(Exception error)
									{
										if (error != null)
										{

										}
									}
						});
						return true;
					});
				if (ret)
				{
					IsBusy = false;
				}	
			}
		}

		/// <summary>
		/// This handler has no connection check, buttonbusy gate or service_count reset. It
		/// contains no await, so despite the async modifier it runs synchronously.
		/// </summary>
		async public void mainpagebutton_service_clicked(object sender, EventArgs e)
		{
			ChangeDetail(new ServicePage2 ());
			IsBusy = false;
		}

		/// <summary>
		/// This follows the same delayed, gated pattern, with MoreSettings as the target.
		/// </summary>
		async public void mainpagebutton_settings_clicked(object sender, EventArgs e)
		{	
			Global.service_count = 0;
			if (await test_inverter() == 0)
			{
				IsBusy = true;
				bool ret = await Task.Run<bool>(() =>
					{
						Task.Delay (1000).Wait();
						Xamarin.Forms.Device.BeginInvokeOnMainThread(()=>
						{
								try
								{
									if (Global.buttonbusy == 0)
									{
										Global.buttonbusy = 2;
										if (Global.updating)
										{
											DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [4], lang.Lang_Display [2]);
										}
										else if (Global.scanning)
										{
											DisplayAlert (lang.Lang_Display [3], lang.Lang_Display [5], lang.Lang_Display [2]);
										}
										else
										{
											// MoreSettings is shown only when neither an update
											// nor a scan is running.
											ChangeDetail(new MoreSettings());
										}
										closeitem();
									}
								}
								catch(Exception error)
								{
									if (error != null)
									{

									}
								}
						});
						return true;
					});
				if (ret)
				{
					IsBusy = false;
				}	
			}
		}
	}
}
