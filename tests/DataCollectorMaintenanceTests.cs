/*
 * Drives the app's data collector pages end to end on a simulated phone, checking both the screen
 * and what the collector device recorded. Start builds a phone with devices and lets a test change
 * the collector before joining its Wi-Fi. It then logs in and taps menu entries in order. Open
 * instead shows one page, after setting the globals that page reads. WaitGone, Chart and
 * WaitForChart poll the UI until text leaves or a chart's leading values match, failing at their
 * deadlines. Each test disposes the phone through using, which quits the UI thread, stops the
 * devices and restores the environment.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The data collector's firmware, production and log pages on the stand-in phone, joined to
    /// the collector's Wi-Fi, from the app's start through the DC1 menu.
    /// </summary>
    public class DataCollectorMaintenanceTests
    {
        /// <summary>Starts the app on the collector's Wi-Fi, logs in, switches from the portal to the
        /// app's DC1 home page and taps the menu's entries.</summary>
        static Phone Start(Action<Devices.DataCollector> setup, params string[] menu)
        {
            var phone = new Phone(devices: true);
            var collector = phone.Devices.DataCollector;
            // Runs before the join and launch, so register and inverter changes are in place when
            // the app first reads the collector; a null setup is skipped.
            setup?.Invoke(collector);
            // A failed join fails the test here, before the app is launched.
            Assert.True(StandIn.Phone.Join(collector.Network.Ssid, collector.Network.Password));
            phone.Launch<Droid.MainActivity>();
            phone.SwitchToTheApp();
            phone.WaitFor("== DC1_HomePage", 30);
            // Polls up to 300 times at 100 ms, about 30 seconds; if Global.buttonbusy is still
            // nonzero then, the menu is sent anyway.
            for (int i = 0; i < 300 && Global.buttonbusy != 0; i++)   // a menu entry waits while the last one is busy
                Thread.Sleep(100);
            phone.Send("menu");
            foreach (var entry in menu)
            {
                // Each entry is awaited before it is tapped (default 10 seconds), so an entry that
                // appears only after the previous tap, such as Maintenance after setting.png, is
                // found in turn.
                phone.WaitFor(entry);
                phone.Send("tap " + entry);
            }
            return phone;
        }

        /// <summary>Opens a DRM0 tab alone, with the collector's addresses the DC1 main page would set: no menu
        /// entry opens DC1_DRM0TabbedPage (only DC1_MainPage's Open_DRM and fakeTapAsync_2, which nothing calls).</summary>
        static Phone Open(Func<Page> page, Action<Devices.DataCollector> before = null)
        {
            var phone = new Phone(devices: true);
            var collector = phone.Devices.DataCollector;
            before?.Invoke(collector);
            Assert.True(StandIn.Phone.Join(collector.Network.Ssid, collector.Network.Password));
            // The page takes the collector's HTTP address from Global.DC1_IP, on port 81, and its
            // Modbus address from DC1_IP_For_Modbus; both must be set before the page is made.
            Global.DC1_IP = "http://" + collector.Network.Address(100) + ":81";
            Global.DC1_IP_For_Modbus = collector.Network.Address(100);
            // Alert texts come from lang.Lang_Display, so filling it from the English table lets
            // the assertions match the English messages.
            FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref lang.Lang_Display);
            // The factory is called on the UI thread in PageActivity.OnCreate, and the page
            // becomes the root of a NavigationPage.
            phone.Show(() => new NavigationPage(page()));
            return phone;
        }

        /// <summary>Waits until the text has left the screen.</summary>
        static void WaitGone(Phone phone, string text, int seconds = 30)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // The screen is checked before the deadline, so text that is already gone returns at
            // once; a timeout message carries the whole screen.
            while (phone.Screen.Contains(text))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("\"" + text + "\" stayed on the screen:\n" + phone.Screen);
                Thread.Sleep(100);
            }
        }

        /// <summary>The values drawn in a chart of the page on screen.</summary>
        static double[] Chart(string name) => StandIn.UiThread.Invoke(() =>
        {
            // Assumes the main page is a MasterDetailPage whose Detail is a NavigationPage; any
            // other layout throws an InvalidCastException. The read runs on the UI thread through
            // Invoke.
            var page = ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;
            var series = (XYAxisSeries)page.FindByName<PlotView>(name).Model.Series[0];
            // Only the first series is read, with each item's DataValue1 taken in ItemsSource
            // order.
            return ((IEnumerable)series.ItemsSource).Cast<DrawModel>().Select(d => d.DataValue1).ToArray();
        });

        /// <summary>Waits until the first values (up to count) of the chart are these.</summary>
        static void WaitForChart(string name, System.Collections.Generic.IEnumerable<int> values, int count)
        {
            // The expected ints are widened to double, so SequenceEqual compares like with like
            // against the drawn values.
            var expected = values.Select(v => (double)v).ToList();
            var end = DateTime.UtcNow.AddSeconds(20);
            // Take(count) limits the comparison to the leading values. With int.MaxValue, the
            // whole chart must equal the list. On the 5th of a month, count 4 compares four days;
            // on the 1st, count 0 matches at once.
            while (!Chart(name).Take(count).SequenceEqual(expected) && DateTime.UtcNow < end)
                Thread.Sleep(100);
            // The loop gives up silently after 20 seconds; this assert then reports the
            // difference.
            Assert.Equal(expected, Chart(name).Take(count));
        }

        [Fact]
        public void ProductionDrawsTheChosenInvertersMonthAndExportsItToTheUsbStick()
        {
            // Records from the 1st of January of last year: the years offered are last year and this one.
            using (var phone = Start(c =>
            {
                c.Registers[137] = (ushort)(c.Clock.Year - 1);
                c.Registers[138] = c.Registers[139] = 1;
            }, "energy.png"))
            {
                // Waits first for LOADING to appear, so WaitGone does not pass before loading has
                // begun.
                phone.WaitFor("LOADING", 30);
                WaitGone(phone, "LOADING");
                Assert.Matches(@"productvalue Label: \d+ Wh", phone.Screen);

                // Inverter 3 chosen: this month's chart is drawn again from its days.
                var collector = phone.Devices.DataCollector;
                var now = collector.Clock;
                phone.Send("pick id_Picker 2");
                // Only days before today are compared.
                WaitForChart("EMonth", collector.EnergySeries("month", now.Year, now.Month, 1, new[] { 3 }.ToList()).Take(now.Day - 1), now.Day - 1);

                // February of last year: one column a day of that month.
                phone.Send("pick TimeSelectPicker Month");
                // The month chart must be on screen before the year is picked.
                phone.WaitFor("EMonth PlotView");
                int year = now.Year - 1;
                phone.Send("pick YearPicker 0");
                // Picker position 0 is last year, the first year the records offer. January is
                // compared in full, so the drawn columns must equal the whole series.
                WaitForChart("EMonth", collector.EnergySeries("month", year, 1, 1, new[] { 3 }.ToList()), int.MaxValue);
                phone.Send("pick MonthPicker 1");
                var february = collector.EnergySeries("month", year, 2, 1, new[] { 3 }.ToList()).Take(DateTime.DaysInMonth(year, 2)).ToList();
                WaitForChart("EMonth", february, int.MaxValue);
                Assert.Equal(february.Count, Chart("EMonth").Length);

                phone.Send("tap USB");
                phone.WaitFor("File downloaded successfully");
                // The exported name starts with month, year and month number, for example
                // month_2023_2_.
                Assert.Contains(collector.UsbFiles, f => f.StartsWith("month_" + year + "_2_"));
                phone.Send("answer OK");
                // With the stick removed, the same tap must now report no device.
                collector.UsbStick = false;
                phone.Send("tap USB");
                phone.WaitFor("No USB device found");
            }
        }

        [Fact]
        public void HistoryListsEventsAndConnectionsOfAllOrOneInverter()
        {
            // Inverters 1, 2 and 16: each position of the pickers "All | 1 | 2 | 16" sends its ID.
            using (var phone = Start(c =>
            {
                c.Inverters[2].Id = 16;
                c.Connections.Add((DateTime.Now.AddMinutes(-30), 16, false));
            }, "history.png"))
            {
                var screen = phone.WaitFor("E01", 30);
                Assert.Contains("ID-2-W07", screen);
                Assert.Contains("ID-1-E01", screen);
                // Position 2 is ID 2, so only its W07 event stays and ID 1's E01 disappears.
                phone.Send("pick id_Picker 2");
                phone.WaitFor("Label:         W07");
                Assert.DoesNotContain("E01", phone.Screen);

                phone.Send("tap Download");
                phone.WaitFor("Downloading file is success");
                Assert.Contains(phone.Devices.DataCollector.UsbFiles, f => f.StartsWith("events.csv:"));
                phone.Send("answer OK");

                phone.Send("tap History");
                screen = phone.WaitFor("ID16 Disconnected", 30);
                Assert.Contains("ID1 Connected", screen);
                phone.WaitFor("id_Picker Picker: [All] | 1 | 2 | 16");
                // Position 3 is ID 16. The test waits for ID1's row to leave before checking that
                // ID16's row remains.
                phone.Send("pick id_Picker 3");
                WaitGone(phone, "ID1 Connected");
                phone.WaitFor("ID16 Disconnected");
            }
        }

        [Fact]
        public void Drm0IsSwitchedOnAndTheInvertersShowRemoteOff()
        {
            using (var phone = Open(() => new DC1_DRM0EventsLogPage()))
            {
                phone.WaitFor("DRM0_Remoteoff Entry: On");
                phone.Send("tap ( ) On");
                phone.Send("tap SET");
                phone.WaitFor("Settings successfully saved.");
                // Saving with On selected sets the collector's DrmMode to 1; the Remoteoff entry
                // then reads Off within 15 seconds.
                Assert.Equal(1, phone.Devices.DataCollector.DrmMode);
                phone.Send("answer ok");
                phone.WaitFor("DRM0_Remoteoff Entry: Off", 15);
            }
        }

        [Fact]
        public void PartialExportSavesRateAndPlantCapacityAndKeepsTheContractedOne()
        {
            using (var phone = Open(() => new DC1_partial_export_EventsLogPage(), c => c.SignCapacity = 8000))
            {
                phone.WaitFor("PVCapacity Entry: 15000");
                phone.Send("tap ( ) On");
                phone.Send("pick export_picker 60");
                phone.Send("type PVCapacity 12000");
                phone.Send("tap SAVE");
                phone.WaitFor("Settings saved successfully.");
                var collector = phone.Devices.DataCollector;
                // Mode 3, rate 60 and plant capacity 12000 are saved, while SignCapacity keeps the
                // 8000 set before the page opened.
                Assert.Equal((3, 60, 8000, 12000.0), (collector.ExportMode, collector.ExportRate, collector.SignCapacity, collector.PvCapacity));

                // A collector that does not take it: reported unsaved.
                phone.Send("answer ok");
                // The page reads Global.DC1_IP again on SAVE, so pointing it at address 101 makes
                // this save fail.
                Global.DC1_IP = "http://" + collector.Network.Address(101) + ":81";
                phone.Send("tap SAVE");
                phone.WaitFor("The settings could not be saved.");
            }
        }

        [Fact]
        public void InverterFirmwareIsBurnedIntoTheCheckedInverterThenIntoEveryInverterOfItsModel()
        {
            using (var phone = Start(c =>
            {
                c.Registers[107] = 1;   // a collector with a meter and a login: the menu shows Maintenance
                c.Inverters[2].Model = "M10A_120";
            }, "setting.png", "Maintenance"))
            {
                phone.WaitFor("SN_val1", 30);
                phone.Send("check checkbox1");
                phone.WaitFor("COMM_Val Label: 02.05", 30);
                phone.Send("tap Download_invfw");
                phone.WaitFor("COMM | DSP");
                phone.Send("pick Type_picker COMM");
                phone.WaitFor("Do you want to download this file?");
                phone.Send("answer Yes");
                phone.WaitFor("download_status Label: Finished", 30);
                // After the download, FV shows the file's 02.30 against the inverter's reported
                // 02.05.
                Assert.Contains("FV Label: 02.30", phone.Screen);
                phone.Send("tap Inv_fw_update");
                phone.WaitFor("update_status1 Label: Success", 60);

                // The same-model update: inverters 1 and 2, not the M10A_120.
                Assert.Contains("M10A_120", phone.Screen);
                phone.Send("tap Button_Multi_Upgrade");
                phone.WaitFor("update_status2 Label: ID:2 Success", 60);
                // Each poll of a row advances both; row 1 is polled once more after row 2 is done.
                var screen = phone.WaitFor("update_status1 Label: ID:1 Success", 10);
                Assert.Contains("update_status2 Label: ID:2 Success", screen);
                Assert.DoesNotContain("Failed", screen);
            }
        }

        [Fact]
        public void DataCollectorFirmwareFromTheVendorServerOrItsUsbStickIsSentAndStarted()
        {
            using (var phone = Start(c =>
            {
                c.Registers[107] = 1;
                c.UsbFiles.Add("dc.tar.gz:2.90");
            }, "setting.png", "Maintenance"))
            {
                phone.WaitFor("tabs: [Inverter FW Upgrade]", 30);
                phone.Send("tap DC1 Firmware Update");
                phone.WaitFor("DC1_FW_Version Label: 02.74", 30);
                phone.Send("pick Picker_File_Download_Access Vendor Server");
                phone.Send("tap DC1_file_download");
                phone.WaitFor("download_status Label: Finished: 2.80", 30);
                phone.Send("tap DC1_file_send");
                phone.WaitFor("The data collector firmware update is running.", 30);
                // The vendor server's image is 2.80, and the collector reports it as its firmware
                // once the send finishes.
                Assert.Equal("2.80", phone.Devices.DataCollector.Firmware);

                phone.Send("answer OK");
                phone.Send("pick Picker_File_Download_Access USB");
                phone.Send("tap DC1_file_download");
                phone.WaitFor("download_status Label: Finished: 2.90", 30);
                phone.Send("tap DC1_file_send");
                phone.WaitFor("The data collector firmware update is running.", 30);
                Assert.Equal("2.90", phone.Devices.DataCollector.Firmware);
            }
        }
    }
}
