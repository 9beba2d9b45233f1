/*
 * Answers Android Wi-Fi and mobile-data questions for the popup and keeps a saved
 * SSID-and-password history in three categories: DC1 (type 0), Inv (type 1) and Router (type 2).
 * Each category is stored in Settings as two comma-joined strings, one of SSIDs and one of
 * passwords, which are read as 200 slots in parallel so slot i of one belongs to slot i of the
 * other. The update methods split both strings, change the arrays, and write all 200 slots back
 * joined with commas. The static update works on local arrays. The private one edits the
 * instance's list fields, which Get_Passowrd_From_History reloads from Settings. Clear_SSID_List
 * resets the page's numbered history rows, and the hardware back button is swallowed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using System.Threading;
using Android.Content;
using Android.Net.Wifi;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Pages;
using System.Net.Sockets;

using Xamarin.Forms.Xaml;
using Android.App;
using Android.Telephony;
using Android.Provider;

namespace Modbusbutton3
{
    public partial class WiFi_Control_Center : PopupPage
    {

        /// <summary>
        /// Reads the SSID of the network the Wi-Fi manager reports as connected, straight from
        /// WifiManager.ConnectionInfo, with no check that Wi-Fi is on or connected.
        /// </summary>
        public static string Get_Current_Connected_SSID(int connect_type)
        {
            string SSID = "";
            var wifiMgr = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
            var wifiInfo = wifiMgr.ConnectionInfo;
            SSID = wifiInfo.SSID;
            // Android reports a UTF-8 SSID wrapped in double quotes, so the first and last
            // characters are dropped: "\"Plant\"" becomes "Plant". The value must be at least two
            // characters long, or Substring throws, and any real first and last characters are
            // removed just the same when no quotes are present.
            SSID = SSID.Substring(1, SSID.Length - 2);


            return SSID;
        }

        /// <summary>
        /// Returns whether the Wi-Fi radio is switched on, not whether a network is connected.
        /// </summary>
        public static async Task<bool> Is_WiFi_Enabled()
        {
            bool _Is_WiFi_Enabled = false;
            // The system-service lookup runs on a thread-pool thread, and the result reaches the
            // caller through the captured local only after the await completes.
            await Task.Run(() =>
            {
                var wifiMgr = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                if (wifiMgr.IsWifiEnabled)
                {
                    _Is_WiFi_Enabled = true;
                }
                else
                {
                    _Is_WiFi_Enabled = false;
                }
            });

            return _Is_WiFi_Enabled;
        }


        // Use WiFi_Control_Center.Set_WiFi_Disconnect();
        public static async Task Set_WiFi_Disconnect()
        {
            // Asks the Wi-Fi manager to drop the current association. The call runs on a
            // thread-pool thread and the returned task completes once that call returns.
            await Task.Run(() =>
            {
                var wifiMgr = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                wifiMgr.Disconnect();
            });
        }

        /// <summary>
        /// Reports whether mobile data looks enabled. It first requires a ready SIM in slot 0 or
        /// slot 1, then reads the system "mobile_data" setting. The unqualified Settings.Log_4G is
        /// the app's own store, not Android.Provider.Settings, which is why the Android type is
        /// written out in full below.
        /// </summary>
        public static bool IsMobileDataEnabled()
        {
            bool mobileDataEnabled = false;  // Assume disabled
            try
            {
                // Each step appends a numbered marker to Log_4G, so the path taken can be read
                // back afterwards. With a ready SIM on API 17 or later, for example, the log gains
                // "20- 22- ".
                Settings.Log_4G += "20- ";
                Android.Content.Context context = Android.App.Application.Context;

                TelephonyManager telephonyManager = (TelephonyManager)Android.App.Application.Context.GetSystemService(Context.TelephonyService);

                // Result is false when neither SIM slot reports Ready; one ready slot is enough to
                // go on to the setting check.
                if ((telephonyManager.GetSimState(0) != SimState.Ready) &&
                    (telephonyManager.GetSimState(1) != SimState.Ready))
                {
                    Settings.Log_4G += "21- ";
                    mobileDataEnabled = false;
                }
                else
                {
                    // API level 17 is where the setting is read from the Global table; lower
                    // levels read it from the Secure table.
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 17)
                    {
                        Settings.Log_4G += "22- ";
                        // The default of 1 means a device with no "mobile_data" entry is reported
                        // as enabled. Only a stored value of exactly 1 gives true.
                        mobileDataEnabled = Android.Provider.Settings.Global.GetInt(context.ContentResolver, "mobile_data", 1) == 1;
                    }
                    else
                    {
                        Settings.Log_4G += "23- ";
                        mobileDataEnabled = Android.Provider.Settings.Secure.GetInt(context.ContentResolver, "mobile_data", 1) == 1;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing service or an unsupported slot index, leaves the
                // result at its initial false and adds marker "24- ".
                Settings.Log_4G += "24- ";
            }

            return mobileDataEnabled;
        }



        /// <summary>
        /// Static form of the history update. It splits all six stored strings into local arrays,
        /// then either changes the password of a known SSID or inserts a new SSID/password pair
        /// into the chosen category, and writes that category back to Settings. Other type values
        /// change nothing.
        /// </summary>
        public static void Update_SSID_History_Public(int type, string SSID, string PW)
        {
            // The stored strings must split into exactly 200 entries. Fewer makes an index run
            // past the array inside the try, which is caught, and the stored strings are left as
            // they were. Entries must not contain commas, because the comma is the separator.
            string[] DC1_SSID_List = Settings.DC1_SSID_List.Split(',');
            string[] DC1_PW_List = Settings.DC1_PW_List.Split(',');
            string[] Inv_SSID_List = Settings.Inv_SSID_List.Split(',');
            string[] Inv_PW_List = Settings.Inv_PW_List.Split(',');
            string[] Router_SSID_List = Settings.Router_SSID_List.Split(',');
            string[] Router_PW_List = Settings.Router_PW_List.Split(',');

            // Any exception ends the update silently, so the caller gets no sign that nothing was
            // saved.
            try
            {
                // type selects the list pair: 0 DC1, 1 Inv, 2 Router. The three branches follow
                // the same steps.
                if (type == 0)
                {
                    //Find the current SSID and update the password
                    if (Array.IndexOf(DC1_SSID_List, SSID) > -1)
                    {
                        // No break here, so every slot holding this SSID gets the new password. An
                        // empty SSID matches every empty slot, so all empty slots then receive PW.
                        for (int i = 0; i < 200; i++)
                        {
                            if (DC1_SSID_List[i] == SSID)
                            {
                                DC1_PW_List[i] = PW;
                            }
                        }

                        // Both strings are cleared and rebuilt from the 200 array slots. Empty
                        // slots still add a comma, so an empty list round-trips as 199 commas.
                        Settings.DC1_SSID_List = "";
                        Settings.DC1_PW_List = "";

                        // Slots 0 to 198 are each followed by a comma and slot 199 is not, so
                        // exactly 200 fields come back on the next Split.
                        for (int i = 0; i < 200; i++)
                        {
                            if (i != 199)
                            {
                                Settings.DC1_SSID_List = Settings.DC1_SSID_List + DC1_SSID_List[i] + ",";
                                Settings.DC1_PW_List = Settings.DC1_PW_List + DC1_PW_List[i] + ",";
                            }
                            else
                            {
                                Settings.DC1_SSID_List = Settings.DC1_SSID_List + DC1_SSID_List[i];
                                Settings.DC1_PW_List = Settings.DC1_PW_List + DC1_PW_List[i];
                            }
                        }

                        // An existing SSID is updated in place and never moved or duplicated.
                        return;
                    }

                    // A non-empty last slot means the list is full. Every entry moves down one,
                    // slot 0 (the oldest) is dropped, and the new pair takes slot 199. With "A" in
                    // slot 0 and "Z" in slot 199, adding "N" loses "A", moves "Z" to slot 198 and
                    // puts "N" in slot 199.
                    if (DC1_SSID_List[199] != "")
                    {
                        for (int i = 0; i < 199; i++)
                        {
                            DC1_SSID_List[i] = DC1_SSID_List[i + 1];
                            DC1_PW_List[i] = DC1_PW_List[i + 1];
                        }

                        DC1_SSID_List[199] = SSID;
                        DC1_PW_List[199] = PW;
                    }
                    else
                    {
                        // The list is not full, so the new pair goes into the lowest empty slot.
                        // With slots 0 to 2 filled, it lands in slot 3. Order of insertion is
                        // therefore order of position.
                        for (int i = 0; i < 200; i++)
                        {
                            if (DC1_SSID_List[i] == "")
                            {
                                DC1_SSID_List[i] = SSID;
                                DC1_PW_List[i] = PW;
                                break;
                            }
                        }
                    }

                    // Written back the same way as the update path, so the layout of 200 fields is
                    // kept after an insert.
                    Settings.DC1_SSID_List = "";
                    Settings.DC1_PW_List = "";

                    for (int i = 0; i < 200; i++)
                    {
                        if (i != 199)
                        {
                            Settings.DC1_SSID_List = Settings.DC1_SSID_List + DC1_SSID_List[i] + ",";
                            Settings.DC1_PW_List = Settings.DC1_PW_List + DC1_PW_List[i] + ",";
                        }
                        else
                        {
                            Settings.DC1_SSID_List = Settings.DC1_SSID_List + DC1_SSID_List[i];
                            Settings.DC1_PW_List = Settings.DC1_PW_List + DC1_PW_List[i];
                        }
                    }
                }
                else if (type == 1)
                {
                    //Find the current SSID and update the password
                    if (Array.IndexOf(Inv_SSID_List, SSID) > -1)
                    {
                        // Inv history, with the same update, shift and first-empty rules as the
                        // DC1 branch, applied to the Inv strings.
                        for (int i = 0; i < 200; i++)
                        {
                            if (Inv_SSID_List[i] == SSID)
                            {
                                Inv_PW_List[i] = PW;
                            }
                        }

                        Settings.Inv_SSID_List = "";
                        Settings.Inv_PW_List = "";

                        for (int i = 0; i < 200; i++)
                        {
                            if (i != 199)
                            {
                                Settings.Inv_SSID_List = Settings.Inv_SSID_List + Inv_SSID_List[i] + ",";
                                Settings.Inv_PW_List = Settings.Inv_PW_List + Inv_PW_List[i] + ",";
                            }
                            else
                            {
                                Settings.Inv_SSID_List = Settings.Inv_SSID_List + Inv_SSID_List[i];
                                Settings.Inv_PW_List = Settings.Inv_PW_List + Inv_PW_List[i];
                            }
                        }

                        return;
                    }

                    // The Inv list is full when slot 199 is filled; the oldest entry in slot 0 is
                    // the one dropped.
                    if (Inv_SSID_List[199] != "")
                    {
                        for (int i = 0; i < 199; i++)
                        {
                            Inv_SSID_List[i] = Inv_SSID_List[i + 1];
                            Inv_PW_List[i] = Inv_PW_List[i + 1];
                        }

                        Inv_SSID_List[199] = SSID;
                        Inv_PW_List[199] = PW;
                    }
                    else
                    {
                        for (int i = 0; i < 200; i++)
                        {
                            if (Inv_SSID_List[i] == "")
                            {
                                Inv_SSID_List[i] = SSID;
                                Inv_PW_List[i] = PW;
                                break;
                            }
                        }
                    }

                    Settings.Inv_SSID_List = "";
                    Settings.Inv_PW_List = "";

                    for (int i = 0; i < 200; i++)
                    {
                        if (i != 199)
                        {
                            Settings.Inv_SSID_List = Settings.Inv_SSID_List + Inv_SSID_List[i] + ",";
                            Settings.Inv_PW_List = Settings.Inv_PW_List + Inv_PW_List[i] + ",";
                        }
                        else
                        {
                            Settings.Inv_SSID_List = Settings.Inv_SSID_List + Inv_SSID_List[i];
                            Settings.Inv_PW_List = Settings.Inv_PW_List + Inv_PW_List[i];
                        }
                    }
                }
                else if (type == 2)
                {
                    //Find the current SSID and update the password
                    if (Array.IndexOf(Router_SSID_List, SSID) > -1)
                    {
                        // Router history, with the same rules again, applied to the Router
                        // strings, which Get_Target_Router_PW also reads.
                        for (int i = 0; i < 200; i++)
                        {
                            if (Router_SSID_List[i] == SSID)
                            {
                                Router_PW_List[i] = PW;
                            }
                        }

                        Settings.Router_SSID_List = "";
                        Settings.Router_PW_List = "";

                        for (int i = 0; i < 200; i++)
                        {
                            if (i != 199)
                            {
                                Settings.Router_SSID_List = Settings.Router_SSID_List + Router_SSID_List[i] + ",";
                                Settings.Router_PW_List = Settings.Router_PW_List + Router_PW_List[i] + ",";
                            }
                            else
                            {
                                Settings.Router_SSID_List = Settings.Router_SSID_List + Router_SSID_List[i];
                                Settings.Router_PW_List = Settings.Router_PW_List + Router_PW_List[i];
                            }
                        }

                        return;
                    }

                    // The Router list is full when slot 199 is filled; the oldest entry in slot 0
                    // is the one dropped.
                    if (Router_SSID_List[199] != "")
                    {
                        for (int i = 0; i < 199; i++)
                        {
                            Router_SSID_List[i] = Router_SSID_List[i + 1];
                            Router_PW_List[i] = Router_PW_List[i + 1];
                        }

                        Router_SSID_List[199] = SSID;
                        Router_PW_List[199] = PW;
                    }
                    else
                    {
                        for (int i = 0; i < 200; i++)
                        {
                            if (Router_SSID_List[i] == "")
                            {
                                Router_SSID_List[i] = SSID;
                                Router_PW_List[i] = PW;
                                break;
                            }
                        }
                    }

                    Settings.Router_SSID_List = "";
                    Settings.Router_PW_List = "";

                    for (int i = 0; i < 200; i++)
                    {
                        if (i != 199)
                        {
                            Settings.Router_SSID_List = Settings.Router_SSID_List + Router_SSID_List[i] + ",";
                            Settings.Router_PW_List = Settings.Router_PW_List + Router_PW_List[i] + ",";
                        }
                        else
                        {
                            Settings.Router_SSID_List = Settings.Router_SSID_List + Router_SSID_List[i];
                            Settings.Router_PW_List = Settings.Router_PW_List + Router_PW_List[i];
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Looks up the saved password for a router SSID by splitting the stored Router strings on
        /// each call. It returns the password in the first matching slot, or "" when no slot
        /// matches.
        /// </summary>
        public static string Get_Target_Router_PW(string SSID)
        {
            string[] Router_SSID_List = Settings.Router_SSID_List.Split(',');
            string[] Router_PW_List = Settings.Router_PW_List.Split(',');

            // The loop expects 200 slots and is not wrapped in a try. A match stops it early, but
            // with fewer entries and no match the index runs past the array and the exception
            // reaches the caller.
            for (int i = 0; i < 200; i++)
            {
                if (Router_SSID_List[i] == SSID)
                {
                    return Router_PW_List[i];
                }
            }


            return "";
        }


        /// <summary>
        /// Static entry point to the instance lookup below, which needs an object because it loads
        /// the list fields of an instance.
        /// </summary>
        public static string Get_Passowrd_From_History_Public(int type, string SSID)
        {
            // A new page instance is built just for this call, so the lists it loads are discarded
            // afterwards and no open page is touched.
            WiFi_Control_Center A = new WiFi_Control_Center();
            return A.Get_Passowrd_From_History(type, SSID);
        }

        /// <summary>
        /// Returns the password saved for SSID in the category chosen by type: 0 DC1, 1 Inv, 2
        /// Router. The result comes from the first slot with an exactly equal SSID, or is "" when
        /// nothing matches or type is out of range.
        /// </summary>
        private string Get_Passowrd_From_History(int type, string SSID)
        {
            // All six instance lists are refreshed from Settings, whatever the type, and
            // Update_SSID_History then works on these same arrays.
            DC1_SSID_List = Settings.DC1_SSID_List.Split(',');
            DC1_PW_List = Settings.DC1_PW_List.Split(',');
            Inv_SSID_List = Settings.Inv_SSID_List.Split(',');
            Inv_PW_List = Settings.Inv_PW_List.Split(',');
            Router_SSID_List = Settings.Router_SSID_List.Split(',');
            Router_PW_List = Settings.Router_PW_List.Split(',');

            if (type == 0)
            {
                // Bounded by the real array length rather than 200, so a list with any number of
                // entries is searched without an out-of-range index.
                for (int i = 0; i < DC1_SSID_List.Length; i++)
                {
                    if (DC1_SSID_List[i] == SSID)
                    {
                        return DC1_PW_List[i];
                    }
                }

                return "";
            }
            else if (type == 1)
            {
                for (int i = 0; i < Inv_SSID_List.Length; i++)
                {
                    if (Inv_SSID_List[i] == SSID)
                    {
                        return Inv_PW_List[i];
                    }
                }

                return "";
            }
            else if (type == 2)
            {
                for (int i = 0; i < Router_SSID_List.Length; i++)
                {
                    if (Router_SSID_List[i] == SSID)
                    {
                        return Router_PW_List[i];
                    }
                }

                return "";
            }
            else { return ""; }
        }

        /// <summary>
        /// Instance form of the history update. It does not split Settings again; it edits the
        /// instance's list fields in place and writes the result back, so those fields must already
        /// hold the current lists (for example as Get_Passowrd_From_History loads them), or older
        /// data overwrites the stored strings.
        /// </summary>
        private void Update_SSID_History(int type, string SSID, string PW)
        {
            // As in the static form, any exception, including an index past a short list, ends the
            // update and nothing is reported to the caller.
            try
            {
                if (type == 0)
                {
                    //Find the current SSID and update the password
                    if (Array.IndexOf(DC1_SSID_List, SSID) > -1)
                    {
                        // Unlike the static form, this stops at the first matching slot, so only
                        // that slot's password changes if the SSID appears more than once.
                        for (int i = 0; i < 200; i++)
                        {
                            if (DC1_SSID_List[i] == SSID)
                            {
                                DC1_PW_List[i] = PW;
                                break;
                            }
                        }

                        Settings.DC1_SSID_List = "";
                        Settings.DC1_PW_List = "";

                        for (int i = 0; i < 200; i++)
                        {
                            if (i != 199)
                            {
                                Settings.DC1_SSID_List = Settings.DC1_SSID_List + DC1_SSID_List[i] + ",";
                                Settings.DC1_PW_List = Settings.DC1_PW_List + DC1_PW_List[i] + ",";
                            }
                            else
                            {
                                Settings.DC1_SSID_List = Settings.DC1_SSID_List + DC1_SSID_List[i];
                                Settings.DC1_PW_List = Settings.DC1_PW_List + DC1_PW_List[i];
                            }
                        }

                        return;
                    }


                    // A full list shifts left, losing slot 0, and the new pair goes into slot 199.
                    // The instance arrays keep this new order, matching what is written back.
                    if (DC1_SSID_List[199] != "")
                    {
                        for (int i = 0; i < 199; i++)
                        {
                            DC1_SSID_List[i] = DC1_SSID_List[i + 1];
                            DC1_PW_List[i] = DC1_PW_List[i + 1];
                        }

                        DC1_SSID_List[199] = SSID;
                        DC1_PW_List[199] = PW;
                    }
                    else
                    {
                        for (int i = 0; i < 200; i++)
                        {
                            if (DC1_SSID_List[i] == "")
                            {
                                DC1_SSID_List[i] = SSID;
                                DC1_PW_List[i] = PW;
                                break;
                            }
                        }
                    }

                    Settings.DC1_SSID_List = "";
                    Settings.DC1_PW_List = "";

                    for (int i = 0; i < 200; i++)
                    {
                        if (i != 199)
                        {
                            Settings.DC1_SSID_List = Settings.DC1_SSID_List + DC1_SSID_List[i] + ",";
                            Settings.DC1_PW_List = Settings.DC1_PW_List + DC1_PW_List[i] + ",";
                        }
                        else
                        {
                            Settings.DC1_SSID_List = Settings.DC1_SSID_List + DC1_SSID_List[i];
                            Settings.DC1_PW_List = Settings.DC1_PW_List + DC1_PW_List[i];
                        }
                    }
                }
                else if (type == 1)
                {
                    //Find the current SSID and update the password
                    if (Array.IndexOf(Inv_SSID_List, SSID) > -1)
                    {
                        // The Inv branch also updates only the first matching slot before writing
                        // back.
                        for (int i = 0; i < 200; i++)
                        {
                            if (Inv_SSID_List[i] == SSID)
                            {
                                Inv_PW_List[i] = PW;
                                break;
                            }
                        }

                        Settings.Inv_SSID_List = "";
                        Settings.Inv_PW_List = "";

                        for (int i = 0; i < 200; i++)
                        {
                            if (i != 199)
                            {
                                Settings.Inv_SSID_List = Settings.Inv_SSID_List + Inv_SSID_List[i] + ",";
                                Settings.Inv_PW_List = Settings.Inv_PW_List + Inv_PW_List[i] + ",";
                            }
                            else
                            {
                                Settings.Inv_SSID_List = Settings.Inv_SSID_List + Inv_SSID_List[i];
                                Settings.Inv_PW_List = Settings.Inv_PW_List + Inv_PW_List[i];
                            }
                        }

                        return;
                    }

                    if (Inv_SSID_List[199] != "")
                    {
                        for (int i = 0; i < 199; i++)
                        {
                            Inv_SSID_List[i] = Inv_SSID_List[i + 1];
                            Inv_PW_List[i] = Inv_PW_List[i + 1];
                        }

                        Inv_SSID_List[199] = SSID;
                        Inv_PW_List[199] = PW;
                    }
                    else
                    {
                        for (int i = 0; i < 200; i++)
                        {
                            if (Inv_SSID_List[i] == "")
                            {
                                Inv_SSID_List[i] = SSID;
                                Inv_PW_List[i] = PW;
                                break;
                            }
                        }
                    }

                    Settings.Inv_SSID_List = "";
                    Settings.Inv_PW_List = "";

                    for (int i = 0; i < 200; i++)
                    {
                        if (i != 199)
                        {
                            Settings.Inv_SSID_List = Settings.Inv_SSID_List + Inv_SSID_List[i] + ",";
                            Settings.Inv_PW_List = Settings.Inv_PW_List + Inv_PW_List[i] + ",";
                        }
                        else
                        {
                            Settings.Inv_SSID_List = Settings.Inv_SSID_List + Inv_SSID_List[i];
                            Settings.Inv_PW_List = Settings.Inv_PW_List + Inv_PW_List[i];
                        }
                    }
                }
                else if (type == 2)
                {
                    //Find the current SSID and update the password
                    if (Array.IndexOf(Router_SSID_List, SSID) > -1)
                    {
                        // The Router branch also updates only the first matching slot before
                        // writing back.
                        for (int i = 0; i < 200; i++)
                        {
                            if (Router_SSID_List[i] == SSID)
                            {
                                Router_PW_List[i] = PW;
                                break;
                            }
                        }

                        Settings.Router_SSID_List = "";
                        Settings.Router_PW_List = "";

                        for (int i = 0; i < 200; i++)
                        {
                            if (i != 199)
                            {
                                Settings.Router_SSID_List = Settings.Router_SSID_List + Router_SSID_List[i] + ",";
                                Settings.Router_PW_List = Settings.Router_PW_List + Router_PW_List[i] + ",";
                            }
                            else
                            {
                                Settings.Router_SSID_List = Settings.Router_SSID_List + Router_SSID_List[i];
                                Settings.Router_PW_List = Settings.Router_PW_List + Router_PW_List[i];
                            }
                        }

                        return;
                    }

                    if (Router_SSID_List[199] != "")
                    {
                        for (int i = 0; i < 199; i++)
                        {
                            Router_SSID_List[i] = Router_SSID_List[i + 1];
                            Router_PW_List[i] = Router_PW_List[i + 1];
                        }

                        Router_SSID_List[199] = SSID;
                        Router_PW_List[199] = PW;
                    }
                    else
                    {
                        for (int i = 0; i < 200; i++)
                        {
                            if (Router_SSID_List[i] == "")
                            {
                                Router_SSID_List[i] = SSID;
                                Router_PW_List[i] = PW;
                                break;
                            }
                        }
                    }

                    Settings.Router_SSID_List = "";
                    Settings.Router_PW_List = "";

                    for (int i = 0; i < 200; i++)
                    {
                        if (i != 199)
                        {
                            Settings.Router_SSID_List = Settings.Router_SSID_List + Router_SSID_List[i] + ",";
                            Settings.Router_PW_List = Settings.Router_PW_List + Router_PW_List[i] + ",";
                        }
                        else
                        {
                            Settings.Router_SSID_List = Settings.Router_SSID_List + Router_SSID_List[i];
                            Settings.Router_PW_List = Settings.Router_PW_List + Router_PW_List[i];
                        }
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Returning true tells Xamarin.Forms the back press has been handled, so the hardware back
        /// button does not close this popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }


        /// <summary>
        /// Hides every numbered history row and unchecks its checkbox, then unchecks both
        /// auto-process checkboxes. Row controls are found by building their XAML names from an
        /// index.
        /// </summary>
        private void Clear_SSID_List()
        {
            // Rows 1 to 10 exist for DC1 and Inv and for the extra labels in the Router rows,
            // while the Router rows themselves go up to 30. Every built name must exist in the
            // page, or FindByName yields null and the property set throws.
            for (int j = 1; j <= 30; j++)
            {
                if (j <= 10)
                {
                    // FindByName searches the page's name scope, so the Inv rows can be reached
                    // through the DC1 section element too.
                    Stack_DC1_SSID_Section.FindByName<StackLayout>("Stack_DC1_SSID_" + j).IsVisible = false;
                    Stack_DC1_SSID_Section.FindByName<CheckBox>("CheckBox_DC1_SSID_" + j).IsChecked = false;

                    Stack_DC1_SSID_Section.FindByName<StackLayout>("Stack_Inv_SSID_" + j).IsVisible = false;
                    Stack_DC1_SSID_Section.FindByName<CheckBox>("CheckBox_Inv_SSID_" + j).IsChecked = false;

                    // The dotted separator and the other-SSID notice are looked up inside Router
                    // rows 1 to 10 only.
                    Stack_Router_SSID_Section.FindByName<StackLayout>("Stack_Router_SSID_" + j).FindByName<Label>("Seperate_Dotted_Line_" + j).IsVisible = false;
                    Stack_Router_SSID_Section.FindByName<StackLayout>("Stack_Router_SSID_" + j).FindByName<Label>("Other_SSID_Notification_" + j).IsVisible = false;
                }

                Stack_Router_SSID_Section.FindByName<StackLayout>("Stack_Router_SSID_" + j).IsVisible = false;
                Stack_Router_SSID_Section.FindByName<CheckBox>("CheckBox_Router_SSID_" + j).IsChecked = false;
            }

            // Both auto-process options are unchecked as part of the same reset.
            Checkbox_AutoProcess_Wifi.IsChecked = false;
            Checkbox_AutoProcess_RS485.IsChecked = false;
        }
    }
}
