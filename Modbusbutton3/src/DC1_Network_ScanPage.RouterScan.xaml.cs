/*
 * Fills the router picker after a tap on the scan button, or after CreateService calls the same
 * handler with EventArgs.Empty. Control passes three guards, then a link test that can loop
 * through the WiFi_Control_Center picker popup, and then one of two scan paths chosen by the first
 * reply from NetWork_Scan_2. The newer path keeps the RSSI values and shows "SSID  RSSIdBm" lines,
 * while the older path calls NetWork_Scan and shows bare names. Both paths retry while the first
 * SSID is empty, leave out empty and repeated names, and set ansPicker.ItemsSource through a
 * switch on list_count, then size the items on iOS. State is shared with the rest of the page
 * through fields such as Is_Tapped_Scan, Ask_Old_Cmd, list_str, list_str_2 and WiFi_Router_List,
 * and with other code through statics on Global, Settings and WiFi_Control_Center.
 */
using System;
using ModernHttpClient;

using XLabs.Forms.Controls;
using Newtonsoft.Json;

using Xamarin.Forms;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;

namespace Modbusbutton3
{
    public partial class DC1_Network_ScanPage : ContentPage
    {
        /// <summary>
        /// Handles the router-scan button. It first makes sure the phone is linked to the device,
        /// then asks the device for nearby routers and fills ansPicker with them. The guards below
        /// run in order, and each one returns without starting a scan. Every step appends a short
        /// marker to Settings.Log_AU. That string grows with every tap and is never trimmed here.
        /// </summary>
        public async void Btn_routerscan(object sender, EventArgs e)
        {
            // Btn_routerscan is async void, so a caller such as CreateService does not wait for
            // it. That caller goes on as soon as this handler reaches its first await, while the
            // scan itself keeps running. This entry marker is also written for taps that a guard
            // below then stops.
            Settings.Log_AU = Settings.Log_AU + "1-";

            // This is a one-shot skip. The flag is cleared as it is consumed, so only the next tap
            // is ignored and the one after it scans normally.
            if (Global.No_Need_To_Scan == true)
            {
                // This exit writes the same "1-" marker as the entry line, so a skipped tap shows
                // as "1-1-" in Log_AU.
                Settings.Log_AU = Settings.Log_AU + "1-";
                Global.No_Need_To_Scan = false;
                return;
            }
            // No scan is started while Is_Running_Register is set. The tap is dropped rather than
            // queued.
            if (Is_Running_Register)
            {
                // This marker is the same "1-" as the skip above, so Log_AU shows "1-1-" for both
                // early exits and cannot tell them apart. Neither exit touches Is_Tapped_Scan or
                // the loading indicator.
                Settings.Log_AU = Settings.Log_AU + "1-";
                return;
            }


            // This is the re-entrancy guard. The handler is async void and awaits several times,
            // so a second tap can arrive while a scan is still running.
            if (Is_Tapped_Scan == true)
            {
                // The "3-" marker records a tap that was refused because an earlier scan had not
                // yet cleared Is_Tapped_Scan.
                Settings.Log_AU = Settings.Log_AU + "3-";
                return;
            }

            // Reaching "4-" means all three guards passed and this tap now owns the scan until
            // Is_Tapped_Scan is cleared again.
            Settings.Log_AU = Settings.Log_AU + "4-";

            // This is set before the first await so that any tap during the awaits below stops at
            // the guard above. Every exit path clears it again: both timeout returns, the normal
            // end and the catch block.
            Is_Tapped_Scan = true;

            // This holds the result of the link test. Only 0 counts as linked, and any other value
            // keeps the loop below running.
            int SU_inverter_Setting_loop = 0;

            // Everything up to the matching catch is inside this try, including the lines further
            // down that are indented at method level. That catch is the only handler for errors
            // from the link test, the scan requests and the list building.
            try
            {
                // A non-zero result from test_inverter means the phone is not linked to the device
                // yet. Only 0 lets the scan go on.
                SU_inverter_Setting_loop = await Check_Modbus_slave_ID_Device_Startup();

                // This loop has no retry limit. The user is asked again and again to pick the
                // device until test_inverter returns 0.
                while (SU_inverter_Setting_loop != 0)
                {
                    // Lang_Display[6] is shown before every reopening of the picker, so the user
                    // sees it once for each failed link test.
                    await DisplayAlert("", Lang_Display[6], "ok");

                    // Scan_Target is a static on WiFi_Control_Center. It is set to 1 before each
                    // popup, which is the same value CreateService sets before it opens the same
                    // picker.
                    WiFi_Control_Center.Scan_Target = 1;

                    // A new WiFi_Control_Center popup is built on each pass, so its instance
                    // fields start fresh on every attempt. Static members such as
                    // Is_Selecting_Device are shared across all of them.
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());


                    // PushPopupAsync returns once the popup is shown, not when it closes. So the
                    // flag is polled once a second until the selection is finished, and only then
                    // is the link tested again.
                    while (WiFi_Control_Center.Is_Selecting_Device == true)
                    {
                        // If Is_Selecting_Device is already false when the popup call returns,
                        // this wait is skipped and the link is tested again at once.
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }

                    // The retest result replaces the loop variable. For example, a first result of
                    // 1 and then 0 after the user picks the device ends the loop after one popup.
                    SU_inverter_Setting_loop = await Check_Modbus_slave_ID_Device_Startup();
                }

            // The "5-" marker is written only after the link test has returned 0.
            Settings.Log_AU = Settings.Log_AU + "5-";
            

            // The loading indicator is shown only after the link is confirmed. The normal end, both
            // timeout returns and the catch block hide it again.
            loading.IsRunning = true; loading.IsVisible = true; loading_text.IsVisible = true;
            // Lang_Output[7] stays under the spinner for the whole scan, including every 3-second
            // retry wait below.
            loading_text.Text = Lang_Output[7];

            // This is reset on every tap so that a fallback chosen on an earlier tap does not
            // carry over.
            Ask_Old_Cmd = false;
            // The newer scan request sends the command "scan" to Global.DC1_IP. If the returned
            // object is null, reading RSSI on the next line throws, and the catch block ends the
            // scan with the Lang_Display[9] alert.
            list_str_2 = await NetWork_Scan_2("scan", Global.DC1_IP);
            // A response without RSSI is taken as a device that does not answer the newer scan
            // request. The older request, which has no signal strength, is then used instead.
            if (list_str_2.RSSI == null) Ask_Old_Cmd = true;


            // Reaching "6-" means the first reply has arrived and Ask_Old_Cmd now fixes which of
            // the two paths runs for the rest of this tap.
            Settings.Log_AU = Settings.Log_AU + "6-";

            // list_count is shared by both paths. Once it is computed, it decides which switch
            // case fills the picker and how many items the iOS loop sizes.
            int list_count = 0;

            // A byte is wide enough here because both retry loops stop once the counter reaches 5.
            byte use_AU_Timeout_count = 0;

            if (Ask_Old_Cmd == false)
            {
                // The "7-" marker records that the newer path, the one with signal strengths, was
                // taken.
                Settings.Log_AU = Settings.Log_AU + "7-";

                list_count = 0;
                if (list_str_2.ssid.Count >= 20)
                    list_count = 20;
                else
                    list_count = list_str_2.ssid.Count;

                // The logged count is the raw length of the reply before empty and repeated names
                // are handled, so it can be larger than the number of routers finally shown.
                Settings.Log_AU = Settings.Log_AU + "8-count:" + list_str_2.ssid.Count.ToString() + "||-";

                use_AU_Timeout_count = 0;

                // An empty first SSID is treated as "no result yet". The request is repeated up to
                // 5 times, 3 seconds apart, so the wait is at most about 15 seconds plus the
                // request times. The list must hold at least one entry, because ssid[0] is read
                // directly.
                while (list_str_2.ssid[0] == "" && use_AU_Timeout_count < 5)
                {
                    // The counter goes up before the wait, so after the fifth pass it reads 5 and
                    // the loop test allows no further request.
                    use_AU_Timeout_count += 1;
                    await Task.Delay(3000);
                    // Each retry replaces list_str_2 with a whole new reply, ssid and RSSI
                    // together, so the lists handled below always come from the same answer. The
                    // path chosen after the first reply stays fixed during these retries.
                    list_str_2 = await NetWork_Scan_2("scan", Global.DC1_IP);

                    // The log line holds the literal text "9 + list_str_2.ssid[0]" followed by the
                    // real first SSID. An empty first SSID therefore shows as nothing before
                    // "||-".
                    Settings.Log_AU = Settings.Log_AU + "9 + list_str_2.ssid[0]" + list_str_2.ssid[0] + "||-";
                }

                // "10-" is written whether the loop ended because a name arrived or because the
                // counter reached 5.
                Settings.Log_AU = Settings.Log_AU + "10-";

                // Reaching 5 ends the scan. It shows the Lang_Display[9] alert and clears the tap
                // guard so the button can be pressed again. The device list is left as it was.
                if (use_AU_Timeout_count == 5)
                {
                    loading.IsRunning = false; loading.IsVisible = false; loading_text.IsVisible = false;
                    // This DisplayAlert is not awaited, so the guard is cleared and the method
                    // returns while the alert is still on screen.
                    DisplayAlert("", Lang_Display[9], "ok");

                    Is_Tapped_Scan = false;
                    return;
                }

                // The "11-" marker means the newer scan produced a non-empty first SSID and list
                // building starts.
                Settings.Log_AU = Settings.Log_AU + "11-";

                //remove duplicate!
                for (int i = 0; i < list_str_2.ssid.Count; i++)
                {
                    // Each entry is compared with every earlier entry, so the first occurrence of
                    // a name is kept along with its RSSI. For example, A,B,A,C becomes A,B,C.
                    for (int j = 0; j < i; j++)
                    {
                        // The == test compares string contents with case kept, so "Home" and
                        // "home" are both kept as separate routers.
                        if (list_str_2.ssid[i] == list_str_2.ssid[j])
                        {
                            // The entry is removed from both lists at the same index so that
                            // ssid[k] and RSSI[k] still describe the same router. RSSI must
                            // therefore be at least as long as ssid.
                            list_str_2.ssid.RemoveAt(i);
                            // If RSSI is shorter than ssid at this index, RemoveAt throws
                            // ArgumentOutOfRangeException and the catch block ends the scan with
                            // the Lang_Display[9] alert.
                            list_str_2.RSSI.RemoveAt(i);
                            // Stepping back one place makes the entry that moved into slot i get
                            // checked on the next pass.
                            i--;
                            if (list_count > 20) list_count -= 1;
                            // Trace for A,B,A,C: at i=2 the A matches j=0 and is removed from both
                            // lists, i drops to 1, break leaves the inner loop, and the outer i++
                            // brings i back to 2. Slot 2 now holds C, which is then checked
                            // against A and B.
                            break;
                        }
                    }
                }

                if (list_str_2.ssid.Count >= 20)
                    list_count = 20;
                else
                    list_count = list_str_2.ssid.Count;

                list_count = 0;
                // The number of routers shown is the index of the first empty SSID. If no entry is
                // empty, it is the full count. For example, A,B,"","" gives 2 and A,B,C gives 3.
                // An empty list leaves it at 0.
                for (int i = 0; i < list_str_2.ssid.Count; i++)
                {
                    // string.Compare returns 0 only for an empty name. The first empty name sets
                    // the count, and any non-empty names after it are not shown. For example,
                    // A,"",B gives 1.
                    if (string.Compare(list_str_2.ssid[i], "") == 0)
                    {
                        list_count = i;
                        break;
                    }
                    else if (i == list_str_2.ssid.Count - 1 && string.Compare(list_str_2.ssid[i], "") != 0)
                    {
                        list_count = list_str_2.ssid.Count;
                    }

                }
            


                // The old picker entries are cleared before any new source is assigned below.
                ansPicker.Items.Clear();
                // Only counts from 1 to 30 have a case here. A count of 0 or above 30 matches no
                // case, so ItemsSource is not assigned on this tap.
                switch (list_count)
                {
                    // Every case builds the same text for each index from 0 up to one less than
                    // the case value. The cases differ only in the length of the array.
                    case 1:
                            // Each picker line is the SSID, two spaces, the RSSI value and "dBm".
                            // For example, an SSID "Home" with RSSI -60 shows as "Home  -60dBm".
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm"};
                        break;
                    case 2:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm"};
                        break;
                    case 3:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm"};
                        break;
                    case 4:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm"};
                        break;
                    case 5:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm" };
                        break;
                    case 6:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm" };
                        break;
                    case 7:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm" };
                        break;
                    case 8:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm" };
                        break;
                    case 9:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm" };
                        break;
                    // Case N reads ssid and RSSI at indexes 0 to N-1. Here both lists must hold at
                    // least 10 entries, or the lookup throws and the catch block runs.
                    case 10:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm" };
                        break;
                    case 11:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm" };
                        break;
                    case 12:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm" };
                        break;
                    case 13:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm" };
                        break;
                    case 14:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm" };
                        break;
                    case 15:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm" };
                        break;
                    case 16:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm" };
                        break;
                    case 17:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm" };
                        break;
                    case 18:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm" };
                        break;
                    case 19:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm" };
                        break;
                    case 20:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm" };
                        break;
                    // Counts from 21 to 30 reach these cases because the count on this path comes
                    // from the first empty SSID or the full length, and it is not capped at 20.
                    // The older path below never gives more than 20.
                    case 21:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm", list_str_2.ssid[20] + "  " + list_str_2.RSSI[20] + "dBm" };
                        break;
                    case 22:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm", list_str_2.ssid[20] + "  " + list_str_2.RSSI[20] + "dBm", list_str_2.ssid[21] + "  " + list_str_2.RSSI[21] + "dBm" };
                        break;
                    case 23:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm", list_str_2.ssid[20] + "  " + list_str_2.RSSI[20] + "dBm", list_str_2.ssid[21] + "  " + list_str_2.RSSI[21] + "dBm", list_str_2.ssid[22] + "  " + list_str_2.RSSI[22] + "dBm" };
                        break;
                    case 24:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm", list_str_2.ssid[20] + "  " + list_str_2.RSSI[20] + "dBm", list_str_2.ssid[21] + "  " + list_str_2.RSSI[21] + "dBm", list_str_2.ssid[22] + "  " + list_str_2.RSSI[22] + "dBm", list_str_2.ssid[23] + "  " + list_str_2.RSSI[23] + "dBm" };
                        break;
                    case 25:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm", list_str_2.ssid[20] + "  " + list_str_2.RSSI[20] + "dBm", list_str_2.ssid[21] + "  " + list_str_2.RSSI[21] + "dBm", list_str_2.ssid[22] + "  " + list_str_2.RSSI[22] + "dBm", list_str_2.ssid[23] + "  " + list_str_2.RSSI[23] + "dBm", list_str_2.ssid[24] + "  " + list_str_2.RSSI[24] + "dBm" };
                        break;
                    case 26:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm", list_str_2.ssid[20] + "  " + list_str_2.RSSI[20] + "dBm", list_str_2.ssid[21] + "  " + list_str_2.RSSI[21] + "dBm", list_str_2.ssid[22] + "  " + list_str_2.RSSI[22] + "dBm", list_str_2.ssid[23] + "  " + list_str_2.RSSI[23] + "dBm", list_str_2.ssid[24] + "  " + list_str_2.RSSI[24] + "dBm", list_str_2.ssid[25] + "  " + list_str_2.RSSI[25] + "dBm" };
                        break;
                    case 27:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm", list_str_2.ssid[20] + "  " + list_str_2.RSSI[20] + "dBm", list_str_2.ssid[21] + "  " + list_str_2.RSSI[21] + "dBm", list_str_2.ssid[22] + "  " + list_str_2.RSSI[22] + "dBm", list_str_2.ssid[23] + "  " + list_str_2.RSSI[23] + "dBm", list_str_2.ssid[24] + "  " + list_str_2.RSSI[24] + "dBm", list_str_2.ssid[25] + "  " + list_str_2.RSSI[25] + "dBm", list_str_2.ssid[26] + "  " + list_str_2.RSSI[26] + "dBm" };
                        break;
                    case 28:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm", list_str_2.ssid[20] + "  " + list_str_2.RSSI[20] + "dBm", list_str_2.ssid[21] + "  " + list_str_2.RSSI[21] + "dBm", list_str_2.ssid[22] + "  " + list_str_2.RSSI[22] + "dBm", list_str_2.ssid[23] + "  " + list_str_2.RSSI[23] + "dBm", list_str_2.ssid[24] + "  " + list_str_2.RSSI[24] + "dBm", list_str_2.ssid[25] + "  " + list_str_2.RSSI[25] + "dBm", list_str_2.ssid[26] + "  " + list_str_2.RSSI[26] + "dBm", list_str_2.ssid[27] + "  " + list_str_2.RSSI[27] + "dBm" };
                        break;
                    case 29:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm", list_str_2.ssid[20] + "  " + list_str_2.RSSI[20] + "dBm", list_str_2.ssid[21] + "  " + list_str_2.RSSI[21] + "dBm", list_str_2.ssid[22] + "  " + list_str_2.RSSI[22] + "dBm", list_str_2.ssid[23] + "  " + list_str_2.RSSI[23] + "dBm", list_str_2.ssid[24] + "  " + list_str_2.RSSI[24] + "dBm", list_str_2.ssid[25] + "  " + list_str_2.RSSI[25] + "dBm", list_str_2.ssid[26] + "  " + list_str_2.RSSI[26] + "dBm", list_str_2.ssid[27] + "  " + list_str_2.RSSI[27] + "dBm", list_str_2.ssid[28] + "  " + list_str_2.RSSI[28] + "dBm" };
                        break;
                    case 30:
                            ansPicker.ItemsSource = new string[] { list_str_2.ssid[0] + "  " + list_str_2.RSSI[0] + "dBm", list_str_2.ssid[1] + "  " + list_str_2.RSSI[1] + "dBm", list_str_2.ssid[2] + "  " + list_str_2.RSSI[2] + "dBm", list_str_2.ssid[3] + "  " + list_str_2.RSSI[3] + "dBm", list_str_2.ssid[4] + "  " + list_str_2.RSSI[4] + "dBm", list_str_2.ssid[5] + "  " + list_str_2.RSSI[5] + "dBm", list_str_2.ssid[6] + "  " + list_str_2.RSSI[6] + "dBm", list_str_2.ssid[7] + "  " + list_str_2.RSSI[7] + "dBm", list_str_2.ssid[8] + "  " + list_str_2.RSSI[8] + "dBm", list_str_2.ssid[9] + "  " + list_str_2.RSSI[9] + "dBm", list_str_2.ssid[10] + "  " + list_str_2.RSSI[10] + "dBm", list_str_2.ssid[11] + "  " + list_str_2.RSSI[11] + "dBm", list_str_2.ssid[12] + "  " + list_str_2.RSSI[12] + "dBm", list_str_2.ssid[13] + "  " + list_str_2.RSSI[13] + "dBm", list_str_2.ssid[14] + "  " + list_str_2.RSSI[14] + "dBm", list_str_2.ssid[15] + "  " + list_str_2.RSSI[15] + "dBm", list_str_2.ssid[16] + "  " + list_str_2.RSSI[16] + "dBm", list_str_2.ssid[17] + "  " + list_str_2.RSSI[17] + "dBm", list_str_2.ssid[18] + "  " + list_str_2.RSSI[18] + "dBm", list_str_2.ssid[19] + "  " + list_str_2.RSSI[19] + "dBm", list_str_2.ssid[20] + "  " + list_str_2.RSSI[20] + "dBm", list_str_2.ssid[21] + "  " + list_str_2.RSSI[21] + "dBm", list_str_2.ssid[22] + "  " + list_str_2.RSSI[22] + "dBm", list_str_2.ssid[23] + "  " + list_str_2.RSSI[23] + "dBm", list_str_2.ssid[24] + "  " + list_str_2.RSSI[24] + "dBm", list_str_2.ssid[25] + "  " + list_str_2.RSSI[25] + "dBm", list_str_2.ssid[26] + "  " + list_str_2.RSSI[26] + "dBm", list_str_2.ssid[27] + "  " + list_str_2.RSSI[27] + "dBm", list_str_2.ssid[28] + "  " + list_str_2.RSSI[28] + "dBm", list_str_2.ssid[29] + "  " + list_str_2.RSSI[29] + "dBm" };
                        break;
                }



                // This is iOS only. The width is capped at 500, so each item is at most 450 wide.
                // For example, a screen 375 wide gives items 325 wide, and each item has a bottom
                // gap of 15. The loop indexes ansPicker.Items up to list_count, so it relies on
                // the switch above having filled that many entries.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // App.ScreenWidth is only read. The capped value goes into the separate
                    // ScreenWidth member used below, and a width of exactly 500 takes the else
                    // branch with the same result.
                    if (App.ScreenWidth > 500) ScreenWidth = 500;
                    else ScreenWidth = App.ScreenWidth;

                    // list_count is the loop bound, so on iOS the number of sized items equals the
                    // number of routers counted above.
                    for (int k = 0; k < list_count; k++)
                    {
                        ansPicker.Items[k].WidthRequest = ScreenWidth - 50;
                        // Thickness(0, 0, 0, 15) sets only the bottom margin. Left, top and right
                        // stay 0.
                        ansPicker.Items[k].Margin = new Thickness(0, 0, 0, 15);
                    }
                }
            }
            else  //use old! 則沒有RSSI
            {
                // The "12-" marker records that the older path without signal strengths was taken
                // because the first newer reply had no RSSI list.
                Settings.Log_AU = Settings.Log_AU + "12-";

                // The fallback sends its own request through NetWork_Scan. It does not reuse
                // the first response.
                list_str = await NetWork_Scan("scan", Global.DC1_IP);

                list_count = 0;
                // Reading Count throws if the reply has no ssid list, and the catch block then
                // ends the scan. This count comes from the unfiltered first reply.
                if (list_str.ssid.Count >= 20)
                    list_count = 20;
                else
                    list_count = list_str.ssid.Count;

                // The "13-" marker is written before the retry loop, whether or not the first SSID
                // is empty.
                Settings.Log_AU = Settings.Log_AU + "13-";


                use_AU_Timeout_count = 0;

                // This uses the same retry rule as the newer path: at most 5 retries, 3 seconds
                // apart, while the first SSID is empty.
                while (list_str.ssid[0] == "" && use_AU_Timeout_count < 5)
                {
                    // One "14-" marker is written per retry, so counting them in Log_AU gives the
                    // number of retries on this path.
                    Settings.Log_AU = Settings.Log_AU + "14-";

                    use_AU_Timeout_count += 1;
                    // The wait comes before the new request, so each retry is sent at least 3
                    // seconds after the reply before it.
                    await Task.Delay(3000);
                    list_str = await NetWork_Scan("scan", Global.DC1_IP);

                    // As on the newer path, the literal label is followed by the first SSID of the
                    // new reply.
                    Settings.Log_AU = Settings.Log_AU + "15+list_str.ssid[0]" + list_str.ssid[0] + "||-";
                }

                // "16-" is written whether a name arrived or the retries ran out.
                Settings.Log_AU = Settings.Log_AU + "16-";

                // After five retries the scan ends with the same alert and guard reset as the
                // newer path.
                if (use_AU_Timeout_count == 5)
                {
                    loading.IsRunning = false; loading.IsVisible = false; loading_text.IsVisible = false;
                    // This alert is not awaited either, so Is_Tapped_Scan is cleared and the
                    // method returns while the alert is still open.
                    DisplayAlert("", Lang_Display[9], "ok");

                    Is_Tapped_Scan = false;
                    return;
                }

                // The "17-" marker means the older reply had a non-empty first SSID and filtering
                // begins.
                Settings.Log_AU = Settings.Log_AU + "17-";

                //移除重複的項目
                WiFi_Router_List.Clear();
                // Only the first 20 entries are read, so the response list must hold at least 20.
                // Empty names and repeated names are dropped, and the first occurrence keeps its
                // place in the order.
                for (int k = 0; k < 20; k++)
                {
                    // For example, a reply starting A,"",A,B yields A,B from those four entries. A
                    // reply with fewer than 20 names makes ssid[k] throw, which sends control to
                    // the catch block.
                    if ((string.Compare(list_str.ssid[k], "") != 0 && !WiFi_Router_List.Contains(list_str.ssid[k])))
                    {
                        // Add keeps the order of the reply, so the picker lists routers in the
                        // order the device reported them, with no gaps where empty or repeated
                        // names were skipped.
                        WiFi_Router_List.Add(list_str.ssid[k]);
                    }
                }
                // From here on, list_str.ssid is the same list object as WiFi_Router_List. The
                // Clear at the start of the next fallback scan empties it too.
                list_str.ssid = WiFi_Router_List;
            


                // After filtering, the count is at most 20, and every value from 1 to 20 has a
                // case below. A count of 0 matches no case.
                list_count = list_str.ssid.Count;
            

                // The old picker entries are cleared even when list_count is 0 and no case below
                // assigns a new source.
                ansPicker.Items.Clear();
                // Unlike the newer path, each entry here is the bare SSID with no signal-strength
                // text.
                switch (list_count)
                {
                    // Case N copies ssid[0] to ssid[N-1]. Because list_count equals the filtered
                    // list's Count, every index read in these cases exists.
                    case 1:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0] };
                        break;
                    case 2:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1] };
                        break;
                    case 3:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2] };
                        break;
                    case 4:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3] };
                        break;
                    case 5:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4] };
                        break;
                    case 6:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5] };
                        break;
                    case 7:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6] };
                        break;
                    case 8:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7] };
                        break;
                    case 9:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8] };
                        break;
                    case 10:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9] };
                        break;
                    case 11:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9], list_str.ssid[10] };
                        break;
                    case 12:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9], list_str.ssid[10], list_str.ssid[11] };
                        break;
                    case 13:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9], list_str.ssid[10], list_str.ssid[11], list_str.ssid[12] };
                        break;
                    case 14:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9], list_str.ssid[10], list_str.ssid[11], list_str.ssid[12], list_str.ssid[13] };
                        break;
                    case 15:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9], list_str.ssid[10], list_str.ssid[11], list_str.ssid[12], list_str.ssid[13], list_str.ssid[14] };
                        break;
                    case 16:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9], list_str.ssid[10], list_str.ssid[11], list_str.ssid[12], list_str.ssid[13], list_str.ssid[14], list_str.ssid[15] };
                        break;
                    case 17:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9], list_str.ssid[10], list_str.ssid[11], list_str.ssid[12], list_str.ssid[13], list_str.ssid[14], list_str.ssid[15], list_str.ssid[16] };
                        break;
                    case 18:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9], list_str.ssid[10], list_str.ssid[11], list_str.ssid[12], list_str.ssid[13], list_str.ssid[14], list_str.ssid[15], list_str.ssid[16], list_str.ssid[17] };
                        break;
                    case 19:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9], list_str.ssid[10], list_str.ssid[11], list_str.ssid[12], list_str.ssid[13], list_str.ssid[14], list_str.ssid[15], list_str.ssid[16], list_str.ssid[17], list_str.ssid[18] };
                        break;
                    // Twenty is the most this path can produce, because only the first 20 reply
                    // entries are examined.
                    case 20:
                        ansPicker.ItemsSource = new string[] { list_str.ssid[0], list_str.ssid[1], list_str.ssid[2], list_str.ssid[3], list_str.ssid[4], list_str.ssid[5], list_str.ssid[6], list_str.ssid[7], list_str.ssid[8], list_str.ssid[9], list_str.ssid[10], list_str.ssid[11], list_str.ssid[12], list_str.ssid[13], list_str.ssid[14], list_str.ssid[15], list_str.ssid[16], list_str.ssid[17], list_str.ssid[18], list_str.ssid[19] };
                        break;
                }





                // iOS sizing follows the same rule as the newer path: the width is capped at 500,
                // items are 50 narrower, and each has a bottom margin of 15, applied to the
                // list_count filtered entries.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (App.ScreenWidth > 500) ScreenWidth = 500;
                    else ScreenWidth = App.ScreenWidth;

                    for (int k = 0; k < list_count; k++)
                    {
                        ansPicker.Items[k].WidthRequest = ScreenWidth - 50;
                        ansPicker.Items[k].Margin = new Thickness(0, 0, 0, 15);
                    }

                }
            }
            

            // The password entry, the connect button and the show-password controls appear only
            // after a scan has finished without a timeout or an error.
            connectpw.IsVisible = true; connectbtn.IsVisible = true; ShowPWCheckBox.IsVisible = true; ShowPW.IsVisible = true;

            // This line also runs when list_count matched no switch case, so such a scan still
            // ends normally with the password controls shown.
            loading.IsRunning = false; loading.IsVisible = false; loading_text.IsVisible = false;

            // This clears the guard on the normal path, so the next tap starts a fresh scan.
            Is_Tapped_Scan = false;

            }
            catch (Exception ex)
            {
                // Any exception from the link test, the scan requests or the list building ends
                // here. It hides the loading indicator and shows the same Lang_Display[9] alert as
                // a timeout.
                loading.IsRunning = false; loading.IsVisible = false; loading_text.IsVisible = false;

                // This alert is awaited, unlike the timeout alerts, so Is_Tapped_Scan stays set
                // until the user dismisses it, and any tap made before then is refused by the
                // guard above.
                await DisplayAlert("", Lang_Display[9], "ok");

                // The guard is cleared here as well, so a failed scan does not block later taps.
                Is_Tapped_Scan = false;
            }
}
    }
}
