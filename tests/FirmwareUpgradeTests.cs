using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The inverter firmware update (UpdatePage) from the app's start on the stand-in phone, joined
    /// to a stand-in inverter's Wi-Fi: the model and type lists and the hex file from the download
    /// server, the inverters' Wi-Fi scan, the upgrade through the socket protocol.
    /// The Wi-Fi module upgrade (CA_Upgrade_Page) is reached from the login page's "add inverter":
    /// no entry of the inverter's main menu opens it (MainPage.ShowPages's btnC1_Clicked is wired to nothing);
    /// CloudAddInvPage and CloudNewPlantPage open it when the inverter's COMM version (0xA003) is below
    /// its model's bound.
    /// </summary>
    public class FirmwareUpgradeTests
    {
        /// <summary>The update page with the model's firmware type loaded from the download server and checked.</summary>
        static void HexLoaded(Phone phone, string model, string type)
        {
            InverterSettingsTests.Open(phone, "Update", "Model_picker Picker: () H3A_220 | H5A_220 | H5A_221 | H5A_222 | M10A_120");
            phone.Send("pick Model_picker " + model);
            phone.WaitFor("Type_picker Picker: () COMM | DSP", 30);
            phone.Send("pick Type_picker " + type);
            phone.WaitFor("loadhex", 30);
            phone.Send("tap loadhex");
            phone.WaitFor("updateinv", 120);   // shown once the file is read, checked and sorted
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
            using (var phone = InverterSettingsTests.Started(out var inverter))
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

        /// <summary>The add-inverter page (from the login page) finds the inverter's COMM below its model's
        /// bound and sends the user to the CA page, whose one checked row is joined and burned with the
        /// embedded image; the upgrade ends back on the add-inverter page.</summary>
        [Fact]
        public void TheWiFiModuleIsUpgradedFromTheCloudAddInverterPage()
        {
            using (var phone = new Phone(devices: true))
            {
                var inverter = phone.Devices.Inverters[0];
                inverter.Registers[Devices.Inverter.COMM_VERSION] = 0x0200;   // the H5A_222 (257) is upgraded below 516
                int other = phone.Devices.Inverters[1].Registers[Devices.Inverter.COMM_VERSION];
                StandIn.Phone.MobileData = false;
                phone.Launch<Droid.MainActivity>();
                phone.WaitFor("== LoginPage");
                phone.Send("type email owner@solarportal.example");
                phone.Send("type password Owner1234");
                phone.Send("tap Btn_AddInv");
                phone.WaitFor("Label_Inv_SSID_1 Label: " + inverter.Network.Ssid, 60);
                for (int i = 0; i < 600 && phone.Screen.Contains("Next (disabled)"); i++)
                    Thread.Sleep(100);
                foreach (var command in new[] { "check CheckBox_Inv_SSID_1", "check CheckBox_Router_SSID_1", "pick Picker_Plant_Type 1", "tap Button_Next" })
                    phone.Send(command);
                foreach (var (ssid, password) in new[] { (inverter.Network.Ssid, inverter.Network.Password), ("HomeRouter", "router-pass") })
                {
                    phone.WaitFor("Please enter the password from:" + ssid, 120);
                    phone.Send("type Entry_Password " + password);
                    phone.Send("tap Button_Next");
                }
                phone.WaitFor("the firmware of this inverter needs to be upgraded", 120);
                phone.Send("answer OK");
                phone.WaitFor("== CA_Upgrade_Page", 30);
                phone.Send("tap Btn_Select_Target");
                phone.WaitFor("Lb_SN_2 Label: Delta-M10A120900002B7", 60);
                Assert.Contains("Lb_SN_1 Label: " + inverter.Network.Ssid, phone.Screen);
                phone.Send("check Checkbox_2");   // only the first inverter is upgraded
                phone.Send("tap Btn_Start_Upgrade");
                var shown = new System.Collections.Generic.HashSet<string>();
                var clock = Stopwatch.StartNew();
                while (clock.Elapsed < TimeSpan.FromMinutes(4) && !phone.Screen.Contains("== CloudAddInvPage"))
                {
                    var screen = phone.Screen;
                    shown.UnionWith(screen.Split('\n'));
                    if (screen.Contains("Entry_Password Entry: ()"))
                    {
                        phone.Send("type Entry_Password " + inverter.Network.Password);
                        phone.Send("tap Button_Next");
                    }
                    Thread.Sleep(200);
                }
                Assert.Contains("  Status_1 Label: Upgrading", shown);
                Assert.Contains("  Status_2 Label: ", shown);
                Assert.DoesNotContain("  Status_2 Label: Upgrading", shown);
                for (int i = 0; i < 100 && !System.Text.RegularExpressions.Regex.IsMatch(phone.Screen, "Btn_SetPost Button: SAVE\r?$", System.Text.RegularExpressions.RegexOptions.Multiline); i++)
                    Thread.Sleep(100);
                Assert.Matches("(?m)== CloudAddInvPage[^=]*Btn_SetPost Button: SAVE\r?$", phone.Screen);   // back from the upgrade, SAVE is enabled
                Assert.Equal(2 << 8 | 4, inverter.Registers[Devices.Inverter.COMM_VERSION]);   // the embedded image's version, 02.04
                Assert.Equal(other, phone.Devices.Inverters[1].Registers[Devices.Inverter.COMM_VERSION]);
            }
        }
    }
}
