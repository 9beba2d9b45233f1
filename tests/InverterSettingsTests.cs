/*
 * Goes through the inverter's settings pages and checks both the values the app writes into the
 * inverter's registers and what the pages show when they read them back. Launched joins inverter
 * n's network and stops at the login page. Started continues through the portal to the menu and
 * opens home so the main page's poller runs. Open taps a settings entry once Global.buttonbusy
 * clears. Some tests show a page directly with phone.Show after setting the Global and Settings
 * values it reads. Results are taken from inverter.Registers, inverter.Read and
 * inverter.CloudField after the matching alert is answered.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The inverter settings pages from the app's start on the stand-in phone, joined to a stand-in
    /// inverter's Wi-Fi: grid protection, install, cloud registration, DRM / partial export / dry contact,
    /// initial setting.
    /// </summary>
    public class InverterSettingsTests
    {
        /// <summary>The phone with the device stand-ins, joined to inverter n's network, the app started.</summary>
        static Phone Launched(int n, out Devices.Inverter inverter)
        {
            // The inverter is handed out through the out parameter so the caller can inspect its
            // registers after the phone is disposed at the end of the using block.
            var phone = new Phone(devices: true);
            inverter = phone.Devices.Inverters[n];
            Assert.True(StandIn.Phone.Join(inverter.Network.Ssid, inverter.Network.Password));
            phone.Launch<Droid.MainActivity>();
            phone.WaitFor("== LoginPage", 30);
            return phone;
        }

        /// <summary>From the start to the inverter's main page: the login, the terms, the portal's switch to the app.</summary>
        internal static Phone Started(out Devices.Inverter inverter)
        {
            var phone = Launched(0, out inverter);
            phone.SwitchToTheApp();
            phone.WaitFor("menu: (closed)", 30);
            Open(phone, "home.png", "== HomePage", false);   // the main page polls the inverter while its own pages are shown
            return phone;
        }

        /// <summary>Taps an entry of the main menu's settings, once the menu takes taps again.</summary>
        internal static string Open(Phone phone, string entry, string shows, bool setting = true)
        {
            // Waits up to 10 seconds for the previous entry to release the menu, then goes on
            // without failing.
            for (int i = 0; i < 100 && Global.buttonbusy != 0; i++)
                Thread.Sleep(100);
            phone.Send("menu");
            phone.WaitFor("setting.png");
            // With setting false, the entry is tapped straight from the main menu, as Started does
            // with home.png.
            if (setting)
                phone.Send("tap setting.png");
            phone.WaitFor(entry);
            phone.Send("tap " + entry);
            return phone.WaitFor(shows, 30);
        }

        /// <summary>
        /// Waits up to 30 seconds for text from the alert, then presses the button. Callers pass
        /// the button's text as the alert shows it (OK, ok, Yes).
        /// </summary>
        static void Answer(Phone phone, string alert, string button)
        {
            phone.WaitFor(alert, 30);
            phone.Send("answer " + button);
        }

        [Fact]
        public void GridProtectionIsSetAndReadBackAndTheWiFiResetWipesTheRegistration()
        {
            using (var phone = Started(out var inverter))
            {
                // The grid page counts as loaded once the reactive-power mode picker shows
                // Disabled as selected.
                Open(phone, "Grid Setting", "RP_MODE_picker Picker: [Disabled]");
                phone.Send("type U_High_Off_Val 253.5");
                phone.Send("type U_High_Off_T_Val 0.2");
                phone.Send("tap uacset");
                Answer(phone, "Set process done", "OK");
                // The voltage is stored in tenths and the trip time in hundredths: 253.5 becomes
                // 2535 and 0.2 becomes 20.
                Assert.Equal(2535, inverter.Registers[33552]);
                Assert.Equal(20, inverter.Registers[33553]);

                // The mode "Cos phi via Active Power" is written as 2. With sign picker entry 0
                // ("-" in the read-back below), 90 is stored as 0x10000 − 90 = 65446, the 16-bit
                // two's-complement form of −90.
                phone.Send("pick RP_MODE_picker Cos phi via Active Power");
                phone.Send("pick cosP_Upper_picker 0");
                phone.Send("type Upper_Val 90");
                phone.Send("tap rpset");
                Answer(phone, "Set process done", "OK");
                Assert.Equal(2, inverter.Registers[33616]);
                Assert.Equal(0x10000 - 90, inverter.Registers[33619]);

                phone.Send("pick external_control_picker 1");
                phone.Send("type ReconnectionTime_Val 60");
                phone.Send("tap grid_setting_connection_set");
                Answer(phone, "Set process done", "OK");

                // Reopening the page makes it read everything back from the inverter. The asserts
                // check each picker's bracketed selection and each entry's text.
                var screen = Open(phone, "Grid Setting", "U_High_Off_Val Entry: 253.5");
                Assert.Contains("RP_MODE_picker Picker: Disabled | Constant cos phi | [Cos phi via Active Power]", screen);
                Assert.Contains("cosP_Upper_picker Picker: [-] | +", screen);
                Assert.Contains("Upper_Val Entry: 90", screen);
                Assert.Contains("external_control_picker Picker: 0 | [1]", screen);
                Assert.Contains("ReconnectionTime_Val Entry: 60", screen);

                // Fills cloud field 6 with two raw writes, so the Wi-Fi reset has a registration
                // to clear.
                inverter.Write(1, 0xEC96, 6);
                inverter.Write(1, 0xEC97, 0x6162);
                phone.Send("tap Btn_WiFiReset");
                Answer(phone, "Set process done", "OK");
                Assert.Equal("", inverter.CloudField(6));
            }
        }

        [Fact]
        public void TwoDecimalTripTimesAreWrittenExactly()
        {
            using (var phone = Started(out var inverter))
            {
                Open(phone, "Grid Setting", "RP_MODE_picker Picker: [Disabled]");
                // In double arithmetic, 1.15 × 100 and 0.29 × 100 come out just below 115 and 29.
                // Plain truncation would therefore give 114 and 28; the asserts require the exact
                // values.
                phone.Send("type U_High_Off_T_Val 1.15");
                phone.Send("type U_High_Off_Slow_T_2_Val 0.29");
                phone.Send("tap uacset");
                Answer(phone, "Set process done", "OK");
                Assert.Equal(115, inverter.Registers[33553]);
                Assert.Equal(29, inverter.Registers[33565]);
            }
        }

        [Fact]
        public void InstallSetsCountryIdAndClock()
        {
            using (var phone = Started(out var inverter))
            {
                // A fixed past clock makes the page's time label recognisable and lets the later
                // clock sync be measured.
                inverter.Clock = new DateTime(2020, 1, 1);
                Open(phone, "Initial Setting", "invtime Label: Inverter Time : 2020/01/01");
                phone.Send("pick CountryPicker BELGIUM");
                phone.Send("tap countryset");
                Answer(phone, "First Disconnect Detected", "OK");   // the app's first-set notice
                Answer(phone, "Please Recheck URL", "Yes");
                phone.WaitFor("invtime");
                // The country register holds the country's index in Global.all_country_table.
                Assert.Equal(Array.IndexOf(Global.all_country_table, "BELGIUM"), inverter.Registers[48161]);

                phone.Send("pick CountryPicker NETHERLANDS");
                // ID picker entry 4 is written as 5 (index plus one).
                phone.Send("pick ID_Val 4");
                phone.Send("tap SET");
                Answer(phone, "Install Setting Success", "OK");
                phone.WaitFor("== WebviewPage", 30);   // a new main page, at its first page
                Assert.Equal(Array.IndexOf(Global.all_country_table, "NETHERLANDS"), inverter.Registers[48161]);
                Assert.Equal(5, inverter.Registers[48163]);
                // SET also writes the phone's time: the inverter's clock must end within 10
                // seconds of now.
                Assert.True(Math.Abs((inverter.Clock - DateTime.Now).TotalSeconds) < 10);
            }
        }

        [Fact]
        public void CloudRegistrationIsValidatedAndWritten()
        {
            using (var phone = new Phone(devices: true))
            {
                var inverter = phone.Devices.Inverters[0];
                Assert.True(StandIn.Phone.Join(inverter.Network.Ssid, inverter.Network.Password));
                // Shown direct: its menu entry (Add Inverter) shows only under CLOUD, which the main page never shows.
                Global.firstopen = false;
                // English alert texts, so that the strings passed to Answer match without the
                // app's normal start.
                lang.Lang_Display = lang.Lang_EN_DisplayAlert;
                Settings.cloud_tariff = "0.25";   // the registration's hidden fields hold what the cloud page kept
                phone.Show(() => new NavigationPage(new InverterPage()));
                phone.WaitFor("username Entry");
                phone.Send("type username owner@mail.example");
                // A five-letter password must be refused with Illegal Length after the wait
                // notice, and field 6 must stay empty.
                phone.Send("type password short");
                phone.Send("type plantname Roof1");
                phone.Send("tap Write");
                Answer(phone, "Please wait several seconds", "ok");
                Answer(phone, "Illegal Length", "OK");
                Assert.Equal("", inverter.CloudField(6));

                // A valid password writes fields 6 to 9: the user name, the password, the plant
                // name and the tariff taken from Settings.cloud_tariff.
                phone.Send("type password abc12345");
                phone.Send("tap Write");
                Answer(phone, "Please wait several seconds", "ok");
                Answer(phone, "Read/Set inverter data success", "OK");
                Assert.Equal("owner@mail.example", inverter.CloudField(6));
                Assert.Equal("abc12345", inverter.CloudField(7));
                Assert.Equal("Roof1", inverter.CloudField(8));
                Assert.Equal("0.25", inverter.CloudField(9));

                // Set server writes the portal's host name into field 2.
                phone.Send("tap Set server");
                Answer(phone, "Success", "OK");
                Assert.Equal("inverter-portal.example", inverter.CloudField(2));

                // A position is placed on the phone before GPS is tapped, so the page can report
                // success.
                StandIn.Phone.Gps = new[] { 25.03, 121.56 };
                phone.Send("tap GPS");
                Answer(phone, "Get Location Success", "OK");
            }
        }

        [Fact]
        public void DrmPartialExportAndDryContactAreSetAndReadBack()
        {
            using (var phone = Started(out var inverter))
            {
                for (int i = 0; i < 300 && Global.Inv_Model_Name == ""; i++)   // the main page's poller reads the model, which picks the tabs
                    Thread.Sleep(100);
                Open(phone, "Other", "DRM Status: ---");
                phone.Send("pick Choose_DC1_DRM0_ONOFF 0");
                phone.Send("tap Btn_mode_set");
                Answer(phone, "Changes saved", "ok");
                // Choosing entry 0 of the DRM on/off picker writes 0x8010 into register 48159.
                Assert.Equal(0x8010, inverter.Registers[48159]);

                // Opened first while a device is being selected, the page skips its reads; it reads on the next appearance.
                WiFi_Control_Center.Is_Selecting_Device = true;
                phone.Send("tap Partial/zero export");
                phone.WaitFor("== PartialExport_Page");
                // Cleared before the return visit, so that the page's next appearance (after the
                // DRM tab) does its reads.
                WiFi_Control_Center.Is_Selecting_Device = false;
                phone.Send("tap DRM");
                phone.WaitFor("== DRM_Page");
                phone.Send("tap Partial/zero export");
                // The read fills the sign capacity entry with 5000 from the inverter.
                phone.WaitFor("Entry_SignCapacity Entry: 5000", 30);
                phone.Send("pick Choose_DC1_partial_export_ONOFF 0");
                phone.Send("pick Picker_Rate 60");
                phone.Send("type Entry_SignCapacity 3000");
                phone.Send("tap Btn_export");
                Answer(phone, "Changes saved", "ok");
                // Picker entry 0 writes 1 into 48496. The rate 60 and the capacity 3000 go into
                // the next two registers, and 25367 is set to 1.
                Assert.Equal(new ushort[] { 1, 60, 3000 }, new[] { inverter.Registers[48496], inverter.Registers[48497], inverter.Registers[48498] });
                Assert.Equal(1, inverter.Registers[25367]);

                phone.Send("tap Dry Contact");
                phone.WaitFor("Status_picker Picker: [Disable]", 30);
                phone.Send("pick Status_picker Alarm");
                phone.Send("tap Btn_status_set");
                Answer(phone, "Changes saved", "ok");
                // Alarm is written as 4 into register 0xBC2D.
                Assert.Equal(4, inverter.Registers[0xBC2D]);

                // Opening Other again and then the Dry Contact tab must show Alarm, read back from
                // the inverter, as the selection.
                Open(phone, "Other", "(x) ON");
                phone.Send("tap Dry Contact");
                phone.WaitFor("[Alarm]", 30);
            }
        }

        [Fact]
        public void DrmSetWhileTheLinkIsLostIsWrittenAfterTheReconnect()
        {
            using (var phone = Started(out var inverter))
            {
                for (int i = 0; i < 300 && Global.Inv_Model_Name == ""; i++)
                    Thread.Sleep(100);
                Open(phone, "Other", "DRM Status: ---");
                // With mobile data off and the Wi-Fi left, the phone has no link, so the DRM set
                // has to go through the Wi-Fi centre first.
                StandIn.Phone.MobileData = false;
                StandIn.Phone.Leave();
                phone.Send("pick Choose_DC1_DRM0_ONOFF 0");
                phone.Send("tap Btn_mode_set");
                Answer(phone, "direct you to the page for Inverter connection", "ok");
                phone.WaitFor("Label_Inv_SSID_1 Label: " + inverter.Network.Ssid, 60);
                phone.Send("check CheckBox_Inv_SSID_1");
                phone.Send("tap Button_Next");
                phone.WaitFor("Please enter the password from:" + inverter.Network.Ssid, 90);
                phone.Send("type Entry_Password " + inverter.Network.Password);
                phone.Send("tap Button_Next");
                // Once the phone is back on the inverter's network, the set completes and writes
                // the same value as a direct set.
                Answer(phone, "Changes saved", "ok");
                Assert.Equal(0x8010, inverter.Registers[48159]);
            }
        }

        [Fact]
        public void InitialSettingWritesIdGridCodeClockAndRegistration()
        {
            using (var phone = Launched(1, out var inverter))
            {
                // Uses inverter 1, whose clock starts in 2020 so the sync done by the initial
                // setting can be measured.
                inverter.Clock = new DateTime(2020, 1, 1);
                // A new account that the cloud monitors goes on to the initial setting.
                phone.Send("tap Btn_Register");
                phone.WaitFor("== RegisterPage");
                phone.Send("type reg_email owner@mail.example");
                phone.Send("type reg_pw abc12345");
                phone.Send("type reg_pw2 abc12345");
                phone.Send("type plant_name Garage");
                phone.Send("pick country_picker Germany");
                // Location is turned on and given a fix, so Btn_Auto can fill in the position.
                StandIn.Phone.LocationEnabled = true;
                StandIn.Phone.Gps = new[] { 52.52, 13.405 };
                phone.Send("tap Btn_Auto");
                phone.WaitFor("popup Running_UI", 30);
                // The running popup must close within 30 seconds, or the assert fails with "no
                // position".
                for (var end = DateTime.UtcNow.AddSeconds(30); phone.Screen.Contains("popup"); Thread.Sleep(100))
                    Assert.True(DateTime.UtcNow < end, "no position");
                phone.Send("tap Btn_RegPost");
                phone.WaitFor("Country_picker Picker: ", 30);
                // ID picker entry 2 is written as 3, the same index-plus-one rule as on the
                // install page.
                phone.Send("pick id_picker 2");
                phone.Send("pick GridCode_picker 0");
                phone.Send("tap Btn_SetPost");
                phone.WaitFor("== MainPage", 30);
                Assert.Equal(3, inverter.Registers[48163]);
                Assert.Equal(0x1C, inverter.Read(1, 797));   // the country set, which the main page checks
                Assert.Equal(67, inverter.Read(1, 48161));   // GERMANY_LV, the inverter's first of Germany
                Assert.Equal("owner@mail.example", inverter.CloudField(6));
                Assert.True(Math.Abs((inverter.Clock - DateTime.Now).TotalSeconds) < 10);
            }
        }

        [Fact]
        public void UlListsItsOwnGridCodes()
        {
            using (var phone = new Phone(devices: true))
            {
                var inverter = phone.Devices.Inverters[1];
                Assert.True(StandIn.Phone.Join(inverter.Network.Ssid, inverter.Network.Password));
                // Direct: the country comes from the sign-up, whose path the initial setting's test takes.
                Global.cloud_country = "UL";
                // Sets three registers, from 0xA135 + 10 to 0xA135 + 12, to 0xFFFF before the page
                // is shown.
                for (int i = 10; i < 13; i++)
                    inverter.Registers[0xA135 + i] = 0xFFFF;
                phone.Show(() => new NavigationPage(new AllCountryPage()));
                var screen = phone.WaitFor("Country_picker Picker: ", 30);
                Assert.Contains("[UL]", screen);
                // With cloud_country "UL", the country picker must show UL selected, and the
                // grid-code picker must select entry 174 of the all-country table.
                Assert.Contains("GridCode_picker Picker: [" + Global.all_country_table[174] + "] | ", screen);
            }
        }

        [Fact]
        public void CloudFormReadsASixteenCharacterPasswordWhole()
        {
            using (var phone = Started(out var inverter))
            {
                Open(phone, "Network", "== CloudPage");
                const string password = "Sun5000pwSun5000";   // 16 characters: the field's 8 registers full
                // RegisterStore.SetText packs the 16 characters into registers 0 to 7. After field
                // 7 is selected through CLOUD_SELECT, they are copied into the inverter's
                // CLOUD_DATA registers.
                var text = new Devices.RegisterStore();
                text.SetText(0, password, 8);
                inverter.Write(1, Devices.Inverter.CLOUD_SELECT, 7);
                for (int i = 0; i < 8; i++)
                    inverter.Write(1, Devices.Inverter.CLOUD_DATA + i, text[i]);
                phone.Send("tap read_inv");
                Answer(phone, "Please wait several seconds", "ok");
                var screen = phone.WaitFor("Read/Set inverter data success", 30);
                // Multiline makes $ match at the end of the entry's line. A password cut short or
                // carrying extra characters therefore fails the match.
                Assert.Matches(new Regex("password Entry: " + password + "$", RegexOptions.Multiline), screen);
            }
        }
    }
}
