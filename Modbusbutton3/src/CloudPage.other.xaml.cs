// Kept out of the build: members of CloudPage from an older framework that is not in this
// project (ScanSSID, Send_Msg, tMode/tMode_tcp, Final_Transform, Restart_Check, header_adjust, the
// direct register map 60433-60593, Global.Geolocator, lang.Lang_Display2), and the second constructor.
// The built pieces read and write the same form through the selector window 60566/60567.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Net.Http;
using Plugin.Connectivity;
using XLabs.Forms.Controls;
using OxyPlot;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class CloudPage
    {
        // ---- moved from CloudPage.cs, lines 201-201 ----
        ScanSSID SSIDInfo = new ScanSSID();
        // ---- moved from CloudPage.cs, lines 359-493 ----
        /// <summary>
        /// Sends a test request and polls Test_inv for the value 2 up to five times, 200 ms apart,
        /// so it gives up after about one second. Settings.Settings_Finish serves as the success
        /// flag and is reset to 0 before returning true.
        /// </summary>
        public async Task<bool> test_inverter()
        {
            // The request only starts the test; its outcome is read back from
            // Global.tMode_tcp.Test_inv, which the loop below polls, rather than from anything
            // Send_Msg returns.
            connect.Send_Msg("Test_Inverter");
            for (int i = 0; i < 5; i++)
            {
                // The first match breaks out at once, so a ready inverter costs no delay; each
                // miss waits 200 ms before the next check.
                if (Global.tMode_tcp.Test_inv == 2) { Settings.Settings_Finish = 1; break; }
                else { await Task.Delay(200); continue; }
            }
            // Success is decided by the shared flag rather than the loop index, so the result is
            // the same whichever of the five checks matched.
            if (Settings.Settings_Finish == 1)
            {
                // Clearing the flag here means the next call starts from 0, so one success does
                // not carry over into a later test.
                Settings.Settings_Finish = 0;
                return true;
            }
            else
            {
                // The failure is shown to the user here, so callers such as the connect sequence
                // only need the boolean.
                DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[7], "OK");
                return false;
            }
        }
        /// <summary>
        /// Runs the connect-and-sync sequence only while Global.firstopen is true and clears that
        /// flag at the end, so later appearances of the page skip the whole body.
        /// </summary>
        protected async override void OnAppearing()
        {
            if (Global.firstopen == true)
            {
                // Global.waiting and Global.scanning are shared busy flags: each one is waited out
                // in 100 ms steps after the alert is dismissed, then claimed by this sequence.
                if (Global.waiting == true)
                {
                    await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                    while (Global.waiting == true) { await Task.Delay(100); }
                }
                Global.waiting = true;
                if (Global.scanning == true)
                {
                    await DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                    while (Global.scanning == true) { await Task.Delay(100); }
                }
                Global.scanning = true;
                // LAN_Mode 5 skips the Wi-Fi name scan; every other mode scans before connecting.
                if (Global.LAN_Mode != 5)
                    await SSIDInfo.ScanWiFiName();
                // Connect_Inverter runs if either link is down, even when the other one is already
                // open.
                if (!Global.mDevice_openPort || !Global.tcp_open)
                {
                    connect.Connect_Inverter();
                }
                // Work modes 1 to 4 are always requested; mode 5 is appended only when Meter_Mode
                // is 1, giving {1,2,3,4,5}.
                List<int> TMode = new List<int> { 1, 2, 3, 4 };
                Global.First = true;
                // Only LAN modes 1, 2 and 3 can start work; any other mode, including 5, marks the
                // refresh item OFFLINE and shows message 11.
                if (Global.LAN_Mode == 1 || Global.LAN_Mode == 2 || Global.LAN_Mode == 3)
                {
                    // The && chain short-circuits, so test_inverter, with its polling of up to one
                    // second and its own alert, only runs when both the port and the TCP link
                    // report open.
                    if (Global.mDevice_openPort == true && Global.tcp_open == true && await test_inverter() == true)
                    {
                        if (Global.Meter_Mode == 1)
                            TMode.Add(5);
                        Global.tMode.StartWork(TMode);
                    }
                    else
                    {
                        ((MenuItem)Global.Refresh).Text = "OFFLINE";
                        await DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[17], lang.Lang_Display[2]);
                    }
                   
                }
                else
                {
                    ((MenuItem)Global.Refresh).Text = "OFFLINE";
                    await DisplayAlert(lang.Lang_Display[9], lang.Lang_Display[11], lang.Lang_Display[2]);
                }
                // n_connect values 0 and 5 count as still in progress; the loop waits in 100 ms
                // steps, with no time limit, until any other value appears.
                while (Global.n_connect == 0 || Global.n_connect == 5)
                {
                    await Task.Delay(100);
                }
                // Only n_connect 6 leads to the server request; every other final value ends with
                // message 12.
                if (Global.n_connect == 6)
                {
                    // Without network access, message 18 is shown and no HTTP request is made.
                    bool access = CrossConnectivity.Current.IsConnected;
                    if (access)
                    {
                        Uri url = new Uri("http://" + Settings.Inverter2 + "." + Settings.Inverter3 + "." + Settings.Inverter4 + "." + Settings.server_IP);
                        header_adjust Time_out_adjust = new header_adjust();
                        header_adjust Time_out_adjust1 = new header_adjust();
                        header_adjust Time_out_adjust2 = new header_adjust();
                        ModernHttpClient.NativeMessageHandler handler = new ModernHttpClient.NativeMessageHandler();
                        // With redirects off, the headers read below come from the server's own
                        // first response rather than from a redirect target.
                        handler.AllowAutoRedirect = false;
                        HttpClient hc = new HttpClient(handler);

                        // Two requests go to the same URL; only the second response is parsed,
                        // through its header collection rendered as one string.
                        String s = await hc.GetStringAsync(url);
                        HttpResponseMessage msg = await hc.GetAsync(url);
                        String b = msg.Headers.ToString();
                        // Three header_adjust instances share the work: one locates where the
                        // wanted field starts, one its end, and one cuts the substring.
                        int startIndex = Time_out_adjust.FindStartIndex(b);
                        // Trace: a start index of 10 in a 100-character header string becomes 32,
                        // passes 32 <= 75, and is accepted only if the end index comes back as 57,
                        // a length of exactly 25.
                        if (startIndex + 22 <= b.Length)
                        {
                            startIndex += 22;
                            // This bound keeps at least 25 characters after the offset, so the
                            // substring below cannot run past the end of b.
                            if (startIndex <= b.Length - 25)
                            {
                                int endIndex = Time_out_adjust1.FindEndIndex(b, startIndex);
                                int length = endIndex - startIndex;
                                // Any length other than 25 shows message 19 and leaves
                                // Global.Server_Time as it was.
                                if (length == 25)
                                {
                                    Global.Server_Time = Time_out_adjust2.Substring(b, startIndex, length);
                                }
                                else
                                    await DisplayAlert(lang.Lang_Display[17], lang.Lang_Display[19], lang.Lang_Display[2]);
                            }
                            else
                                await DisplayAlert(lang.Lang_Display[17], lang.Lang_Display[19], lang.Lang_Display[2]);
                        }
                        else
                            await DisplayAlert(lang.Lang_Display[17], lang.Lang_Display[19], lang.Lang_Display[2]);
                    }
                    else
                        await DisplayAlert(lang.Lang_Display[17], lang.Lang_Display[18], lang.Lang_Display[2]);
                }
                else
                {
                    await DisplayAlert(lang.Lang_Display[17], lang.Lang_Display[12], lang.Lang_Display[2]);
                }
                // The busy flags are released and firstopen cleared only when the sequence reaches
                // this point.
                Global.waiting = false;
                Global.scanning = false;
                Global.firstopen = false;
            }
        }
        // ---- moved from CloudPage.cs, lines 497-592 ----
        /// <summary>
        /// Same sequence as the page's first appearance, but it runs on every press and leaves
        /// firstopen unchanged.
        /// </summary>
        private async void TapReadInv(object sender, EventArgs args)
        {
            // Uses the same busy-flag handshake as OnAppearing, so a press during a running scan
            // or write waits for it instead of overlapping it.
            if (Global.waiting == true)
            {
                await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                while (Global.waiting == true) { await Task.Delay(100); }
            }
            Global.waiting = true;
            if (Global.scanning == true)
            {
                await DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                while (Global.scanning == true) { await Task.Delay(100); }
            }
            Global.scanning = true;
            // As on first appearance, LAN_Mode 5 skips the Wi-Fi scan.
            if (Global.LAN_Mode != 5)
                await SSIDInfo.ScanWiFiName();
            if (!Global.mDevice_openPort || !Global.tcp_open)
            {
                connect.Connect_Inverter();
            }
            // Mode 5 joins the list only for Meter_Mode 1, and StartWork is reached only in LAN
            // modes 1 to 3 with both links open and a passing test.
            List<int> TMode = new List<int> { 1, 2, 3, 4 };
            Global.First = true;
            if (Global.LAN_Mode == 1 || Global.LAN_Mode == 2 || Global.LAN_Mode == 3)
            {
                if (Global.mDevice_openPort == true && Global.tcp_open == true && await test_inverter() == true)
                {
                    if (Global.Meter_Mode == 1)
                        TMode.Add(5);
                    Global.tMode.StartWork(TMode);
                }
                else
                {
                    ((MenuItem)Global.Refresh).Text = "OFFLINE";
                    await DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[17], lang.Lang_Display[2]);
                }
            }
            else
            {
                ((MenuItem)Global.Refresh).Text = "OFFLINE";
                await DisplayAlert(lang.Lang_Display[9], lang.Lang_Display[11], lang.Lang_Display[2]);
            }
            // Waits without a time limit while n_connect is 0 or 5; only 6 continues to the server
            // request.
            while (Global.n_connect == 0 || Global.n_connect == 5)
            {
                await Task.Delay(100);
            }
            if (Global.n_connect == 6)
            {
                bool access = CrossConnectivity.Current.IsConnected;
                if (access)
                {
                    Uri url = new Uri("http://" + Settings.Inverter2 + "." + Settings.Inverter3 + "." + Settings.Inverter4 + "." + Settings.server_IP);
                    header_adjust Time_out_adjust = new header_adjust();
                    header_adjust Time_out_adjust1 = new header_adjust();
                    header_adjust Time_out_adjust2 = new header_adjust();
                    ModernHttpClient.NativeMessageHandler handler = new ModernHttpClient.NativeMessageHandler();
                    handler.AllowAutoRedirect = false;
                    // Redirects are disabled so the parsed headers belong to the first response
                    // from the host.
                    HttpClient hc = new HttpClient(handler);

                    String s = await hc.GetStringAsync(url);
                    HttpResponseMessage msg = await hc.GetAsync(url);
                    String b = msg.Headers.ToString();
                    int startIndex = Time_out_adjust.FindStartIndex(b);
                    // The same offset 22 and required length 25 apply as in OnAppearing; any
                    // mismatch shows message 19 and keeps the old Server_Time.
                    if (startIndex + 22 <= b.Length)
                    {
                        startIndex += 22;
                        if (startIndex <= b.Length - 25)
                        {
                            int endIndex = Time_out_adjust1.FindEndIndex(b, startIndex);
                            int length = endIndex - startIndex;
                            if (length == 25)
                            {
                                Global.Server_Time = Time_out_adjust2.Substring(b, startIndex, length);
                            }
                            else
                                await DisplayAlert(lang.Lang_Display[17], lang.Lang_Display[19], lang.Lang_Display[2]);
                        }
                        else
                            await DisplayAlert(lang.Lang_Display[17], lang.Lang_Display[19], lang.Lang_Display[2]);
                    }
                    else
                        await DisplayAlert(lang.Lang_Display[17], lang.Lang_Display[19], lang.Lang_Display[2]);
                }
                else
                    await DisplayAlert(lang.Lang_Display[17], lang.Lang_Display[18], lang.Lang_Display[2]);
            }
            else
            {
                await DisplayAlert(lang.Lang_Display[17], lang.Lang_Display[12], lang.Lang_Display[2]);
            }
            Global.waiting = false;
            Global.scanning = false;
        }
        // ---- moved from CloudPage.cs, lines 605-1030 ----
        private async void TapRegSet(object sender, EventArgs args)
        {
            // An update in progress or a running scan cancels the press at once, whereas a held
            // waiting flag is waited out.
            if (Global.updating == true)
            {
                await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                return;
            }
            if (Global.scanning == true)
            {
                await DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                return;
            }
            if (Global.waiting == true)
            {
                await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                while (Global.waiting == true) { await Task.Delay(100); }
            }
            Global.waiting = true;
            // For inverters other than "STP", Server_Time is set from the device clock in Unix
            // seconds; a negative value such as -2 becomes (-2 + 4294967296) >> 1 = 2147483647.
            if (Settings.Inverter1 != "STP") { Global.Server_Time = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();if (Int64.Parse(Global.Server_Time) < 0) Global.Server_Time = ((new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds() + 4294967296) >> 1).ToString(); }
            try
            {
                    // Each text field is written the same way: its length goes to a base register
                    // and each character code to base+1+i, so "abc" at 60480 writes 3 to 60480 and
                    // the three codes to 60481-60483.
                    string temp_str = username.Text;
                    if (username.Text != null)
                    {
                        // Any asterisk in the field makes the stored Settings.Cloud_Email be sent
                        // instead of the text shown.
                        if (temp_str.IndexOf("*") >= 0)
                        {
                            temp_str = Settings.Cloud_Email;
                        }
                        // Every character must pass ASCII.IsValidPw before any register is
                        // written, so one bad character throws the shared ex with nothing of this
                        // field sent.
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            if (!ASCII.IsValidPw(Convert.ToInt32(temp_str[i])))
                            {
                                throw ex;
                            }
                        }
                        // The same email is written to two blocks, 60480 and 60433, each with its
                        // own length word.
                        connect.RecieveAndCheck(1, 6, 60480, (ushort)temp_str.Length);
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            connect.RecieveAndCheck(1, 6, (ushort)(60480 + 1 + i), (ushort)ASCII.ASC(temp_str[i])[0]);
                        }
                        connect.RecieveAndCheck(1, 6, 60433, (ushort)temp_str.Length);
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            connect.RecieveAndCheck(1, 6, (ushort)(60433 + 1 + i), (ushort)ASCII.ASC(temp_str[i])[0]);
                        }
                    }
                    else
                        throw ex3;
                    temp_str = password.Text;
                    if (temp_str != null)
                    {
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            if (!ASCII.IsValidPw(Convert.ToInt32(temp_str[i])))
                            {
                                throw ex;
                            }
                        }
                        // An empty password passes and is written with length 0; lengths 1 to 7
                        // turn the text red and throw ex3.
                        if (temp_str.Length < 8 && temp_str.Length > 0)
                        {
                            password.TextColor = Color.Red;
                            throw ex3;
                        }
                        // Like the email, the password goes to two blocks, 60496 and 60528.
                        connect.RecieveAndCheck(1, 6, 60496, (ushort)temp_str.Length);
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            connect.RecieveAndCheck(1, 6, (ushort)(60496 + 1 + i), (ushort)ASCII.ASC(temp_str[i])[0]);
                        }
                        connect.RecieveAndCheck(1, 6, 60528, (ushort)temp_str.Length);
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            connect.RecieveAndCheck(1, 6, (ushort)(60528 + 1 + i), (ushort)ASCII.ASC(temp_str[i])[0]);
                        }
                    }
                    else
                        throw ex2;
                    temp_str = plantname.Text;
                    // An asterisk substitutes Settings.Cloud_Plant; the null test comes first so
                    // IndexOf is never called on null.
                    if (temp_str != null && temp_str.IndexOf("*") >= 0)
                    {
                        temp_str = Settings.Cloud_Plant;
                    }
                    if (temp_str != null)
                    {
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            if (!ASCII.IsValidPw(Convert.ToInt32(temp_str[i])))
                            {
                                throw ex;
                            }
                        }
                        // The plant name is written to two blocks, 60592 and 60545.
                        connect.RecieveAndCheck(1, 6, 60592, (ushort)temp_str.Length);
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            connect.RecieveAndCheck(1, 6, (ushort)(60592 + 1 + i), (ushort)ASCII.ASC(temp_str[i])[0]);
                        }
                        connect.RecieveAndCheck(1, 6, 60545, (ushort)temp_str.Length);
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            connect.RecieveAndCheck(1, 6, (ushort)(60545 + 1 + i), (ushort)ASCII.ASC(temp_str[i])[0]);
                        }
                    }
                    else
                        throw ex4;
                    // Picker indexes start at 0, so the value sent is SelectedIndex + 1: the first
                    // entry writes 1, and no selection (-1) throws ex4.
                    if (planttype.SelectedIndex != -1)
                    {
                        connect.RecieveAndCheck(1, 6, 60561, (ushort)(planttype.SelectedIndex + 1));
                    }
                    else
                        throw ex4;
                    if (scheme_type.SelectedIndex != -1)
                    {
                        connect.RecieveAndCheck(1, 6, 60593, (ushort)(scheme_type.SelectedIndex + 1));
                    }
                    else
                        throw ex4;
                    temp_str = InvNum.Text;
                    if (temp_str != null)
                    {
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            if (!ASCII.IsValidPw(Convert.ToInt32(temp_str[i])))
                            {
                                throw ex;
                            }
                        }
                        // The count must be a whole number from 1 to 12; "0" or "13" throw ex6,
                        // and text that is not a number raises a FormatException that the catch
                        // treats like any other unexpected error.
                        int num = Convert.ToInt32(temp_str);
                        if (num < 1 || num > 12)
                            throw ex6;
                        connect.RecieveAndCheck(1, 6, 60563, (ushort)num);
                    }
                    else
                        throw ex2;
                    temp_str = tariff.Text;
                    if (temp_str != null)
                    {
                        for (int i = 0; i < temp_str.Length; i++)
                        {
                            if (!ASCII.IsValidPw(Convert.ToInt32(temp_str[i])))
                            {
                                throw ex;
                            }
                        }
                        // The tariff is checked to lie from 0 to 9, then parsed again from
                        // tariff.Text for the write to 60581 below.
                        double num = Convert.ToDouble(temp_str);
                        if (num < 0 || num > 9)
                            throw ex6;
                    }
                    else
                        throw ex2;
                    connect.RecieveAndCheck(1, 6, 60581, DoubleToUshortDiv100(Double.Parse(tariff.Text)));
                    temp_str = latitude.Text;
                    if (temp_str != null)
                    {
                        // Latitude and longitude go to 60579 and 60580 with no range check here;
                        // TapGetLocation applies its own bounds before writing the same registers.
                        connect.RecieveAndCheck(1, 6, 60579, DoubleToUshortDiv10000(Double.Parse(temp_str)));
                    }
                    else
                        throw ex2;
                    temp_str = longitude.Text;
                    if (temp_str != null)
                    {
                        connect.RecieveAndCheck(1, 6, 60580, DoubleToUshortDiv10000(Double.Parse(temp_str)));
                    }
                    else
                        throw ex2;
                    // Mail settings are sent only when Global.Mail_checked is 1, and the flag is
                    // cleared afterwards in every case.
                    if (Global.Mail_checked == 1)
                    {
                        // Box 1 together with box 2 or 3 shows message 29, and boxes 2 and 3
                        // together show message 30; in both cases no mail register is written.
                        if (MailCheckBox1.IsChecked == true && (MailCheckBox2.IsChecked == true || MailCheckBox3.IsChecked == true))
                        {
                            Global.Mail_checked = 0;
                            await DisplayAlert(lang.Lang_Display[6], lang.Lang_Display[29], lang.Lang_Display[2]);
                        }
                        else if (MailCheckBox2.IsChecked == true && MailCheckBox3.IsChecked == true)
                        {
                            Global.Mail_checked = 0;
                            await DisplayAlert(lang.Lang_Display[6], lang.Lang_Display[30], lang.Lang_Display[2]);
                        }
                        else
                        {
                            // Each box has its own on/off register: box 1 uses 60570, box 2 uses
                            // 60573, box 3 uses 60571.
                            if (MailCheckBox1.IsChecked == true)
                                connect.RecieveAndCheck(1, 6, 60570, 1);
                            else
                                connect.RecieveAndCheck(1, 6, 60570, 0);
                            if (MailCheckBox2.IsChecked == true)
                            {
                                connect.RecieveAndCheck(1, 6, 60573, 1);
                                temp_str = Mail2.Text;
                                // An address containing an asterisk is not resent; only its enable
                                // flag is written.
                                if (temp_str.IndexOf("*") < 0)
                                {
                                    for (int i = 0; i < temp_str.Length; i++)
                                    {
                                        if (!ASCII.IsValidPw(Convert.ToInt32(temp_str[i])))
                                        {
                                            throw ex;
                                        }
                                    }
                                    connect.RecieveAndCheck(1, 6, 60531, (ushort)temp_str.Length);
                                    for (int i = 0; i < temp_str.Length; i++)
                                    {
                                        connect.RecieveAndCheck(1, 6, (ushort)(60531 + 1 + i), (ushort)ASCII.ASC(temp_str[i])[0]);
                                    }
                                }
                            }
                            else
                                connect.RecieveAndCheck(1, 6, 60573, 0);
                            if (MailCheckBox3.IsChecked == true)
                            {
                                connect.RecieveAndCheck(1, 6, 60571, 1);
                                temp_str = Mail3.Text;
                                if (temp_str.IndexOf("*") < 0)
                                {
                                    for (int i = 0; i < temp_str.Length; i++)
                                    {
                                        if (!ASCII.IsValidPw(Convert.ToInt32(temp_str[i])))
                                        {
                                            throw ex;
                                        }
                                    }
                                    connect.RecieveAndCheck(1, 6, 60547, (ushort)temp_str.Length);
                                    for (int i = 0; i < temp_str.Length; i++)
                                    {
                                        connect.RecieveAndCheck(1, 6, (ushort)(60547 + 1 + i), (ushort)ASCII.ASC(temp_str[i])[0]);
                                    }
                                }
                            }
                            else
                                connect.RecieveAndCheck(1, 6, 60571, 0);
                        }
                    }
                    Global.Mail_checked = 0;
                // updating is checked again after all the writes; if it was set in the meantime,
                // the press ends here with message 1 and only waiting is released.
                if (Global.updating == true)
                {
                    await DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    Global.waiting = false;
                    return;
                }
                Global.updating = true;
                Global.count_readerror = 0;
                Global.check_status = true;
                // A result of 1 from Final_Transform ends the press with message 20 and releases
                // both flags.
                if (connect.Final_Transform() == 1)
                {
                    await DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[20], lang.Lang_Display[2]);
                    Global.updating = false;
                    Global.waiting = false;
                    return;
                }
                // The global mode switch sets the polling step: toggled gives 2500 ms, otherwise
                // 1000 ms.
                int mode = ((Xamarin.Forms.Switch)Global.global_mode).IsToggled == true ? 1 : 0;
                // The wait allows set_count + 4 checks; with set_count 2 that is 6 checks, up to
                // 15 s when toggled or 6 s otherwise.
                for (int i = 0; i < Global.tMode_tcp.set_count + 4; i++)
                {
                    if (Global.tMode_tcp.Setting_value == 1)
                        break;
                    else
                        await Task.Delay(mode * 2500 + (1 - mode) * 1000);
                }
                // When Setting_value reaches 1 it is reset to 0, message 21 is shown and both
                // restart checks are skipped.
                if (Global.tMode_tcp.Setting_value == 1)
                {
                    Global.tMode_tcp.Setting_value = 0;
                    await DisplayAlert(lang.Lang_Display[6], lang.Lang_Display[21], lang.Lang_Display[2]);
                    Global.updating = false;
                    Global.waiting = false;
                    return;
                }
                // Both lists are cleared before filling, so registers from an earlier press do not
                // remain.
                connect.WiFi_Restart_Value.Clear(); connect.WiFi_RegRestart_Value.Clear();
                connect.WiFi_Restart_Value.Add(60480); connect.WiFi_Restart_Value.Add(60433); connect.WiFi_Restart_Value.Add(60496); connect.WiFi_Restart_Value.Add(60528);
                connect.WiFi_Restart_Value.Add(60568); connect.WiFi_Restart_Value.Add(60570); connect.WiFi_Restart_Value.Add(60571); connect.WiFi_Restart_Value.Add(60561);
                connect.WiFi_Restart_Value.Add(58949);
                // Restart_Check gets register 58995, code 3 and the first list; a true result
                // calls reset with kind 1 and shows message 26.
                if (connect.Restart_Check(58995, 3, connect.WiFi_Restart_Value))
                {
                    reset(mode, 1);
                    await DisplayAlert(lang.Lang_Display[6], lang.Lang_Display[26], lang.Lang_Display[2]);
                }
                // The second check uses code 4 and its own list and can fire in the same press as
                // the first, calling reset with kind 2 and showing message 27.
                connect.WiFi_RegRestart_Value.Add(60531); connect.WiFi_RegRestart_Value.Add(60532); connect.WiFi_RegRestart_Value.Add(60547); connect.WiFi_RegRestart_Value.Add(60548);
                connect.WiFi_RegRestart_Value.Add(28692);
                if (connect.Restart_Check(58995, 4, connect.WiFi_RegRestart_Value))
                {
                    reset(mode, 2);
                    await DisplayAlert(lang.Lang_Display[6], lang.Lang_Display[27], lang.Lang_Display[2]);
                }
                Global.updating = false;
                Global.waiting = false;
            }
            catch (Exception ex)
            {
                // Both busy flags are released before any alert, so handlers polling them can
                // continue while the message is open.
                if (Global.updating) Global.updating = false;
                if (Global.waiting) Global.waiting = false;
                // Validation errors are matched by reference against this page's exception fields
                // ex, ex2, ex3, ex4 and ex6, each of which selects its own message.
                if (ex == this.ex)
                {
                    // For ex and ex2 the password field is also emptied.
                    password.Text = "";
                    await DisplayAlert(lang.Lang_Display[6], lang.Lang_Display[28], "OK");
                }
                else if (ex == this.ex2)
                {
                    password.Text = "";
                    await DisplayAlert(lang.Lang_Display[6], lang.Lang_Display[29], "OK");
                }
                else if (ex == this.ex3)
                {
                    await DisplayAlert(lang.Lang_Display[6], lang.Lang_Display[30], "OK");
                }
                else if (ex == this.ex4)
                {
                    await DisplayAlert(lang.Lang_Display[6], lang.Lang_Display[31], "OK");
                }
                else if (ex == this.ex6)
                {
                    await DisplayAlert(lang.Lang_Display[10], Lang_Display[12], "OK");
                }
                else
                {
                    // Any exception that is not one of those fields closes the port and marks the
                    // refresh item OFFLINE; during the first open it also clears firstopen and
                    // shows an extra alert.
                    connect.Colse_Port();
                    if (Global.firstopen == true)
                    {
                        Global.firstopen = false;
                        await DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[2], lang.Lang_Display[3]);
                    }
                    ((MenuItem)Global.Refresh).Text = "OFFLINE";
                    await DisplayAlert(lang.Lang_Display[6], "OFFLINE", "OK");
                }
            }
        }

        /// <summary>
        /// Does nothing when geolocation is unavailable; every other failure below ends in one
        /// shared alert.
        /// </summary>
        private async void TapGetLocation(object sender, EventArgs args)
        {
            if (Global.Geolocator.IsGeolocationAvailable)
            {
                // position starts as Global.Position, so if the timed fix fails, this stored value
                // is what gets shown and checked.
                Plugin.Geolocator.Abstractions.Position position = Global.Position;
                Global.Geolocator.DesiredAccuracy = 50;
                bool error_flag = false;
                var errorlist = new List<Exception>();
                try
                {
                    if (Global.Geolocator.IsGeolocationEnabled)
                    {
                        try
                        {
                            // A fix is awaited for at most 20 seconds; a failure is recorded in
                            // errorlist and error_flag instead of aborting, so listening still
                            // starts.
                            position = await Global.Geolocator.GetPositionAsync(timeout: TimeSpan.FromSeconds(20), includeHeading: true);
                        }
                        catch (Exception exception)
                        {
                            errorlist.Add(exception);
                            error_flag = true;
                        }
                            // The handler updates the local position on later changes, but the
                            // fields below are filled once, right after listening starts.
                            Global.Geolocator.PositionChanged += (sender1, e) =>
                            {
                                position = e.Position;
                            };
                            await Global.Geolocator.StartListeningAsync(minTime: 250, minDistance: 5, includeHeading: false);
                        // The fields are filled with six decimals before validation, so rejected
                        // coordinates still show in them.
                        this.latitude.Text = position.Latitude.ToString("N6");
                        this.longitude.Text = position.Longitude.ToString("N6");
                        // A latitude outside -90..90, a longitude outside -180..180, or either
                        // value exactly 0 is rejected.
                        if (position.Latitude > 90 || position.Latitude < -90 || position.Longitude > 180 || position.Longitude < -180 || position.Longitude == 0 || position.Latitude == 0)
                        {
                            throw new Exception("error");
                        }
                        // Registers 60579 and 60580 are written only when the timed fix succeeded;
                        // a fallback position is shown but never sent.
                        if (error_flag == false)
                        {
                            connect.RecieveAndCheck(1, 6, 60579, DoubleToUshortDiv10000(position.Latitude));
                            connect.RecieveAndCheck(1, 6, 60580, DoubleToUshortDiv10000(position.Longitude));
                            await DisplayAlert(lang.Lang_Display[9], lang.Lang_Display[10], lang.Lang_Display[2]);
                        }
                        else
                        {
                            throw new Exception("error");
                        }
                    }
                    else
                        throw new Exception("error");
                }
                catch { await DisplayAlert(lang.Lang_Display2[0], lang.Lang_Display[11], lang.Lang_Display[2]); }
            }
        }
        // ---- moved from CloudPage.xaml.cs, lines 143-146 ----
        public CloudPage()
        {
            // InitializeComponent loads the page's XAML and creates the named controls, such as
            // username, password and latitude, that the handlers read.
            InitializeComponent();
        }
    }
}
