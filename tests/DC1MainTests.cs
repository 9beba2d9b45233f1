using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The data collector's main menu, home pages, inverter information, plant type and declaration
    /// from the app's start on the stand-in phone, which is on the collector's Wi-Fi.
    /// </summary>
    public class DC1MainTests
    {
        /// <summary>
        /// Starts the app with the device stand-ins, the phone on the collector's Wi-Fi and the
        /// collector's model word (register 107: 1 with a meter, 2 without, 3 with a meter and no login)
        /// set, logs in, accepts the terms and switches from the portal to the app, which finds the
        /// collector and opens its main page on the home page.
        /// </summary>
        static Phone Start(int model, out Devices.DataCollector collector)
        {
            var phone = new Phone(devices: true);
            collector = phone.Devices.DataCollector;
            collector.Registers[107] = (ushort)model;
            Assert.True(StandIn.Phone.Join(collector.Network.Ssid, collector.WifiPassword));
            phone.Launch<Droid.MainActivity>();
            phone.WaitFor("LoginPage");
            phone.Send("type email installer@mail.example");
            phone.Send("type password secret");
            phone.Send("tap Btn_Login");
            phone.WaitFor("DeclarationPage2");
            phone.Send("check ConfirmCheckBox");
            phone.Send("tap Btn_save");
            phone.WaitFor("WebviewPage");
            phone.Send("tap switch_app.png");
            // The first home page is the one for a collector with a meter: the model is read a second later.
            phone.WaitFor("== DC1_HomePage", 20);
            return phone;
        }

        static void OpenSettingsMenu(Phone phone)
        {
            Thread.Sleep(2500);   // a menu entry waits while the last one is busy
            phone.Send("menu");
            phone.WaitFor("setting.png");
            phone.Send("tap setting.png");
            phone.WaitFor("Contact Us");
        }

        [Fact]
        public void MainMenuOpensEachSectionAndFollowsTheCollector()
        {
            using (var phone = Start(1, out var collector))
            {
                phone.WaitFor("kWh", 20);
                Thread.Sleep(1500);
                Assert.Equal("http://" + collector.Network.Address(100) + ":81", Global.DC1_IP);
                Assert.Equal(1, Global.DataCollector_Model);

                OpenSettingsMenu(phone);
                phone.Send("tap Connection");
                phone.WaitFor("== DC1_Connection_InverterPage");
                OpenSettingsMenu(phone);
                phone.Send("tap Grid Setting");
                phone.WaitFor("== DC1_CountrySetPage");
                OpenSettingsMenu(phone);
                phone.Send("tap Other");
                phone.WaitFor("tabs: [PlantType] | PCS | Dry Contact (Relay) | Phase Interlock | Dark Current | I-V Curve");
                Thread.Sleep(2500);
                phone.Send("menu");
                phone.Send("tap info.png");
                phone.WaitFor("== DC1_InverterInfoPage");

                // The link watchdog: with the collector off, the menu shows OFFLINE and the off-line icon.
                phone.Devices.Stop();
                for (int i = 0; i < 100 && Global.Refresh.Text != "OFFLINE"; i++)
                    Thread.Sleep(100);
                Assert.Equal("OFFLINE", Global.Refresh.Text);
                var status = ((MasterDetailPage)Application.Current.MainPage).ToolbarItems.Last();
                for (int i = 0; i < 30 && ((FileImageSource)status.IconImageSource).File != "off_line_DC1.png"; i++)
                    Thread.Sleep(100);
                Assert.Equal("off_line_DC1.png", ((FileImageSource)status.IconImageSource).File);
            }
        }

        [Fact]
        public void NetworkSectionAsksForTheInstallerLogin()
        {
            // Any other code than the installer's opens the section to a viewer, without the time
            // zone and serial number tabs.
            using (var phone = Start(1, out var collector))
            {
                OpenSettingsMenu(phone);
                phone.Send("tap Network");
                phone.WaitFor("-- popup DC1_PopupView");
                Thread.Sleep(2000);   // typing the code takes a user a while
                phone.Send("type ins_pw 1234");
                phone.Send("tap login");
                phone.WaitFor("| Change Password | Network Setting | INTERNET CONNECTION\n", 20);
                Assert.Equal(0, Global.permission);
            }
            // A collector that needs no login (model 3) opens the section at once.
            using (var phone = Start(3, out var collector))
            {
                OpenSettingsMenu(phone);
                phone.Send("tap Network");
                phone.WaitFor("== DC1_NetworkTabbedPage");
            }
        }

        [Fact]
        public void ConnectionEntryWarnsAndStaysClosedWhileAnUpdateRuns()
        {
            using (var phone = Start(1, out var collector))
            {
                Thread.Sleep(2500);   // a menu entry waits while the last one is busy
                Global.updating = true;   // set by hand, as an upgrade does
                // The connection button's handler, wired to no view: called by hand.
                StandIn.UiThread.Post(() => typeof(DC1_MainPage).GetMethod("button_connection_Clicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(Application.Current.MainPage, new object[] { null, System.EventArgs.Empty }));
                phone.WaitFor("-- alert \"Blocked\": Loading/Updating", 20);
                Thread.Sleep(1500);
                Assert.DoesNotContain("== DC1_Connection_InverterPage", phone.Screen);
            }
        }

        /// <summary>Waits until the page's chart (a PlotView field) has a model.</summary>
        static void WaitForChart(Page page, string chart)
        {
            var field = page.GetType().GetField(chart, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            for (int i = 0; i < 100 && ((OxyPlot.Xamarin.Forms.PlotView)field.GetValue(page)).Model == null; i++)
                Thread.Sleep(100);
            Assert.NotNull(((OxyPlot.Xamarin.Forms.PlotView)field.GetValue(page)).Model);
        }

        static Page Home => ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;

        [Fact]
        public void HomeWithMeterShowsProductionFlowsChartsAndLocks()
        {
            using (var phone = Start(1, out var collector))
            {
                collector.Clock = System.DateTime.Today.AddHours(13);   // the sun at its height: the power holds still
                collector.Inverters[1].Locked = true;
                var screen = phone.WaitFor("Grid Error Lock:  2,", 20);
                int power = collector.Inverters.Sum(collector.Power), exported = power - 700;   // the stand-in's house takes 700 W
                double produced = power / 100 * 0.1;
                Assert.Contains("inv_output_val Label: " + produced.ToString("f1") + " kW", screen);
                Assert.Contains("sell_val Label: " + (exported * 0.001).ToString("f1") + " kW", screen);
                Assert.Contains("buy_val Label: 0 kW", screen);
                Assert.Contains("consumption_val Label: " + (produced - exported * 0.001).ToString("f1") + " kW", screen);
                Assert.Contains("productvalue Label: ", screen);
                WaitForChart(Home, "EDay");

                phone.Send("pick TimeSelectPicker 20Y");
                phone.WaitFor("E20Year PlotView");
                WaitForChart(Home, "E20Year");

                // The help symbol opens the help page.
                phone.Send("tap Q_symbol");
                phone.WaitFor("== UsingPage");
            }
        }

        [Fact]
        public void HomeBuysFromTheGridWhenTheInvertersProduceNothing()
        {
            using (var phone = Start(1, out var collector))
            {
                foreach (var inverter in collector.Inverters)
                    inverter.Connected = false;
                var screen = phone.WaitFor("buy_val Label: 0.7 kW", 20);
                Assert.Contains("sell_val Label: 0 kW", screen);
                Assert.Contains("consumption_val Label: 0.7 kW", screen);
            }
        }

        [Fact]
        public void HomeWithoutMeterShowsEnergyAndTheTwentyYearChart()
        {
            using (var phone = Start(2, out var collector))
            {
                collector.Clock = System.DateTime.Today.AddHours(13);   // the sun at its height: over 10 kW
                Thread.Sleep(2500);
                phone.Send("menu");
                phone.Send("tap home.png");
                var screen = phone.WaitFor("powertotalvalue Label: 1", 20);
                Assert.Contains("== DC1_Home_Without_Meter", screen);
                phone.Send("tap 20Y");
                phone.WaitFor("E20Year PlotView");
                WaitForChart(Home, "E20Year");
            }
        }

        [Fact]
        public void HomeWithoutMeterListsFebruary29OfALeapYear()
        {
            using (var phone = Start(2, out var collector))
            {
                collector.Clock = System.DateTime.Today.AddHours(13);
                Thread.Sleep(2500);
                phone.Send("menu");
                phone.Send("tap home.png");
                phone.WaitFor("powertotalvalue Label: 1", 20);
                for (int i = 0; i < 200 && phone.Screen.Contains("LOADING"); i++)
                    Thread.Sleep(100);
                phone.Send("pick YearPicker 0");   // 2024: the records start in March 2024
                phone.Send("pick MonthPicker 1");
                phone.WaitFor("| 28 | 29\n");
            }
        }

        [Fact]
        public void InverterInformationShowsTheChosenInverter()
        {
            using (var phone = Start(3, out var collector))
            {
                collector.Inverters[2].Locked = true;
                Thread.Sleep(2500);
                phone.Send("menu");
                phone.Send("tap info.png");
                var screen = phone.WaitFor("DC1_Serial_Number_Val Label: " + collector.Serial, 20);
                Assert.Contains("Model_Name_Val Label: H5A_222", screen);
                Assert.Contains("ID_Picker Picker: [1] | 2 | 3", screen);
                Assert.Contains("Serial_Number_Val Label: " + collector.Inverters[0].Serial, screen);
                phone.Send("pick ID_Picker 3");
                screen = phone.WaitFor("Serial_Number_Val Label: " + collector.Inverters[2].Serial);
                phone.WaitFor("Status_Val Label: Locked");
            }
        }

        [Fact]
        public void AnInverterWithoutConnectionShowsNoneOfThePreviousInvertersValues()
        {
            using (var phone = Start(3, out var collector))
            {
                collector.Inverters[2].Connected = false;
                Thread.Sleep(2500);
                phone.Send("menu");
                phone.Send("tap info.png");
                phone.WaitFor("RED_Val Label: 01.03", 20);
                phone.Send("pick ID_Picker 3");
                phone.WaitFor("Serial_Number_Val Label: ---");
                var screen = phone.WaitFor("CS_Val Label: --.--", 10);
                Assert.Contains("RED_Val Label: --.--", screen);
            }
        }

        [Fact]
        public void PlantTypeIsSetOnceAndTheTermsLeadToRegistration()
        {
            using (var phone = Start(1, out var collector))
            {
                collector.Registers[133] = 0;
                OpenSettingsMenu(phone);
                phone.Send("tap Other");
                phone.WaitFor("PlantTypePicker Picker: [Select a Plant Type]");
                phone.Send("tap Plant_set_btn");
                phone.WaitFor("Please select a plant type");
                phone.Send("answer OK");
                phone.Send("pick PlantTypePicker Feed-in with Power Meter");
                phone.Send("tap Plant_set_btn");
                phone.WaitFor("Settings saved successfully");
                Assert.Equal(2, collector.Registers[133]);
            }
            using (var phone = Start(1, out var collector))
            {
                phone.WaitFor("kWh", 20);
                phone.Send("tap Term of Service");
                phone.WaitFor("== DC1_DeclarationPage2");
                phone.Send("tap Btn_save");
                phone.WaitFor("Please confirm the delta agreement");
                phone.Send("answer ok");
                phone.Send("check ConfirmCheckBox");
                phone.Send("tap Btn_save");
                phone.WaitFor("== DC1_RegisterPage");
                Assert.Contains("includes/app_login.php?email=installer%40mail.example", Global.Web_URL);
            }
        }
    }
}
