/*
 * Fills a cloud-settings form from stored settings, after first making sure an inverter answers
 * over Modbus. When the page appears, it tries one Modbus read; if that throws, it opens the
 * WiFi_Control_Center popup and polls the static Is_Selecting_Device flag once a second until the
 * flag is cleared. Load_Cloud_Settings reads the same flag and does nothing while a selection is
 * pending. It then copies the stored settings into the controls, attaches handlers that normalise
 * numeric entries or flag them red, and sends two Modbus commands whose exceptions are turned into
 * alerts or an OFFLINE status.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace Modbusbutton3
{
    public partial class InverterPage : ContentPage
    {
        async Task<bool> Select_Device()
        {
            try
            {
                Modbus sys = new Modbus();
                // This read only probes whether the inverter responds. Any exception it or the
                // decode below raises sends control to the catch, which opens device selection.
                sys.RecieveAndCheck(1, 4, 49152, 1);
                sys.bytetovalue(sys.recievedata, 1);
            }
            catch
            {
                // The flag is set before the popup is pushed, so the wait loop below and
                // Load_Cloud_Settings both see a selection in progress.
                WiFi_Control_Center.Is_Selecting_Device = true;
                DisplayAlert("", "Click on 'OK', the APP will automatically direct to the page for Inverter connection", "ok");

                WiFi_Control_Center.Scan_Target = 2;
                await this.Navigation.PushPopupAsync(new WiFi_Control_Center());

                // wait to select device
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    // Code outside this method must clear Is_Selecting_Device. Until it does, this
                    // loop keeps the method from returning.
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
            // True is returned on both paths, so the result does not tell whether a device
            // answered.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Load_Cloud_Settings();
        }

        async void Load_Cloud_Settings()
        {
            // Returns early while the selection popup is open, so the form is not loaded during
            // the one-second wait.
            if (WiFi_Control_Center.Is_Selecting_Device)
            {
                return;
            }

            Select_Device();
            
            scheme_type.SelectedIndex = 0;

            // Any exception from here on ends in the empty outer catch, and every assignment or
            // handler after the failing line is skipped.
            try
            {
                this.username.Text = Modbusbutton3.Settings.cloud_username;
                this.password.Text = Modbusbutton3.Settings.cloud_password;
                this.plantname.Text = Modbusbutton3.Settings.cloud_plantname;
                this.planttype.SelectedIndex = Modbusbutton3.Settings.cloud_planttype;
                this.tariff.Text = Modbusbutton3.Settings.cloud_tariff;
                this.InvNum.Text = Modbusbutton3.Settings.cloud_inv_number;
                this.latitude.Text = Modbusbutton3.Settings.cloud_latitude;
                this.longitude.Text = Modbusbutton3.Settings.cloud_longitude;
                this.Mail2.Text = Modbusbutton3.Settings.cloud_mail2;
                this.Mail3.Text = Modbusbutton3.Settings.cloud_mail3;
                this.MailCheckBox1.IsChecked = Modbusbutton3.Settings.cloud_mail1check;
                this.MailCheckBox2.IsChecked = Modbusbutton3.Settings.cloud_mail2check;
                this.MailCheckBox3.IsChecked = Modbusbutton3.Settings.cloud_mail3check;
                this.Tariff_picker.SelectedIndex = Modbusbutton3.Settings.cloud_CurrencyIndex;
                show_marked_email();

                cloudPicker.IsVisible = false;
                cloudurl.IsVisible = false;
                cloudPicker.ItemsSource = new string[] { URL, "VPN" };
                // Going through -1 before 0 makes the index really change, so selection-change
                // logic runs even when the index was already 0.
                cloudPicker.SelectedIndex = -1;

                cloudPicker.SelectedIndex = 0;

                this.tariff.Unfocused += new EventHandler<FocusEventArgs>((s, e) =>
                {
                    try
                    {
                        // Parses with the device culture and rounds to two decimals. For example,
                        // "3.456" becomes 3.46 and is shown as "3.46". Empty or non-numeric text
                        // throws and lands in the catch, which leaves the text unchanged.
                        this.tariff.Text = (System.Math.Round(Convert.ToDouble(this.tariff.Text), 2)).ToString("0.00");
                    }
                    catch
                    {
                        this.tariff.TextColor = Color.Red;
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[0], "OK");
                    }
                });

                this.latitude.Unfocused += new EventHandler<FocusEventArgs>((s, e) =>
                {
                    try
                    {
                        // Parses and prints with the invariant culture, so the decimal separator
                        // is always a dot. For example, "12.3456789" rounds to 12.345679 and is
                        // shown as "12.345679", while "12,5" fails to parse and turns the entry
                        // red.
                        this.latitude.Text = (System.Math.Round(Convert.ToDouble(this.latitude.Text, CultureInfo.InvariantCulture), 6)).ToString("0.000000", CultureInfo.InvariantCulture);

                    }
                    catch
                    {
                        this.latitude.TextColor = Color.Red;
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[21], "OK");
                    }
                });

                this.longitude.Unfocused += new EventHandler<FocusEventArgs>((s, e) =>
                {
                    try
                    {
                        this.longitude.Text = (System.Math.Round(Convert.ToDouble(this.longitude.Text, CultureInfo.InvariantCulture), 6)).ToString("0.000000", CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        this.longitude.TextColor = Color.Red;
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[21], "OK");
                    }
                });
        
                // Focusing an extra mail entry ticks its checkbox, so an address typed there is
                // marked as used.
                this.Mail2.Focused += new EventHandler<FocusEventArgs>((s, e) =>
                {
                    this.MailCheckBox2.IsChecked = true;
                });

                this.Mail3.Focused += new EventHandler<FocusEventArgs>((s, e) =>
                {
                    this.MailCheckBox3.IsChecked = true;
                });

                try
                {
                    this.connect.RecieveAndCheck(1, 6, 60416, 0x200);
                    this.connect.RecieveAndCheck(1, 6, 60416, 0x800);
                }
                catch (Exception e)
                {
                    // These compare references to the ex to ex4 instances, so only those exact
                    // exception objects pick their messages. Any other exception falls to the last
                    // branch.
                    if (e == ex)
                    {
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[1], "OK");
                    }
                    else if (e == ex2)
                    {
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[2], "OK");

                    }
                    else if (e == ex3)
                    {
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[3], "OK");
                    }
                    else if (e == ex4)
                    {
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[4], "OK");
                    }
                    else
                    {
                        // The firstopen flag limits this alert to the first failure; later
                        // failures only set the refresh text to OFFLINE.
                        if (Global.firstopen)
                        {
                            Global.firstopen = false;
                            DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                        }
                        Global.Refresh.Text = "OFFLINE";
                    }
                }
            }
            catch
            {

            }
            
        }
    }
}
