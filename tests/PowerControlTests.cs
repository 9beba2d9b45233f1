using System;
using System.Threading;
using Modbusbutton3.Droid;
using Xamarin.Forms;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The data collector's power control and diagnostics, from the app's start on the
    /// stand-in phone in the data collector's Wi-Fi: the DRM0 tabs (DRM0, partial export), the
    /// menu's Other tabs (PCS, dry contact, phase interlock, dark current, I-V curve) and the
    /// maintenance tabs (forwarding mode, Modbus TCP).
    /// </summary>
    public class PowerControlTests
    {
        /// <summary>Joins the collector's Wi-Fi and goes from the first page to the DC1 main page.</summary>
        static void StartOnDataCollector(Phone phone)
        {
            Assert.True(StandIn.Phone.Join("DELTA-O9C2135000123", "MITEDEX1"));
            phone.Launch<MainActivity>();
            phone.SwitchToTheApp();
            phone.WaitFor("== DC1_HomePage", 30);
        }

        static void Until(Func<bool> done, int seconds = 10)
        {
            for (int i = 0; i < seconds * 10 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done());
        }

        /// <summary>
        /// The DC1 main page opens its DRM0 tabs (fakeTapAsync_2) once it knows the collector's
        /// model, and shows the tab.
        /// </summary>
        static string Open(Phone phone, string tab, string shows)
        {
            Until(() => Global.DataCollector_Model == 3 && Global.buttonbusy == 0);
            StandIn.UiThread.Post(() => ((DC1_MainPage)Application.Current.MainPage).fakeTapAsync_2());
            phone.WaitFor("tabs: [DRM0]", 20);
            return Tab(phone, tab, shows);
        }

        static string Tab(Phone phone, string tab, string shows)
        {
            phone.Send("tap " + tab);
            return phone.WaitFor(shows, 20);
        }

        /// <summary>An entry of the DC1 main menu's settings that opens tabs with this first tab.</summary>
        static string Menu(Phone phone, string entry, string first, string tab, string shows)
        {
            Entry(phone, entry, "tabs: [" + first + "]");
            return Tab(phone, tab, shows);
        }

        /// <summary>An entry of the DC1 main menu's settings (Maintenance and Other are shown for a
        /// collector of model 1), once the main page knows the model and is idle.</summary>
        static void Entry(Phone phone, string entry, string shows)
        {
            Until(() => Global.DataCollector_Model == 1 && Global.buttonbusy == 0);
            phone.Send("menu");
            phone.WaitFor("setting.png");
            phone.Send("tap setting.png");
            phone.WaitFor(entry);
            phone.Send("tap " + entry);
            phone.WaitFor(shows, 20);
        }

        static string Maintenance(Phone phone, string tab, string shows) => Menu(phone, "Maintenance", "Inverter FW Upgrade", tab, shows);

        static string Other(Phone phone, string tab, string shows) => Menu(phone, "Other", "PlantType", tab, shows);

        /// <summary>Waits for an alert and answers it.</summary>
        static void Answer(Phone phone, string text, string button = "OK")
        {
            phone.WaitFor(text, 20);
            phone.Send("answer " + button);
        }

        [Fact]
        public void DarkCurrentAndIvCurveOfAnInverter()
        {
            using (var phone = new Phone(devices: true))
            {
                var collector = phone.Devices.DataCollector;
                collector.Clock = DateTime.Today.AddHours(23);
                collector.Registers[107] = 1;
                StartOnDataCollector(phone);
                var page = Other(phone, "Dark Current", "Picker_ID Picker: [1] | 2 | 3");
                page = phone.WaitFor("InputVoltage_Val Label: 350 / 362 V");
                Assert.Contains("Label_Status_Val Label: 0", page);
                phone.Send("toggle Switch_Enable");
                phone.Send("pick Picker_String_Select 5");
                phone.Send("type Entry_String_Current 2");
                phone.Send("pick Picker_Time_Of_Power_On 2");
                phone.Send("tap Button_Set");
                Answer(phone, "Set Complete");
                Assert.Equal(5, collector.Read(1, 10246));
                Assert.Equal(200, collector.Read(1, 10247));
                Assert.Equal(1800, collector.Read(1, 10248));
                Assert.Equal(1, collector.Read(1, 10245));
                Assert.Equal(0, collector.Read(2, 10245));
                phone.Send("toggle Switch_Power_On_Off");
                phone.Send("tap Btn_Power_On_Off_Set");
                Until(() => collector.Read(1, 10245) == 3);

                // The I-V curve: input checked first, then the inverter's power (none at night).
                Tab(phone, "I-V Curve", "Picker_ID Picker: () 1 | 2 | 3");
                phone.Send("pick Picker_ID 1");
                phone.Send("tap Button_Start");
                Answer(phone, "Please enter String Number");
                phone.Send("type Entry_String_Number 1");
                phone.Send("tap Button_Start");
                Answer(phone, "Please enter Maximum Voltage");
                phone.Send("type Entry_Max_Voltage 600");
                phone.Send("tap Button_Start");
                Answer(phone, "The power of the inverter should between 80% and 30%.");

                // Coming back reads the dark-current settings again.
                page = Tab(phone, "Dark Current", "Label_Status_Val Label: 3");
                Assert.Contains("Switch_Enable Switch: on", page);
                Assert.Contains("Picker_String_Select Picker: 0 | 1 | 2 | 3 | 4 | [5]", page);
                Assert.Contains("Entry_String_Current Entry: 2", page);
                Assert.Contains("Picker_Time_Of_Power_On Picker: 10 | 20 | [30]", page);

                collector.Clock = DateTime.Today.AddHours(10);
                Tab(phone, "I-V Curve", "Entry_Max_Voltage Entry: 600");
                phone.Send("tap Button_Start");
                Answer(phone, "I-V-Curve created!");
                phone.WaitFor("== WebviewPage", 30);
            }
        }

        [Fact]
        public void Drm0AndExportAreSetOnTheCollector()
        {
            using (var phone = new Phone(devices: true))
            {
                var collector = phone.Devices.DataCollector;
                StartOnDataCollector(phone);
                Open(phone, "DRM0", "DRM0_Remoteoff Entry: On");
                phone.Send("pick Choose_DC1_DRM0_ONOFF 0");
                phone.Send("tap Btn_mode_set");
                Answer(phone, "Settings", "ok");
                Assert.Equal(1, collector.DrmMode);
                phone.WaitFor("DRM0_Remoteoff Entry: Off", 25);

                Tab(phone, "Partial/Zero Export", "PVCapacity Entry: 15000");
                phone.Send("pick Choose_DC1_partial_export_ONOFF 0");
                phone.Send("pick export_picker 60");
                phone.Send("type SignCapacity 8.5");
                phone.Send("type PVCapacity 12");
                phone.Send("tap Btn_export");
                Answer(phone, "Settings saved successfully.", "ok");
                Assert.Equal(3, collector.ExportMode);
                Assert.Equal(60, collector.ExportRate);
                Assert.Equal(12, collector.PvCapacity);
            }
        }

        [Fact]
        public void OutputSuppressionDryContactAndPhaseInterlock()
        {
            using (var phone = new Phone(devices: true))
            {
                var collector = phone.Devices.DataCollector;
                collector.DryContactSupport = 0x05;
                collector.Registers[107] = 1;
                StartOnDataCollector(phone);
                // Output suppression: the date is written to the collector, a mode from a missing
                // USB stick is refused, mode 3 sets the schedule's rate.
                var page = Other(phone, "PCS", "psmode_picker Picker: [0]");
                Assert.Contains("PCS_Schedule_1 Label: 0%", page);
                Assert.Equal(collector.Clock.Year, collector.Read(1, 598));
                collector.UsbStick = false;
                phone.Send("pick psmode_picker 1");
                phone.Send("pick psfile_picker USB");
                phone.Send("type psurl_entry pcs.example");
                phone.Send("type pspid_entry 7");
                phone.Send("type pspvcap_entry 50");
                phone.Send("type pssigncap_entry 40");
                phone.Send("tap set_button");
                Answer(phone, "USBが見つかりません。", "ok");
                Assert.Equal("0", collector.SuppressMode);
                phone.Send("pick psmode_picker 3");
                phone.Send("type psrate_entry 70");
                phone.Send("tap set_button");
                Answer(phone, "設定が成功しました。", "ok");
                Assert.Equal("3", collector.SuppressMode);
                Assert.Equal("70", collector.SuppressRate);
                phone.Send("tap Btn_Update_Schedule");
                Answer(phone, "更新完了!", "ok");
                Assert.Contains("PCS_Schedule_1 Label: 70%", phone.Screen);

                page = Tab(phone, "Dry Contact (Relay)", "Status_picker Picker: [Disable]");
                Assert.Contains("Status_picker Picker: [Disable] | On Grid | Insulation\n", page);
                phone.Send("pick Status_picker Insulation");
                phone.Send("tap Btn_status_set");
                Answer(phone, "Settings successfully saved.", "ok");
                Assert.Equal(3, collector.DryContact);

                Tab(phone, "Phase Interlock", "Label_Current_Status Label: Status: Off");
                phone.Send("tap ON");
                Answer(phone, "Number of inverters: 3");
                phone.WaitFor("Status: Inverter is working properly");
                Assert.Equal(1, collector.Registers[134]);
                phone.Send("tap OFF");
                Answer(phone, "The status has changed to OFF.");
                page = phone.WaitFor("Label_Current_Status Label: Status: Off");
                Assert.Contains("(x) OFF", page);
                Assert.Equal(0, collector.Registers[134]);

                // Inverters on different links are refused, and the choice goes back to OFF.
                collector.Inverters[2].Link = "Wifi";
                phone.Send("tap ON");
                Answer(phone, "The connection types are different.");
                phone.WaitFor("(x) OFF");
                Assert.Equal(0, collector.Registers[134]);

                // The collector goes away (the PCS tab's status poll asks to connect): a setting is reported failed.
                Tab(phone, "PCS", "psmode_picker Picker: 0 | 1 | 2 | [3]");
                phone.Devices.Stop();
                Answer(phone, "モバイル機器をデータコレクタに接続してください。", "ok");
                phone.Send("tap set_button");
                Answer(phone, "設定失敗", "ok");
            }
        }

        [Fact]
        public void ForwardingModeAndModbusThroughTheCollector()
        {
            using (var phone = new Phone(devices: true))
            {
                var collector = phone.Devices.DataCollector;
                collector.Registers[107] = 1;
                StartOnDataCollector(phone);
                Maintenance(phone, "Forwarding Mode", "Lb_Mode_Status_Val Label: OFF");
                phone.Send("tap ON");
                Answer(phone, "Do you want to set forward mode to ON?", "Yes");
                Answer(phone, "Save complete");
                phone.WaitFor("Lb_Mode_Status_Val Label: ON");
                Assert.Equal(1, collector.Registers[508]);

                // Modbus TCP is a tab for the installer of level 4: the login popup that the menu's
                // Network opens for this collector model, which then opens the network tabs.
                Entry(phone, "Network", "ins_pw");
                Until(() => Global.buttonbusy == 0);   // typing the code takes a user a while
                phone.Send("type ins_pw <LEVEL4_PASSCODE>");
                phone.Send("tap login");
                phone.WaitFor("| INTERNET CONNECTION", 20);
                Maintenance(phone, "ModbusTCP", "id_picker Picker: [1] | 2 | 3");
                phone.Send("pick Modbus_function_radioGroup 2");
                phone.Send("type Modbus_addr 10108");
                phone.Send("type Modbus_length 1");
                phone.Send("tap SendRequest_btn");
                var page = phone.WaitFor("Resp_status Label: SUCCESS", 40);
                Assert.Contains("Resp_content Label: Address10108 : 2", page);
                phone.Send("pick ReadWrite_radioGroup 1");
                phone.Send("type Modbus_addr 700");
                phone.Send("type Modbus_length 321");
                phone.Send("tap SendRequest_btn");
                phone.WaitFor("Address700 set to 321", 40);
                Assert.Equal(321, collector.Registers[700]);
                phone.Send("pick Modbus_function_radioGroup 0");
                phone.Send("type Modbus_length 2");
                phone.Send("tap SendRequest_btn");
                Answer(phone, "Data of Coil-Write can only be 0(OFF) or 1(ON)");
                phone.Send("pick ReadWrite_radioGroup 0");
                phone.Send("type Modbus_length 200");
                phone.Send("tap SendRequest_btn");
                Answer(phone, "Length/Data is out of range");
            }
        }
    }
}
