/*
 * Shows the event log of one or all inverters behind a data collector, and asks the collector to
 * write that log to USB. OnAppearing first probes the collector over Modbus; if the probe fails,
 * it opens the WiFi_Control_Center popup and waits until it closes. Otherwise it posts JSON
 * requests for the RS485 and WiFi device lists, fills id_Picker with "All" followed by the sorted
 * ids of linked devices, and sets the selection to "All". id_PickerChanged reads 30 three-register
 * event records per inverter from register 10800 and orders them by time. It then rebuilds the
 * numbered rows in stack, or shows the Lang_Output offline text if a read throws.
 * Btn_Download_Clicked posts a "sortbytime" request and maps the returned Status code to a
 * message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using System.Linq;

namespace Modbusbutton3
{
    public partial class DC1_History_EventLogPage : ContentPage
    {
        /// <summary>
        /// Re-entry guard for OnAppearing: set while it runs and cleared on every exit path, so an
        /// overlapping appearance returns at once instead of reloading the picker twice.
        /// </summary>
        bool Is_OnAppearing = false;
        /// <summary>
        /// Byte read from the collector by Get_Connection_Type in OnAppearing (0xff if the read
        /// failed); id_PickerChanged does nothing while it equals 10.
        /// </summary>
        byte Connection_Type;
        /// <summary>
        /// Inverter id chosen in id_Picker; id_PickerChanged stores 0 when the "All" entry at index
        /// 0 is picked, and 0 then selects the merged path.
        /// </summary>
        ushort id_val = 1;
        /// <summary>
        /// JSON shape of the "all_info_rs485" reply; the lists are parallel, so index i of sn,
        /// con_status, check_con and id all describe the same device.
        /// </summary>
        public class RS485_Info
        {
            public List<System.String> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
        }
        /// <summary>
        /// Last list fetched in OnAppearing; the local of the same name there is copied into this
        /// field.
        /// </summary>
        RS485_Info rs485_data;
        /// <summary>
        /// Returned by PostRequest_all_info_rs485 on any failure; its lists are never set and stay
        /// null, so reading id.Count on it throws and OnAppearing falls into its offline handling.
        /// </summary>
        RS485_Info RS485_Info_no_result = new RS485_Info();
        /// <summary>
        /// JSON shape of the "all_info_wifi" reply; same parallel lists as RS485_Info plus pw.
        /// </summary>
        public class WiFi_Info
        {
            public List<System.String> sn { get; set; }
            public List<int> con_status { get; set; }
            public List<int> check_con { get; set; }
            public List<int> id { get; set; }
            public List<System.String> pw { get; set; }


            /// <summary>
            /// Builds a multi-line dump of all five lists; it throws if any list is null, as in
            /// WiFi_Info_no_result.
            /// </summary>
            public override String ToString()
            {
                String snString = "";
                String con_statusString = "";
                String check_conString = "";
                String idString = "";
                String pwString = "";

                // Unlike the String.Join lines below, this loop leaves a trailing comma: sn
                // ["A","B"] gives "A,B," while id [1,2] gives "1,2".
                foreach (String entry in sn)
                {
                    snString += entry + ",";
                }
                con_statusString = String.Join(",", con_status);
                check_conString = String.Join(",", check_con);
                idString = String.Join(",", id);
                pwString = String.Join(",", pw);

                return " sn: " + snString + "\n con_status: " + con_statusString + "\n check_con: " + check_conString + "\n id: " + idString + "\n pw: " + pwString;
            }
        }
        WiFi_Info wifi_data;
        WiFi_Info WiFi_Info_no_result = new WiFi_Info();
        /// <summary>
        /// con_status of each linked device, appended in the same order as the ids added to
        /// id_Picker and swapped alongside them during the id sort in OnAppearing.
        /// </summary>
        List<int> connectornot = new List<int>();
        /// <summary>
        /// Active language table chosen in the constructor: [0] no-event text, [1] offline text,
        /// [2] Android title, [3] no-inverter warning, [4] reserved text matched in event messages,
        /// [5] prompt shown before opening WiFi_Control_Center.
        /// </summary>
        String[] Lang_Output;

        /// <summary>
        /// Every language table must keep the same six-slot order, because code reads Lang_Output
        /// by fixed index.
        /// </summary>
        public String[] Lang_EN = { "No Event", "NO CONNECTION ", "ERROR LOG", "Please connect the data collector to an inverter first.", "Reserved", "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection."};
        public String[] Lang_CH = { "無事件", "無連線", "履歷", "This Data Collector is not connected to any inverter yet!, Please go to connection page to setup.", "Reserved", "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection."};
        public String[] Lang_DE = { "Keine Ereignisse", "KEINE VERBINDUNG", "FEHLERPROTOKOLL", "Bitte verbinden Sie den Datenkollektor zuerst mit einem Wechselrichter.", "Reserviert", "Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Datenkollektor weiter." };
        public String[] Lang_FR = { "Pas d'événements", "PAS DE CONNEXION", "JOURNAL DES ERREURS", "Veuillez d'abord connecter le collecteur de données à un onduleur.", "Reservé", "Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion du collecteur de données." };
        public String[] Lang_JP = { "イベントなし", "未接続", "エラー履歴", "このD1Jがパワコンと接続しておりません。接続画面に戻ってパワコンとの接続してください。", "予約済み", "Click on 'OK'. The APP will automatically direct you to the page for Data Collector connection.", };
        /*----------------------------------------------Constructor Function-----------------------------------------------*/
        public DC1_History_EventLogPage()
        {
            InitializeComponent();
            Global.nowpage = 3;//now is DC1_History_EventLogPage
            // Global.LanguageSet 0–4 selects EN, CH, DE, FR, JP; any other value falls back to
            // English.
            switch (Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    break;
                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    break;
                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    break;
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    break;
            }
            // On iOS the page shows an icon instead of a title; only Japanese (4) has its own
            // image, and every other language uses the English one.
            if (Device.RuntimePlatform == "iOS")
            {
                switch (Global.LanguageSet)
                {
                    case 0:
                        this.Icon = "Error_Event_Log_EN.png";
                        break;
                    case 4:
                        this.Icon = "Error_Event_Log_JP.png";
                        break;
                    default:
                        this.Icon = "Error_Event_Log_EN.png";
                        break;
                }
            }
            else if (Device.RuntimePlatform == "Android")
            {
                // On Android the localized "ERROR LOG" text becomes the page title.
                Title = Lang_Output[2];
            }
        }

        /// <summary>
        /// Rebuilds the event list for the selected picker entry: index 0 merges all inverters and
        /// numbers rows oldest first, and any other index shows that single inverter's log. Modbus
        /// errors in the inner try show the offline label; anything else is caught and ignored by
        /// the outer catch.
        /// </summary>
        private async void id_PickerChanged(object sender, EventArgs e)
        {
            // Connection type 10 disables event loading entirely; the list keeps whatever it
            // showed before.
            if (Connection_Type == 10)
                return;

            try
            {
                // Index 0 is always "All", because OnAppearing inserts it in front of the sorted
                // ids; the other items are numeric id strings.
                if (id_Picker.SelectedIndex == 0)
                {
                    id_val = 0;
                }
                else
                {
                    id_val = Convert.ToUInt16(id_Picker.Items[id_Picker.SelectedIndex]);
                }
                stack.Children.Clear();
                try
                {
                    if (id_val == 0)
                    {
                        Modbus tcp = new Modbus();
                        // Upper bound of merged records, at 30 per inverter; the picker count
                        // minus one skips the "All" entry, so three inverters give 30 * 3 = 90.
                        int count = 30 * (id_Picker.Items.Count - 1);
                        int count2 = 0;
                        int sno = 1;
                        // One-register read before REFRESH is set; if it throws, the catch below
                        // marks the page OFFLINE before any inverter is read.
                        tcp.RecieveAndCheckd(id_val, 3, 10800, 1);
                        Global.Refresh.Text = "REFRESH";
                        stack.Children.Clear();
                        List<int> idlistc = new List<int>();
                        List<int> eventlistc = new List<int>();
                        List<int> mergeeventc = new List<int>();
                        List<string> eventlistc2 = new List<string>();
                        List<string> mergeeventc2 = new List<string>();
                        List<string> combinedlistc2 = new List<string>();
                        // Item kc + 1 is used because item 0 is "All"; each pass reads the whole
                        // event table of one inverter into tcp.recievedata.
                        for (int kc = 0; kc < id_Picker.Items.Count - 1; kc++)
                        {
                            ushort id_value2 = Convert.ToUInt16(id_Picker.Items[kc + 1]);
                            // 90 registers starting at 10800 hold 30 records of three registers
                            // each.
                            tcp.RecieveAndCheckd(id_value2, 3, 10800, 90);

                            for(int j =0; j < 30; j ++)
                            {
                                // Record j uses reply values 3j+1 (low word of the time), 3j+2
                                // (high word) and 3j+3 (event code); for j = 1 that is values 4,
                                // 5, 6, so a high word of 1 and low word of 5 give 65536 + 5 =
                                // 65541 seconds.
                                int one_time = tcp.TCP_bytetovalue(tcp.recievedata, 3 * j + 2) * 65536 + tcp.TCP_bytetovalue(tcp.recievedata, 3 * j + 1);
                                int event_value2 = tcp.TCP_bytetovalue(tcp.recievedata, 3 * j + 3);

                                // Records with a zero time, or an event code of 0 or 65535, are
                                // dropped as empty slots before sorting.
                                if (one_time != -1&&one_time != 0 && event_value2!= 0&&event_value2 != 65535)
                                {
                                    idlistc.Add(id_value2);
                                    eventlistc.Add(one_time);
                                    mergeeventc.Add(event_value2);
                                }
                            }
                        }
                        // Selection-style sort on the time list that swaps the id and code lists
                        // in step so the three stay aligned; times [30,10,20] become [10,30,20]
                        // and then [10,20,30], giving the oldest event first.
                        for (int il = 0; il < idlistc.Count; il++)
                        {
                            for (int k2 = il; k2 < idlistc.Count; k2++)
                            {
                                if (eventlistc[k2] < eventlistc[il])
                                {
                                    int temp = idlistc[k2];
                                    idlistc[k2] = idlistc[il];
                                    idlistc[il] = temp;
                                    int temp2 = mergeeventc[k2];
                                    mergeeventc[k2] = mergeeventc[il];
                                    mergeeventc[il] = temp2;
                                    int temp3 = eventlistc[k2];
                                    eventlistc[k2] = eventlistc[il];
                                    eventlistc[il] = temp3;
                                }
                            }
                        }
                        for (int jaj = 0; jaj < eventlistc.Count; jaj++)
                        {
                            // Times are seconds after 1970-01-01 added to an unspecified-kind
                            // DateTime, so no time-zone conversion is applied before formatting.
                            DateTime dt = new DateTime(1970, 1, 1);
                            DateTime mydate = dt.Add(TimeSpan.FromSeconds(eventlistc[jaj]));
                            // All five language cases format the same way; the event text comes
                            // from FunctionTable.EventMessage with the raw code.
                            switch (Global.LanguageSet)
                            {
                                case 0:
                                    eventlistc2.Add(mydate.ToString("yyyy/MM/dd HH:mm:ss"));
                                    mergeeventc2.Add(FunctionTable.EventMessage(mergeeventc[jaj]));
                                    break;
                                case 1:
                                    eventlistc2.Add(mydate.ToString("yyyy/MM/dd HH:mm:ss"));
                                    mergeeventc2.Add(FunctionTable.EventMessage(mergeeventc[jaj]));
                                    break;
                                case 2:
                                    eventlistc2.Add(mydate.ToString("yyyy/MM/dd HH:mm:ss"));
                                    mergeeventc2.Add(FunctionTable.EventMessage(mergeeventc[jaj]));
                                    break;
                                case 3:
                                    eventlistc2.Add(mydate.ToString("yyyy/MM/dd HH:mm:ss"));
                                    mergeeventc2.Add(FunctionTable.EventMessage(mergeeventc[jaj]));
                                    break;
                                case 4:
                                    eventlistc2.Add(mydate.ToString("yyyy/MM/dd HH:mm:ss"));
                                    mergeeventc2.Add(FunctionTable.EventMessage(mergeeventc[jaj]));
                                    break;
                            }
                            // Date and message are joined and split on ',' again; the date has no
                            // comma, so [0] is the date and [1] is the message text up to its
                            // first comma.
                            combinedlistc2.Add(eventlistc2[jaj] + "," + mergeeventc2[jaj]);
                            char[] spara = { ',' };
                            String[] complexlist = combinedlistc2[jaj].Split(spara);
                            eventlistc2[jaj] = complexlist[0];
                            mergeeventc2[jaj] = complexlist[1];
                        }

                        for (int i = 0; i < eventlistc.Count; i++)
                        {
                            // Rows whose message is the reserved text with a W, F or E prefix are
                            // not shown and do not consume a row number.
                            if (mergeeventc2[count2 + i] != "W65535 - " + Lang_Output[4] && mergeeventc2[count2 + i] != "F65535 - " + Lang_Output[4] && mergeeventc2[count2 + i] != "E65535 - " + Lang_Output[4])
                            {
                                if (count2 + i < count)
                                {
                                    // Numbers below 10 get two leading spaces so that one-digit
                                    // and two-digit numbers line up in the list.
                                    if (sno < 10)
                                    {
                                        // Each row is a block holding the time label, an
                                        // "ID-<id>-<message>" label and a 1-pixel divider line.
                                        stack.Children.Add(new StackLayout
                                        {
                                            Padding = 4,
                                            Spacing = 2,
                                            Children = {
                                                new Label() { Text = "  "+sno.ToString()+ ". " +eventlistc2[count2+i], FontSize = 14, TextColor = Color.FromHex("446E94")},
                                                new Label () {Text = "        ID-"+ idlistc[i]+"-"+ mergeeventc2[count2+i], FontSize = 12, TextColor = Color.FromHex("0086FF")},
                                                new BoxView { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700}
                                                }
                                        });
                                    }
                                    else
                                    {
                                        stack.Children.Add(new StackLayout
                                        {
                                            Padding = 4,
                                            Spacing = 2,
                                            Children = {
                                                new Label() { Text = sno.ToString()+ ". " +eventlistc2[count2+i], FontSize = 14, TextColor = Color.FromHex("446E94")},
                                                new Label () {Text = "        ID-"+ idlistc[i]+"-"+ mergeeventc2[count2+i], FontSize = 12, TextColor = Color.FromHex("0086FF")},
                                                new BoxView { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700}
                                                }
                                        });
                                    }


                                }
                                else
                                {
                                    if (sno < 10)
                                    {
                                        stack.Children.Add(new StackLayout
                                        {
                                            Padding = 4,
                                            Spacing = 2,
                                            Children = {
                                                new Label() { Text = "  "+sno.ToString()+ ". " +eventlistc2[count2+i-count], FontSize = 14, TextColor = Color.FromHex("446E94")},
                                                new Label () {Text = "        ID-"+idlistc[i]+"-"+ mergeeventc2[count2+i-count], FontSize = 12, TextColor = Color.FromHex("0086FF")},
                                                new BoxView { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700}
                                                },
                                        });
                                    }
                                    else
                                    {
                                        stack.Children.Add(new StackLayout
                                        {
                                            Padding = 4,
                                            Spacing = 2,
                                            Children = {
                                                new Label() { Text = sno.ToString()+ ". " +eventlistc2[count2+i-count], FontSize = 14, TextColor = Color.FromHex("446E94")},
                                                new Label () {Text = "        ID-"+idlistc[i]+"-"+ mergeeventc2[count2+i-count], FontSize = 12, TextColor = Color.FromHex("0086FF")},
                                                new BoxView { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700}
                                                },
                                        });
                                    }

                                }
                                // sno counts only rows actually added, so the numbering has no
                                // gaps where reserved entries were skipped.
                                sno++;
                            }
                        }
                    }
                    else
                    {

                        Modbus tcp = new Modbus();
                        int real_size = 0;
                        int count = 0;
                        int temp = 0;
                        int sno = 1;
                        double one_time = 0;
                        // Probe read of one register from the chosen inverter; a failure here
                        // reaches the offline catch before anything is drawn.
                        tcp.RecieveAndCheckd(id_val, 3, 10800, 1);
                        Global.Refresh.Text = "REFRESH";
                        stack.Children.Clear();

                        //====================================event =================================
                        real_size = 30;
                        // real_size is fixed at 30 table slots above; count stays 0, so count + i
                        // indexes rows straight from the start of the arrays.
                        count = 0;
                        if (real_size == 0)
                        {
                            stack.Children.Add(new StackLayout
                            {
                                Children = {
                                new Label () { Text = Lang_Output[0] }
                                }
                            });

                        }
                        else
                        {
                            string[] eventlist = new string[real_size];
                            string[] eventlist2 = new string[real_size];
                            string[] mergeevent = new string[real_size];
                            // Reads the full 30-record table (3 * 30 = 90 registers) from register
                            // 10800 of the selected inverter.
                            tcp.RecieveAndCheckd(id_val, 3, 10800, (ushort)(3 * real_size));

                            int numtemp = 0;
                            for (int i = 0; i < real_size; i++)
                            {
                                // Same record layout as the merged path: high word times 65536
                                // plus low word gives seconds after 1970.
                                one_time = tcp.TCP_bytetovalue(tcp.recievedata, 3 * i + 2) * 65536 + tcp.TCP_bytetovalue(tcp.recievedata, 3 * i + 1);
                                DateTime dt = new DateTime(1970, 1, 1);
                                DateTime mydate = dt.Add(TimeSpan.FromSeconds(one_time));
                                temp = tcp.TCP_bytetovalue(tcp.recievedata, 3 * i + 3);
                                // A record whose time and code are all zero marks the end of the
                                // stored log, so reading stops there and later slots stay null.
                                if(temp ==0&& tcp.TCP_bytetovalue(tcp.recievedata, 3 * i + 2)==0 && tcp.TCP_bytetovalue(tcp.recievedata, 3 * i + 1) == 0)
                                {
                                    break;
                                }
                                // numtemp counts filled records and later becomes the number of
                                // rows to show.
                                numtemp = numtemp + 1;
                                switch (Global.LanguageSet)
                                {
                                    case 0:
                                        eventlist[i] = mydate.ToString("yyyy/MM/dd HH:mm:ss");
                                        eventlist2[i] = FunctionTable.EventMessage(temp);
                                        break;
                                    case 1:
                                        eventlist[i] = mydate.ToString("yyyy/MM/dd HH:mm:ss");
                                        eventlist2[i] = FunctionTable.EventMessage(temp);
                                        break;
                                    case 2:
                                        eventlist[i] = mydate.ToString("yyyy/MM/dd HH:mm:ss");
                                        eventlist2[i] = FunctionTable.EventMessage(temp);
                                        break;
                                    case 3:
                                        eventlist[i] = mydate.ToString("yyyy/MM/dd HH:mm:ss");
                                        eventlist2[i] = FunctionTable.EventMessage(temp);
                                        break;
                                    case 4:
                                        eventlist[i] = mydate.ToString("yyyy/MM/dd HH:mm:ss");
                                        eventlist2[i] = FunctionTable.EventMessage(temp);
                                        break;
                                }
                                // Date first, so sorting these strings sorts by time; the
                                // fixed-width "yyyy/MM/dd HH:mm:ss" text makes ordinal order match
                                // chronological order, with equal times ordered by message.
                                mergeevent[i] = eventlist[i] + "," + eventlist2[i];

                            }
                            // Ordinal comparison puts the null slots left after the break before
                            // all filled strings, so the numtemp filled entries end up at the tail
                            // of the array.
                            Array.Sort(mergeevent, StringComparer.Ordinal);

                            real_size = numtemp;

                            // Moves the sorted tail back to the front: with numtemp = 5 the
                            // entries at 25..29 are split into eventlist and eventlist2 at 0..4.
                            for (int i = 30 - numtemp; i < 30; i++)
                            {
                                char[] spara = { ',' };
                                String[] complexlist = mergeevent[i].Split(spara);
                                eventlist[i - 30 + numtemp] = complexlist[0];
                                eventlist2[i - 30 + numtemp] = complexlist[1];
                            }
                            // Shows the records oldest first, skipping reserved messages exactly
                            // as the merged path does, but without the ID prefix.
                            for (int i = 0; i < real_size; i++)
                            {
                                if (eventlist2[count + i] != "W65535 - " + Lang_Output[4] && eventlist2[count + i] != "F65535 - " + Lang_Output[4] && eventlist2[count + i] != "E65535 - " + Lang_Output[4])
                                {
                                    if (count + i < real_size)
                                    {
                                        // Same two-space padding for one-digit row numbers as in
                                        // the merged list.
                                        if (sno < 10)
                                        {
                                            stack.Children.Add(new StackLayout
                                            {
                                                Padding = 4,
                                                Spacing = 2,
                                                Children = {
                                                new Label() { Text = "  "+sno.ToString() + ". " + eventlist[count + i], FontSize = 14, TextColor = Color.FromHex("446E94") },
                                                new Label() { Text ="        "+eventlist2[count + i], FontSize = 12, TextColor = Color.FromHex("0086FF") },
                                                new BoxView { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700}
                                                }
                                            });
                                        }
                                        else
                                        {
                                            stack.Children.Add(new StackLayout
                                            {
                                                Padding = 4,
                                                Spacing = 2,
                                                Children = {
                                                new Label() { Text = sno.ToString() + ". " + eventlist[count + i], FontSize = 14, TextColor = Color.FromHex("446E94") },
                                                new Label() { Text ="        "+eventlist2[count + i], FontSize = 12, TextColor = Color.FromHex("0086FF") },
                                                new BoxView { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700}
                                                }
                                            });
                                        }


                                    }
                                    else
                                    {
                                        if (sno < 10)
                                        {
                                            stack.Children.Add(new StackLayout
                                            {
                                                Padding = 4,
                                                Spacing = 2,
                                                Children = {
                                                new Label() { Text = "  "+sno.ToString() + ". " + eventlist[count + i - real_size], FontSize = 14, TextColor = Color.FromHex("446E94") },
                                                new Label() { Text ="        "+eventlist2[count + i - real_size], FontSize = 12, TextColor = Color.FromHex("0086FF") },
                                                new BoxView { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700}
                                                }
                                            });
                                        }
                                        else
                                        {
                                            stack.Children.Add(new StackLayout
                                            {
                                                Padding = 4,
                                                Spacing = 2,
                                                Children = {
                                                new Label() { Text = sno.ToString() + ". " + eventlist[count + i - real_size], FontSize = 14, TextColor = Color.FromHex("446E94") },
                                                new Label() { Text ="        "+eventlist2[count + i - real_size], FontSize = 12, TextColor = Color.FromHex("0086FF") },
                                                new BoxView { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700}
                                                }
                                            });
                                        }

                                    }
                                    sno++;
                                }
                            }
                        }
                    }
                }
                catch (Exception se)
                {
                    // The shared connection alert is shown only once per app run; Global.firstopen
                    // is cleared before it is shown.
                    if (Global.firstopen == true)
                    {
                        Global.firstopen = false;
                        await DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                    }
                    // Marks the shared refresh control as offline and puts a single "no
                    // connection" label where the list would be.
                    Global.Refresh.Text = "OFFLINE";
                    stack.Children.Add(new StackLayout
                    {
                        Children = {
                            new Label () { Text = Lang_Output[1] }
                            }
                    });
                    return;
                }
            }
            catch
            {
            }

        }
        /// <summary>
        /// Reads register 101 from unit 1 and returns byte 10 of the raw reply buffer; any
        /// exception, such as a failed connection, yields 0xff instead.
        /// </summary>
        protected byte Get_Connection_Type()
        {
            try
            {
                Modbus tcp = new Modbus();
                tcp.RecieveAndCheckd(1, 3, 101, 1);
                return tcp.recievedata[10];
            }
            catch
            {
                return 0xff;
            }
            
        }
        /// <summary>
        /// Compares the EN, DE, FR and JP table lengths and shows the alert when they differ or the
        /// check throws; the CH table is not part of the comparison.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length)
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }
        /// <summary>
        /// Runs each time the page appears: checks the collector, loads connection type and device
        /// lists, and rebuilds id_Picker with "All" first. Any exception in loading leaves the page
        /// showing the offline label.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Prevents a second concurrent load if the page appears again while an earlier run is
            // still awaiting.
            if (Is_OnAppearing)
                return;

            Is_OnAppearing = true;
            // A failed probe shows the redirect prompt and opens the device-selection popup, then
            // polls once per second until WiFi_Control_Center reports that selection has ended,
            // then leaves without loading.
            if(await test_inverter()!=0)
            {
                await DisplayAlert("", Lang_Output[5], "ok");
                WiFi_Control_Center.Scan_Target = 1;
                await Navigation.PushPopupAsync(new WiFi_Control_Center());
                while (WiFi_Control_Center.Is_Selecting_Device)
                {
                    await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(1));
                }
                Is_OnAppearing = false;
                return;
            }

            // Set to 1 by the catch so the alert and offline label are handled after the try
            // block.
            int Is_OnAppearing_Error_Code = 0;
            try
            {

                Check_Language_Array();
                Modbus tcp = new Modbus();
                // Must be read before the picker is filled, because setting SelectedIndex below
                // can start event loading, which checks Connection_Type.
                Connection_Type = Get_Connection_Type();
                id_Picker.Items.Clear();
                // Only devices with a nonzero check_con are listed; each added id gets its
                // con_status appended to connectornot at the same position.
                RS485_Info rs485_data =  await PostRequest_all_info_rs485(Global.DC1_IP, "all_info_rs485");
                this.rs485_data = rs485_data;
                for (int i = 0; i < rs485_data.id.Count; i++)
                {
                    if (rs485_data.check_con[i] != 0)
                    {
                        id_Picker.Items.Add(rs485_data.id[i].ToString());
                        connectornot.Add(rs485_data.con_status[i]);
                    }
                }

                // WiFi devices are appended after the RS485 ones, so the combined list needs the
                // sort below.
                WiFi_Info wifi_data = await PostRequest_all_info_wifi(Global.DC1_IP, "all_info_wifi");
                this.wifi_data = wifi_data;
                for (int i = 0; i < wifi_data.id.Count; i++)
                {
                    if (wifi_data.check_con[i] != 0)
                    {
                        id_Picker.Items.Add(wifi_data.id[i].ToString());
                        connectornot.Add(wifi_data.con_status[i]);
                    }
                }

                // Bubble sort on the numeric value of the ids, so "10" comes after "9"; each swap
                // is mirrored in connectornot to keep the two lists aligned.
                for (int i = 1; i < id_Picker.Items.Count; i++)
                {
                    for(int j = 1; j < id_Picker.Items.Count; j++)
                    {
                        if (int.Parse(id_Picker.Items[j]) < int.Parse(id_Picker.Items[j - 1]))
                        {
                            String temp = id_Picker.Items[j];
                            int templ = connectornot[j];
                            id_Picker.Items[j] = id_Picker.Items[j-1];
                            connectornot[j] = connectornot[j - 1];
                            id_Picker.Items[j - 1] = temp;
                            connectornot[j - 1] = templ;
                        }
                    }
                }


                // The sorted ids are copied out so the picker can be rebuilt with "All" inserted
                // at index 0.
                List<String> ids = new List<string>();

                for (int i = 0; i < id_Picker.Items.Count; i++)
                {
                    ids.Add(id_Picker.Items[i].ToString());
                }

                id_Picker.Items.Clear();

                id_Picker.Items.Add("All");

                for (int i = 0; i < ids.Count; i++)
                {
                    id_Picker.Items.Add(ids[i]);
                }

                // Selects "All", so the first list shown merges every inverter.
                id_Picker.SelectedIndex = 0;




                // Only "All" in the picker means no linked inverter was found: a warning is shown
                // without waiting for it, and the picker is disabled.
                if (id_Picker.Items.Count == 1)
                {
                    DisplayAlert("", Lang_Output[3], "OK");
                    id_Picker.IsEnabled = false;
                }
                id_Picker.SelectedIndex = 0;
            }
            catch (Exception re)
            {
                // The exception is only recorded; handling happens after the try block.
                Is_OnAppearing_Error_Code = 1;
            }
            if (Is_OnAppearing_Error_Code == 1)
            {
                if (Global.firstopen == true)
                {
                    Global.firstopen = false;
                    await DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                }

                Global.Refresh.Text = "OFFLINE";
                stack.Children.Clear();
                stack.Children.Add(new StackLayout
                {
                    Children = {
                        new Label () { Text = Lang_Output[1] }
                        }
                });
            }
            Is_OnAppearing = false;

        }
        private void TapHomePage(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Posts {"url":"app_con_req","request":mode} as UTF-8 JSON to the collector with a
        /// 15-second timeout and parses the reply as WiFi_Info. A failing status, timeout, network
        /// error or JSON error all return the shared WiFi_Info_no_result.
        /// </summary>
        private async Task<WiFi_Info> PostRequest_all_info_wifi(String URL, String mode)
        {
            try
            {
                app_connection_request app_connection_request = new app_connection_request();
                app_connection_request.url = "app_con_req";
                app_connection_request.request = mode;
                // JSON serialization runs on a thread-pool task and is awaited before the body is
                // built.
                Task<string> t1 = Task.Run(() => JsonConvert.SerializeObject(app_connection_request));
                var content = new StringContent(await t1, Encoding.UTF8, "application/json");
                HttpResponseMessage task = await new HttpClient { Timeout = TimeSpan.FromSeconds(15) }.PostAsync(URL, content);
                if (task.IsSuccessStatusCode)
                {
                    await task.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<WiFi_Info>(task.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return WiFi_Info_no_result;
                }
            }
            catch (Exception se)
            {
                return WiFi_Info_no_result;
            }

        }
        /// <summary>
        /// Same request as PostRequest_all_info_wifi with a different mode string, parsed as
        /// RS485_Info; any failure returns RS485_Info_no_result, whose lists are null.
        /// </summary>
        private async Task<RS485_Info> PostRequest_all_info_rs485(String URL, String mode)
        {
            try
            {
                app_connection_request app_connection_request = new app_connection_request();
                app_connection_request.url = "app_con_req";
                app_connection_request.request = mode;
                Task<string> t1 = Task.Run(() => JsonConvert.SerializeObject(app_connection_request));

                var content = new StringContent(await t1, Encoding.UTF8, "application/json");

                HttpResponseMessage task = await new HttpClient { Timeout = TimeSpan.FromSeconds(15) }.PostAsync(URL, content);
                if (task.IsSuccessStatusCode)
                {
                    await task.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<RS485_Info>(task.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    return RS485_Info_no_result;
                }
            }
            catch (Exception se)
            {
                return RS485_Info_no_result;
            }

        }
        /// <summary>
        /// JSON body for the collector requests; Newtonsoft uses the property names as they stand,
        /// so the keys are "url" and "request".
        /// </summary>
        public class app_connection_request
        {
            public string url { get; set; }
            public string request { get; set; }
        }
        /// <summary>
        /// Posts an "app_event_req" request with the given mode and a caller-chosen timeout in
        /// seconds. It returns the raw reply body, "-2" for a non-success status, or "-1" for any
        /// exception, so callers must test those two strings before parsing.
        /// </summary>
        private async Task<string> PostRequest_Download_File(string URL, string mode, int timeout)
        {
            try
            {
                app_connection_request app_connection_request = new app_connection_request();
                app_connection_request.url = "app_event_req";
                app_connection_request.request = mode;
                Task<string> t1 = Task.Run(() => JsonConvert.SerializeObject(app_connection_request));

                var content = new StringContent(await t1, Encoding.UTF8, "application/json");

                HttpResponseMessage task = await new HttpClient { Timeout = TimeSpan.FromSeconds(timeout) }.PostAsync(URL, content);

                if (task.IsSuccessStatusCode)
                {
                    return await task.Content.ReadAsStringAsync();
                }
                else
                {
                    return "-2";
                }
            }
            catch (Exception se)
            {
                return "-1";
            }

        }
        /// <summary>
        /// Result of the download request; Status carries the code that Btn_Download_Clicked turns
        /// into a message.
        /// </summary>
        public class File_Info
        {
            public int Status { get; set; }

            public override string ToString()
            {
                return Status.ToString();
            }
        }
        /// <summary>
        /// Replaced by each parsed download reply.
        /// </summary>
        File_Info file_status = new File_Info();
        /// <summary>
        /// Asks the collector to build and save the sorted event file. A busy overlay stays up
        /// while it waits, and the overlay is hidden on every path, including exceptions.
        /// </summary>
        private async void Btn_Download_Clicked(object sender, EventArgs e)
        {
            try
            {

                // Same probe-and-redirect path as OnAppearing; no download is attempted when the
                // collector does not answer.
                if (await test_inverter() != 0)
                {
                    await DisplayAlert("", Lang_Output[5], "ok");
                    WiFi_Control_Center.Scan_Target = 1;
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                    {
                        await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                else
                {
                    // Only the "All" entry present means there is no inverter to export.
                    if (id_Picker.Items.Count == 1)
                    {
                        await DisplayAlert("", "There is no Inverter ID in Data Collector", "OK");
                    }
                    else
                    {
                        overlay.IsVisible = true;
                        overlay_text.Text = "Downloading File...";
                        overlay_text.HorizontalOptions = LayoutOptions.Center;
                        loading.IsRunning = true;
                        // Timeout grows with the picker size: "All" plus 3 inverters gives 4 + 10
                        // = 14 seconds.
                        string result = await PostRequest_Download_File(Global.DC1_IP, "sortbytime", id_Picker.Items.Count + 10);
                        if (result == "-1" || result == "-2")
                        {
                            await DisplayAlert("", "Please check the connectivity between APP and Data Collector", "OK");
                            overlay.IsVisible = false;
                            loading.IsRunning = false;
                        }
                        else
                        {
                            // A reply that is not valid JSON throws here and ends in the catch,
                            // which only hides the overlay.
                            file_status = JsonConvert.DeserializeObject<File_Info>(result);

                            // Status 1 is success and 2–5 are specific failures; any other value,
                            // including 0 when the field is missing, shows "Unexpected Error".
                            switch (file_status.Status)
                            {
                                case 1:
                                    await DisplayAlert("", "Downloading file is success", "OK");
                                    break;
                                case 2:
                                    await DisplayAlert("", "USB Log File build failed", "OK");
                                    break;
                                case 3:
                                    await DisplayAlert("", "USB download failed", "OK");
                                    break;
                                case 4:
                                    await DisplayAlert("", "SQL reading is abnormal", "OK");
                                    break;
                                case 5:
                                    await DisplayAlert("", "USB is not found", "OK");
                                    break;
                                default:
                                    await DisplayAlert("", "Unexpected Error", "OK");
                                    break;
                            }

                        }
                        overlay.IsVisible = false;
                        loading.IsRunning = false;
                    }
                }
            }
            catch
            {
                overlay.IsVisible = false;
                loading.IsRunning = false;
            }
        }
        /// <summary>
        /// Probe used by OnAppearing and the download button: returns 0 if reading register 101
        /// from unit 1 and decoding its first value succeed, and 1 on any exception. With no await
        /// inside, it finishes the read before returning its task.
        /// </summary>
        public async Task<int> test_inverter()
        {
            try
            {
                Modbus tcp = new Modbus();
                tcp.RecieveAndCheckd(1, 3, 101, 1);
                tcp.bytetovalue(tcp.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }
 
        /// <summary>
        /// Returning true consumes the hardware back button, so it does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true; // Do not invoke the base method
        }

    }
}
