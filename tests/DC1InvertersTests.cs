using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The data collector's inverters: connecting them over RS485 and Wi-Fi, retrofit and
    /// the time sync, their country, replacing one, the collector's clock and its backup, each from
    /// the app's start on the stand-in phone in the collector's Wi-Fi, against the device stand-ins.
    /// </summary>
    public class DC1InvertersTests
    {
        /// <summary>
        /// The app from its start on the collector's Wi-Fi: login, terms, the portal's switch to the
        /// app, the DC1 home page. The collector is of model 1 (register 107) unless the setup says
        /// otherwise: the model whose menu offers the connection modes, retrofit and maintenance.
        /// </summary>
        static Phone Start(Action<Devices.DataCollector> setup = null)
        {
            var phone = new Phone(devices: true);
            var dc = phone.Devices.DataCollector;
            dc.Registers[107] = 1;
            setup?.Invoke(dc);
            Assert.True(StandIn.Phone.Join(dc.Network.Ssid, dc.Network.Password));
            phone.Launch<Droid.MainActivity>();
            phone.SwitchToTheApp();
            phone.WaitFor("== DC1_HomePage", 30);
            return phone;
        }

        /// <summary>An entry of the menu's settings row, once the main page has read the model and is idle.</summary>
        static void Menu(Phone phone, string entry, string shows)
        {
            int model = phone.Devices.DataCollector.Registers[107];
            for (int i = 0; i < 300 && !(Global.DataCollector_Model == model && Global.buttonbusy == 0); i++)
                Thread.Sleep(100);
            phone.Send("menu");
            phone.WaitFor("setting.png");
            phone.Send("tap setting.png");
            phone.WaitFor(entry);
            phone.Send("tap " + entry);
            phone.WaitFor(shows, 30);
        }

        /// <summary>The connection page, once it has read the collector's state (about 3 s).</summary>
        static Devices.DataCollector Connection(Phone phone)
        {
            Menu(phone, "Connection", "Btn_Next");
            Thread.Sleep(4000);
            return phone.Devices.DataCollector;
        }

        /// <summary>Opens Change Inverter and searches the link's new inverters until the text shows.</summary>
        static void SearchNewInverters(Phone phone, string link, string found)
        {
            Menu(phone, "Maintenance", "tabs: [Inverter FW Upgrade]");
            phone.Send("tap Change Inverter");
            phone.WaitFor("CheckBox_" + link, 20);
            phone.Send("check CheckBox_" + link);
            phone.Send("tap Btn_Search");
            Found(phone, found);
        }

        /// <summary>Waits for the text, then for the popup of the running search over the page to close.</summary>
        static void Found(Phone phone, string text)
        {
            phone.WaitFor(text, 30);
            for (int i = 0; i < 300 && phone.Screen.Contains("-- popup"); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void Rs485SearchListsTheBusAndSetWritesIt()
        {
            using (var phone = Start())
            {
                var dc = Connection(phone);
                phone.Send("tap Btn_Search_485");
                Found(phone, "sn4 Label: H5A2229000199B4");
                phone.Send("tap Btn_set_rs485");
                phone.WaitFor("Connect success!", 60);
                Assert.Contains(dc.Inverters, i => i.Serial == "H5A2229000199B4" && i.Id == 4 && i.Listed && i.Link == "RS485");
            }
        }

        [Fact]
        public void AutoIdNumbersTheBusOnlyWhenTheQuantityMatches()
        {
            using (var phone = Start())
            {
                var dc = Connection(phone);
                phone.Send("pick AutoID_picker 6");
                phone.Send("tap Btn_AutoID_rs485");
                phone.WaitFor("Auto ID Fail!", 20);
                phone.Send("answer ok");
                phone.Send("answer ok");   // the "processing" alert under it
                Assert.DoesNotContain(dc.Inverters, i => i.Serial == "H5A2229000199B4");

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
        public void WifiSearchListsInverterNetworksAndSetJoinsOneWithAnIdOfItsOwn()
        {
            using (var phone = Start())
            {
                var dc = Connection(phone);
                phone.Send("check CheckBox_WiFi");
                phone.Send("tap Btn_Search_WiFi");
                Found(phone, "Wifi_sn2 Label: Delta-M10A120900002B7");
                // The RS485 inverters' ids 1-3 are not offered, so the first choice is 4.
                phone.WaitFor("Wifi_sn_picker1 Picker: () 4 | 5", 1);

                // One id taken twice is refused before anything is written.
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

                phone.Send("check Wifi_CheckBox2");
                phone.Send("type Wifi_sn_pw1 Sun5000pw");
                phone.Send("pick Wifi_sn_picker1 0");
                phone.Send("tap Btn_set_WiFi");
                phone.WaitFor("Connect_Status Label: connect success", 60);
                Assert.Contains(dc.Inverters, i => i.Serial == "H5A2229000001A1" && i.Link == "Wifi" && i.Id == 4 && i.Connected);
            }
        }

        [Fact]
        public void RetrofitJoinsWifiInvertersSyncsTheClockAndSetsTheirCountry()
        {
            // A new collector, no inverter yet.
            using (var phone = Start(d => d.Inverters.Clear()))
            {
                var dc = Connection(phone);
                phone.Send("check CheckBox_RetroFit");
                phone.WaitFor("RetroFit_mode", 10);
                phone.Send("tap On");
                phone.WaitFor("Btn_Search_WiFi", 10);
                phone.Send("tap Btn_Search_WiFi");
                Found(phone, "Wifi_sn2 Label: Delta-M10A120900002B7");
                phone.Send("check Wifi_CheckBox2");
                phone.Send("type Wifi_sn_pw2 Sun10000pw");
                phone.Send("pick Wifi_sn_picker2 0");
                phone.Send("tap Btn_set_WiFi");
                phone.WaitFor("== DC1_CountrySetPage", 90);
                Assert.Equal(0, dc.TimeSyncEnable);
                Assert.Contains(dc.Inverters, i => i.Link == "Wifi" && i.Id == 1 && i.Connected);

                // The app goes on to the grid setting of the inverters it has just connected, each as its model.
                phone.WaitFor("Model_Name_1 Label: M10A_120", 60);
                phone.WaitFor("[SPAIN_RD661]", 60);
                phone.Send("pick Country_picker_1 ITALY");
                phone.Send("tap IntallSettings_btn");
                phone.WaitFor("Retrofit mode has been successfully activated", 90);
                phone.Send("answer ok");
                phone.WaitFor("== DC1_MainPage", 20);
                Assert.All(dc.Connected, i => Assert.Equal(30, i.GridIndex));
                Assert.Equal(10, dc.Registers[101]);   // the retrofit monitor is on
            }
        }

        [Fact]
        public void RetrofitPasswordSetAfterResetAsksForItsLength()
        {
            // A new collector still on its default Wi-Fi password: retrofit asks for a new one first.
            using (var phone = Start(d => { d.Inverters.Clear(); d.WifiPassword = "MITEDEX"; }))
            {
                Connection(phone);
                phone.Send("check CheckBox_RetroFit");
                phone.WaitFor("RetroFit_mode", 10);
                phone.Send("tap On");
                phone.WaitFor("pwset_DC1", 10);
                phone.Send("tap pwreset_DC1");
                phone.Send("tap pwset_DC1");
                phone.WaitFor("Length of new password must between 8 and 16", 10);
            }
        }

        [Fact]
        public void AMissingRs485InverterIsReplacedByTheNewOne()
        {
            using (var phone = Start(d => d.Inverters.First(i => i.Id == 2).Connected = false))
            {
                var dc = phone.Devices.DataCollector;
                SearchNewInverters(phone, "rs485", "Label_New_Inv_SN_1 Label: H5A2229000199B4");
                phone.Send("check CheckBox_Cur_Inv_2");
                // One current and one new inverter are needed.
                phone.Send("tap Btn_Change");
                phone.WaitFor("Choose one current inverter and one new inverter", 20);
                phone.Send("answer ok");
                Assert.Contains(dc.Inverters, i => i.Serial == "H5A2229000102A2" && i.Listed);

                phone.Send("check CheckBox_New_Inv_1");
                phone.Send("tap Btn_Change");
                phone.WaitFor("The inverter was replaced", 60);
                Assert.Contains(dc.Inverters, i => i.Serial == "H5A2229000199B4" && i.Id == 2 && i.Listed);
                Assert.DoesNotContain(dc.Inverters, i => i.Serial == "H5A2229000102A2");
            }
        }

        [Fact]
        public void TimeZoneAndClockAreReadAndSetAndAFailedSetIsReported()
        {
            // On a collector of model 1 the network section asks for the installer's passcode; the
            // level-2 code opens it with the time zone and serial number tabs.
            using (var phone = Start(d => d.Clock = new DateTime(2024, 3, 18, 9, 30, 0)))
            {
                var dc = phone.Devices.DataCollector;
                Menu(phone, "Network", "-- popup DC1_PopupView");
                for (int i = 0; i < 30 && Global.buttonbusy != 0; i++)   // typing the code takes a user a while
                    Thread.Sleep(100);
                phone.Send("type ins_pw <LEVEL2_PASSCODE>");
                phone.Send("tap login");
                phone.WaitFor("| INTERNET CONNECTION | TIME | SN set", 20);
                phone.Send("tap TIME");
                phone.WaitFor("== DC1_TimeZonePage", 20);
                phone.WaitFor("data mismatch", 20);
                phone.Send("answer ok");
                phone.WaitFor("[GMT+1]", 10);
                phone.Send("pick Time_hour_picker 14");
                phone.Send("pick TimeZone_picker GMT+2");
                phone.Send("tap Btn_set");
                phone.WaitFor("Date and time set successfully.", 20);
                phone.Send("answer ok");
                Assert.Equal("GMT+2", dc.TimeZone);
                Assert.InRange(dc.Clock, new DateTime(2024, 3, 18, 14, 30, 0), new DateTime(2024, 3, 18, 14, 32, 0));

                // The collector goes away: each of the five writes is reported as failed.
                phone.Devices.Stop();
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
            using (var phone = Start())
            {
                var dc = phone.Devices.DataCollector;
                // The backup page's view (built in code) gives it no title: the screen names its tab by the page's class.
                Menu(phone, "Maintenance", "tabs: [Inverter FW Upgrade]");
                phone.Send("tap DC1_BackupRestore");
                phone.WaitFor("== DC1_BackupRestore", 20);
                // With no backup yet, restore lists nothing.
                phone.Send("tap Restore");
                phone.WaitFor("-- alert \"\": Failed", 20);
                Assert.DoesNotContain("action sheet", phone.Screen);
                phone.Send("answer OK");
                phone.WaitFor("Backup Button: Backup\n");   // enabled again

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
        public void StartAgainAfterARestoreRestoresNothing()
        {
            using (var phone = Start())
            {
                Menu(phone, "Maintenance", "tabs: [Inverter FW Upgrade]");
                phone.Send("tap DC1_BackupRestore");
                phone.WaitFor("== DC1_BackupRestore", 20);
                phone.Send("tap Backup");
                phone.WaitFor("Backup completed", 20);
                phone.Send("answer OK");
                phone.Send("tap Restore");
                phone.WaitFor("-- action sheet \"Select the File\"", 20);
                int date = phone.Devices.DataCollector.Backups.Keys.Single();
                var shown = $"{date / 1000000:D4}-{date / 10000 % 100:D2}-{date / 100 % 100:D2} {date % 100:D2}";
                phone.Send("answer " + shown);
                phone.WaitFor("Restore_File Label: " + shown, 10);
                phone.Send("tap START");
                phone.WaitFor("Restore started", 20);
                phone.Send("answer OK");
                phone.WaitFor("Restore completed", 90);
                phone.Send("answer OK");
                phone.WaitFor("Restore_File Label: ---", 10);
                for (int i = 0; i < 5 && phone.Screen.Contains("-- alert"); i++)   // the steps' alerts, not awaited
                    phone.Send("answer OK");

                // No backup is picked now: START sends nothing and shows no restore running.
                phone.Send("tap START");
                Thread.Sleep(1000);
                Assert.DoesNotContain("LOADING", phone.Screen);
            }
        }

        [Fact]
        public void AWifiInverterIsReplacedWhileTheScreenStillAnswers()
        {
            // A listed Wi-Fi inverter that is gone; the new one is the network of H5A2229000001A1.
            using (var phone = Start(d => d.Inverters.Add(new Devices.DataCollector.Inverter { Id = 4, Serial = "H5A2229000777A7", Link = "Wifi", Listed = true })))
            {
                var dc = phone.Devices.DataCollector;
                SearchNewInverters(phone, "WiFi", "Label_New_Inv_SN_1 Label: Delta-H5A2229000001A1");
                phone.Send("check CheckBox_Cur_Inv_1");
                phone.Send("check CheckBox_New_Inv_1");
                phone.Send("type Entry_New_Inv_PW_1 Sun5000pw");
                phone.Send("tap Btn_Change");

                // The page polls the change's state once a second; the screen answers meanwhile.
                var slowest = phone.SlowestAnswer(4);
                phone.WaitFor("The inverter was replaced", 60);
                Assert.True(slowest < TimeSpan.FromMilliseconds(500), "the screen took " + slowest);
                Assert.Contains(dc.Inverters, i => i.Serial == "H5A2229000001A1" && i.Id == 4 && i.Link == "Wifi" && i.Listed);
            }
        }
    }
}
