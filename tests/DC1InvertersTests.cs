using System;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The data collector's inverters (issue 10): connecting them over RS485 and Wi-Fi, retrofit and
    /// the time sync, their country, replacing one, the collector's clock and its backup, each run on
    /// the stand-in phone against the device stand-ins.
    /// </summary>
    public class DC1InvertersTests
    {
        /// <summary>The phone joined to the data collector's Wi-Fi, with the page open on it.</summary>
        static Devices.DataCollector Open(Phone phone, Func<Page> page, Action<Devices.DataCollector> before = null)
        {
            var dc = phone.Devices.DataCollector;
            before?.Invoke(dc);
            Assert.True(StandIn.Phone.Join(dc.Network.Ssid, dc.Network.Password));
            Global.DC1_IP = "http://" + dc.Network.Address(100) + ":81";
            Global.DC1_IP_For_Modbus = dc.Network.Address(100);
            Global.DataCollector_Model = 1;
            Global.Selected_RetroFit = false;
            Settings.Connection_Page_State = 0;
            phone.Show(() => new NavigationPage(page()));
            return dc;
        }

        /// <summary>The connection page reads the collector's state as it opens (about 3 s).</summary>
        static void Loaded(Phone phone)
        {
            phone.WaitFor("Btn_Next", 20);
            Thread.Sleep(4000);
        }

        [Fact]
        public void Rs485SearchListsTheBusAndSetWritesIt()
        {
            using (var phone = new Phone(devices: true))
            {
                var dc = Open(phone, () => new DC1_Connection_InverterPage());
                Loaded(phone);
                phone.Send("tap Btn_Search_485");
                phone.WaitFor("sn4 Label: H5A2229000199B4", 30);
                phone.Send("tap Btn_set_rs485");
                phone.WaitFor("Connect success!", 60);
                Assert.Contains(dc.Inverters, i => i.Serial == "H5A2229000199B4" && i.Id == 4 && i.Listed && i.Link == "RS485");
            }
        }

        [Fact]
        public void AutoIdNumbersTheBusWhenTheQuantityMatches()
        {
            using (var phone = new Phone(devices: true))
            {
                var dc = Open(phone, () => new DC1_Connection_InverterPage());
                Loaded(phone);
                phone.Send("pick AutoID_picker 3");
                phone.Send("tap Btn_AutoID_rs485");
                phone.WaitFor("Auto ID processing", 10);
                phone.Send("answer ok");
                phone.WaitFor("Auto ID success", 60);
                phone.Send("answer ok");
                phone.WaitFor("sn4 Label: H5A2229000199B4", 10);
                Assert.Equal(new[] { 1, 2, 3, 4 }, dc.Inverters.Where(i => i.Listed).Select(i => i.Id).OrderBy(id => id));
            }
        }

        [Fact]
        public void AutoIdFailsWhenTheQuantityDiffers()
        {
            using (var phone = new Phone(devices: true))
            {
                var dc = Open(phone, () => new DC1_Connection_InverterPage());
                Loaded(phone);
                phone.Send("pick AutoID_picker 6");
                phone.Send("tap Btn_AutoID_rs485");
                phone.WaitFor("Auto ID Fail!", 20);
                Assert.DoesNotContain(dc.Inverters, i => i.Serial == "H5A2229000199B4");
            }
        }

        [Fact]
        public void WifiSearchListsInverterNetworksAndSetJoinsOne()
        {
            using (var phone = new Phone(devices: true))
            {
                var dc = Open(phone, () => new DC1_Connection_InverterPage());
                Loaded(phone);
                phone.Send("check CheckBox_WiFi");
                phone.Send("tap Btn_Search_WiFi");
                phone.WaitFor("Wifi_sn2 Label: Delta-M10A120900002B7", 30);
                // The RS485 inverters' ids 1-3 are not offered, so the first choice is 4.
                phone.WaitFor("Wifi_sn_picker1 Picker: () 4 | 5", 1);
                phone.Send("check Wifi_CheckBox1");
                phone.Send("type Wifi_sn_pw1 Sun5000pw");
                phone.Send("pick Wifi_sn_picker1 0");
                phone.Send("tap Btn_set_WiFi");
                phone.WaitFor("Connect_Status Label: connect success", 60);
                Assert.Contains(dc.Inverters, i => i.Serial == "H5A2229000001A1" && i.Link == "Wifi" && i.Id == 4 && i.Connected);
            }
        }

        [Fact]
        public void WifiSetRefusesAnIdTakenTwice()
        {
            using (var phone = new Phone(devices: true))
            {
                var dc = Open(phone, () => new DC1_Connection_InverterPage());
                Loaded(phone);
                phone.Send("check CheckBox_WiFi");
                phone.Send("tap Btn_Search_WiFi");
                phone.WaitFor("Wifi_sn2 Label: Delta-M10A120900002B7", 30);
                phone.Send("check Wifi_CheckBox1");
                phone.Send("check Wifi_CheckBox2");
                phone.Send("pick Wifi_sn_picker1 2");
                phone.Send("pick Wifi_sn_picker2 2");
                phone.Send("tap Btn_set_WiFi");
                phone.WaitFor("can't be repeated", 20);
                phone.Send("answer ok");
                phone.WaitFor("Btn_set_WiFi Button: Set", 10);
                Assert.DoesNotContain("-- popup", phone.Screen);
                Assert.DoesNotContain(dc.Inverters, i => i.Link == "Wifi");
            }
        }

        [Fact]
        public void RetrofitJoinsWifiInvertersSyncsTheClockAndGoesOnToTheCountry()
        {
            using (var phone = new Phone(devices: true))
            {
                // A new collector of the model with retrofit, no inverter yet.
                var dc = Open(phone, () => new DC1_Connection_InverterPage(), d => { d.Registers[107] = 1; d.Inverters.Clear(); });
                Loaded(phone);
                phone.Send("check CheckBox_RetroFit");
                phone.WaitFor("RetroFit_mode", 10);
                phone.Send("tap On");
                phone.WaitFor("Btn_Search_WiFi", 10);
                phone.Send("tap Btn_Search_WiFi");
                phone.WaitFor("Wifi_sn1 Label: Delta-H5A2229000001A1", 30);
                phone.Send("check Wifi_CheckBox1");
                phone.Send("type Wifi_sn_pw1 Sun5000pw");
                phone.Send("pick Wifi_sn_picker1 0");
                phone.Send("tap Btn_set_WiFi");
                phone.WaitFor("== DC1_CountrySetPage", 90);
                Assert.True(Global.Selected_RetroFit);
                Assert.Equal(0, dc.TimeSyncEnable);
                Assert.Contains(dc.Inverters, i => i.Link == "Wifi" && i.Id == 1 && i.Connected);
            }
        }

        [Fact]
        public void CountryIsReadAndSetForEachInverterOfTheModel()
        {
            using (var phone = new Phone(devices: true))
            {
                var dc = Open(phone, () => new DC1_CountrySetPage(), d => Global.DC1_Connection_Inv_Num = 3);
                phone.WaitFor("Model_Name_1 Label: H5A_222", 60);
                phone.WaitFor("[SPAIN_RD661]", 60);
                phone.Send("pick Country_picker_1 ITALY");
                phone.Send("tap IntallSettings_btn");
                phone.WaitFor("== DC1_Network_ChangePW_Page", 90);
                Assert.All(dc.Connected, i => Assert.Equal(30, i.GridIndex));
            }
        }

        [Fact]
        public void AMissingRs485InverterIsReplacedByTheNewOne()
        {
            using (var phone = new Phone(devices: true))
            {
                var dc = Open(phone, () => new DC1_Change_Inverter(), d => d.Inverters.First(i => i.Id == 2).Connected = false);
                phone.Send("check CheckBox_rs485");
                phone.Send("tap Btn_Search");
                phone.WaitFor("Label_New_Inv_SN_1 Label: H5A2229000199B4", 30);
                phone.Send("check CheckBox_Cur_Inv_2");
                phone.Send("check CheckBox_New_Inv_1");
                phone.Send("tap Btn_Change");
                phone.WaitFor("The inverter was replaced", 60);
                Assert.Contains(dc.Inverters, i => i.Serial == "H5A2229000199B4" && i.Id == 2 && i.Listed);
                Assert.DoesNotContain(dc.Inverters, i => i.Serial == "H5A2229000102A2");
            }
        }

        [Fact]
        public void ReplacingNeedsOneCurrentAndOneNewInverter()
        {
            using (var phone = new Phone(devices: true))
            {
                var dc = Open(phone, () => new DC1_Change_Inverter(), d => d.Inverters.First(i => i.Id == 2).Connected = false);
                phone.Send("check CheckBox_rs485");
                phone.Send("tap Btn_Search");
                phone.WaitFor("Label_New_Inv_SN_1 Label: H5A2229000199B4", 30);
                phone.Send("check CheckBox_Cur_Inv_2");
                phone.Send("tap Btn_Change");
                phone.WaitFor("Choose one current inverter and one new inverter", 20);
                Assert.Contains(dc.Inverters, i => i.Serial == "H5A2229000102A2" && i.Listed);
            }
        }

        [Fact]
        public void TimeZoneAndClockAreReadAndSet()
        {
            using (var phone = new Phone(devices: true))
            {
                var dc = Open(phone, () => new DC1_TimeZonePage());
                phone.WaitFor("data mismatch", 20);
                phone.Send("answer ok");
                phone.WaitFor("[GMT+1]", 10);
                phone.Send("pick TimeZone_picker GMT+2");
                phone.Send("tap Btn_set");
                phone.WaitFor("Date and time set successfully.", 20);
                Assert.Equal("GMT+2", dc.TimeZone);
            }
        }

        [Fact]
        public void ATimeSetTheCollectorDoesNotAnswerIsReportedAsFailed()
        {
            using (var phone = new Phone(devices: true))
            {
                Open(phone, () => new DC1_TimeZonePage());
                phone.WaitFor("data mismatch", 20);
                phone.Send("answer ok");
                // The collector goes away: nothing answers at the address the page posts to.
                Global.DC1_IP = "http://" + phone.Devices.Air.Networks.First(n => n.Ssid == "Office-5G").Address(100) + ":81";
                phone.Send("tap Btn_set");
                phone.WaitFor("Data Collector connection", 20);
                phone.Send("answer ok");
                foreach (var field in new[] { "rtc", "time_sync_enable", "time_server_name", "time_zone", "time_period" })
                {
                    phone.WaitFor("Time set: " + field + " failed", 10);
                    phone.Send("answer ok");
                }
                Thread.Sleep(500);
                Assert.DoesNotContain("-- alert", phone.Screen);
            }
        }

        [Fact]
        public void ABackupIsListedAndRestored()
        {
            using (var phone = new Phone(devices: true))
            {
                var dc = Open(phone, () => new DC1_BackupRestore());
                phone.Send("tap Backup");
                phone.WaitFor("Backup completed", 20);
                phone.Send("answer OK");
                dc.TimeZone = "GMT+8";
                phone.Send("tap Restore");
                phone.WaitFor("-- action sheet \"Select the File\"", 20);
                var date = dc.Backups.Keys.Single();
                var shown = $"{date / 1000000:D4}-{date / 10000 % 100:D2}-{date / 100 % 100:D2} {date % 100:D2}";
                phone.Send("answer " + shown);
                phone.WaitFor("Restore_File Label: " + shown, 10);
                phone.Send("tap START");
                phone.WaitFor("Restore started", 20);
                phone.Send("answer OK");
                phone.WaitFor("Restore completed", 90);
                Assert.Equal("GMT+1", dc.TimeZone);
            }
        }

        [Fact]
        public void WithNoBackupRestoreListsNothing()
        {
            using (var phone = new Phone(devices: true))
            {
                Open(phone, () => new DC1_BackupRestore());
                phone.Send("tap Restore");
                phone.WaitFor("-- alert \"\": Failed", 20);
                Assert.DoesNotContain("action sheet", phone.Screen);
            }
        }
    }
}
