/*
 * Code-behind for a settings page that reads and edits cloud settings held by a device over
 * Modbus. When the page appears it probes the device on a background task and, if the probe fails,
 * opens the Wi-Fi device picker popup. It then sets up pickers and input validation and sends a
 * connection test. get_info selects each setting by writing its index to register 0xEC96, then
 * reads the value back from 0xEC97 into the form. The static flag
 * WiFi_Control_Center.Is_Selecting_Device is shared between the probe, the Appearing handler and
 * the popup, and stops the page from re-running its setup while a device is being chosen.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;
using OxyPlot;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3

{
    public partial class CloudPage : ContentPage
    { 



        /// <summary>
        /// Probes the device by reading one register at 0xC000 with a fresh Modbus instance; the
        /// probe runs inside Task.Run so it stays off the UI thread.
        /// </summary>
        async void test_inverter()

        {

       
            {
               await  Task.Run(async() =>
                {
                    try
                    {
                        Modbus sends = new Modbus();
                        sends.RecieveAndCheck(1, 4, 0xC000, 1);
                        sends.bytetovalue(sends.recievedata, 1);
                    }
                    catch
                    {
                        // The flag is raised before the popup opens, so ContentPage_ApearingAsync
                        // returns early if the page appears again while a device is being chosen.
                        WiFi_Control_Center.Is_Selecting_Device = true;
                        // Alerts and navigation must run on the UI thread, but this catch block
                        // runs on a worker thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert("", Lang_Display[13], "ok");
                            WiFi_Control_Center.Scan_Target = 2;
                            await Navigation.PushPopupAsync(new WiFi_Control_Center());
                        });
                        // Polls once a second until the flag is cleared elsewhere; if it is never
                        // cleared, the worker task never finishes.
                        while (WiFi_Control_Center.Is_Selecting_Device)

                        {
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                        return;

                    }
                });
            }
          

        }





        /// <summary>
        /// Runs setup each time the page appears. The probe is started without being awaited, so
        /// the setup below runs alongside it.
        /// </summary>
        private async void ContentPage_ApearingAsync(object sender, EventArgs e)
        {
            if (WiFi_Control_Center.Is_Selecting_Device) return;

            test_inverter();

                scheme_type.SelectedIndex = 0;
            try
            {

            cloudPicker.IsVisible = false;
            cloudurl.IsVisible = false;
            // The picker's first entry is the URL value and its second is "VPN". get_info later
            // selects between these by index.
            cloudPicker.ItemsSource = new string[] { URL, "VPN" };
            cloudPicker.SelectedIndex = -1;
            // Setting the index to -1 and then to 0 makes the index actually change, even when the
            // picker was already at 0.
            cloudPicker.SelectedIndex = 0;

            tariff.Unfocused += (s, ev) =>
            {
                try
                {
                    // Parses the tariff with the current culture, then reformats it with two
                    // decimals. For example, "3.456" becomes "3.46". Text that cannot be parsed
                    // turns red and shows an alert.
                    tariff.Text = Math.Round(Convert.ToDouble(tariff.Text), 2).ToString("0.00");
                }
                catch
                {
                    tariff.TextColor = Color.Red;
                    DisplayAlert(lang.Lang_Display[10], Lang_Display[0], "OK");
                }
            };

            latitude.Unfocused += (s, ev) =>
            {
                try
                {
                    // Latitude and longitude use the invariant culture, so "." is always the
                    // decimal separator. They keep six decimals, so "35.1234567" becomes
                    // "35.123457".
                    latitude.Text = Math.Round(Convert.ToDouble(latitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
                }
                catch
                {
                    latitude.TextColor = Color.Red;
                    DisplayAlert(lang.Lang_Display[10], Lang_Display[0], "OK");
                }
            };

            longitude.Unfocused += (s, ev) =>
            {
                try
                {
                    longitude.Text = Math.Round(Convert.ToDouble(longitude.Text, CultureInfo.InvariantCulture), 6).ToString("0.000000", CultureInfo.InvariantCulture);
                }
                catch
                {
                    longitude.TextColor = Color.Red;
                    DisplayAlert(lang.Lang_Display[10], Lang_Display[0], "OK");
                }
            };

            // Putting focus on an optional mail field ticks its checkbox, so a user who starts
            // typing an address enables it.
            Mail2.Focused += (s, ev) =>
            {
                MailCheckBox2.IsChecked = true;
            };
            Mail3.Focused += (s, ev) =>
            {
                MailCheckBox3.IsChecked = true;
            };



           
                // Any exception thrown by the setup above is swallowed by the empty catch below.
                Connection_Test();
           

            }
            catch { }

        }

        /// <summary>
        /// Writes 0x200 and then 0x8800 to register 0xEC00. If either write throws, the exception
        /// picks the alert that is shown.
        /// </summary>
        async public void Connection_Test()
            
        {
            try
            {
                connect.RecieveAndCheck(1, 6, 0xEC00, 0x200);
                connect.RecieveAndCheck(1, 6, 0xEC00, 0x8800);
            }
            catch (Exception ex)  
            {
                // These are reference comparisons, so only the exact exception instances held in
                // the fields ex to ex4 get their own messages.
                if (ex == this.ex)
                {
                    await DisplayAlert(lang.Lang_Display[10], Lang_Display[1], "OK");
                }
                else
                if (ex == this.ex2)
                {
                    await DisplayAlert(lang.Lang_Display[10], Lang_Display[2], "OK");
                }
                else
                if (ex == this.ex3)
                {
                    await DisplayAlert(lang.Lang_Display[10], Lang_Display[3], "OK");
                }
                else
                if (ex == this.ex4)
                {
                    await DisplayAlert(lang.Lang_Display[10], Lang_Display[4], "OK");
                }
                else
                {
                    // Any other exception shows the first-open alert once per run, then marks the
                    // shared refresh label "OFFLINE".
                    if (Global.firstopen)
                    {
                        Global.firstopen = false;
                        await DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    Global.Refresh.Text = "OFFLINE";
                }
            }
        }

        /// <summary>
        /// Awaitable form of the same probe used in test_inverter. It returns true both when the
        /// probe succeeds and after the user finishes choosing a device, so the result carries no
        /// success information.
        /// </summary>
        public async Task<bool> Wifi_Searching()
        {
            Modbus sends = new Modbus();
            int error = 0;
            try
            {
                sends.RecieveAndCheck(1, 4, 0xC000, 1);
                sends.bytetovalue(sends.recievedata, 1);
            }
            catch
            {
                error = 1;
            }

            // The failure is only recorded inside the catch. The awaits happen after it, once the
            // catch block has finished.
            if (error == 1)
            {
                WiFi_Control_Center.Is_Selecting_Device = true;
                await DisplayAlert("", Lang_Display[13], "ok");
                WiFi_Control_Center.Scan_Target = 2;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)

                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                return true;
            }

            return true; 
        }

        /// <summary>
        /// Loads every cloud setting from the device into the form. It refuses to run while
        /// Global.updating or Global.scanning is set, so it does not compete with those operations
        /// for the connection.
        /// </summary>
        private async void get_info(object sender, EventArgs args)

        {

            if (Global.updating)
            {
                await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                return;
            }
            if (Global.scanning)
            {
                await DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                return;
            }

            await DisplayAlert("Loading...", "Please wait several seconds", "ok");                   // 処理前のメッセージ表示
            
           
             {

                try
                {

                    // Each setting is fetched in two steps: write the setting's index (here 0x2)
                    // to 0xEC96, then read registers starting at 0xEC97. A Modbus read response
                    // holds address, function and byte count in bytes 0 to 2, so the data starts
                    // at byte 3.
                    connect.RecieveAndCheck(1, 6, 0xEC96, 0x2);
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x1);
                    string ascii = "";
                    // Only the first register's two bytes (indices 3 and 4) are checked. Any
                    // non-zero first character selects the URL entry; an empty value selects
                    // "VPN".
                    for (int i = 3; i < 5; i++)
                    {
                        if (connect.recievedata[i] == 0) break;
                        ascii += ASCII.Chr(connect.recievedata[i]).ToString();
                    }
                    if (!String.IsNullOrEmpty(ascii)) cloudPicker.SelectedIndex = 0;
                    else cloudPicker.SelectedIndex = 1;

                    username.Text = "";
                    connect.RecieveAndCheck(1, 6, 0xEC96, 0x6);
                    // Reading 0x20 registers returns 64 bytes, and indices 3 to 66 cover them. A
                    // zero byte ends the string early.
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x20);
                    for (int i = 3; i < 67; i++)
                    {
                        if (connect.recievedata[i] == 0) break;
                        username.Text += ASCII.Chr(connect.recievedata[i]).ToString();
                    }

                    password.Text = "";
                    connect.RecieveAndCheck(1, 6, 0xEC96, 0x7);
                    // Reading 8 registers returns 16 bytes, matching the loop over indices 3 to
                    // 18.
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x8);
                    for (int i = 3; i < 19; i++)
                    {
                        if (connect.recievedata[i] == 0) break;
                        password.Text += ASCII.Chr(connect.recievedata[i]).ToString();
                    }

                    plantname.Text = "";
                    connect.RecieveAndCheck(1, 6, 0xEC96, 0x8);
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x8);
                    for (int i = 3; i < 19; i++)
                    {
                        if (connect.recievedata[i] == 0) break;
                        plantname.Text += ASCII.Chr(connect.recievedata[i]).ToString();
                    }
                    

                    connect.RecieveAndCheck(1, 6, 0xEC96, 0xF);
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x1);

                    // Byte 4 is the low byte of the single register read. A stored value of 1
                    // selects index 0; a value of 0 gives -1, which clears the selection.
                    planttype.SelectedIndex = (int)(connect.recievedata[4]) - 1;

                    connect.RecieveAndCheck(1, 6, 0xEC96, 0x10);

                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x1);
                    // Only the low byte is shown, so values above 255 would be cut off here.
                    InvNum.Text = connect.recievedata[4].ToString();

                    tariff.Text = "";
                    connect.RecieveAndCheck(1, 6, 0xEC96, 0x9);
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x8);
                    for (int i = 3; i < 19; i++)
                    {
                        if (connect.recievedata[i] == 0) break;
                        // The tariff is read as text, exactly as stored, and is not rounded again
                        // until the field loses focus.
                        tariff.Text += ASCII.Chr(connect.recievedata[i]).ToString();
                    }

                    connect.RecieveAndCheck(1, 6, 0xEC96, 0x12);
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x1);
                    Tariff_picker.SelectedIndex = connect.bytetovalue(connect.recievedata, 1);


                    latitude.Text = "";
                    connect.RecieveAndCheck(1, 6, 0xEC96, 0xE);
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x8);
                    for (int i = 3; i < 19; i++)
                    {
                        if (connect.recievedata[i] == 0) break;
                        latitude.Text += ASCII.Chr(connect.recievedata[i]).ToString();
                    }

                    longitude.Text = "";
                    connect.RecieveAndCheck(1, 6, 0xEC96, 0xd);
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x8);
                    for (int i = 3; i < 19; i++)
                    {
                        if (connect.recievedata[i] == 0) break;
                        longitude.Text += ASCII.Chr(connect.recievedata[i]).ToString();
                    }

                    //get mail1, mail2, mail3 
                    connect.RecieveAndCheck(1, 6, 0xEC96, 0xA);
                    // The first mail address only sets its checkbox. As in the URL check, only its
                    // first two bytes are tested, and its text is never shown.
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x20);
                    string ascii2 = "";
                    for (int i = 3; i < 5; i++)
                    {
                        if (connect.recievedata[i] == 0) break;
                        ascii2 += ASCII.Chr(connect.recievedata[i]).ToString();
                    }
                    if (!String.IsNullOrEmpty(ascii2)) MailCheckBox1.IsChecked = true;
                    else MailCheckBox1.IsChecked = false;




                    Mail2.Text = "";
                    connect.RecieveAndCheck(1, 6, 0xEC96, 0xB);
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x20);
                    for (int i = 3; i < 67; i++)
                    {
                        if (connect.recievedata[i] == 0) break;
                        Mail2.Text += ASCII.Chr(connect.recievedata[i]).ToString();
                    }
                    // The second and third mail checkboxes follow whether the address read from
                    // the device is non-empty.
                    if (!String.IsNullOrEmpty(Mail2.Text)) MailCheckBox2.IsChecked = true;
                    else MailCheckBox2.IsChecked = false;

                    Mail3.Text = "";
                    connect.RecieveAndCheck(1, 6, 0xEC96, 0xC);
                    connect.RecieveAndCheck(1, 3, 0xEC97, 0x20);
                    for (int i = 3; i < 67; i++)
                    {
                        if (connect.recievedata[i] == 0) break;
                        Mail3.Text += ASCII.Chr(connect.recievedata[i]).ToString();
                    }
                    if (!String.IsNullOrEmpty(Mail3.Text)) MailCheckBox3.IsChecked = true;
                    else MailCheckBox3.IsChecked = false;


                }
                catch
                {
                    // An error at any step stops the loading. Fields read before the error keep
                    // their new values, and fields after it keep their old ones.
                    await DisplayAlert(lang.Lang_Display[10], Lang_Display[7], "OK");                 // エラーメッセージ表示
                }

                // This closing alert appears after both success and failure, because it sits
                // outside the try block.
                await DisplayAlert(Lang_Display[5], Lang_Display[6], "OK");
            }

        }
    }
}
