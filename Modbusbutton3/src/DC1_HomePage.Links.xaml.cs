/*
 * Handles page navigation, a contact link, and JSON POST requests to the device address in
 * Global.DC1_IP for energy and time-range data. The contact button sets Global.Switching_To_Cloud
 * and waits in test_internet until internet access is confirmed, which may ask the user to pick a
 * network through a WiFi_Control_Center popup. The request helpers serialize an app_home_req, post
 * it with a new HttpClient, and return the no_res or No_TimeRange_Info fallback on a non-success
 * status or any exception, so failures reach callers as those values rather than as exceptions.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms; 
using System.Threading;
using ModernHttpClient;
using Plugin.Connectivity;
using System.Net.Http;
using OxyPlot;
using OxyPlot.Series;

using Xamarin.Forms.Xaml; 
using Rg.Plugins.Popup; 
using Rg.Plugins.Popup.Extensions;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

using XLabs.Ioc;
using XLabs.Forms.Controls;

namespace Modbusbutton3
{ 
	public partial class DC1_HomePage : ContentPage
	{
        
        /// <summary>
        /// Navigation errors are swallowed, so a failed push leaves the user on this page with no
        /// message.
        /// </summary>
        async void Open_ComponentPage(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new UsingPage());
            }
            catch
            {
            }
        }

        async void Open_DeclarationPage(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new DeclarationPage());
            }
            catch
            {
            }
        }

        async void Call_CS_BTN_Clicked(System.Object sender, System.EventArgs e)
        {
            Global.Switching_To_Cloud = true;
            // Repeats until test_internet returns 0. Each failed round has already shown the alert
            // and waited for the network popup to close, then pauses three seconds before checking
            // again.
            while ((await test_internet()) != 0)
                await Task.Delay(3000);
            try
            {
                Device.OpenUri(new System.Uri("https://vendor-portal.example/index.php?p=contact")); 
            }
            catch(Exception ex )
            { 
            }
        }

        

		
		/// <summary>
		/// The date parts are sent as strings exactly as given, and the id is fixed to "0". A
		/// timeout after ten seconds throws, which the catch turns into no_res.
		/// </summary>
		async Task<Energy_Info> PostRequest_Energy_Info(string request, string y,string m,string d)
		{
			try
			{
				var register_req = new app_home_req()
				{
					request = request,
					y=y,
					m=m,
                    d= d,
                    id ="0"
				};

            var json = await Task.Run(() => JsonConvert.SerializeObject(register_req));

				var content = new StringContent(json, Encoding.UTF8, "application/json");
				var client = new HttpClient
				{
					Timeout = TimeSpan.FromSeconds(10),
				};
				var response = await client.PostAsync(Global.DC1_IP, content);

				if (response.IsSuccessStatusCode)
				{ 
					await response.Content.ReadAsStringAsync();
					Energy_Info Energy_Info = JsonConvert.DeserializeObject<Energy_Info>(response.Content.ReadAsStringAsync().Result);
					return Energy_Info;
				}
				else
				{ 
					return no_res;
				}

			}
			catch (Exception ex)
			{ 
				return no_res;
			}
		}

		
		async Task<TimeRange_Info> get_home_time_range_info()
		{
			try
			{ 
				// Only the request field is set, so the other fields keep their defaults. This
				// call uses a longer 30-second timeout than the energy request.
				var register_req = new app_home_req()
				{
					request = "time_range"
				};

                var json = await Task.Run(() => JsonConvert.SerializeObject(register_req));

				var content = new StringContent(json, Encoding.UTF8, "application/json");
				var client = new HttpClient
				{
					Timeout = TimeSpan.FromSeconds(30)
				};
				var response = await client.PostAsync(Global.DC1_IP, content);

				if (response.IsSuccessStatusCode)
				{ 
					await response.Content.ReadAsStringAsync();
					TimeRange_Info Energy_Info = JsonConvert.DeserializeObject<TimeRange_Info>(response.Content.ReadAsStringAsync().Result);
					return Energy_Info;
				}
				else
				{
					return No_TimeRange_Info;
				}

			}
			catch (Exception ex)
			{ 
				return No_TimeRange_Info;
			}
		}


        /// <summary>
        /// Returns 0 when internet access is found and 1 otherwise. It first probes google.com with
        /// a 5000 ms limit, then tries to download a file from the vendor portal as a second check.
        /// </summary>
        async Task<int> test_internet()
        {
            try
            {
                var isReachable = await CrossConnectivity.Current.IsReachable("google.com", 5000);

                if (isReachable)
                {
                    return 0; 
                }

                String fname = "https://vendor-portal.example/upgrade/modellist.txt";

                try
                {
                    var client = new HttpClient(new NativeMessageHandler())
                    {
                        Timeout = TimeSpan.FromSeconds(10)
                    };

                    //detect server state
                    var response = await client.GetAsync(fname);
                    // A non-success status throws here, so the catch below runs the same
                    // alert-and-popup sequence.
                    response.EnsureSuccessStatusCode();

                    if (response.IsSuccessStatusCode)
                    {
                        return 0;
                    }

                    await DisplayAlert("", Lang_Display[16], "ok");
                    // Scan_Target is set before the popup is created and pushed.
                    WiFi_Control_Center.Scan_Target = 4;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    // Polls once per second until Is_Selecting_Device is false, with no time
                    // limit, so this method waits for as long as the selection stays open.
                    while (WiFi_Control_Center.Is_Selecting_Device)
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    return 1;
                }
                catch (Exception ex)
                {
                    await DisplayAlert("", Lang_Display[16], "ok");
                    WiFi_Control_Center.Scan_Target = 4;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    return 1;
                }
            }
            catch
            {
                // Reached when the reachability probe itself throws, and handles it the same way
                // as a failed download.
                await DisplayAlert("", Lang_Display[16], "ok");
                WiFi_Control_Center.Scan_Target = 4;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)
                    await Task.Delay(TimeSpan.FromSeconds(1));
            }

            return 1;
        }
    }
}
