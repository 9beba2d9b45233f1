/*
 * Handles the production page's file-export button and the switch between day, month, year and
 * 20-year views. outputclicked first checks the inverter connection and, if it is lost, opens the
 * device-selection popup instead of exporting. Otherwise it turns the picker selections into a
 * request type plus year, month and day strings, and sends them with the selected id through
 * PostRequest_Download_File. It then reports the returned status code with a localized alert.
 * YearPickerSelect shows or hides pickers and charts for the chosen range, and for the 20-year
 * range it fetches energy data and builds a column chart.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Newtonsoft.Json;
using OxyPlot;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class DC1_ProductionPage : ContentPage
    {
        private async void outputclicked(object sender, EventArgs args)
        {
            try
            {
                // A nonzero result is treated as a lost connection. In that case no export request
                // is sent during this tap.
                int Is_Inverter_Alive = await modbus_lost_connection();

                if (Is_Inverter_Alive != 0)
                {
                    await DisplayAlert("", Lang_Display[8], "ok");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);
                    // Polls once a second until the popup clears the static Is_Selecting_Device
                    // flag. The method then ends, so the user has to tap again to export.
                    while (WiFi_Control_Center.Is_Selecting_Device == true)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                else
                {
                    if (id_Picker.Items.Count == 0)
                    {
                        await DisplayAlert("", Lang_Display[9], "OK");
                        return;
                    }

                    var id = new List<int>();
                    // Only the currently selected id is sent, wrapped in a list because the
                    // request carries a list. If nothing is selected, SelectedItem is null and the
                    // throw lands in the catch below.
                    id.Add(Convert.ToInt32(id_Picker.SelectedItem.ToString()));

                    string out_type = "", year_type = "", month_type = "", day_type = "";

                    // Indexes 0 to 3 map to day, month, year and 20-year exports, and each range
                    // checks only the pickers it uses. Any other index leaves all four strings
                    // empty, and the request is still sent.
                    if (TimeSelectPicker.SelectedIndex == 0) //day
                    {
                        if (YearPicker.SelectedIndex == -1 || MonthPicker.SelectedIndex == -1 || DayPicker.SelectedIndex == -1)
                        {
                            await DisplayAlert("", Lang_Display[10], "OK");
                            return;
                        }
                        out_type = "dailyUSB";
                        year_type = YearPicker.SelectedItem.ToString();
                        month_type = MonthPicker.SelectedItem.ToString();
                        day_type = DayPicker.SelectedItem.ToString();
                    }
                    else if (TimeSelectPicker.SelectedIndex == 1) //month
                    {
                        if (YearPicker.SelectedIndex == -1 || MonthPicker.SelectedIndex == -1)
                        {
                            await DisplayAlert("", Lang_Display[11], "OK");
                            return;
                        }
                        out_type = "monthUSB";
                        year_type = YearPicker.SelectedItem.ToString();
                        month_type = MonthPicker.SelectedItem.ToString();
                        day_type = "";
                    }
                    else if (TimeSelectPicker.SelectedIndex == 2) //year
                    {
                        if (Year20Picker.SelectedIndex == -1)
                        {
                            await DisplayAlert("", Lang_Display[12], "OK");
                            return;
                        }
                        out_type = "yearUSB";
                        // The year export reads Year20Picker rather than YearPicker, matching the
                        // picker that YearPickerSelect makes visible for index 2.
                        year_type = Year20Picker.SelectedItem.ToString();
                        month_type = "";
                        day_type = "";
                    }
                    else if (TimeSelectPicker.SelectedIndex == 3) //20years
                    {
                        out_type = "20yUSB";
                        year_type = "";
                        month_type = "";
                        day_type = "";
                    }

                    // The loading overlay is shown before the network await. It is hidden again
                    // after the alerts, or in the catch if anything throws.
                    overlay.IsVisible = true;
                    overlay_text.Text = Lang_Display[13];
                    overlay_text.HorizontalOptions = LayoutOptions.Center;
                    loading.IsRunning = true;

                    var Get_Res1 = await PostRequest_Download_File(out_type, year_type, month_type, day_type, id);

                    // These two values are the sentinels from PostRequest_Download_File: "-1" for
                    // an exception or timeout, and "-2" for a non-success HTTP status. Any other
                    // string is treated as a JSON body.
                    if (Get_Res1 == "-1" || Get_Res1=="-2")
                    {
                        await DisplayAlert("", Lang_Display[14], "OK");
                    }
                    else
                    {
                        // The result is stored in the file_status field. If the body deserializes
                        // to null, reading Status throws, and the catch closes the overlay without
                        // showing any alert.
                        file_status = JsonConvert.DeserializeObject<File_Info>(Get_Res1);

                        // Status values 1 to 5 each get their own message, Lang_Display[15] to
                        // [19]. Any other value falls through to Lang_Display[20].
                        if (file_status.Status == 1)
                        {
                            await DisplayAlert("", Lang_Display[15], "OK");
                        }
                        else if (file_status.Status == 2)
                        {
                            await DisplayAlert("", Lang_Display[16], "OK");
                        }
                        else if (file_status.Status == 3)
                        {
                            await DisplayAlert("", Lang_Display[17], "OK");
                        }
                        else if (file_status.Status == 4)
                        {
                            await DisplayAlert("", Lang_Display[18], "OK");
                        }
                        else if (file_status.Status == 5)
                        {
                            await DisplayAlert("", Lang_Display[19], "OK");
                        }
                        else
                        {
                            await DisplayAlert("", Lang_Display[20], "OK");
                        }
                    }

                    overlay.IsVisible = false;
                    loading.IsRunning = false;
                }
            }
            catch
            {
                overlay.IsVisible = false;
                loading.IsRunning = false;
            }
        }

        /// <summary>
        /// Returns the raw response body on success, "-2" for a non-success status code, or "-1"
        /// when building, sending or reading throws. The caller tells these apart only by comparing
        /// strings.
        /// </summary>
        public async Task<string> PostRequest_Download_File(string out_type, string year, string month, string day, List<int> id)
        {
            try
            {
                var register_req = new app_home_req
                {
                    request = out_type,
                    y = year,
                    m = month,
                    d = day,
                    id = id,
                };

                // Serialization runs on a thread-pool task. The call still awaits it, so the
                // request is sent only after the JSON string is ready.
                var rq = await Task.Run(() =>
                {
                    return JsonConvert.SerializeObject(register_req);
                });

                var content = new StringContent(rq, Encoding.UTF8, "application/json");

                // With the 28-second timeout, a hung device makes PostAsync throw. The catch turns
                // that into "-1", so the caller's overlay is not left up indefinitely.
                var Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(28) };

                // The JSON body is posted directly to the address in Global.DC1_IP.
                var response = await Client.PostAsync(Global.DC1_IP, content);

                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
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

        /// <summary>
        /// Despite its name, this handler branches on TimeSelectPicker.SelectedIndex. Each branch
        /// sets the full set of visibility flags, so switching ranges never leaves a control from
        /// the previous range on screen.
        /// </summary>
        async private void YearPickerSelect(object sender, EventArgs args)
        {
            try
            {
                if (TimeSelectPicker.SelectedIndex == 0)
                {
                    //Set Year Month Day time
                    EDay.IsVisible = true;
                    emonthtitle_year.IsVisible = true;
                    YearPicker.IsVisible = true;
                    emonthtitle_month.IsVisible = true;
                    MonthPicker.IsVisible = true;
                    EMonth.IsVisible = false;
                    DayPicker.IsVisible = true;
                    eyeartitle_year.IsVisible = false;
                    Year20Picker.IsVisible = false;
                    EYear.IsVisible = false;
                    E20Year.IsVisible = false;
                }
                else if (TimeSelectPicker.SelectedIndex == 1)
                {
                    //Set Year Month 
                    EDay.IsVisible = false;
                    emonthtitle_year.IsVisible = true;
                    YearPicker.IsVisible = true;
                    emonthtitle_month.IsVisible = false;
                    MonthPicker.IsVisible = true;
                    EMonth.IsVisible = true;
                    DayPicker.IsVisible = false;
                    eyeartitle_year.IsVisible = false;
                    Year20Picker.IsVisible = false;
                    EYear.IsVisible = false;
                    E20Year.IsVisible = false;
                }
                else if (TimeSelectPicker.SelectedIndex == 2)
                {
                    //Set Year
                    EDay.IsVisible = false;
                    emonthtitle_year.IsVisible = false;
                    YearPicker.IsVisible = false;
                    emonthtitle_month.IsVisible = false;
                    MonthPicker.IsVisible = false;
                    EMonth.IsVisible = false;
                    DayPicker.IsVisible = false;
                    eyeartitle_year.IsVisible = true;
                    Year20Picker.IsVisible = true;
                    EYear.IsVisible = true;
                    E20Year.IsVisible = false;
                }
                else if (TimeSelectPicker.SelectedIndex == 3)
                {
                    //20year
                    DayPicker.IsVisible = false;

                    // Requests 20-year energy data for the page's id_list field, not the picker
                    // selection. The year, month and day arguments are passed as "0".
                    var typedevice = await PostRequest_Energy_Info("20y", "0", "0", "0", id_list);

                    DrawModel Drawing_XYModel = new DrawModel();
                    PlotModel Drawing_Model = new PlotModel();

                    Drawing_XYModel.RetList = new List<DrawModel>();
                    Drawing_XYModel.RetList.Clear();
                    int Max_value = 0;
                    // energy[0] holds the current year and energy[1..20] the yearly values. A
                    // response with fewer than 21 entries throws here or in the loop, and the
                    // error ends up in the catch.
                    thisyear = typedevice.energy[0];

                    // Builds the points oldest first. At i = 1 the point is year thisyear-19 with
                    // value energy[20], and at i = 20 it is thisyear with energy[1], so energy[1]
                    // is the newest year. Max_value tracks the largest value, starting from 0.
                    for (int i = 1; i <= 20; i++)
                    {
                        if(typedevice.energy[i] > Max_value)
                        {
                            Max_value = typedevice.energy[i];
                        }
                        // Only every fourth bar gets a year label, at i = 4, 8, 12, 16 and 20,
                        // which are years thisyear-16, -12, -8, -4 and thisyear. The other bars
                        // get a single space, so the axis is not crowded.
                        if (i % 4 == 0)
                        {
                            Drawing_XYModel.RetList.Add(new DrawModel { XValue = thisyear - 20 + i, DataValue1 = typedevice.energy[20 - (i - 1)], XLabel = Convert.ToString(thisyear - 20 + i)});
                        }
                        else
                        {
                            Drawing_XYModel.RetList.Add(new DrawModel { XValue = thisyear - 20 + i, DataValue1 = typedevice.energy[20 - (i - 1)], XLabel = " " });
                        }

                    }
                    
                    Drawing_Model.Background = OxyColors.White;
                    // The chart is drawn into a fresh PlotModel with a white background. It is
                    // assigned to E20Year only after drawColumnPic has filled it, and Max_value is
                    // passed along with the column names.
                    Drawing.drawColumnPic(Drawing_XYModel, Drawing_Model,
                                                      Lang_Output[8], "XValue", "XLabel", Lang_Output[13], "DataValue1", Max_value, 1);
                    E20Year.Model = Drawing_Model;
                    // The chart width follows the screen width minus 5.
                    E20Year.WidthRequest = ScreenWidth - 5;

                    // Visibility is changed only after the fetch and drawing succeed. If they
                    // throw, the catch runs and the earlier layout stays in place, except that
                    // DayPicker was already hidden above.
                    EDay.IsVisible = false;
                    emonthtitle_year.IsVisible = false;
                    YearPicker.IsVisible = false;
                    emonthtitle_month.IsVisible = false;
                    MonthPicker.IsVisible = false;
                    EMonth.IsVisible = false;
                    eyeartitle_year.IsVisible = false;
                    Year20Picker.IsVisible = false;
                    EYear.IsVisible = false;
                    E20Year.IsVisible = true;

                }
            }
            catch (Exception)
            {
                // The only effect of a failure here is clearing Global.firstopen if it is set. No
                // alert is shown.
                if (Global.firstopen)
                {
                    Global.firstopen = false;
                }
            }
        }

    }
}
