/*
 * Sets up a password-change page each time it appears, and handles its mode picker and reset
 * button. OnAppearing returns early while a cloud switch, password change, device selection or
 * network request is under way. Otherwise it repeats a device-selection popup until TestPort
 * returns 0, then loads wifi info and reads a Modbus reply twice to decide which sections to hide.
 * The wifi_data it loads feeds the id list built in Picker_SelectedIndexChanged. The
 * Changing_Password flag, set by pwreset_Clicked, also makes OnAppearing skip setup while a change
 * is running.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using XLabs.Ioc;
using XLabs.Forms;
using XLabs.Platform.Services;
using ModernHttpClient;
using System.Net.Http;
using System.Net.Http.Headers;
using NewtonsoftJson = Newtonsoft.Json;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;

namespace Modbusbutton3
{
    public partial class DC1_Network_ChangePW_Page : ContentPage
    {
        protected override async void OnAppearing()
        {
            Change_Language();
            try
            {
                // Returning while Changing_Password is set keeps setup from running again while
                // pwreset_Clicked is still awaiting Change_PW.
                if (Global.Switching_To_Cloud || Changing_Password)
                {
                    return;
                }
                if (WiFi_Control_Center.Is_Selecting_Device)
                {
                    return;
                }
                if (Global.RequestNetwork_Is_Working || Global.Requesting_wifi_off_on)
                {
                    return;
                }

                // Each pass shows an alert, sets Scan_Target to 1 and pushes the selection popup,
                // then checks once a second until Is_Selecting_Device is cleared. The loop exits
                // when TestPort returns 0 or Switching_To_Cloud becomes set.
                while (await TestPort() != 0 && !Global.Switching_To_Cloud)
                {
                    // Setting the flag before the alert also makes the earlier Is_Selecting_Device
                    // check return if the page appears again during selection.
                    WiFi_Control_Center.Is_Selecting_Device = true;
                    await DisplayAlert("", Lang_Display[0], "ok");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }

                show_marked_PW();
                // Picker_SelectedIndexChanged reads wifi_data later to list ids, so it must be
                // loaded before the pickers are filled.
                wifi_data = await recieveWifi_Info("all_info_wifi", Global.DC1_IP);

                Modbus mode_Modbus = new Modbus();
                // Only recievedata[10] of this reply is used. A value of 1 hides the lower
                // password section below.
                mode_Modbus.RecieveAndCheckd(1, 3, 101, 1);

                PW_Picker_DC1.Items.Clear();
                PW_Picker_DC1.ItemsSource = new string[] { Lang_Output[1], Lang_Output[2] };
                // Setting -1 before 0 means the index really changes, even when it was already 0,
                // so a change handler on the picker sees a new value.
                PW_Picker_DC1.SelectedIndex = -1;
                PW_Picker_DC1.SelectedIndex = 0;
                if (Device.RuntimePlatform == "iOS")
                {
                    // The width is capped at 500, and each of the two items gets that width minus
                    // 50. For example, a 375-wide screen gives 325 and a 768-wide screen gives
                    // 450. The loop depends on ItemsSource having exactly two entries.
                    if (App.ScreenWidth > 500)
                    {
                        ScreenWidth = 500;
                    }
                    else
                    {
                        ScreenWidth = App.ScreenWidth;
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        PW_Picker_DC1.Items[i].WidthRequest = ScreenWidth - 50;
                        PW_Picker_DC1.Items[i].Margin = new Thickness(0, 0, 0, 15);
                    }
                }

                PW_Picker.Items.Clear();
                PW_Picker.ItemsSource = new string[] { Lang_Output[1], Lang_Output[2] };
                PW_Picker.SelectedIndex = -1;
                PW_Picker.SelectedIndex = 0;
                if (Device.RuntimePlatform == "iOS")
                {
                    if (App.ScreenWidth > 500)
                    {
                        ScreenWidth = 500;
                    }
                    else
                    {
                        ScreenWidth = App.ScreenWidth;
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        PW_Picker.Items[i].WidthRequest = ScreenWidth - 50;
                        PW_Picker.Items[i].Margin = new Thickness(0, 0, 0, 15);
                    }
                }

                // Coming from registration, or reading 1 at recievedata[10], hides every control
                // of the lower password section, including the id picker and both buttons.
                if (Global.Enter_From_Registeration || mode_Modbus.recievedata[10] == 1)
                {
                    changepwtitle.IsVisible = false;
                    PW_Picker.IsVisible = false;
                    Title_ID.IsVisible = false;
                    id_picker.IsVisible = false;
                    newpw_label.IsVisible = false;
                    newpw.IsVisible = false;
                    reepw.IsVisible = false;
                    confirmpw.IsVisible = false;
                    urpwmust.IsVisible = false;
                    characters.IsVisible = false;
                    pwreset.IsVisible = false;
                    pwset.IsVisible = false;
                }

                Modbus retrofit_Modbus = new Modbus();
                // Reads the same request again. A value of 10 at index 10 hides the DC1 controls
                // and replaces the DC1 title with a fixed message.
                retrofit_Modbus.RecieveAndCheckd(1, 3, 101, 1);
                if (retrofit_Modbus.recievedata[10] == 10)
                {
                    PW_Picker_DC1.IsVisible = false;
                    changepwtitle_DC1.Text = "CHANGING DC1's password is not allowed in Retro Fit mode!!";
                    newpw_label_DC1.IsVisible = false;
                    newpw_DC1.IsVisible = false;
                    reepw_DC1.IsVisible = false;
                    confirmpw_DC1.IsVisible = false;
                    urpwmust_DC1.IsVisible = false;
                    characters_DC1.IsVisible = false;
                    pwreset_DC1.IsVisible = false;
                    pwset_DC1.IsVisible = false;
                    // Zero heights make the hidden entries take no space in the layout.
                    newpw_DC1.HeightRequest = 0;
                    confirmpw_DC1.HeightRequest = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Index 1 clears and unlocks both entries as masked fields and lists the device ids to
        /// choose from. Index 0 fills both entries with Settings.Cloud_Pw, shows it unmasked, locks
        /// them and targets "ALL".
        /// </summary>
        private async void Picker_SelectedIndexChanged(object sender, int e)
        {
            if (PW_Picker.SelectedIndex == 1)
            {
                id_picker.Items.Clear();
                newpw.Text = "";
                confirmpw.Text = "";
                newpw.IsEnabled = true;
                newpw.IsPassword = true;
                confirmpw.IsEnabled = true;
                confirmpw.IsPassword = true;
                id_picker.IsEnabled = true;

                Modbus wifi_Modbus = new Modbus();
                String dummy;

                // wifi_data is loaded by OnAppearing; if loading failed, no ids are listed. Ids equal
                // to 0 are left out.
                for (int i = 0; wifi_data != null && wifi_data.id != null && i < wifi_data.id.Count; i++)
                {
                    // Ids of 0 are not listed. If wifi_data or its id list is null, the list stays
                    // empty.
                    if (wifi_data.id[i] != 0)
                    {
                        id_picker.Items.Add(wifi_data.id[i].ToString());
                    }
                }
                for (int asdf = 1; asdf < id_picker.Items.Count; asdf++ )
                {
                    for (int i = 2; i < id_picker.Items.Count - asdf; i++)
                    {
                        if (Int32.Parse(id_picker.Items[i]) < Int32.Parse(id_picker.Items[i - 1]))
                        {
                            dummy = id_picker.Items[i];
                            id_picker.Items[i] = id_picker.Items[i - 1];
                            id_picker.Items[i - 1] = dummy;
                        }
                    }
                }

                id_picker.SelectedIndex = 0;
                
            }
            else if (PW_Picker.SelectedIndex == 0)
            {
                // Masking is turned off so the stored cloud password is readable while the entries
                // are locked.
                newpw.IsPassword = false;
                confirmpw.IsPassword = false;
                newpw.Text = Settings.Cloud_Pw;
                confirmpw.Text = Settings.Cloud_Pw;
                newpw.IsEnabled = false;
                confirmpw.IsEnabled = false;
                id_picker.Items.Clear();
                id_picker.Items.Add("ALL");
                id_picker.SelectedItem = "ALL";
                id_picker.IsEnabled = false;
            }
        }

        /// <summary>
        /// Changing_Password blocks a second click from starting another change while this one is
        /// awaiting. It is also checked by OnAppearing.
        /// </summary>
        private async void pwreset_Clicked(object sender, EventArgs e)
        {
            if (Changing_Password)
            {
                return;
            }
            Changing_Password = true;
            try
            {
                var slsl = SL_ConfirmPassword.IsVisible;
                // When the confirm section is visible, the new password must be 8 to 16 characters
                // long and match the confirm entry exactly (ordinal-insensitive Compare returning
                // 0). Otherwise only the length is checked. For example, a 7-character entry shows
                // Lang_Display[5]. A 10-character entry that differs from the confirm entry shows
                // Lang_Display[10].
                if (slsl)
                {
                    if ((newpw_DC1.Text.Length >= 8 && newpw_DC1.Text.Length <= 16) &&
                        (string.Compare(newpw_DC1.Text, confirmpw_DC1.Text) == 0))
                    {
                        // Check_Password_Validity returns a pass flag in Item1 and, on failure, a
                        // reason in Item2, which is appended to Lang_Display[12].
                        var validity = Check_Password_Validity(newpw_DC1.Text);
                        if (validity.Item1)
                        {
                            await Change_PW();
                        }
                        else
                        {
                            await DisplayAlert("", Lang_Display[12] + validity.Item2, "OK");
                        }
                    }
                    else if (newpw_DC1.Text.Length < 8 || newpw_DC1.Text.Length > 16)
                    {
                        await DisplayAlert("", Lang_Display[5], "ok");
                    }
                    else if (string.Compare(newpw_DC1.Text, confirmpw_DC1.Text) != 0)
                    {
                        await DisplayAlert("", Lang_Display[10], "ok");
                    }
                }
                else
                {
                    // No confirm entry is shown here, so only the length and the validity check
                    // decide whether Change_PW runs.
                    if (newpw_DC1.Text.Length >= 8 && newpw_DC1.Text.Length <= 16)
                    {
                        var validity = Check_Password_Validity(newpw_DC1.Text);
                        if (validity.Item1)
                        {
                            await Change_PW();
                        }
                        else
                        {
                            await DisplayAlert("", Lang_Display[12] + validity.Item2, "OK");
                        }
                    }
                    else if (newpw_DC1.Text.Length < 8 || newpw_DC1.Text.Length > 16)
                    {
                        await DisplayAlert("", Lang_Display[5], "ok");
                    }
                }
            }
            catch (Exception)
            {
            }
            // The flag is cleared after the catch, so it is reset even when validation or
            // Change_PW throws, for example on a null entry text.
            Changing_Password = false;
        }
    }
}
