/*
 * Prepares and checks the location part of the registration form on the DC1 register page. Btn_qq
 * resets the form: it hides the name and model fields, sets the device-type picker from the saved
 * setting, fills the country list once, shows the location choice while hiding the coordinate
 * entries, and hooks the coordinate handlers. When the user leaves either coordinate entry, its
 * text is rounded to six decimals, or turned red with an alert if it cannot be parsed.
 * Google_Registeration comes down to an internet check that returns 0 or 1.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using Newtonsoft.Json;
using OxyPlot;

namespace Modbusbutton3
{
    public partial class DC1_RegisterPage : ContentPage
    {
        async Task<int> Google_Registeration(string pos, string _g, string _r1, string _r2, string _r3, string _r4, string plant_name, string plant, string tz, string lat, string lon, string addr, string model)
        {
            try
            {
                // Only a Check_Internet result of 0 gives 0; any other result, or an exception,
                // gives 1.
                if (await WiFi_Control_Center.Check_Internet() == 0)
                {
                    return 0;
                }
                return 1;
            }
            catch
            {
                return 1;
            }
        }
        void Latitude_Unfocused(object s, FocusEventArgs e)
        {
            try
            {
                // Normalizes to six decimals, e.g. "25.0330" becomes "25.033000" and "1.23456789"
                // becomes "1.234568". Empty or non-numeric text throws, which leads to the alert.
                latitude.Text = Math.Round(Convert.ToDouble(latitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
            }
            catch
            {
                latitude.TextColor = Color.Red;
                DisplayAlert("", Lang_Display[25], "OK");
            }
        }
        void Longitude_Unfocused(object s, FocusEventArgs e)
        {
            try
            {
                // Uses the same rounding as the latitude handler, so "121.5654" becomes
                // "121.565400"; on failure it shows Lang_Display[26] instead.
                longitude.Text = Math.Round(Convert.ToDouble(longitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
            }
            catch
            {
                longitude.TextColor = Color.Red;
                DisplayAlert("", Lang_Display[26], "OK");
            }
        }
        async void Btn_qq(object sender, EventArgs e)
        {
            try
            {
                Global.Enter_From_Registeration = true;
                register_username.IsVisible = false;
                gender.IsVisible = false;
                username.IsVisible = false;
                family_name.IsVisible = false;

                // Any nonzero saved setting selects the second picker entry.
                if (Settings.Choose_DC1_H3A == 0)
                {
                    Choose_DC1_H3A_Picker.SelectedIndex = 0;
                }
                else
                {
                    Choose_DC1_H3A_Picker.SelectedIndex = 1;
                }

                gender.SelectedIndex = 0;

                // The list is filled only while it is empty, so reopening the form does not add
                // the country names twice.
                if (country_picker.Items.Count == 0)
                {
                    country_picker.Items.Clear();
                    for (int i = 0; i < Global.world_country_name.Count(); i++)
                        country_picker.Items.Add(Global.world_country_name[i]);
                }

                model_label.IsVisible = false;
                model_picker.IsVisible = false;

                location1.IsVisible = true;
                LocationRadioGroup.IsVisible = true;
                lattext.IsVisible = false;
                latitude.IsVisible = false;
                lontext.IsVisible = false;
                longitude.IsVisible = false;

                latitude.Unfocused += Latitude_Unfocused;
                longitude.Unfocused += Longitude_Unfocused;

                if (Need_Check_First_Installation == true)
                {
                    Need_First_Installation = await DisplayAlert("", Lang_Display[36], "Yes", "No");
                    // When the user answers No, the frame and the device-type picker are hidden,
                    // and the registration-entry flag set at the start is cleared again.
                    if (Need_First_Installation == false)
                    {
                        Frame.IsVisible = false;
                        Choose_DC1_H3A_Picker.IsVisible = false;

                        // Setting -1 first makes index 0 a real change, so the picker's
                        // selection-changed handling runs even if 0 was already selected.
                        Choose_DC1_H3A_Picker.SelectedIndex = -1;
                        Choose_DC1_H3A_Picker.SelectedIndex = 0;

                        Global.Enter_From_Registeration = false;
                    }
                }

                // Only show up first time
                Need_Check_First_Installation = false;
            }
            catch (Exception)
            {
            }
        }

    }
}
