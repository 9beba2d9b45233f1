/*
 * Shows a data collector's connection log as a numbered list of timestamped events, with one
 * picker that filters by inverter ID and another that picks the page. When the page appears, it
 * reads two Modbus values to decide which IDs to offer. It then posts a JSON request to the
 * collector's HTTP address and turns the reply into rows on the stack layout. The two picker
 * handlers repeat the same fetch-and-render steps with a new ID filter or page number. All three
 * share id_list, PageNum, events_data and the stack, and each reads Lang_Output, which the
 * constructor must fill first. A failed link read or an unusable reply ends in a failure row, and
 * the shared Refresh label is set to OFFLINE.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_History_ConnectionLog : ContentPage
    {
        // Lang 
        private string[] Lang_Output;
        /// <summary>
        /// Index roles are shared by all five tables. 0 is the page-number label and also the
        /// empty-log text. 1 is shown when loading fails, 2 is the Android tab title and 3 is the
        /// alert when no inverter is listed. 4 and 5 replace "Connected" and "Disconnect" in event
        /// text. Every table must keep this order and at least six entries.
        /// </summary>
        public string[] Lang_EN = new string[] { "Page Number:",
                                                  "NO CONNECTION",
                                                  "History",
                                                  "Please connect the data collector to an inverter first.",
                                                  "Connected",
                                                  "Disconnected"
                                                };
        /// <summary>
        /// Entry 3 of this table is English text. Entries 4 and 5 are the English words themselves,
        /// so when CH is selected the event replacement produces English wording. Entry 0 holds the
        /// same two roles as in the other tables: it fills PageNum_Label and is the only row shown
        /// when the reply has no events.
        /// </summary>
        public string[] Lang_CH = new string[] {
                                                 "無事件",
                                                 "無連線",
                                                 "履歷",
                                                 "This Data Collector is not connected to any inverter yet!, Please go to connection page to setup.",
                                                 "Connected",
                                                 "Disconnected"
                                                   };
        /// <summary>
        /// Entry 5 ends in a space, and that space is copied into every event text whose
        /// "Disconnect" is replaced while German is selected. Entries 1 and 2 are upper case, so
        /// the failure row and the Android tab title show upper-case text in this language.
        /// </summary>
        public string[] Lang_DE = new string[]  {"Seite:",
                                                 "KEINE VERBINDUNG",
                                                 "VERLAUF",
                                                 "Bitte verbinden Sie den Datenkollektor zuerst mit einem Wechselrichter.",
                                                 "Verbunden",
                                                 "Getrennt "
                                                   };
        /// <summary>
        /// The accented letters in entries 4 and 5 are held as ordinary .NET strings. They reach
        /// the labels as written, because the translation happens on the device after the reply has
        /// been read, not in the collector's text.
        /// </summary>
        public string[] Lang_FR = new string[]  {"Numéro de page:",
                                                 "PAS DE CONNEXION",
                                                 "HISTORIQUE",
                                                 "Veuillez d'abord connecter le collecteur de données à un onduleur.",
                                                 "Connecté",
                                                 "Déconnecté"
                                                  };
        /// <summary>
        /// Only this table and Lang_EN have a matching iOS tab icon. For JP, Change_Language picks
        /// History_Tab_JP.png, and entry 2 of this table is used only as the Android title.
        /// </summary>
        public string[] Lang_JP = new string[] {
                                                 "ページ番号:",
                                                 "未接続",
                                                 "履歷",
                                                 "このD1Jがパワコンと接続しておりません。接続画面に戻ってパワコンとの接続してください.",
                                                 "接続された",
                                                 "切断された"
                                                   };


        /// <summary>
        /// This reads Lang_Output, so it must run after the constructor has filled that array. On
        /// iOS only the tab icon changes and on Android only the title changes. Only EN and JP have
        /// their own icon images; every other language uses the EN image.
        /// </summary>
        void Change_Language()
        {


            // PageNum_Label is a XAML control, so this line works only because the constructor
            // calls InitializeComponent before Change_Language. Entry 0 is written once here and
            // is not refreshed by the handlers that reload the list.
            PageNum_Label.Text = Lang_Output[0];


            // Platforms other than iOS and Android reach neither branch, so on them only the label
            // text above is set and the tab keeps whatever icon and title the XAML gave it.
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Global.LanguageSet is read again here rather than derived from Lang_Output. The
                // icon therefore follows the setting at the moment the constructor runs, the same
                // moment at which Lang_Output was chosen.
                switch (Global.LanguageSet)
                {
                    case Global.language_EN:
                        Icon = "History_Tab_EN.png";
                        break;
                    case Global.language_JP:
                        Icon = "History_Tab_JP.png";
                        break;
                    default:
                        Icon = "History_Tab_EN.png";
                        break;
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                // In a Xamarin.Forms tabbed parent, a child page's Title is the text its tab
                // shows. Setting it here from entry 2 makes the Android tab carry the translated
                // word, while iOS relies on the icon image instead.
                Title = Lang_Output[2];
            }

        }



        /// <summary>
        /// Shape of the collector's JSON reply. The property names must match the keys "time" and
        /// "events". Entry n of time holds the seconds since 1970-01-01 for entry n of events.
        /// </summary>
        public class RES_Info
        {
            public List<string> time
            {
                get;
                set;
            }

            /// <summary>
            /// Each string here is the raw text of one event. The page's handlers swap the words
            /// "Connected" and "Disconnect" only in their own copies, so this list keeps the
            /// collector's wording for as long as events_data holds this object.
            /// </summary>
            public List<string> events
            {
                get;
                set;
            }

            /// <summary>
            /// Only the events are returned, joined with commas. string.Join throws on a null list,
            /// so this throws when called on no_res.
            /// </summary>
            public override string ToString()
            {
                string JSON_time = string.Join(",", time);
                string JSON_event = string.Join(",", events);
                return JSON_event;
            }
        }
        /// <summary>
        /// events_data holds the last reply fetched. no_res is the one shared object returned on
        /// every failure, and both of its lists stay null.
        /// </summary>
        RES_Info events_data;
        /// <summary>
        /// no_res is built once per page and handed out by reference. Any code that filled its
        /// lists would change what every later failed request returns, so the display code only
        /// reads it, and the read fails on the null list.
        /// </summary>
        RES_Info no_res = new RES_Info();



        /// <summary>
        /// Newtonsoft.Json serializes this from its public fields, so the field names are the JSON
        /// keys sent. With the defaults the body is
        /// {"url":"dc1_con_log","request":"all_connection_log","id":[0],"num":1}. Renaming a field
        /// changes what the collector receives.
        /// </summary>
        public class dc1_con_log_req
        {
            /// <summary>
            /// This text is sent as the "url" key of the body. PostRequest_Get_Con_Log sets it
            /// again to the same value when it builds each request, so changing only this default
            /// does not change what is sent.
            /// </summary>
            public string url = "dc1_con_log";
            public string request = "all_connection_log";
            /// <summary>
            /// Each request from this page replaces this list with id_list, which the page keeps at
            /// exactly one element. The serialized "id" key is therefore a one-number array such as
            /// [0] or [9].
            /// </summary>
            public List<int> id = new List<int>();
            /// <summary>
            /// Sent as "num". The page passes PageNum here, which is 1-based and comes from a
            /// picker that offers 1 to 10.
            /// </summary>
            public int num = 1;
        }

        /// <summary>
        /// id_list is the filter sent with every request. PageNum is 1-based and is set from the
        /// page picker.
        /// </summary>
        List<int> id_list = new List<int>();
        /// <summary>
        /// PageNum stays 1 until PageNum_PickerChanged runs. OnAppearing and id_PickerChanged both
        /// send its current value, so changing the ID filter keeps the page the user was on.
        /// </summary>
        int PageNum = 1;


        /// <summary>
        /// Lang_Output is filled before Change_Language reads it. The constructor then offers pages
        /// 1–10 and starts the id filter at 0, the "All" position.
        /// </summary>
        public DC1_History_ConnectionLog()
        {



            // InitializeComponent creates the XAML controls PageNum_Label, PageNum_Picker,
            // id_Picker and stack. Every line below that touches them must come after this call,
            // or the fields are still null.
            InitializeComponent();
            // The shared page marker is set as soon as the page object is built. This happens once
            // per construction, not each time the page appears again.
            Global.nowpage = 3;



            // Lang 
            switch (Global.LanguageSet)
            {
                case Global.language_EN:
                    // CopyString fills Lang_Output through ref. From here on, the labels and
                    // alerts read only Lang_Output, at indices 0 to 3. The event-word replacement
                    // in the handlers reads the Lang_xx tables directly, through its own switch on
                    // Global.LanguageSet.
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    break;
                case Global.language_CH:
                    // The CH table's entry 3 is English text, so the no-inverter alert is in
                    // English when this case is taken.
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    break;
                case Global.language_DE:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    break;
                case Global.language_FR:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    break;
                case Global.language_JP:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    break;
                // Any unrecognised language setting falls back to the English table.
                default:
                    // Lang_Output is never left null, so the later reads of Lang_Output[0] to [3]
                    // do not throw because of an unknown setting.
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    break;
            }
            Change_Language();
            // Lang 



            for (int j = 1; j <= 10; j++)
            {
                // Picker position p means page p + 1, and PageNum_PickerChanged relies on this
                // mapping.
                PageNum_Picker.Items.Add(j.ToString());
            }
            // Position 0 is page 1, which matches the starting PageNum of 1, so the picker and the
            // value sent with the first request agree.
            PageNum_Picker.SelectedIndex = 0;



            // This 0 matches picker position 0 ("All") and is sent until a different picker
            // position is chosen.
            id_list.Add(0);

        }



        /// <summary>
        /// Any exception from the link read gives 0xFF. Since that is not 10, OnAppearing treats a
        /// failed read like any other non-10 type and builds the list from the register-180 bitmap.
        /// </summary>
        protected byte Get_Connection_Type()
        {
            try
            {
                // A new Modbus object is made for this one read and then dropped. OnAppearing
                // creates its own instance for the second read, so nothing is shared between the
                // two link reads.
                Modbus modbus = new Modbus();
                // The call's result is not inspected here. The connection type is taken from byte
                // 10 of recievedata, the same position that OnAppearing later reads as the low
                // byte of the connected-ID bitmap.
                modbus.RecieveAndCheckd(1, 3, 101, 1);
                // If recievedata holds fewer than 11 bytes, this index throws and the catch below
                // returns 0xFF. That happens in the same way as a failed link read.
                return modbus.recievedata[10];
            }
            catch
            {
                return 0xFF;
            }
        }

        /// <summary>
        /// Only the array lengths are read, never the texts. With the tables as declared, Lang_EN,
        /// Lang_DE, Lang_FR and Lang_JP each hold six entries, so the condition is false and no
        /// alert appears.
        /// </summary>
        void Check_Language_Array()
        {
            try
            {
                // Only the lengths of EN, DE, FR and JP are compared; Lang_CH is not part of the
                // check. The alert is not awaited, so loading carries on behind it.
                if ((Lang_EN.Length != Lang_DE.Length) || (Lang_DE.Length != Lang_FR.Length) || (Lang_FR.Length != Lang_JP.Length))
                    DisplayAlert("", "Language loading complete", "OK");
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        /// <summary>
        /// This is async void, so an exception after an await cannot reach the caller; the whole
        /// load therefore sits in one try. The order is: connection type, then the connected-ID
        /// bitmap, then id_Picker, then the log fetch for id_list and PageNum, then the rows.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                // This check runs on every appearance of the page, not once at construction, so a
                // table changed at run time would be measured again each time.
                Check_Language_Array();
                // This item is cleared again a few lines below, so id_Picker ends with exactly one
                // "All" entry ahead of the IDs.
                id_Picker.Items.Add("All");

                // This instance is used only for the register-180 read below. Get_Connection_Type
                // creates and uses its own Modbus object.
                Modbus modbus = new Modbus();
                // The type is read before the picker is reset. A failure here does not stop the
                // method, because Get_Connection_Type catches internally and returns 0xFF, so the
                // next read still runs.
                byte connection_type = Get_Connection_Type();
                // Clearing here also removes IDs listed during an earlier appearance of the page.
                // Repeated visits therefore rebuild the list rather than adding to it.
                id_Picker.Items.Clear();



                // If this read throws, the catch shows Lang_Output[1] and no HTTP request is sent.
                modbus.RecieveAndCheckd(1, 3, 180, 1);
                // Only the first two of the 32 bytes are filled. The array length makes the
                // BitArray 256 bits long, of which the loop below looks at 16.
                byte[] recievedata_connected_id = new byte[32];
                // The two response bytes are stored in reverse order. recievedata[10] goes first
                // so it lands in bits 0–7 of the BitArray, and recievedata[9] goes second for bits
                // 8–15. Swapping these lines would shift every listed ID by eight.
                recievedata_connected_id[0] = modbus.recievedata[10];
                recievedata_connected_id[1] = modbus.recievedata[9];

                // "All" is added right after the clear, so position 0 is "All" whenever the ID
                // loop below runs. The later SelectedIndex = 0 and the 0 in id_list both rely on
                // this.
                id_Picker.Items.Add("All");

                // Get the IDs that is probably connected. 


                if (connection_type != 10)
                {
                    // The selection is dropped while the IDs are added. It is set back to position
                    // 0 after the single-item check, so the picker ends on "All" in both branches.
                    id_Picker.SelectedIndex = -1;
                    // BitArray reads each byte least-significant bit first, so bit k stands for
                    // inverter ID k + 1. Byte 0 (from recievedata[10]) covers IDs 1–8 and byte 1
                    // (from recievedata[9]) covers IDs 9–16. For example, recievedata[10] = 0x05
                    // and recievedata[9] = 0x01 set bits 0, 2 and 8, which adds the items "1", "3"
                    // and "9".
                    BitArray all_bit_idcheck = new BitArray(recievedata_connected_id);
                    // Bits 0–15 are tested, so IDs 1–16 can be listed. The other 30 zero bytes of
                    // the array are never read.
                    for (int k = 0; k < 16; k++)
                    {
                        if (all_bit_idcheck[k])
                        {
                            // IDs are added in ascending order and only for set bits, so picker
                            // position n is not always ID n. With IDs 1, 3 and 9, position 3 holds
                            // "9". For this reason id_PickerChanged sends the item text and not
                            // the index.
                            id_Picker.Items.Add((k + 1).ToString());
                        }
                    }
                }
                else
                {
                    // Type 10 lists no IDs, so the single-item check below also applies and the
                    // alert is shown.
                    id_Picker.IsEnabled = false;
                }


                // Only "All" being present means either no bit among the first 16 was set or the
                // type was 10. In that case the picker is locked and Lang_Output[3] is shown in an
                // alert that is not awaited.
                if (id_Picker.Items.Count == 1)
                {
                    id_Picker.IsEnabled = false;
                    // The third argument is the cancel-button text and is passed as an empty
                    // string. Because the call is not awaited, the log request below starts while
                    // the alert is still open.
                    DisplayAlert("", Lang_Output[3], "");
                }
                // This selects "All" at position 0, which matches the 0 already in id_list.
                id_Picker.SelectedIndex = 0;


                // PostRequest_Get_Con_Log catches its own exceptions, so a network failure appears
                // here as the no_res object rather than as an exception at this await. The code
                // after the await runs on the UI thread, so the stack changes below are made
                // there.
                var res1 = await PostRequest_Get_Con_Log(id_list, PageNum);


                // The reply is kept in the field, so the last result stays on the page object
                // after this method returns. Each of the three loaders overwrites it with its own
                // reply.
                events_data = res1;


                Modbus modbus2 = new Modbus();
                // i1 will hold the number of events in the reply, and j is an offset that stays 0
                // in this method. i is the 1-based row number shown to the user and grows by one
                // per row.
                int i1 = 0;
                int j = 0;
                int i = 1;
                // epoch1 holds the seconds value of the entry being converted in the loop below
                // and is reassigned for each entry.
                double epoch1 = 0;

                // PostRequest_Get_Con_Log returns no_res on any HTTP, timeout or parse failure,
                // and no_res has null lists. Reading events.Count on it throws, and the catch
                // below then shows Lang_Output[1] and sets OFFLINE. A body of "null" or a reply
                // without an "events" key ends the same way.
                i1 = events_data.events.Count;
                j = 0;
                // Old rows are removed only after the reply has arrived, so the previous list
                // stays visible while the request is pending.
                stack.Children.Clear();
                // 無事件
                if (i1 == 0)
                {
                    // An empty events list yields this single row and never touches the time list.
                    // In that case a missing or shorter time list causes no error.
                    stack.Children.Add(new StackLayout
                    {
                        Children = { new Label { Text = Lang_Output[0] } }
                    });
                }
                else
                {
                    // Both arrays are sized from the events count. The time list must therefore
                    // hold at least i1 entries, or the loop below throws
                    // ArgumentOutOfRangeException and the catch shows the failure row.
                    string[] datetime_localtime = new string[i1];
                    // events_con holds its own copy of the texts, so the translation below does
                    // not change events_data.events.
                    string[] events_con = new string[i1];
                    // This first pass converts every entry before any row is added. A bad time
                    // value anywhere in the reply therefore leaves the cleared stack with only the
                    // failure row.
                    for (int i3 = 0; i3 < i1; i3++)
                    {
                        epoch1 = Convert.ToDouble(events_data.time[i3]);
                        // No time-zone conversion is applied here. The seconds are added to
                        // 1970-01-01 and shown as they are, so 86400 gives 1970/01/02 00:00:00. A
                        // value too large for TimeSpan or DateTime throws and goes to the offline
                        // catch.
                        DateTime currentDateTime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(epoch1));
                        // An epoch of exactly 0 gets an empty timestamp rather than 1970/01/01
                        // 00:00:00.
                        if (epoch1 == 0)
                        {
                            datetime_localtime[i3] = "";
                        }
                        else
                        {
                            // In a .NET custom format, "/" and ":" are replaced by the current
                            // culture's date and time separators. The output is therefore not
                            // always slash- and colon-separated.
                            datetime_localtime[i3] = currentDateTime.ToString(("yyyy/MM/dd HH:mm:ss"));
                        }
                        events_con[i3] = events_data.events[i3];
                    }
                    // Rows are built from the last entry of the reply back to the first. The last
                    // entry is shown as number 1, and i counts the rows shown.
                    for (int i2 = i1 - 1; i2 >= 0; i2--)
                    {
                        // With j at 0, the index j + i2 is just i2, so row number i shows entry i1
                        // - i. For three entries, rows 1, 2 and 3 show entries 2, 1 and 0.
                        if ((j + i2) < i1)
                        {
                            // Row numbers 1–9 get two extra leading spaces in place of the missing
                            // second digit, so "  9. " roughly lines up with "10. ". Apart from
                            // that, both branches build the same row.
                            if (i < 10)
                            {
                                // The event words follow Global.LanguageSet as it is now, while
                                // the labels use Lang_Output, which was chosen when the page was
                                // built. If the setting changes in between, the two can be in
                                // different languages.
                                switch (Global.LanguageSet)
                                {
                                    case Global.language_EN:
                                        // String.Replace here is ordinal and case-sensitive, so
                                        // "Connected" does not match inside "Disconnected". The
                                        // "Disconnect" pass runs on the result of the first pass.
                                        // This is harmless only while no Lang_xx[4] text contains
                                        // "Disconnect".
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4] );
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                        break;
                                    case Global.language_CH:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_CH[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_CH[5]);
                                        break;
                                    case Global.language_DE:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_DE[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_DE[5]);
                                        break;
                                    case Global.language_FR:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_FR[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_FR[5]);
                                        break;
                                    // Each index is visited once by this loop, so each entry is
                                    // translated once and the result is written back into
                                    // events_con before the row uses it.
                                    case Global.language_JP:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_JP[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_JP[5]);
                                        break;
                                    default:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                        break;
                                }


                                // Each event becomes its own StackLayout holding a header label
                                // with the number and time, a smaller label with the event text,
                                // and a separator line one unit high.
                                stack.Children.Add(new StackLayout()
                                {

                                    Padding = 4,
                                    Spacing = 2,
                                    Children = {
                                           new Label {
                                                  // For row 3 with an epoch of 0, the header reads "
                                                  // 3. " and nothing after it, because the timestamp
                                                  // for 0 is the empty string.
                                                  Text = "  " + i.ToString() + ". " + datetime_localtime[(j + i2)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },

  }
                                });



                            }
                            else
                            {

                                // The translation and the row are the same as in the i < 10
                                // branch. Only the header differs, because it has no leading
                                // spaces.
                                switch (Global.LanguageSet)
                                {
                                    case Global.language_EN:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                        break;
                                    case Global.language_CH:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_CH[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_CH[5]);
                                        break;
                                    case Global.language_DE:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_DE[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_DE[5]);
                                        break;
                                    case Global.language_FR:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_FR[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_FR[5]);
                                        break;
                                    case Global.language_JP:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_JP[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_JP[5]);
                                        break;
                                    default:
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                        events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                        break;
                                }


                                stack.Children.Add(new StackLayout()
                                {
                                    Padding = 4,
                                    Spacing = 2,
                                    Children = {
                                          new Label {
                                                  // From row 10 on, the number has two digits and no
                                                  // padding. Row 10 with an epoch of 86400 starts "10.
                                                  // " followed by the formatted date.
                                                  Text = i.ToString() + ". "  + datetime_localtime[(j + i2)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },
  }
                                });

                            }
                        }
                        else
                        {

                            // In this branch the entry is addressed as j + i2 - i1, that is, i1
                            // places back from j + i2. The translation and row layout match the
                            // branch above.
                            if (i < 10)
                                {
                                    switch (Global.LanguageSet)
                                    {
                                        case Global.language_EN:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                        case Global.language_CH:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_CH[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_CH[5]);
                                            break;
                                        case Global.language_DE:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_DE[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_DE[5]);
                                            break;
                                        case Global.language_FR:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_FR[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_FR[5]);
                                            break;
                                        case Global.language_JP:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_JP[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_JP[5]);
                                            break;
                                        default:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                    }

                                    stack.Children.Add(new StackLayout
                                    {
                                        Padding = 4,
                                        Spacing = 2,
                                        Children = {
                                           new Label {
                                                      Text = "  " + i.ToString() + ". " + datetime_localtime[(j + i2 - i1)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2 - i1)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },
  }
                                    });
                                }
                                else
                                {

                                    switch (Global.LanguageSet)
                                    {
                                        case Global.language_EN:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                        case Global.language_CH:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_CH[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_CH[5]);
                                            break;
                                        case Global.language_DE:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_DE[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_DE[5]);
                                            break;
                                        case Global.language_FR:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_FR[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_FR[5]);
                                            break;
                                        case Global.language_JP:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_JP[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_JP[5]);
                                            break;
                                        default:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                    }

                                    stack.Children.Add(new StackLayout()
                                    {
                                        Padding = 4,
                                        Spacing = 2,
                                        Children = {
                                       new Label {
                                                  Text = i.ToString() + ". "  + datetime_localtime[(j + i2 - i1)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2 - i1)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },
  }
                                    });
                                }
                            }
                        // i grows once per visited entry, so after the loop the last row number
                        // equals the number of events in the reply.
                        i++;
                    }
                }

                // This is reached only when the whole load succeeds; the catch path does not call
                // the base method.
                base.OnAppearing();
            }
            catch (Exception)
            {
                // Every failure above, from the link reads or from handling the reply, ends here.
                // firstopen is cleared and the shared Global.Refresh label reads OFFLINE.
                if (Global.firstopen == true)
                {
                    // The flag ends up false on this path whether or not it was set before.
                    Global.firstopen = false;
                }


                // Global.Refresh is a shared static label. This text stays on it until other code
                // sets it again.
                Global.Refresh.Text = "OFFLINE";

                // The stack is not cleared in this path, so anything already on it stays above the
                // failure text.
                stack.Children.Add(new StackLayout
                {
                    Children = { new Label { Text = Lang_Output[1] } }
                });
            }
        }

        void TapHomePage(object sender, EventArgs args)
        {
        }




        /// <param name="num">PageNum</param>
        async Task<RES_Info> PostRequest_Get_Con_Log(List<int> id, int num)
        {
            // This method does not throw to the caller. Exceptions, timeouts and non-success
            // status codes all return no_res. A success status whose body deserializes to null
            // returns null.
            try
            {
                // url and request keep their fixed values; only id and num vary between calls.
                var dc1_con_log_req = new dc1_con_log_req { url = "dc1_con_log", id = id, num = num };
                // Serialization runs on a thread-pool task through Task.Run, and the await returns
                // the JSON string. The request object was built from the caller's list just before
                // this, so the ID sent is the one in the list at this point.
                string json = await Task.Run(() => JsonConvert.SerializeObject(dc1_con_log_req));

                // A new HttpClient with a 5-second timeout is made for each request. A timeout
                // surfaces as TaskCanceledException and is caught below. Global.DC1_IP is used as
                // the full request URI.
                var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };
                // StringContent sets the Content-Type header to application/json with a UTF-8
                // charset, the same encoding the JSON text is written in.
                HttpContent httpContent = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                // Do the actual request and await the response
                var httpResponse = await httpClient.PostAsync(Global.DC1_IP, httpContent);

                // If the response contains content we want to read it!
                if (httpResponse.IsSuccessStatusCode)
                {
                    // The body is read only for a success status. For other statuses it is never
                    // read, and the method falls through to return no_res.
                    string responseContent = await httpResponse.Content.ReadAsStringAsync();
                    // With the default Newtonsoft.Json settings, keys not in RES_Info are ignored
                    // and missing keys leave the matching list null. A reply lacking "events"
                    // therefore fails later at events.Count, not here.
                    var response = JsonConvert.DeserializeObject<RES_Info>(responseContent);

                    // The caller gets a new RES_Info for each successful reply, so, unlike no_res,
                    // its lists belong to that reply alone.
                    return response;

                }
                // A status outside the 2xx range gives the shared no_res, and the callers treat it
                // the same way as a network failure.
                return no_res;
            }
            catch (Exception ex)
            {
                // Every exception type ends here, including TaskCanceledException from the
                // 5-second timeout, HttpRequestException and Newtonsoft.Json parse errors, and
                // each gives the shared no_res.
                return no_res;
            }

        }








        /// <summary>
        /// Each selection sends a one-element id list and reloads the current PageNum. The inner
        /// catch shows the failure text; the outer one only swallows errors raised while building
        /// the id list.
        /// </summary>
        async void id_PickerChanged(object sender, EventArgs e)
        {
            try
            {
                // A new list object is made each time, so the list handed to an earlier request is
                // left as it was rather than cleared underneath it.
                id_list = new List<int>();
                // The request carries the ID text of the chosen item. Position 0 is the "All"
                // entry, sent as 0, which matches the 0 the constructor puts in id_list. A
                // SelectedIndex of -1 (nothing selected) makes the item lookup throw. The outer
                // catch swallows that, so the list on screen stays as it was.
                id_list.Add(Convert.ToByte(id_Picker.SelectedIndex == 0 ? "0" : id_Picker.Items[id_Picker.SelectedIndex]));

                // Here the stack is cleared before the request, unlike in OnAppearing, so the list
                // is empty while waiting.
                stack.Children.Clear();

                try
                {
                    // For example, with items All, 1, 3 and 9 and position 3 chosen, id_list is
                    // [9] and the current PageNum is sent unchanged. Convert.ToByte above limits
                    // the ID to 0–255, and the listed IDs are 1 to 16.
                    var res1 = await PostRequest_Get_Con_Log(id_list, PageNum);


                    // The new reply replaces events_data for the whole page, so the field now
                    // reflects this ID filter rather than the one OnAppearing used.
                    events_data = res1;


                    Modbus modbus2 = new Modbus();
                    int i1 = 0;
                    int j = 0;
                    int i = 1;
                    double epoch1 = 0;

                    // Reply handling and row building are the same as in OnAppearing. The null
                    // lists of no_res throw here and lead to the inner catch.
                    i1 = events_data.events.Count;
                    j = 0;
                    // Clearing again after the await removes anything another handler added to the
                    // stack while this request was pending, so only this reply's rows are shown.
                    stack.Children.Clear();
                    // 無事件
                    if (i1 == 0)
                    {
                        stack.Children.Add(new StackLayout
                        {
                            Children = { new Label { Text = Lang_Output[0] } }
                        });
                    }
                    else
                    {
                        string[] datetime_localtime = new string[i1];
                        string[] events_con = new string[i1];
                        for (int i3 = 0; i3 < i1; i3++)
                        {
                            // As in OnAppearing, a null time entry converts to 0 and shows no
                            // timestamp, while a non-numeric entry throws and leads to the inner
                            // catch.
                            epoch1 = Convert.ToDouble(events_data.time[i3]);
                            DateTime currentDateTime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(epoch1));
                            if (epoch1 == 0)
                            {
                                datetime_localtime[i3] = "";
                            }
                            else
                            {
                                datetime_localtime[i3] = currentDateTime.ToString(("yyyy/MM/dd HH:mm:ss"));
                            }
                            events_con[i3] = events_data.events[i3];
                        }
                        for (int i2 = i1 - 1; i2 >= 0; i2--)
                        {
                            if ((j + i2) < i1)
                            {
                                // The header gets two leading spaces for rows 1 to 9 and none from
                                // row 10 on, as in OnAppearing.
                                if (i < 10)
                                {
                                    switch (Global.LanguageSet)
                                    {
                                        case Global.language_EN:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                        case Global.language_CH:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_CH[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_CH[5]);
                                            break;
                                        case Global.language_DE:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_DE[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_DE[5]);
                                            break;
                                        case Global.language_FR:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_FR[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_FR[5]);
                                            break;
                                        case Global.language_JP:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_JP[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_JP[5]);
                                            break;
                                        default:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                    }




                                    stack.Children.Add(new StackLayout()
                                    {

                                        Padding = 4,
                                        Spacing = 2,
                                        Children = {
                                           new Label {
                                                  Text = "  " + i.ToString() + ". " + datetime_localtime[(j + i2)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },

  }
                                    });
                                }
                                else
                                {

                                    switch (Global.LanguageSet)
                                    {
                                        case Global.language_EN:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                        case Global.language_CH:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_CH[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_CH[5]);
                                            break;
                                        case Global.language_DE:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_DE[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_DE[5]);
                                            break;
                                        case Global.language_FR:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_FR[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_FR[5]);
                                            break;
                                        case Global.language_JP:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_JP[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_JP[5]);
                                            break;
                                        default:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                    }




                                    stack.Children.Add(new StackLayout()
                                    {
                                        Padding = 4,
                                        Spacing = 2,
                                        Children = {
                                          new Label {
                                                  Text = i.ToString() + ". "  + datetime_localtime[(j + i2)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },
  }
                                    });
                                }
                            }
                            else
                            {

                                if (i < 10)
                                {
                                    switch (Global.LanguageSet)
                                    {
                                        case Global.language_EN:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                        case Global.language_CH:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_CH[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_CH[5]);
                                            break;
                                        case Global.language_DE:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_DE[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_DE[5]);
                                            break;
                                        case Global.language_FR:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_FR[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_FR[5]);
                                            break;
                                        case Global.language_JP:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_JP[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_JP[5]);
                                            break;
                                        default:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                    }


                                    stack.Children.Add(new StackLayout
                                    {
                                        Padding = 4,
                                        Spacing = 2,
                                        Children = {
                                           new Label {
                                                  Text = "  " + i.ToString() + ". " + datetime_localtime[(j + i2 - i1)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2 - i1)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },
  }
                                    });
                                }
                                else
                                {

                                    switch (Global.LanguageSet)
                                    {
                                        case Global.language_EN:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                        case Global.language_CH:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_CH[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_CH[5]);
                                            break;
                                        case Global.language_DE:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_DE[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_DE[5]);
                                            break;
                                        case Global.language_FR:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_FR[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_FR[5]);
                                            break;
                                        case Global.language_JP:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_JP[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_JP[5]);
                                            break;
                                        default:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                    }


                                    stack.Children.Add(new StackLayout()
                                    {
                                        Padding = 4,
                                        Spacing = 2,
                                        Children = {
                                       new Label {
                                                  Text = i.ToString() + ". "  + datetime_localtime[(j + i2 - i1)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2 - i1)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },
  }
                                    });
                                }
                            }
                            i++;
                        }
                    }

                    // The base OnAppearing is called here after a successful reload, as at the end
                    // of OnAppearing. The failure path below does not call it.
                    base.OnAppearing();
                }
                catch (Exception ex)
                {
                    if (Global.firstopen == true)
                    {
                        Global.firstopen = false;
                    }


                    // The shared label reads OFFLINE after a failed filter change, just as after a
                    // failed first load.
                    Global.Refresh.Text = "OFFLINE";



                    // Unlike the catch in OnAppearing, this path clears the stack first, so the
                    // failure row is the only thing left on the page.
                    stack.Children.Clear();

                    stack.Children.Add(new StackLayout
                    {
                        Children = { new Label { Text = Lang_Output[1] } }
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Picker position p requests page p + 1 for the current id_list. Rows are cleared only
        /// once the reply is in, and the failure path does not clear them.
        /// </summary>
        async void PageNum_PickerChanged(object sender, EventArgs e)
        {
            try
            {
                // A SelectedIndex of -1 gives page 0 here rather than an exception, because -1 + 1
                // is 0.
                PageNum = Convert.ToByte(PageNum_Picker.SelectedIndex + 1);
                try
                {
                    // id_list holds whatever the last ID selection left, or the constructor's 0,
                    // so paging keeps the chosen inverter filter. PageNum is at most 10, because
                    // the picker offers positions 0 to 9.
                    var res1 = await PostRequest_Get_Con_Log(id_list, PageNum);


                    // events_data now holds this page's reply. A later ID change sends the same
                    // PageNum, so it reloads this page for the new ID.
                    events_data = res1;


                    Modbus modbus2 = new Modbus();
                    int i1 = 0;
                    int j = 0;
                    int i = 1;
                    double epoch1 = 0;

                    // The same no_res and index rules as in OnAppearing apply: null lists, a short
                    // time list or unparsable epochs all end in the catch below.
                    i1 = events_data.events.Count;
                    j = 0;
                    stack.Children.Clear();
                    // 無事件
                    if (i1 == 0)
                    {
                        stack.Children.Add(new StackLayout
                        {
                            Children = { new Label { Text = Lang_Output[0] } }
                        });
                    }
                    else
                    {
                        string[] datetime_localtime = new string[i1];
                        string[] events_con = new string[i1];
                        for (int i3 = 0; i3 < i1; i3++)
                        {
                            // TimeSpan.FromSeconds takes fractional seconds, but the format below
                            // prints whole seconds, so 86400.5 shows the same text as 86400.
                            epoch1 = Convert.ToDouble(events_data.time[i3]);
                            DateTime currentDateTime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(epoch1));
                            if (epoch1 == 0)
                            {
                                datetime_localtime[i3] = "";
                            }
                            else
                            {
                                datetime_localtime[i3] = currentDateTime.ToString(("yyyy/MM/dd HH:mm:ss"));
                            }
                            events_con[i3] = events_data.events[i3];
                        }
                        for (int i2 = i1 - 1; i2 >= 0; i2--)
                        {
                            if ((j + i2) < i1)
                            {
                                if (i < 10)
                                {
                                    switch (Global.LanguageSet)
                                    {
                                        case Global.language_EN:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                        case Global.language_CH:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_CH[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_CH[5]);
                                            break;
                                        case Global.language_DE:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_DE[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_DE[5]);
                                            break;
                                        case Global.language_FR:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_FR[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_FR[5]);
                                            break;
                                        case Global.language_JP:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_JP[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_JP[5]);
                                            break;
                                        default:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                    }




                                    stack.Children.Add(new StackLayout()
                                    {

                                        Padding = 4,
                                        Spacing = 2,
                                        Children = {
                                           new Label {
                                                  Text = "  " + i.ToString() + ". " + datetime_localtime[(j + i2)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },

  }
                                    });
                                }
                                else
                                {

                                    switch (Global.LanguageSet)
                                    {
                                        case Global.language_EN:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                        case Global.language_CH:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_CH[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_CH[5]);
                                            break;
                                        case Global.language_DE:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_DE[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_DE[5]);
                                            break;
                                        case Global.language_FR:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_FR[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_FR[5]);
                                            break;
                                        case Global.language_JP:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_JP[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_JP[5]);
                                            break;
                                        default:
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2)] = events_con[(j + i2)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                    }




                                    stack.Children.Add(new StackLayout()
                                    {
                                        Padding = 4,
                                        Spacing = 2,
                                        Children = {
                                          new Label {
                                                  Text = i.ToString() + ". "  + datetime_localtime[(j + i2)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },
  }
                                    });
                                }
                            }
                            else
                            {

                                if (i < 10)
                                {
                                    switch (Global.LanguageSet)
                                    {
                                        case Global.language_EN:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                        case Global.language_CH:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_CH[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_CH[5]);
                                            break;
                                        case Global.language_DE:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_DE[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_DE[5]);
                                            break;
                                        case Global.language_FR:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_FR[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_FR[5]);
                                            break;
                                        case Global.language_JP:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_JP[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_JP[5]);
                                            break;
                                        default:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                    }


                                    stack.Children.Add(new StackLayout
                                    {
                                        Padding = 4,
                                        Spacing = 2,
                                        Children = {
                                           new Label {
                                                  Text = "  " + i.ToString() + ". " + datetime_localtime[(j + i2 - i1)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2 - i1)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },
  }
                                    });
                                }
                                else
                                {

                                    switch (Global.LanguageSet)
                                    {
                                        case Global.language_EN:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                        case Global.language_CH:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_CH[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_CH[5]);
                                            break;
                                        case Global.language_DE:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_DE[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_DE[5]);
                                            break;
                                        case Global.language_FR:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_FR[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_FR[5]);
                                            break;
                                        case Global.language_JP:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_JP[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_JP[5]);
                                            break;
                                        default:
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Connected", Lang_EN[4]);
                                            events_con[(j + i2 - i1)] = events_con[(j + i2 - i1)].Replace("Disconnect", Lang_EN[5]);
                                            break;
                                    }


                                    stack.Children.Add(new StackLayout()
                                    {
                                        Padding = 4,
                                        Spacing = 2,
                                        Children = {
                                       new Label {
                                                  Text = i.ToString() + ". "  + datetime_localtime[(j + i2 - i1)],
                                                  FontSize = 14,
                                                  TextColor = Color.FromHex("446E94")
                                              },
                                              new Label {
                                                  Text = "        " + events_con[(j + i2 - i1)],
                                                  FontSize = 12,
                                                  TextColor = Color.FromHex("0086FF")
                                              },
                                              new BoxView { Color = Color.FromHex("A7BDD1"),HeightRequest = 1, WidthRequest = 700 },
  }
                                    });
                                }
                            }
                            i++;
                        }
                    }

                    // After a successful page change the base OnAppearing runs again, as in the
                    // other two loaders.
                    base.OnAppearing();
                }
                catch (Exception ex)
                {
                    if (Global.firstopen == true)
                    {
                        Global.firstopen = false;
                    }


                    // A failed page change marks the shared label OFFLINE in the same way as the
                    // other loaders.
                    Global.Refresh.Text = "OFFLINE";



                    // When the failure comes before the clear above, for example at events.Count
                    // on no_res, the previous page's rows stay and this failure row is added below
                    // them.
                    stack.Children.Add(new StackLayout
                    {
                        Children = { new Label { Text = Lang_Output[1] } }
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so it never navigates away from this
        /// page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Returning true tells Xamarin.Forms that the press has been handled, so no navigation
            // takes place.
            return true;
        }







    }


}
