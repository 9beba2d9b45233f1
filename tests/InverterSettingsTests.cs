using System;
using Xamarin.Forms;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The inverter settings pages (P3) on the stand-in phone, joined to a stand-in inverter's Wi-Fi:
    /// grid protection, install, cloud registration, DRM / partial export / dry contact, initial setting.
    /// </summary>
    public class InverterSettingsTests
    {
        /// <summary>The phone with the device stand-ins, joined to inverter n's network.</summary>
        static Phone Joined(int n, out Devices.Inverter inverter)
        {
            var phone = new Phone(devices: true);
            inverter = phone.Devices.Inverters[n];
            Assert.True(StandIn.Phone.Join(inverter.Network.Ssid, inverter.Network.Password));
            // As after the main page's start: its first-disconnect notice seen, its texts chosen.
            Global.firstopen = false;
            lang.Lang_Display = lang.Lang_EN_DisplayAlert;
            return phone;
        }

        static void Answer(Phone phone, string alert, string button)
        {
            phone.WaitFor(alert);
            phone.Send("answer " + button);
        }

        [Fact]
        public void GridProtectionIsSetAndReadBack()
        {
            using (var phone = Joined(0, out var inverter))
            {
                phone.Show(() => new NavigationPage(new SettingPage()));
                phone.WaitFor("RP_MODE_picker Picker: [Disabled]");
                phone.Send("type U_High_Off_Val 253.5");
                phone.Send("type U_High_Off_T_Val 0.2");
                phone.Send("tap uacset");
                Answer(phone, "Set process done", "OK");
                Assert.Equal(2535, inverter.Registers[33552]);
                Assert.Equal(20, inverter.Registers[33553]);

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

                phone.Show(() => new NavigationPage(new SettingPage()));
                var screen = phone.WaitFor("U_High_Off_Val Entry: 253.5");
                Assert.Contains("RP_MODE_picker Picker: Disabled | Constant cos phi | [Cos phi via Active Power]", screen);
                Assert.Contains("cosP_Upper_picker Picker: [-] | +", screen);
                Assert.Contains("Upper_Val Entry: 90", screen);
                Assert.Contains("external_control_picker Picker: 0 | [1]", screen);
                Assert.Contains("ReconnectionTime_Val Entry: 60", screen);
            }
        }

        [Fact]
        public void WiFiResetWipesTheCloudRegistration()
        {
            using (var phone = Joined(0, out var inverter))
            {
                inverter.Write(1, 0xEC96, 6);
                inverter.Write(1, 0xEC97, 0x6162);
                phone.Show(() => new NavigationPage(new SettingPage()));
                phone.WaitFor("RP_MODE_picker Picker: [Disabled]");
                phone.Send("tap Btn_WiFiReset");
                Answer(phone, "Set process done", "OK");
                Assert.Equal("", inverter.CloudField(6));
            }
        }

        [Fact]
        public void InstallSetsCountryIdAndClock()
        {
            using (var phone = Joined(0, out var inverter))
            {
                inverter.Clock = new DateTime(2020, 1, 1);
                phone.Show(() => new NavigationPage(new InstallPage()));
                phone.WaitFor("invtime Label: Inverter Time : 2020/01/01");
                phone.Send("pick CountryPicker NL_400V_NEN_5492_19");
                phone.Send("pick ID_Val 4");
                phone.Send("tap SET");
                Answer(phone, "Install Setting Success", "OK");
                phone.WaitFor("== MainPage");
                Assert.Equal(Array.IndexOf(Global.all_country_table, "NL_400V_NEN_5492_19"), inverter.Registers[48161]);
                Assert.Equal(5, inverter.Registers[48163]);
                Assert.True(Math.Abs((inverter.Clock - DateTime.Now).TotalSeconds) < 10);
            }
        }

        [Fact]
        public void CountrySetWritesTheChosenCountry()
        {
            using (var phone = Joined(0, out var inverter))
            {
                phone.Show(() => new NavigationPage(new InstallPage()));
                phone.WaitFor("invtime Label: Inverter Time : 20");
                phone.Send("pick CountryPicker NL_400V_NEN_5492_19");
                phone.Send("tap countryset");
                Answer(phone, "-- alert", "Yes");
                phone.WaitFor("invtime");
                Assert.Equal(Array.IndexOf(Global.all_country_table, "NL_400V_NEN_5492_19"), inverter.Registers[48161]);
            }
        }

        [Fact]
        public void CloudRegistrationIsValidatedAndWritten()
        {
            using (var phone = Joined(0, out var inverter))
            {
                // The registration's hidden fields hold what the cloud page kept.
                Settings.cloud_tariff = "0.25";
                phone.Show(() => new NavigationPage(new InverterPage()));
                phone.WaitFor("username Entry");
                phone.Send("type username owner@mail.example");
                phone.Send("type password short");
                phone.Send("type plantname Roof1");
                phone.Send("tap Write");
                Answer(phone, "Please wait several seconds", "ok");
                Answer(phone, "Illegal Length", "OK");
                Assert.Equal("", inverter.CloudField(6));

                phone.Send("type password abc12345");
                phone.Send("tap Write");
                Answer(phone, "Please wait several seconds", "ok");
                Answer(phone, "Read/Set inverter data success", "OK");
                Assert.Equal("owner@mail.example", inverter.CloudField(6));
                Assert.Equal("abc12345", inverter.CloudField(7));
                Assert.Equal("Roof1", inverter.CloudField(8));
                Assert.Equal("0.25", inverter.CloudField(9));

                phone.Send("tap Set server");
                Answer(phone, "Success", "OK");
                Assert.Equal("inverter-portal.example", inverter.CloudField(2));

                StandIn.Phone.Gps = new[] { 25.03, 121.56 };
                phone.Send("tap GPS");
                Answer(phone, "Get Location Success", "OK");
            }
        }

        [Fact]
        public void DrmPartialExportAndDryContactAreSetAndReadBack()
        {
            using (var phone = Joined(0, out var inverter))
            {
                phone.Show(() => new NavigationPage(new DRM_Page()));
                phone.WaitFor("DRM Status: ---");
                phone.Send("pick Choose_DC1_DRM0_ONOFF 0");
                phone.Send("tap Btn_mode_set");
                Answer(phone, "Changes saved", "ok");
                Assert.Equal(0x8010, inverter.Registers[48159]);
                phone.Show(() => new NavigationPage(new DRM_Page()));
                phone.WaitFor("(x) ON");

                phone.Show(() => new NavigationPage(new PartialExport_Page()));
                phone.WaitFor("inv_nowpowertotal_Val Label: ");
                phone.Send("pick Choose_DC1_partial_export_ONOFF 0");
                phone.Send("pick Picker_Rate 60");
                phone.Send("type Entry_SignCapacity 3000");
                phone.Send("tap Btn_export");
                Answer(phone, "Changes saved", "ok");
                Assert.Equal(new ushort[] { 1, 60, 3000 }, new[] { inverter.Registers[48496], inverter.Registers[48497], inverter.Registers[48498] });
                Assert.Equal(1, inverter.Registers[25367]);

                phone.Show(() => new NavigationPage(new DryContact_Page()));
                phone.WaitFor("Status_picker Picker: [Disable]");
                phone.Send("pick Status_picker Alarm");
                phone.Send("tap Btn_status_set");
                Answer(phone, "Changes saved", "ok");
                Assert.Equal(4, inverter.Registers[0xBC2D]);
                phone.Show(() => new NavigationPage(new DryContact_Page()));
                phone.WaitFor("[Alarm]");
            }
        }

        [Fact]
        public void InitialSettingWritesIdGridCodeClockAndRegistration()
        {
            using (var phone = Joined(1, out var inverter))
            {
                Global.Main_Entry = 3;
                Global.cloud_country = "Germany";
                Settings.Cloud_Email = "owner@mail.example";
                Settings.Cloud_Pw = "abc12345";
                inverter.Clock = new DateTime(2020, 1, 1);
                phone.Show(() => new NavigationPage(new AllCountryPage()));
                phone.WaitFor("Country_picker Picker: ");
                phone.Send("pick id_picker 2");
                phone.Send("pick GridCode_picker 0");
                phone.Send("tap Btn_SetPost");
                phone.WaitFor("== MainPage", 30);
                Assert.Equal(3, inverter.Registers[48163]);
                Assert.Equal(65, inverter.Registers[48161]);
                Assert.Equal("owner@mail.example", inverter.CloudField(6));
                Assert.True(Math.Abs((inverter.Clock - DateTime.Now).TotalSeconds) < 10);
            }
        }

        [Fact]
        public void UlListsItsOwnGridCodes()
        {
            using (var phone = Joined(1, out var inverter))
            {
                Global.cloud_country = "UL";
                for (int i = 10; i < 13; i++)
                    inverter.Registers[0xA135 + i] = 0xFFFF;
                phone.Show(() => new NavigationPage(new AllCountryPage()));
                var screen = phone.WaitFor("Country_picker Picker: ");
                Assert.Contains("[UL]", screen);
                Assert.Contains("GridCode_picker Picker: [" + Global.all_country_table[174] + "] | ", screen);
            }
        }
    }
}
