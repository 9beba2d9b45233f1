/*
 * Drives the app from its launch into the inverter's main menu and checks what each menu page
 * shows against the inverter object found on the phone's subnet. Start, Menu, Idle, CentreReady
 * and AnswerPassword all follow one pattern: send a text command to the Phone, then block until
 * the rendered screen contains a marker string or the wait runs out. The tests also read and set
 * the app's static Global and Settings values (buttonbusy, authority, Main_Entry, toolBarItem,
 * Refresh), so each test relies on app-wide state and not only on the Phone it creates. Values on
 * screen are compared with the Devices.Inverter's counters, clock, registers and logged events.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Modbusbutton3.Droid;
using Xamarin.Forms;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The inverter's main menu and its live-data pages, from the app's start on the
    /// stand-in phone in an inverter's Wi-Fi (the meter page: in the data collector's).
    /// </summary>
    public class InverterMainTests
    {
        /// <summary>
        /// Joins the inverter's Wi-Fi, starts the app and goes from its first page to the inverter's
        /// main menu: cloud login, the terms, the portal's switch to the app.
        /// </summary>
        static void StartOnInverter(Phone phone) => Start(phone, "Delta-H5A2229000001A1", "Sun5000pw", "menu: (closed)");

        /// <summary>
        /// Fails the test at once if the join is refused. The app is launched only after the phone
        /// is on the network. shows is the text that proves the app's own page is up after
        /// SwitchToTheApp, waited for up to 30 seconds: "menu: (closed)" for an inverter,
        /// "DC1_HomePage" for the collector.
        /// </summary>
        static void Start(Phone phone, string ssid, string password, string shows)
        {
            Assert.True(StandIn.Phone.Join(ssid, password));
            phone.Launch<MainActivity>();
            phone.SwitchToTheApp();
            phone.WaitFor(shows, 30);
        }

        /// <summary>
        /// Waits until the menu takes taps again: an entry holds the others off (buttonbusy) for
        /// two ticks of the main page's poller.
        /// </summary>
        static void Idle()
        {
            // Polls at most 50 times at 100 ms, about 5 seconds, and then returns without failing.
            // A menu that is still busy then shows up as a timeout in the next WaitFor.
            for (int i = 0; i < 50 && Global.buttonbusy != 0; i++)
                Thread.Sleep(100);
        }

        /// <summary>Opens the menu and taps an entry.</summary>
        static string Menu(Phone phone, string entry, string shows, int seconds = 20)
        {
            // Idle comes first because the next entry is held off while buttonbusy is non-zero.
            // The entry's text is waited for before the tap. The returned screen text lets callers
            // assert on the page reached.
            Idle();
            phone.Send("menu");
            phone.WaitFor(entry);
            phone.Send("tap " + entry);
            return phone.WaitFor(shows, seconds);
        }

        /// <summary>Waits until the Wi-Fi centre has scanned and takes taps.</summary>
        static void CentreReady(Phone phone)
        {
            // The first row naming the inverter's SSID shows the scan has listed it. The loop then
            // gives Next up to another 60 seconds (600 × 100 ms) to leave the disabled state,
            // without failing if it never does.
            phone.WaitFor("Label_Inv_SSID_1 Label: Delta-H5A2229000001A1", 60);
            for (int i = 0; i < 600 && phone.Screen.Contains("Next (disabled)"); i++)
                Thread.Sleep(100);
        }

        /// <summary>
        /// Called once for each network the centre asks about, in the order it asks. The prompt
        /// names the SSID, so answering in the wrong order ends in the 120-second timeout.
        /// </summary>
        static void AnswerPassword(Phone phone, string ssid, string password)
        {
            phone.WaitFor("Please enter the password from:" + ssid, 120);
            phone.Send("type Entry_Password " + password);
            phone.Send("tap Button_Next");
        }

        /// <summary>
        /// Strips the thousands separators before parsing, so a screen line "energyvalue Label:
        /// 12,345" gives 12345. The name is put into the pattern unescaped.
        /// </summary>
        static long Number(string screen, string name) =>
            long.Parse(Regex.Match(screen, name + " Label: ([0-9,]+)").Groups[1].Value.Replace(",", ""));

        /// <summary>
        /// The toolbar icon's file name. The cast throws InvalidCastException if the icon was set
        /// from any source other than a FileImageSource.
        /// </summary>
        static string Icon => ((FileImageSource)Global.toolBarItem.IconImageSource).File;

        /// <summary>
        /// Matches the inverter by the subnet of the network StandIn.Phone is connected to. Last
        /// throws if no inverter is on that subnet, and takes the last one if several are.
        /// </summary>
        static Devices.Inverter Inverter(Phone phone) =>
            phone.Devices.Inverters.Last(i => i.Network.Subnet == StandIn.Phone.Connected.Subnet);

        [Fact]
        public void MenuLabelsFollowTheLanguageAndEntriesOpenTheirPages()
        {
            using (var phone = new Phone(devices: true))
            {
                // Set before the start so the menu's images carry the _ch suffix and the setting
                // page's labels come up in Chinese.
                Settings.DisplayLanguage = "CH";
                StartOnInverter(phone);
                phone.Send("menu");
                phone.WaitFor("setting_ch.png");
                phone.Send("tap setting_ch.png");
                var menu = phone.WaitFor("整定值");
                Assert.Contains("網路", menu);
                Assert.Contains("初始設定", menu);
                // The setting tap has just set buttonbusy, so the home tap must wait for it to
                // clear.
                Idle();
                phone.Send("tap home_ch.png");
                phone.WaitFor("== HomePage");
                Menu(phone, "info_ch.png", "== MonitorPage");
                Menu(phone, "history_ch.png", "== HistoryPage");
            }
        }

        [Fact]
        public void LinkWatchdogGoesOfflineAndRecovers()
        {
            using (var phone = new Phone(devices: true))
            {
                StartOnInverter(phone);
                Menu(phone, "home.png", "== HomePage");   // the watchdog runs while a page of the app, not the portal, is shown
                // Kept so that the same SSID can be joined again after Leave.
                var network = StandIn.Phone.Connected;
                StandIn.Phone.Leave();
                // Gives the watchdog up to 60 seconds to notice the lost link. If it never does,
                // the two asserts below fail and report the actual text and icon.
                for (int i = 0; i < 60 && Icon != "off_line.png"; i++)
                    Thread.Sleep(1000);
                Assert.Equal("OFFLINE", Global.Refresh.Text);
                Assert.Equal("off_line.png", Icon);
                // Rejoins with the password the start used. The loop below then allows 30 seconds
                // for the label to return to REFRESH and the icon to on_line.png.
                Assert.True(StandIn.Phone.Join(network.Ssid, "Sun5000pw"));
                for (int i = 0; i < 30 && Global.Refresh.Text != "REFRESH"; i++)
                    Thread.Sleep(1000);
                Assert.Equal("REFRESH", Global.Refresh.Text);
                Assert.Equal("on_line.png", Icon);
            }
        }

        [Fact]
        public void HomeShowsTheInvertersValuesAndChartsByPicker()
        {
            using (var phone = new Phone(devices: true))
            {
                StartOnInverter(phone);
                Inverter(phone).Clock = DateTime.Today.AddHours(12);   // on grid while the sun is up
                var home = Menu(phone, "home.png", "ON GRID");
                var inverter = Inverter(phone);
                // InRange lets the page's value trail the inverter's counter by up to 500 but
                // never exceed it, so a reading taken a little before the assert still passes. The
                // lifetime total below uses the same margin.
                Assert.InRange(Number(home, "energyvalue"), inverter.TodayEnergy - 500, inverter.TodayEnergy);
                Assert.InRange(Number(home, "energytotalvalue"), inverter.LifeEnergy - 500, inverter.LifeEnergy);
                Assert.Matches("inv_output_val Label: [0-9.]+ kW", home);
                // In the Picker screen text, the selected item is shown in brackets. The month
                // picker appears once the EMonth chart is drawn, and 20Y switches the chart to
                // E20Year.
                phone.Send("pick TimeSelectPicker Month");
                Assert.Contains("MonthPicker Picker: [", phone.WaitFor("EMonth PlotView"));
                phone.Send("pick TimeSelectPicker 20Y");
                phone.WaitFor("E20Year PlotView");
            }
        }

        [Fact]
        public void HomeShowsPurchaseWhenTheLoadExceedsTheProduction()
        {
            using (var phone = new Phone(devices: true))
            {
                StartOnInverter(phone);
                // At 23:00 the inverter's output is 0.0 kW. The page must then show a bought value
                // and "---" for sold energy.
                Inverter(phone).Clock = DateTime.Today.AddHours(23);
                var home = Menu(phone, "home.png", "== HomePage");
                // Waits on the sell label, not the page marker alone, so the values are checked
                // only after the page has filled them in (up to 20 seconds).
                home = phone.WaitFor("sell_val Label: --- kW", 20);
                Assert.Matches("buy_val Label: [0-9.]+ kW", home);
                Assert.Contains("inv_output_val Label: 0.0 kW", home);
            }
        }

        [Fact]
        public void EnergyShowsTodayAndTotalFromTheEngineersModbusEntry()
        {
            using (var phone = new Phone(devices: true))
            {
                StartOnInverter(phone);
                Global.authority = 2;   // set by hand: nothing in the app writes it, and only level 2 sees the MODBUS entry
                phone.Send("menu");
                phone.WaitFor("setting.png");
                phone.Send("tap setting.png");
                phone.WaitFor("MODBUS");
                // Tapping setting.png has set buttonbusy, so the MODBUS tap has to wait for it to
                // clear.
                Idle();
                phone.Send("tap MODBUS");
                // A total label starting with 3 marks the energy page as loaded. Today's value is
                // then held to the same 500 margin as the home page.
                var energy = phone.WaitFor("energytotalvalue Label: 3", 20);
                Assert.InRange(Number(energy, "etodayvalue"), Inverter(phone).TodayEnergy - 500, Inverter(phone).TodayEnergy);
                // Picking entry 1 of the 20-year picker must list the current year first, directly
                // followed by the selected (bracketed) item.
                phone.Send("pick Year20Picker 1");
                phone.WaitFor("Year20Picker Picker: " + DateTime.Now.Year + " | [");
            }
        }

        [Fact]
        public void MonitorShowsLiveValuesAndTheInvertersIdentity()
        {
            using (var phone = new Phone(devices: true))
            {
                StartOnInverter(phone);
                Inverter(phone).Clock = DateTime.Today.AddHours(12);
                // Waiting on the serial label means the identity block has been read before the
                // other labels are checked. The labels keep their layout names, so each assert
                // pairs such a name with the value it shows.
                var monitor = Menu(phone, "info.png", "O4L16A Label: H5A2229000001A1");
                Assert.Contains("TAIWAN Label: GERMANY_LV", monitor);   // its country, as 797 holds it too
                Assert.Contains("STANDBY Label: ON GRID", monitor);
                Assert.Matches("VV Label: 230.0 V", monitor);
                // The line label must show two voltages separated by a slash.
                Assert.Matches("VVA Label: [0-9.]+ / [0-9.]+ V", monitor);
                Assert.Contains("DELTAH3A Label: H5A_222", monitor);
                Assert.Contains("CVER Label: 02.05", monitor);
                Assert.Matches("time Label: " + DateTime.Now.Year + "/", monitor);
            }
        }

        [Fact]
        public void HistoryListsTheEventsNewestFirstWithTheirMessages()
        {
            using (var phone = new Phone(devices: true))
            {
                StartOnInverter(phone);
                // Two events logged an hour apart. The one logged later must be listed above the
                // earlier one.
                Inverter(phone).LogEvent(137, DateTime.Now.AddHours(-2));
                Inverter(phone).LogEvent(215, DateTime.Now.AddHours(-1));
                var history = Menu(phone, "history.png", "W07 - Derating");
                Assert.True(history.IndexOf("W07 - Derating") < history.IndexOf("E09 - No Grid"));
                // History rows are numbered from 1.
                Assert.Contains("1. ", history);
                // No row with code W65535 may appear among the listed events.
                Assert.DoesNotContain("W65535", history);
            }
        }

        [Fact]
        public void ServicePasswordSetsThePermissionAndRefusesOtherCodes()
        {
            using (var phone = new Phone(devices: true))
            {
                StartOnInverter(phone);
                Menu(phone, "home.png", "== HomePage");   // the sequence counts while a page of the app, not the portal, is shown
                phone.Send("menu");
                phone.WaitFor("setting.png");
                // The service row's hidden sequence: left arrow, right arrow twice, left arrow.
                var row = (StackLayout)typeof(MainPage).GetField("ServiceStack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(Application.Current.MainPage);
                // ServiceStack is private, so it was read by reflection from the current MainPage.
                // If the field is renamed, GetField returns null and the test fails with a
                // NullReferenceException.
                foreach (var arrow in new[] { 0, 2, 2, 0 })
                    StandIn.UiThread.Invoke(() =>
                    {
                        // Child 0 is the left arrow and child 2 the right arrow. Each tap is
                        // raised on the UI thread through the recognizer's SendTapped, as a real
                        // touch would arrive.
                        var view = row.Children[arrow];
                        view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
                        return true;
                    });
                phone.WaitFor("-- popup PopupView", 20);
                Global.Main_Entry = 5;   // set by hand: only MainPage.ShowPages's Show*Page, which nothing calls, set 5-8; the start leaves 1, under which any code logs in as viewer
                // A wrong code only brings up the permission status label and leaves the password
                // field there for a second try.
                phone.Send("type ins_pw 1234");
                phone.Send("tap login");
                phone.WaitFor("permission_status Label");
                phone.Send("type ins_pw 4613");
                phone.Send("tap login");
                // The right code returns to the closed menu and leaves Global.permission at 2.
                phone.WaitFor("menu: (closed)");
                Assert.Equal(2, Global.permission);
            }
        }

        [Fact]
        public void AnInverterWithoutCountryGetsTheInstallPage()
        {
            using (var phone = new Phone(devices: true))
            {
                StartOnInverter(phone);
                Menu(phone, "home.png", "== HomePage");   // the country is checked while a page of the app, not the portal, is shown
                // Joining a second inverter while an app page is shown: the app must switch to
                // InstallPage and leave countrystate at 0.
                Assert.True(StandIn.Phone.Join("Delta-M10A120900002B7", "Sun10000pw"));
                phone.WaitFor("== InstallPage", 30);
                Assert.Equal(0, Global.countrystate);
            }
        }

        /// <summary>
        /// After a cloud set-up (here adding the inverter to the owner's plant from the login page),
        /// the home page asks for the terms.
        /// </summary>
        [Fact]
        public void DeclarationIsAcceptedOnlyWithTheBoxTickedAfterACloudSetUp()
        {
            using (var phone = new Phone(devices: true))
            {
                StandIn.Phone.MobileData = false;
                phone.Launch<MainActivity>();
                phone.WaitFor("== LoginPage");
                phone.Send("type email owner@solarportal.example");
                phone.Send("type password Owner1234");
                // Add Inverter from the login page leads into the Wi-Fi centre. There, the
                // inverter's row and the router's row are ticked and plant type 1 is picked before
                // Next.
                phone.Send("tap Btn_AddInv");
                CentreReady(phone);
                foreach (var command in new[] { "check CheckBox_Inv_SSID_1", "check CheckBox_Router_SSID_1", "pick Picker_Plant_Type 1", "tap Button_Next" })
                    phone.Send(command);
                // The centre asks for the inverter's password before the router's.
                AnswerPassword(phone, "Delta-H5A2229000001A1", "Sun5000pw");
                AnswerPassword(phone, "HomeRouter", "router-pass");
                // Allows up to 180 seconds for both joins and the cloud step before the page with
                // the id picker shows.
                phone.WaitFor("id_picker Picker: [", 180);
                phone.Send("tap Btn_SetPost");
                phone.WaitFor("menu: (closed)", 180);
                // After the cloud set-up, the home entry leads to the declaration instead of the
                // home page.
                Menu(phone, "home.png", "== DeclarationPage", 30);
                phone.WaitFor("Label1 Label: Use a strong password");
                // Saving with the box unticked must raise the reminder and not leave the page.
                phone.Send("tap Btn_save");
                phone.WaitFor("Please confirm that you have read");
                phone.Send("answer ok");
                phone.Send("check ConfirmCheckBox");
                phone.Send("tap Btn_save");
                phone.WaitFor("== CloudPage", 20);
                // First_INSTALL is 1 once the terms are accepted with the box ticked.
                Assert.Equal(1, Settings.First_INSTALL);
            }
        }

        /// <summary>
        /// The meter page follows the collector's first installation with a plant type that has a
        /// meter: the collector's terms, the registration, the Wi-Fi centre, the inverters' page's
        /// Next; then it has the phone join the inverter.
        /// </summary>
        [Fact]
        public void MeterIsSwitchedOffAndOnAfterTheCollectorsFirstInstallation()
        {
            using (var phone = new Phone(devices: true))
            {
                StandIn.Phone.MobileData = false;
                // Joins the collector's Wi-Fi instead of the inverter's. The collector's home page
                // is the start marker.
                Start(phone, "DELTA-O9C2135000123", "MITEDEX1", "DC1_HomePage");
                phone.Send("tap TermsofService");
                phone.WaitFor("== DC1_DeclarationPage2", 20);
                phone.Send("check ConfirmCheckBox");
                phone.Send("tap Btn_save");
                phone.WaitFor("guide you through the initial installation", 20);
                // Yes takes the guided first installation, which leads into the registration form
                // below.
                phone.Send("answer Yes");
                phone.WaitFor("Choose_DC1_H3A_Picker");
                foreach (var command in new[] { "type reg_email newowner@solarportal.example", "type reg_pw Sunny2024x", "type reg_pw2 Sunny2024x",
                    "type plant_name Garage", "pick PlantTypePicker 2", "pick TimeZone_picker GMT+1", "pick country_picker Germany",
                    "pick LocationRadioGroup 0", "pick Choose_DC1_H3A_Picker 1", "tap Btn_RegPost" })
                    phone.Send(command);
                // Plant type 2 is picked on the registration form and again in the centre. Both
                // the collector's row and the inverter's row are ticked.
                CentreReady(phone);
                foreach (var command in new[] { "pick Picker_Plant_Type 2", "check CheckBox_DC1_SSID_1", "check Checkbox_AutoProcess_Wifi",
                    "check CheckBox_Inv_SSID_1", "check CheckBox_WiFiRouter", "check CheckBox_Router_SSID_1", "tap Button_Next" })
                    phone.Send(command);
                // Passwords are asked in this order: collector, inverter, router.
                AnswerPassword(phone, "DELTA-O9C2135000123", "MITEDEX1");
                AnswerPassword(phone, "Delta-H5A2229000001A1", "Sun5000pw");
                AnswerPassword(phone, "HomeRouter", "router-pass");
                phone.WaitFor("Inverter -- WiFi", 120);
                phone.Send("tap Btn_Next");
                phone.WaitFor("== MeterStatusPage");
                // It asks for the inverter unless the phone is still on the inverter's Wi-Fi from the inverters' page.
                for (var end = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < end && !phone.Screen.Contains("(x) ON"); Thread.Sleep(100))
                    if (phone.Screen.Contains("The APP will automatically direct you"))
                    {
                        // The prompt to reach the inverter appears only when the phone has left
                        // its Wi-Fi. It is answered at most once, because break ends the loop.
                        // Otherwise the loop just gives the page 30 seconds to show ON as
                        // selected.
                        phone.Send("answer ok");
                        CentreReady(phone);
                        phone.Send("check CheckBox_Inv_SSID_1");
                        phone.Send("tap Button_Next");
                        break;
                    }
                phone.WaitFor("(x) ON", 60);
                phone.Send("tap OFF");
                phone.Send("tap Btn_mode_set");
                phone.WaitFor("Settings successfully saved.");
                phone.Send("answer Ok");
                // OFF leaves register 0x6317 at 0 and ON sets it to 1, each confirmed by the saved
                // notice before the register is read.
                Assert.Equal(0, Inverter(phone).Registers[0x6317]);
                phone.Send("tap ON");
                phone.Send("tap Btn_mode_set");
                phone.WaitFor("Settings successfully saved.");
                Assert.Equal(1, Inverter(phone).Registers[0x6317]);
            }
        }
    }
}
