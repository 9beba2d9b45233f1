using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The inverter firmware update (P4, UpdatePage) from the app's start on the stand-in phone, joined
    /// to a stand-in inverter's Wi-Fi: the model and type lists and the hex file from the download
    /// server, the inverters' Wi-Fi scan, the upgrade through the socket protocol.
    /// J23 (CA_Upgrade_Page) has no test yet: no entry of the inverter's main menu opens it directly
    /// (MainPage.5's btnC1_Clicked, which does, is wired to nothing); CloudAddInvPage and
    /// CloudNewPlantPage open it when the inverter's COMM version (0xA003) is below its model's bound.
    /// </summary>
    public class FirmwareUpgradeTests
    {
        /// <summary>From the start to the inverter's main page: the login, the terms, the portal's switch to the app.</summary>
        static Phone Started(out Devices.Inverter inverter)
        {
            var phone = new Phone(devices: true);
            inverter = phone.Devices.Inverters[0];
            Assert.True(StandIn.Phone.Join(inverter.Network.Ssid, inverter.Network.Password));
            phone.Launch<Droid.MainActivity>();
            phone.SwitchToTheApp();
            phone.WaitFor("menu: (closed)", 30);
            Open(phone, "home.png", "== HomePage", false);   // the main page polls the inverter while its own pages are shown
            return phone;
        }

        /// <summary>Taps an entry of the main menu's settings, once the menu takes taps again.</summary>
        static string Open(Phone phone, string entry, string shows, bool setting = true)
        {
            for (int i = 0; i < 100 && Global.buttonbusy != 0; i++)
                Thread.Sleep(100);
            phone.Send("menu");
            phone.WaitFor("setting.png");
            if (setting)
                phone.Send("tap setting.png");
            phone.WaitFor(entry);
            phone.Send("tap " + entry);
            return phone.WaitFor(shows, 30);
        }

        /// <summary>The update page with the model's firmware type loaded from the download server and checked.</summary>
        static void HexLoaded(Phone phone, string model, string type)
        {
            Open(phone, "Update", "Model_picker Picker: () H3A_220 | H5A_220 | H5A_221 | H5A_222 | M10A_120");
            phone.Send("pick Model_picker " + model);
            phone.WaitFor("Type_picker Picker: () COMM | DSP", 30);
            phone.Send("pick Type_picker " + type);
            phone.WaitFor("loadhex", 30);
            phone.Send("tap loadhex");
            phone.WaitFor("Exceptshow6 Label: OK", 60);
        }

        /// <summary>Runs the upgrade of the checked rows: the phone has no mobile data to turn off, and an
        /// inverter's network whose password the app doesn't hold gets it typed.</summary>
        static string Upgraded(Phone phone, string password, string result)
        {
            phone.Send("tap updateinv");
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromMinutes(4))
            {
                var screen = phone.Screen;
                if (screen.Contains(result))
                    return screen;
                if (screen.Contains("action sheet \"To continue the process, mobile data has to be turned off\""))
                    phone.Send("answer It is already turned off");
                else if (screen.Contains("Entry_Password Entry: ()"))
                {
                    phone.Send("type Entry_Password " + password);
                    phone.Send("tap Button_Next");
                }
                Thread.Sleep(500);
            }
            return phone.WaitFor(result, 1);
        }

        [Fact]
        public void TheCheckedInverterIsUpgradedWithTheDownloadedFirmware()
        {
            using (var phone = Started(out var inverter))
            {
                HexLoaded(phone, "H5A_222", "COMM");
                Assert.Contains("FV Label: 02.30", phone.Screen);
                var image = Devices.FirmwareImage.Build("H5A_222", 1, 2, 30);
                int checksum = Devices.ModbusServer.Crc16(image, 0, Devices.FirmwareImage.InfoAt - Devices.FirmwareImage.Start);
                Assert.Contains("Exceptshow5 Label: CheckSum : 0x" + checksum.ToString("X4"), phone.Screen);
                int other = phone.Devices.Inverters[1].Registers[Devices.Inverter.COMM_VERSION];

                for (int i = 0; i < 60 && !phone.Screen.Contains("Lb_SN_2 Label: Delta-"); i++)
                {
                    phone.Send("tap Btn_Scan_Inverter");   // the scan button takes taps once the board scan after the hex file has ended
                    Thread.Sleep(i == 0 ? 1000 : 7000);
                }
                phone.WaitFor("Lb_SN_2 Label: Delta-M10A120900002B7", 30);
                Assert.Contains("Lb_SN_1 Label: Delta-H5A2229000001A1", phone.Screen);
                phone.Send("check Checkbox_2");   // only the first inverter is upgraded
                var screen = Upgraded(phone, inverter.Network.Password, "Status_1 Label: Success");
                Assert.Contains("Exceptshow4 Label: InternalProcTCP_final done", screen);
                Assert.Equal(2 << 8 | 30, inverter.Registers[Devices.Inverter.COMM_VERSION]);
                Assert.Equal(other, phone.Devices.Inverters[1].Registers[Devices.Inverter.COMM_VERSION]);
            }
        }
    }
}
