/*
 * Shows a device's event history as a list of numbered entries. The constructor picks a string
 * table from Global.LanguageSet for the title and the status texts. Each time the page appears,
 * OnAppearing reads an event count and a position through Modbus, then reads three values per
 * event and turns each into a timestamp and a message. It then rebuilds the stack layout from
 * those entries. Any exception on that path appends a no-connection line and sets the shared
 * refresh label to OFFLINE.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Linq;

namespace Modbusbutton3
{
    public partial class HistoryPage : ContentPage
    {
        /// <summary>
        /// Active string table, copied from one of the arrays below; index 0 is the empty-history
        /// text, 1 the no-connection text and 2 the page title.
        /// </summary>
        string[] Lang_Output;

        /// <summary>
        /// Every language table must keep the same three positions in the same order, because the
        /// page reads them only by index.
        /// </summary>
        public string[] Lang_EN = { "No Event", "NO CONNECTION ", "History" };
        public string[] Lang_CH = { "無事件", "無連線", "履歷" };
        public string[] Lang_DE = { "Keine Ereignisse", "KEINE VERBINDUNG", "VERLAUF" };
        public string[] Lang_FR = { "Aucun événements", "AUCUNE CONNEXION", "HISTORIQUE" };
        public string[] Lang_JP = { "イベントなし", "未接続", "履歴" };

        public HistoryPage()
        {
            InitializeComponent();

            Global.nowpage = 3;
            Global.Toolbar_ToHome.Icon = "switch_cloud.png";
            Global.count_HomeClicked = 1;

            // Only values 0 to 4 are matched; the table chosen here supplies the title and both
            // status texts used in OnAppearing.
            switch (Global.LanguageSet)
            {
                case 0: FunctionTable.CopyString(Lang_EN, ref Lang_Output); break;
                case 1: FunctionTable.CopyString(Lang_CH, ref Lang_Output); break;
                case 2: FunctionTable.CopyString(Lang_DE, ref Lang_Output); break;
                case 3: FunctionTable.CopyString(Lang_FR, ref Lang_Output); break;
                case 4: FunctionTable.CopyString(Lang_JP, ref Lang_Output); break;
            }
            Title = Lang_Output[2];
           
        }

        protected override void OnAppearing()
        {
            try
            {
                Modbus mbMaster = new Modbus();
                int date = 0, dateNow = 0, eventType = 0, num = 1;
                double dateInt;

                // The first read is the header: value 1 is the number of stored events, and value
                // 2 is a position in that wrapped list, used below to order the entries.
                mbMaster.RecieveAndCheck(1, 4, 61440, 3);
                // Reached only if the header read did not throw, so the shared label switches back
                // from OFFLINE.
                Global.Refresh.Text = "REFRESH";
                date = mbMaster.bytetovalue(mbMaster.recievedata, 1);
                dateNow = mbMaster.bytetovalue(mbMaster.recievedata, 2);

                // Clearing happens after the header read, so if that read throws, the previous
                // rows stay and the no-connection line is added below them.
                stack.Children.Clear();
                // With zero events, a single label is shown and the second read is skipped.
                if (date == 0)
                {
                    stack.Children.Add(new StackLayout()
                    {
                        Children =
                    { new Label {Text = Lang_Output[0]}
                    },
                    });
                }
                else
                {
                    string[] eventDate = new string[date];
                    string[] eventMessage = new string[date];

                    // Each event takes three values starting right after the three header values,
                    // so the count asked for is three times the event count.
                    mbMaster.RecieveAndCheck(1, 4, 61443, (ushort)(3 * date));

                    for (int i = 0; i < date; i++)
                    {
                        // Value 3i+2 is the high 16 bits and 3i+1 the low 16 bits of a seconds
                        // count since 1970-01-01, with no time-zone conversion; for example, high
                        // 1 and low 0 give 65536 seconds, shown as 1970/01/01 18:12:16.
                        dateInt = mbMaster.bytetovalue(mbMaster.recievedata, 3 * i + 2) * 256 * 256 + mbMaster.bytetovalue(mbMaster.recievedata, 3 * i + 1);
                        DateTime dateReform = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(dateInt));
                        eventType = mbMaster.bytetovalue(mbMaster.recievedata, 3 * i + 3);
                        // All five branches produce the same date format and the same message
                        // lookup by event type.
                        switch (Global.LanguageSet)
                        {
                            case 0:
                                eventDate[i] = dateReform.ToString("yyyy/MM/dd HH:mm:ss");
                                eventMessage[i] = FunctionTable.EventMessage(eventType);
                                break;
                            case 1:
                                eventDate[i] = dateReform.ToString("yyyy/MM/dd HH:mm:ss");
                                eventMessage[i] = FunctionTable.EventMessage(eventType);
                                break;
                            case 2:
                                eventDate[i] = dateReform.ToString("yyyy/MM/dd HH:mm:ss");
                                eventMessage[i] = FunctionTable.EventMessage(eventType);
                                break;
                            case 3:
                                eventDate[i] = dateReform.ToString("yyyy/MM/dd HH:mm:ss");
                                eventMessage[i] = FunctionTable.EventMessage(eventType);
                                break;
                            case 4:
                                eventDate[i] = dateReform.ToString("yyyy/MM/dd HH:mm:ss");
                                eventMessage[i] = FunctionTable.EventMessage(eventType);
                                break;
                        }

                    }
                    // Walks the stored events backwards from the slot just before dateNow and
                    // wraps around to end at dateNow itself; for example, with date 5 and dateNow
                    // 2, the slots shown are 1, 0, 4, 3, 2.
                    for (int i = date - 1; i >= 0; i--)
                    {
                        // The index is (dateNow + i) wrapped into 0..date-1; subtracting date once
                        // in the else branch is enough while dateNow is below date.
                        if (dateNow + i < date)
                        {

                            // Messages containing W65535 are skipped and do not use up a number,
                            // so the visible numbering stays consecutive.
                            if (!eventMessage[dateNow + i].Contains("W65535"))
                            {
                                // Numbers below 10 get two leading spaces so their rows line up
                                // with two-digit numbers.
                                if (num < 10)
                                {
                                    stack.Children.Add(new StackLayout()
                                    {
                                        Padding = 4.0,
                                        Spacing = 2,
                                        Children =
                                    {
                                        new Label { Text = "  " + num.ToString() + ". " + eventDate[dateNow + i], FontSize = 14, TextColor = Color.FromHex("446E94")},
                                        new Label { Text = "        " + eventMessage[dateNow + i], FontSize = 12, TextColor = Color.FromHex("0086FF")},
                                        new BoxView() { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700},
                                    }
                                    });
                                }
                                else
                                {
                                    // The +num is a unary plus on the int, so the text is the
                                    // number followed by ". " and the date.
                                    stack.Children.Add(new StackLayout()
                                    {
                                        Padding = 4.0,
                                        Spacing = 2,
                                        Children =
                                    {
                                        new Label { Text = +num + ". " + eventDate[dateNow + i], FontSize = 14, TextColor = Color.FromHex("446E94")},
                                        new Label { Text = "        " + eventMessage[dateNow + i], FontSize = 12, TextColor = Color.FromHex("0086FF")},
                                        new BoxView() { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700},
                                    }
                                    });
                                }

                                num++;
                            }
                        }
                        else
                        {
                            // Same row layout as above, for indices that wrapped past the end of
                            // the list.
                            if (!eventMessage[dateNow + i - date].Contains("W65535"))
                            {
                                if (num < 10)
                                {
                                    stack.Children.Add(new StackLayout()
                                    {
                                        Padding = 4.0,
                                        Spacing = 2,
                                        Children =
                                        {
                                        new Label { Text = "  " + num.ToString() + ". " + eventDate[dateNow + i - date], FontSize = 14, TextColor = Color.FromHex("446E94")},
                                        new Label { Text = "        " + eventMessage[dateNow + i - date], FontSize = 12, TextColor = Color.FromHex("0086FF")},
                                        new BoxView() { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700},
                                        }
                                    });
                                }
                                else
                                {
                                    stack.Children.Add(new StackLayout()
                                    {
                                        Padding = 4.0,
                                        Spacing = 2,
                                        Children =
                                    {
                                        new Label { Text =  + num + ". " + eventDate[dateNow + i - date], FontSize = 14, TextColor = Color.FromHex("446E94")},
                                        new Label { Text = "        " + eventMessage[dateNow + i - date], FontSize = 12, TextColor = Color.FromHex("0086FF")},
                                        new BoxView() { Color = Color.FromHex("A7BDD1"), HeightRequest = 1, WidthRequest = 700},
                                    }
                                    });
                                }

                                num++;
                            }
                        }
                    }
                }

            }
            catch
            {
                // The alert is shown only while the shared firstopen flag is still set, so later
                // failures only update the label and the list.
                if(Global.firstopen)
                {
                    Global.firstopen = false;
                    DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                }
                Global.Refresh.Text = "OFFLINE";
                stack.Children.Add(new StackLayout()
                {
                    Children =
                    { new Label { Text = Lang_Output[1]}
                    },
                });
            }
        }

        private void TapHomePage(object sender, EventArgs args)
        {
           
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button does not
        /// leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
