/*
 * Fetches energy data from the data collector by posting JSON requests to Global.DC1_IP, and draws
 * the selected day's energy as an area chart in EDay. Test_Energy_Data_Draw reads the year, month
 * and day pickers, awaits PostRequest_Energy_Info("daily"), stores the result in the shared E_data
 * field and turns it into DrawModel points for Drawing.drawAreaPic. The request helpers do not
 * throw: on a failed status or an exception they return no_res, No_TimeRange_Info or a string
 * code. The rest of the page code waits for Internet access before opening a web page, and pushes
 * the declaration, terms and manual pages.
 */
using Modbusbutton3;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using ModernHttpClient;
using Newtonsoft.Json;
using Modbusbutton3;
using System.Net.Http;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Annotations;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_Home_Without_Meter : ContentPage
    {     
        /// <summary>
        /// Redraws the daily chart. Any failure is swallowed, including a picker with no selection
        /// or too few samples, and EDay then keeps its previous model.
        /// </summary>
        async void Test_Energy_Data_Draw()
        {
            try
            {
                // The draw is skipped, not queued, while either flag is set, so a later call is
                // needed once construction or OnAppearing has finished.
                if (!Is_Constructor && !Is_OnAppearing)//need to wait the construction to finish
                {
                    // Starting at 10 means the maximum passed to the chart is never below 10, even
                    // for an all-zero day.
                    double maxcount = 10;
                    DrawModel RetList = new DrawModel();
                    var myPlotModel = new PlotModel();
                    RetList.RetList = new List<DrawModel>();

                    // Pickers are zero-based, so SelectedIndex + 1 gives the month and day
                    // numbers; for example, month index 4 is sent as "5".
                    E_data = await PostRequest_Energy_Info("daily", YearPicker.Items[YearPicker.SelectedIndex], (MonthPicker.SelectedIndex + 1).ToString(), (DayPicker.SelectedIndex + 1).ToString());

                    Test_Day_Draw_Data();

                    // A 288-sample day is plotted point by point. Any other count goes to the
                    // hourly branch.
                    if (E_data.energy.Count == 288)
                    {
                        for (int i = 0; i <= 287; i++)
                        {
                            if ((E_data.energy[i])> maxcount)
                            {
                                maxcount = E_data.energy[i];
                            }
                            // Every 24th sample gets a label of i/24*2 using integer division. For
                            // example, i = 72 gives 6 and i = 264 gives 22, and all other points
                            // stay unlabelled.
                            if ((i % 24 == 0)&&(i<287))
                            {
                                RetList.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i], XLabel = Convert.ToString(i/24*2)});
                            }
                            else
                            {
                                RetList.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i], XLabel =""});
                            }



                        }

                        myPlotModel.Background = OxyColors.White;

                        Drawing.drawAreaPic(RetList, myPlotModel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", maxcount, 24);

                        EDay.Model = myPlotModel;
                        EDay.WidthRequest = ScreenWidth - 5;
                    }
                    else
                    {

                        // Every returned value is multiplied by 4 before plotting, including
                        // values past index 23 that are not drawn.
                        for (int i = 0; i < E_data.energy.Count; i++)
                        {
                            E_data.energy[i] = E_data.energy[i] * 4;
                        }


                        // Reads indices 0 to 23, so a reply with fewer than 24 entries throws and
                        // the catch leaves the chart unchanged.
                        for (int i = 0; i <= 23; i++)
                        {
                            if ((E_data.energy[i]) > maxcount)
                            {
                                maxcount = E_data.energy[i];
                            }
                            // Since i % 1 is always 0, each hourly point is labelled with its hour
                            // index.
                            if ((i % 1 == 0))
                            {
                                RetList.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i], XLabel = Convert.ToString(i) });
                            }
                            else
                            {
                                RetList.RetList.Add(new DrawModel() { XValue = i, DataValue1 = E_data.energy[i], XLabel = "" });
                            }
                        }

                        myPlotModel.Background = OxyColors.White;

                        Drawing.drawAreaPic(RetList, myPlotModel, Lang_Output[6], "XValue", "XLabel", Lang_Output[5], "DataValue1", maxcount, 2);

                        EDay.Model = myPlotModel;
                        EDay.WidthRequest = ScreenWidth - 5;
                    }

                    RetList = null;
                    myPlotModel = null;
                }
            }
            catch(Exception)
            {
            }
        }

        async void Test_Energy_Data()
        {
            // Each request is awaited in turn and its result is discarded, so these calls run one
            // after another.
            await PostRequest_Energy_Info("20y", "0", "0", "0");
            await PostRequest_Energy_Info("year", "2018", "0", "0");
            await PostRequest_Energy_Info("month", "2018", "5", "0");
            await PostRequest_Energy_Info("daily", "2018", "5", "1");


            await PostRequest_TimeRange_Info("time_range");
     
        }

        public async Task<Energy_Info> PostRequest_Energy_Info(string request, string y, string m, string d)
        {

            try
            {
                // id is always "0". y, m and d are sent as strings, and "0" is used for the parts
                // a period does not need.
                app_home_req register_req = new app_home_req { request = request, y = y, m = m, d = d, id = "0" };
                // Serialization runs on the thread pool and is awaited before the content is
                // built.
                string serializeJson = await Task.Run(() => JsonConvert.SerializeObject(register_req));
                StringContent contentRegister = new StringContent(serializeJson, Encoding.UTF8, "application/json");

                var client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(30)
                };
                // The client has a 30-second timeout. A timeout or network error lands in the
                // catch and yields no_res, so callers cannot tell it apart from a non-success
                // status.
                HttpResponseMessage httpResponse = await client.PostAsync(Global.DC1_IP, contentRegister);

                if (httpResponse.IsSuccessStatusCode)
                {
                    // Read message as a string
                    await httpResponse.Content.ReadAsStringAsync();

                    // Missing JSON properties leave the Energy_Info fields at their defaults,
                    // while malformed JSON throws into the catch and returns no_res.
                    Energy_Info Ans = JsonConvert.DeserializeObject<Energy_Info>(httpResponse.Content.ReadAsStringAsync().Result);

                    return Ans;
                }
                else
                {
                    return no_res;
                }
            }
            catch (Exception)
            {
                return no_res;
            }
        }

        public async Task<TimeRange_Info> PostRequest_TimeRange_Info(string request)
        {
            try
            {
                // The request name is fixed to "time_range" here, and the y, m, d and id fields
                // are left unset.
                app_home_req register_req = new app_home_req { request = "time_range" };
                string serializeJson = await Task.Run(() => JsonConvert.SerializeObject(register_req));
                StringContent contentRegister = new StringContent(serializeJson, Encoding.UTF8, "application/json");
                // Uses a 10-second timeout, shorter than the energy request's 30 seconds.
                var client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(10)
                };

                HttpResponseMessage httpResponse = await client.PostAsync(Global.DC1_IP, contentRegister);

                if (httpResponse.IsSuccessStatusCode)
                {
                    // Read message as a string
                    await httpResponse.Content.ReadAsStringAsync();

                    TimeRange_Info Ans = JsonConvert.DeserializeObject<TimeRange_Info>(httpResponse.Content.ReadAsStringAsync().Result);

                    return Ans;
                }
                else
                {
                    return No_TimeRange_Info;
                }
            }
            catch (Exception)
            {
                return No_TimeRange_Info;
            }
        }

        /// <summary>0 when the Internet answers, 1 when it does not.</summary>
        async Task<int> test_internet()
        {
            // Maps reachability to 0 or 1, so callers loop while the result is not 0.
            return await Plugin.Connectivity.CrossConnectivity.Current.IsRemoteReachable("www.google.com") ? 0 : 1;
        }

        //GA function begin
        async void Switch_To_Cloud_By_Internet()
        {
            // The flag is set before waiting and is not cleared in this method.
            Global.Switching_To_Cloud= true;//need more time to switch to cloud in first time

            // Polls every 3 seconds with no limit, so the URI opens only once the host answers.
            while (await test_internet() != 0)
            {
                await Task.Delay(3000);
            }
            try
            {
                // An exception while opening the URI is ignored.
                Device.OpenUri(new Uri("https://portal.example/index.php?p=contact"));
            }
            catch (Exception)
            {

            }

        }
        async void Go_To_Declaration_Page()
        {
            try
            {
                // Navigation errors are swallowed, so a failed push leaves the user on this page.
                await Navigation.PushAsync(new DeclarationPage());
            }
            catch (Exception)
            {
            }

        }
        /// <summary>The "Term of Service" link: the data collector's cloud terms.</summary>
        async void Btn_TermsofService(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DC1_DeclarationPage2());
        }

        async void Go_To_Using_Manual_Page()
        {
            try
            {
                await Navigation.PushAsync(new UsingPage());
            }
            catch
            {
            }

        }


        /// <summary>
        /// Returns the raw response body rather than a parsed object. Callers must treat "-2" as a
        /// non-success status and "-1" as an exception or timeout.
        /// </summary>
        public async Task<string> PostRequest_Whole_Data_and_Health(string request, string y, string m, string d)
        {
            try
            {
                app_home_req register_req = new app_home_req { request = request, y = y, m = m, d = d, id = "0" };
                string serializeJson = await Task.Run(() => JsonConvert.SerializeObject(register_req));
                StringContent contentRegister = new StringContent(serializeJson, Encoding.UTF8, "application/json");

                // Uses a 26-second timeout. A timeout raises an exception, so it returns "-1".
                var client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(26)
                };
                HttpResponseMessage httpResponse = await client.PostAsync(Global.DC1_IP, contentRegister);

                if (httpResponse.IsSuccessStatusCode)
                {
                    // Read message as a string
                    string receives = await httpResponse.Content.ReadAsStringAsync();

                    return receives;
                }
                else
                {
                    return "-2";
                }
            }
            catch (Exception)
            {
                return "-1";
            }
        }
        //GA function end
    }
}
