/*
 * Fills the Wi-Fi selection popup from the latest scan, works out the device address to use on the
 * current network, and tests whether the internet can be reached. Fill_In_SSID drops blank and
 * repeated SSIDs and sorts each remaining network into DC1, inverter or router rows by substrings
 * in its name. It colors each row by signal strength, and the bits of Scan_Target (1 DC1, 2
 * inverter, 4 router) choose which sections are filled and shown. Refresh_DC1_IP reads the phone's
 * own Wi-Fi address and writes the derived device URL and Modbus host into Global, stepping
 * through fixed fallbacks on repeated calls when no address is assigned. Check_Internet reports
 * reachability as 0 or -1.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using System.IO;
using System.Threading.Tasks;
using Plugin.Connectivity;

using Android.Net;
using Android.Net.Wifi;
using Android.App;
using System.Text.RegularExpressions;
using XLabs.Forms.Controls;
using System.Net;

namespace Modbusbutton3
{
    public partial class WiFi_Control_Center : PopupPage
    {
        /// <summary>
        /// Builds rows from WiFi.ScanResults in scan order and writes the deduplicated SSIDs and
        /// capability strings into WiFi_Scan_SSID_List and WiFi_Scan_Capability_List, which stay
        /// index-aligned. Rows are found with FindByName by section name plus a 1-based counter,
        /// such as "Stack_DC1_SSID_1" or "Label_Router_DBm_2", so each numbered row the counters
        /// reach must exist in the XAML. Rows are only ever made visible here, so rows left from an
        /// earlier call keep their old state.
        /// </summary>
        private void Fill_In_SSID()
        {
            // Every exception is swallowed, so a failed lookup or other error just stops filling
            // at that point, leaving the rows filled so far and the status label unchanged.
            try
            {
                // Each counter holds the number of the next free row in its section. After the
                // loop, counter - 1 is the count of rows filled, which the copying step below
                // relies on.
                int DC1_Index = 1;
                int Inv_Index = 1;
                int R_Index = 1;
                bool isDup = false;

                // The three temporary lists are appended together, so one index refers to the same
                // scan result in all of them.
                List<string> T_WiFi_Scan_SSID_List = new List<string>();
                List<string> T_WiFi_Scan_Capability_List = new List<string>();
                List<int> T_WiFi_Scan_dBm_List = new List<int>();

                // Cleared before refilling so the lists hold only names from this scan.
                WiFi_Scan_SSID_List.Clear();
                WiFi_Scan_Capability_List.Clear();

                for (int ind = 0; ind < WiFi.ScanResults.Count; ind++)
                {
                    // Results with an empty SSID are skipped entirely and get neither a row nor a
                    // list entry.
                    if (string.Compare(WiFi.ScanResults[ind].Ssid, "") != 0)
                    {
                        T_WiFi_Scan_SSID_List.Add(WiFi.ScanResults[ind].Ssid);
                        T_WiFi_Scan_Capability_List.Add(WiFi.ScanResults[ind].Capabilities);
                        T_WiFi_Scan_dBm_List.Add(WiFi.ScanResults[ind].Level);
                    }
                }

                // When nothing is left to show, only the status text changes. The section titles
                // and boxes are not hidden in this case.
                if (T_WiFi_Scan_SSID_List.Count == 0)
                {
                    Label_Status.Text = Lang_Status[5];
                }

                else
                {
                    // Keeps the first occurrence of each SSID, so when several access points share
                    // a name, the one listed earliest supplies the signal level. For scan SSIDs A,
                    // B, A, the second A is dropped. The comparison is exact and case-sensitive.
                    for (int ind1 = 0; ind1 < T_WiFi_Scan_SSID_List.Count; ind1++)
                    {
                        isDup = false;
                        for (int ind2 = 0; ind2 < ind1; ind2++)
                        {
                            if (T_WiFi_Scan_SSID_List[ind1] == T_WiFi_Scan_SSID_List[ind2])
                            {
                                isDup = true;
                                break;
                            }
                        }

                        if (isDup == false)
                        {
                            WiFi_Scan_SSID_List.Add(T_WiFi_Scan_SSID_List[ind1]);
                            WiFi_Scan_Capability_List.Add(T_WiFi_Scan_Capability_List[ind1]);

                            // A name containing any of these three substrings is a DC1 network.
                            // This test runs before the "Delta-" test, so a name matching both
                            // lands in the DC1 section. With bit 1 of Scan_Target clear, such a
                            // name gets no row at all.
                            if ((T_WiFi_Scan_SSID_List[ind1].Contains("O6H")) || (T_WiFi_Scan_SSID_List[ind1].Contains("O9C")) || (T_WiFi_Scan_SSID_List[ind1].Contains("O9D")))
                            {
                                if ((Scan_Target & 1) == 1)
                                {
                                    StackLayout Stack_DC1_SSID = Stack_DC1_SSID_Section.FindByName<StackLayout>("Stack_DC1_SSID_" + (DC1_Index).ToString());
                                    Label Label_DC1_SSID = Stack_DC1_SSID.FindByName<Label>("Label_DC1_SSID_" + (DC1_Index).ToString());
                                    Label Label_DC1_DBm = Stack_DC1_SSID.FindByName<Label>("Label_DC1_DBm_" + (DC1_Index).ToString());
                                    Stack_DC1_SSID.IsVisible = true;
                                    Label_DC1_SSID.Text = T_WiFi_Scan_SSID_List[ind1];

                                    // A level below -75 dBm counts as weak. At -80 the label reads
                                    // " | -80dBm(Weak)" in dark gray, while -75 or stronger, such
                                    // as -60, reads " | -60dBm" in blue. The "Weak" text is read
                                    // again later to color the copied rows.
                                    if (T_WiFi_Scan_dBm_List[ind1] < -75)
                                    {
                                        Label_DC1_SSID.TextColor = Color.DarkGray;
                                        Label_DC1_DBm.TextColor = Color.DarkGray;

                                        Label_DC1_DBm.Text = " | " + (T_WiFi_Scan_dBm_List[ind1]).ToString() + "dBm(Weak)";
                                    }
                                    else
                                    {
                                        Label_DC1_SSID.TextColor = Color.Blue;
                                        Label_DC1_DBm.TextColor = Color.Blue;

                                        Label_DC1_DBm.Text = " | " + (T_WiFi_Scan_dBm_List[ind1]).ToString() + "dBm";
                                    }


                                    DC1_Index++;
                                }
                            }

                            else if ((T_WiFi_Scan_SSID_List[ind1].Contains("Delta-")) && (T_WiFi_Scan_SSID_List[ind1].Length >= 17) && (T_WiFi_Scan_SSID_List[ind1].Length <= 24))
                            {
                                // A "Delta-" name of 17 to 24 characters is an inverter unless it
                                // contains one of the Check_Special_Router strings, ignoring case,
                                // in which case it becomes a router row. Is_Special_Router is a
                                // field, so it keeps the result for the last such name after the
                                // method ends.
                                Is_Special_Router = false;
                                for (int Check_Special_Rt_Ind = 0; Check_Special_Rt_Ind < Check_Special_Router.Length; Check_Special_Rt_Ind++)
                                {
                                    if (T_WiFi_Scan_SSID_List[ind1].IndexOf(Check_Special_Router[Check_Special_Rt_Ind], StringComparison.OrdinalIgnoreCase) >= 0)
                                    {
                                        Is_Special_Router = true;

                                        // Bit 4 enables the router section, and R_Index < 10 caps
                                        // router rows taken from the scan at nine. Further router
                                        // names still go into the lists but get no row. The break
                                        // stops at the first matching string, so a name is placed
                                        // only once.
                                        if (((Scan_Target & 4) == 4) && (R_Index < 10))
                                        {
                                            StackLayout Stack_Router_SSID = Stack_Router_SSID_Section.FindByName<StackLayout>("Stack_Router_SSID_" + (R_Index).ToString());
                                            Label Label_Router_SSID = Stack_Router_SSID.FindByName<Label>("Label_Router_SSID_" + (R_Index).ToString());
                                            Label Label_Router_DBm = Stack_Router_SSID.FindByName<Label>("Label_Router_DBm_" + (R_Index).ToString());
                                            Stack_Router_SSID.IsVisible = true;
                                            Label_Router_SSID.Text = T_WiFi_Scan_SSID_List[ind1];

                                            if (T_WiFi_Scan_dBm_List[ind1] < -75)
                                            {
                                                Label_Router_SSID.TextColor = Color.DarkGray;
                                                Label_Router_DBm.TextColor = Color.DarkGray;

                                                Label_Router_DBm.Text = " | " + (T_WiFi_Scan_dBm_List[ind1]).ToString() + "dBm(Weak)";
                                            }
                                            else
                                            {
                                                Label_Router_SSID.TextColor = Color.Blue;
                                                Label_Router_DBm.TextColor = Color.Blue;

                                                Label_Router_DBm.Text = " | " + (T_WiFi_Scan_dBm_List[ind1]).ToString() + "dBm";
                                            }

                                            R_Index++;
                                        }

                                        break;
                                    }
                                }

                                if (Is_Special_Router == false)
                                {
                                    // Bit 2 enables the inverter section. Neither Inv_Index nor
                                    // DC1_Index is capped, so each such name needs a matching
                                    // numbered row; a missing row ends the method through the
                                    // catch.
                                    if ((Scan_Target & 2) == 2)
                                    {
                                        StackLayout Stack_Inv_SSID = Stack_Inv_SSID_Section.FindByName<StackLayout>("Stack_Inv_SSID_" + (Inv_Index).ToString());
                                        Label Label_Inv_SSID = Stack_Inv_SSID.FindByName<Label>("Label_Inv_SSID_" + (Inv_Index).ToString());
                                        Label Label_Inv_DBm = Stack_Inv_SSID.FindByName<Label>("Label_Inv_DBm_" + (Inv_Index).ToString());
                                        Stack_Inv_SSID.IsVisible = true;
                                        Label_Inv_SSID.Text = T_WiFi_Scan_SSID_List[ind1];
                                        Inv_Index++;

                                        if (T_WiFi_Scan_dBm_List[ind1] < -75)
                                        {
                                            Label_Inv_SSID.TextColor = Color.DarkGray;
                                            Label_Inv_DBm.TextColor = Color.DarkGray;

                                            Label_Inv_DBm.Text = " | " + (T_WiFi_Scan_dBm_List[ind1]).ToString() + "dBm(Weak)";
                                        }
                                        else
                                        {
                                            Label_Inv_SSID.TextColor = Color.Blue;
                                            Label_Inv_DBm.TextColor = Color.Blue;

                                            Label_Inv_DBm.Text = " | " + (T_WiFi_Scan_dBm_List[ind1]).ToString() + "dBm";
                                        }

                                        // In either registration flow, a name with exactly two
                                        // hyphens is grayed whatever its signal strength. The row
                                        // stays visible and its text is unchanged.
                                        if (Global.Enter_From_Registeration || Global.Manual_Registration)
                                        {
                                            if (Regex.Matches(T_WiFi_Scan_SSID_List[ind1], "-").Count == 2)
                                            {
                                                //disable BG router from Registeration
                                                Label_Inv_SSID.TextColor = Color.DarkGray;
                                                Label_Inv_DBm.TextColor = Color.DarkGray;
                                            }
                                        }

                                        // Scan_Target 3 (DC1 and inverter bits) and 7 (all three
                                        // bits) indent inverter rows 15 units. Otherwise the
                                        // indent is removed only while
                                        // SL_AutoProcess_Connection_Type_WiFi is hidden, and is
                                        // left as it was when that layout is shown.
                                        if ((Scan_Target == 3) || (Scan_Target == 7))
                                        {
                                            Stack_Inv_SSID.Margin = new Thickness(15, 0, 0, 0);
                                        }
                                        else
                                        {
                                            if (!SL_AutoProcess_Connection_Type_WiFi.IsVisible)
                                            {
                                                Stack_Inv_SSID.Margin = new Thickness(0, 0, 0, 0);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Any name that is neither a DC1 name nor a "Delta-" name of the
                                // right length is a plain router, subject to the same bit 4 check
                                // and nine-row cap.
                                if (((Scan_Target & 4) == 4) && (R_Index < 10))
                                {
                                    StackLayout Stack_Router_SSID = Stack_Router_SSID_Section.FindByName<StackLayout>("Stack_Router_SSID_" + (R_Index).ToString());
                                    Label Label_Router_SSID = Stack_Router_SSID.FindByName<Label>("Label_Router_SSID_" + (R_Index).ToString());
                                    Label Label_Router_DBm = Stack_Router_SSID.FindByName<Label>("Label_Router_DBm_" + (R_Index).ToString());
                                    Stack_Router_SSID.IsVisible = true;
                                    Label_Router_SSID.Text = T_WiFi_Scan_SSID_List[ind1];
                                    R_Index++;

                                    if (T_WiFi_Scan_dBm_List[ind1] < -75)
                                    {
                                        Label_Router_SSID.TextColor = Color.DarkGray;
                                        Label_Router_DBm.TextColor = Color.DarkGray;

                                        Label_Router_DBm.Text = " | " + (T_WiFi_Scan_dBm_List[ind1]).ToString() + "dBm(Weak)";
                                    }
                                    else
                                    {
                                        Label_Router_SSID.TextColor = Color.Blue;
                                        Label_Router_DBm.TextColor = Color.Blue;

                                        Label_Router_DBm.Text = " | " + (T_WiFi_Scan_dBm_List[ind1]).ToString() + "dBm";
                                    }
                                }
                            }
                        }
                    }

                    // After the loop, R_Index is one past the last filled router row, so
                    // decrementing turns it into the count of scan routers. The visible DC1 and
                    // inverter rows are then repeated in the router section after them. For
                    // example, 3 routers, 2 DC1 rows and 2 inverter rows leave R_Index 3,
                    // DC1_Index 3 and Inv_Index 3, so DC1 copies go to router rows 4 and 5 and
                    // inverter copies to rows 6 and 7.
                    if ((Scan_Target & 4) == 4)
                    {
                        R_Index--;

                        StackLayout Stack_Router_SSID = Stack_Router_SSID_Section.FindByName<StackLayout>("Stack_Router_SSID_" + (R_Index).ToString());
                        if (R_Index > 0)
                        {
                            Stack_Router_SSID.IsVisible = true;
                        }

                        // When scan routers exist and at least one DC1 or inverter row was filled,
                        // the dotted separator and the Lang_Output[23] notice appear on the last
                        // scan router row, just before the copies start.
                        if (((DC1_Index > 1) || (Inv_Index > 1)) && (R_Index > 0))
                        {
                            Label Seperate_Dotted_Line = Stack_Router_SSID.FindByName<Label>("Seperate_Dotted_Line_" + (R_Index).ToString());
                            Seperate_Dotted_Line.IsVisible = true;
                            Label Other_SSID_Notification = Stack_Router_SSID.FindByName<Label>("Other_SSID_Notification_" + (R_Index).ToString());
                            Other_SSID_Notification.Text = Lang_Output[23];
                            Other_SSID_Notification.IsVisible = true;
                        }

                        string T_SSID = "";
                        string T_dBm = "";

                        if (DC1_Index > 1)
                        {
                            // The nine-row cap does not apply here. Router rows numbered up to
                            // R_Index plus both counts are looked up, and a missing one ends the
                            // method through the catch.
                            for (int ind2 = 1; ind2 <= (DC1_Index - 1); ind2++)
                            {
                                Stack_Router_SSID = Stack_Router_SSID_Section.FindByName<StackLayout>("Stack_DC1_SSID_" + (ind2).ToString());

                                // Only visible DC1 rows are copied. Text and signal label come
                                // from the DC1 row, not the scan lists, and the color is rebuilt
                                // from whether that label contains "Weak". The target slot is
                                // R_Index + ind2, so a skipped row leaves its slot untouched.
                                if (Stack_Router_SSID.IsVisible == true)
                                {
                                    Stack_Router_SSID = Stack_Router_SSID_Section.FindByName<StackLayout>("Stack_Router_SSID_" + (R_Index + ind2).ToString());
                                    Stack_Router_SSID.IsVisible = true;

                                    Label Label_DC1_SSID = Stack_Router_SSID.FindByName<Label>("Label_DC1_SSID_" + (ind2).ToString());
                                    T_SSID = Label_DC1_SSID.Text;
                                    Label Label_Router_SSID = Stack_Router_SSID.FindByName<Label>("Label_Router_SSID_" + (R_Index + ind2).ToString());
                                    Label_Router_SSID.Text = T_SSID;

                                    Label Label_DC1_DBm = Stack_Router_SSID.FindByName<Label>("Label_DC1_DBm_" + (ind2).ToString());
                                    T_dBm = Label_DC1_DBm.Text;
                                    Label Label_Router_DBm = Stack_Router_SSID.FindByName<Label>("Label_Router_DBm_" + (R_Index + ind2).ToString());
                                    Label_Router_DBm.Text = T_dBm;

                                    if (T_dBm.Contains("Weak"))
                                    {
                                        Label_Router_SSID.TextColor = Color.DarkGray;
                                        Label_Router_DBm.TextColor = Color.DarkGray;
                                    }
                                    else
                                    {
                                        Label_Router_SSID.TextColor = Color.Blue;
                                        Label_Router_DBm.TextColor = Color.Blue;
                                    }
                                }
                            }
                        }

                        if (Inv_Index > 1)
                        {
                            for (int ind2 = 1; ind2 <= (Inv_Index - 1); ind2++)
                            {
                                Stack_Router_SSID = Stack_Router_SSID_Section.FindByName<StackLayout>("Stack_Inv_SSID_" + (ind2).ToString());

                                if (Stack_Router_SSID.IsVisible == true)
                                {
                                    // Inverter copies start after the DC1 block, offset by
                                    // DC1_Index - 1 whether or not each DC1 copy was made.
                                    Stack_Router_SSID = Stack_Router_SSID_Section.FindByName<StackLayout>("Stack_Router_SSID_" + (R_Index + (DC1_Index - 1) + ind2).ToString());
                                    Stack_Router_SSID.IsVisible = true;

                                    Label Label_Inv_SSID = Stack_Router_SSID.FindByName<Label>("Label_Inv_SSID_" + (ind2).ToString());
                                    T_SSID = Label_Inv_SSID.Text;
                                    Label Label_Router_SSID = Stack_Router_SSID.FindByName<Label>("Label_Router_SSID_" + (R_Index + (DC1_Index - 1) + ind2).ToString());
                                    Label_Router_SSID.Text = T_SSID;

                                    Label Label_Inv_DBm = Stack_Router_SSID.FindByName<Label>("Label_Inv_DBm_" + (ind2).ToString());
                                    T_dBm = Label_Inv_DBm.Text;
                                    Label Label_Router_DBm = Stack_Router_SSID.FindByName<Label>("Label_Router_DBm_" + (R_Index + (DC1_Index - 1) + ind2).ToString());
                                    Label_Router_DBm.Text = T_dBm;

                                    if (T_dBm.Contains("Weak"))
                                    {
                                        Label_Router_SSID.TextColor = Color.DarkGray;
                                        Label_Router_DBm.TextColor = Color.DarkGray;
                                    }
                                    else
                                    {
                                        Label_Router_SSID.TextColor = Color.Blue;
                                        Label_Router_DBm.TextColor = Color.Blue;
                                    }

                                    // The registration graying is applied again to the copy,
                                    // because its color was just reset from the signal text.
                                    if (Global.Enter_From_Registeration || Global.Manual_Registration)
                                    {
                                        if (Regex.Matches(Label_Router_SSID.Text, "-").Count == 2)
                                        {
                                            //disable BG router from Registeration
                                            Label_Router_SSID.TextColor = Color.DarkGray;
                                            Label_Router_DBm.TextColor = Color.DarkGray;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Titles and boxes of sections whose bit is clear are hidden. Scan_Target 5,
                    // for example, hides only the inverter section. This happens only when the
                    // scan produced at least one name.
                    if ((Scan_Target & 1) != 1)
                    {
                        Stack_Title_DC1.IsVisible = false;
                        Box_DC1.IsVisible = false;
                    }

                    if ((Scan_Target & 2) != 2)
                    {
                        Stack_Title_Inverter.IsVisible = false;
                        Box_Inv.IsVisible = false;
                    }

                    if ((Scan_Target & 4) != 4)
                    {
                        Stack_Title_Router.IsVisible = false;
                        Box_Router.IsVisible = false;
                    }

                    // Clearing the status and running texts ends the busy display, but only on
                    // this path.
                    Label_Status.Text = "";
                    Running_UI.Is_Running_Text = "";
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns 0 as soon as any response arrives, the value its callers test for online, and -1
        /// on any exception. The separate catches all give the same result as the final one.
        /// </summary>
        public async static Task<int> Check_Internet()
        {
            try
            {
                WebRequest request = WebRequest.Create("http://clients3.google.com/generate_204");
                // Only the arrival of a response matters, and its content is not read. A
                // non-success HTTP status surfaces as a WebException from GetResponseAsync and so
                // also yields -1.
                WebResponse response = await request.GetResponseAsync();

                return 0;
            }
            catch (WebException)
            {
                return -1;
            }
            catch (ArgumentNullException)
            {
                return -1;
            }
            catch (NotSupportedException)
            {
                return -1;
            }
            catch (ProtocolViolationException)
            {
                return -1;
            }
            catch (AggregateException)
            {
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes Global.DC1_IP (a URL with port 81) and Global.DC1_IP_For_Modbus (the bare host).
        /// When the current SSID matches a device name, the host is .100 on the phone's own /24;
        /// otherwise the defaults declared below are kept. Settings.Log_Item_Scan collects step
        /// markers showing which branches ran.
        /// </summary>
        public static void Refresh_DC1_IP()
        {
            Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a66-";

            WifiManager wifi = (WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService);

            // ConnectionInfo gives the SSID wrapped in double quotes, which Substring strips, so
            // "\"Net\"" becomes "Net". This runs outside the try, so an SSID shorter than two
            // characters throws out of the method before any Global value is set.
            string SSID = wifi.ConnectionInfo.SSID;
            string T_DC1_IP = "http://192.168.2.100:81";
            string T_DC1_IP2 = "192.168.2.100";

            bool dhcpInfoIsEmpty = true;

            SSID = SSID.Substring(1, (SSID.Length - 2));

            // "unknown" matches the "<unknown ssid>" placeholder Android reports when the SSID
            // cannot be read, so an unreadable SSID is handled like a device network.
            if ((SSID.Contains("O6H")) || (SSID.Contains("O9C")) || (SSID.Contains("O9D")) || (SSID.Contains("unknown")))
            {
                Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a67-";

                try
                {
                    Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a68-";

                    // FormatIpAddress turns the integer address into dotted text. An unassigned
                    // address gives all-zero octets, which the loop below detects.
                    T_DC1_IP = Android.Text.Format.Formatter.FormatIpAddress(wifi.ConnectionInfo.IpAddress);

                    char[] delimiterChars = { '.' };

                    string[] Info = T_DC1_IP.Split(delimiterChars);

                    Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a69-";

                    for (int ind = 0; ind < Info.Length; ind++)
                    {
                        Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a71-";

                        // Any octet other than "0" means an address was assigned; only all-"0"
                        // octets count as empty.
                        if (Info[ind] != "0")
                        {
                            Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a72-";
                            dhcpInfoIsEmpty = false;
                        }
                    }

                    if (dhcpInfoIsEmpty == true)
                    {
                        Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a73-";

                        if (Global.APP_Try_IP_Num == 0)
                        {
                            Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a74-";

                            T_DC1_IP = "http://192.168.2.100:81";
                            T_DC1_IP2 = "192.168.2.100";

                            Global.APP_Try_IP_Num = 1;
                        }
                        else if (Global.APP_Try_IP_Num == 1)
                        {
                            Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a75-";

                            T_DC1_IP = "http://192.168.23.100:81";
                            T_DC1_IP2 = "192.168.23.100";

                            Global.APP_Try_IP_Num = 2;
                        }
                        else if (Global.APP_Try_IP_Num == 2)
                        {
                            Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a76-";

                            T_DC1_IP = "http://192.168.56.100:81";
                            T_DC1_IP2 = "192.168.56.100";

                            Global.APP_Try_IP_Num = 0;
                        }
                    }
                    else
                    {
                        Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a77-";

                        T_DC1_IP = "http://" + Info[0] + "." + Info[1] + "." + Info[2] + ".100:81";
                        T_DC1_IP2 = Info[0] + "." + Info[1] + "." + Info[2] + ".100";
                    }

                    Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a78-";
                }
                catch
                {
                    Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a79-";

                    T_DC1_IP = "http://192.168.2.100:81";
                    T_DC1_IP2 = "192.168.2.100";
                }

                Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a80-";
            }

            Settings.Log_Item_Scan = Settings.Log_Item_Scan + "a81-";

            Global.DC1_IP = T_DC1_IP;
            Global.DC1_IP_For_Modbus = T_DC1_IP2;
        }

        /// <summary>
        /// Completes with false for any ID and changes nothing.
        /// </summary>
        public async Task<bool> Change_Inverter_Connection(int ID)
        {
            return false;
        }

        /// <summary>
        /// Completes with false for any SSID and changes nothing.
        /// </summary>
        public async Task<bool> Change_Inverter_Connection(string SSID)
        {
            return false;
        }

        /// <summary>
        /// Completes with -1 for any URL and mode without sending a request.
        /// </summary>
        private async Task<int> PostRequest_all_info_rs485(string URL, string mode)
        {
            return -1;
        }
    }
}
