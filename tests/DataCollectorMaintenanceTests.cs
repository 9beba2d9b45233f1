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
    /// The data collector's firmware, production and log pages (P8) on the stand-in phone, joined to
    /// the collector's Wi-Fi with the addresses the DC1 main page derives from it.
    /// </summary>
    public class DataCollectorMaintenanceTests
    {
        static Phone Open(Func<Page> page, Action<Devices.DataCollector> before = null)
        {
            var phone = new Phone(devices: true);
            var collector = phone.Devices.DataCollector;
            before?.Invoke(collector);
            Assert.True(StandIn.Phone.Join(collector.Network.Ssid, collector.Network.Password));
            Global.DC1_IP = "http://" + collector.Network.Address(100) + ":81";
            Global.DC1_IP_For_Modbus = collector.Network.Address(100);
            FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref lang.Lang_Display);
            phone.Show(() => new NavigationPage(page()));
            return phone;
        }

        /// <summary>Waits until the text has left the screen.</summary>
        static void WaitGone(Phone phone, string text, int seconds = 30)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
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
            var page = ((NavigationPage)Application.Current.MainPage).CurrentPage;
            var series = (XYAxisSeries)page.FindByName<PlotView>(name).Model.Series[0];
            return ((IEnumerable)series.ItemsSource).Cast<DrawModel>().Select(d => d.DataValue1).ToArray();
        });

        /// <summary>Waits until the first values (up to count) of the chart are these.</summary>
        static void WaitForChart(string name, System.Collections.Generic.IEnumerable<int> values, int count)
        {
            var expected = values.Select(v => (double)v).ToList();
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!Chart(name).Take(count).SequenceEqual(expected) && DateTime.UtcNow < end)
                Thread.Sleep(100);
            Assert.Equal(expected, Chart(name).Take(count));
        }

        [Fact]
        public void ProductionDrawsTheChosenInvertersMonthAndExportsItToTheUsbStick()
        {
            // Records from the 1st of January of last year: the years offered are last year and this one.
            using (var phone = Open(() => new DC1_ProductionPage(), c =>
            {
                c.Registers[137] = (ushort)(c.Clock.Year - 1);
                c.Registers[138] = c.Registers[139] = 1;
            }))
            {
                phone.WaitFor("LOADING");
                WaitGone(phone, "LOADING");
                Assert.Matches(@"productvalue Label: \d+ Wh", phone.Screen);

                // Inverter 3 chosen: this month's chart is drawn again from its days.
                var collector = phone.Devices.DataCollector;
                var now = collector.Clock;
                phone.Send("pick id_Picker 2");
                WaitForChart("EMonth", collector.EnergySeries("month", now.Year, now.Month, 1, new[] { 3 }.ToList()).Take(now.Day - 1), now.Day - 1);

                // February of last year: one column a day of that month.
                phone.Send("pick TimeSelectPicker Month");
                phone.WaitFor("EMonth PlotView");
                int year = now.Year - 1;
                phone.Send("pick YearPicker 0");
                WaitForChart("EMonth", collector.EnergySeries("month", year, 1, 1, new[] { 3 }.ToList()), int.MaxValue);
                phone.Send("pick MonthPicker 1");
                var february = collector.EnergySeries("month", year, 2, 1, new[] { 3 }.ToList()).Take(DateTime.DaysInMonth(year, 2)).ToList();
                WaitForChart("EMonth", february, int.MaxValue);
                Assert.Equal(february.Count, Chart("EMonth").Length);

                phone.Send("tap USB");
                phone.WaitFor("File downloaded successfully");
                Assert.Contains(collector.UsbFiles, f => f.StartsWith("month_" + year + "_2_"));
            }
        }

        [Fact]
        public void ProductionExportWithoutUsbStickSaysSo()
        {
            using (var phone = Open(() => new DC1_ProductionPage(), c => c.UsbStick = false))
            {
                phone.WaitFor("LOADING");
                WaitGone(phone, "LOADING");
                phone.Send("tap USB");
                phone.WaitFor("No USB device found");
            }
        }

        [Fact]
        public void HistoryListsEventsAndConnectionsOfAllOrOneInverter()
        {
            using (var phone = Open(() => new DC1_HistoryTabbedPage()))
            {
                var screen = phone.WaitFor("E01");
                Assert.Contains("ID-2-W07", screen);
                Assert.Contains("ID-1-E01", screen);
                phone.Send("pick id_Picker 2");
                phone.WaitFor("Label:         W07");
                Assert.DoesNotContain("E01", phone.Screen);

                phone.Send("tap Download");
                phone.WaitFor("Downloading file is success");
                Assert.Contains(phone.Devices.DataCollector.UsbFiles, f => f.StartsWith("events.csv:"));
                phone.Send("answer OK");

                phone.Send("tap History");
                screen = phone.WaitFor("ID3 Connected");
                Assert.Contains("ID1 Connected", screen);
            }
        }

        [Fact]
        public void ConnectionLogFiltersByTheChosenInvertersId()
        {
            // Inverters 1, 3 and 16: the picker lists "All | 1 | 3 | 16", and each position sends its ID.
            using (var phone = Open(() => new DC1_HistoryTabbedPage(), c =>
            {
                c.Inverters[1].Id = 16;
                c.Connections.Add((DateTime.Now.AddMinutes(-30), 16, false));
            }))
            {
                phone.WaitFor("E01");
                phone.Send("tap History");
                phone.WaitFor("id_Picker Picker: [All] | 1 | 3 | 16");
                phone.Send("pick id_Picker 2");
                var screen = phone.WaitFor("ID3 Connected");
                Assert.DoesNotContain("ID1 ", screen);
                phone.Send("pick id_Picker 3");
                screen = phone.WaitFor("ID16 Disconnected");
                Assert.DoesNotContain("ID3 ", screen);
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
                Assert.Equal((3, 60, 8000, 12000.0), (collector.ExportMode, collector.ExportRate, collector.SignCapacity, collector.PvCapacity));
            }
        }

        [Fact]
        public void PartialExportThatTheCollectorDoesNotTakeIsReportedUnsaved()
        {
            using (var phone = Open(() => new DC1_partial_export_EventsLogPage()))
            {
                phone.WaitFor("PVCapacity Entry: 15000");
                phone.Send("tap ( ) On");
                Global.DC1_IP = "http://" + phone.Devices.DataCollector.Network.Address(101) + ":81";
                phone.Send("tap SAVE");
                phone.WaitFor("The settings could not be saved.");
            }
        }

        static void LoadInverterFirmware(Phone phone)
        {
            phone.WaitFor("SN_val1");
            phone.Send("check checkbox1");
            phone.WaitFor("COMM_Val Label: 02.05");
            phone.Send("tap Download_invfw");
            phone.WaitFor("COMM | DSP");
            phone.Send("pick Type_picker COMM");
            phone.WaitFor("Do you want to download this file?");
            phone.Send("answer Yes");
            phone.WaitFor("download_status Label: Finished");
            Assert.Contains("FV Label: 02.30", phone.Screen);
        }

        [Fact]
        public void InverterFirmwareIsBurnedIntoTheCheckedInverter()
        {
            using (var phone = Open(() => new DC1_InverterFWupdate()))
            {
                LoadInverterFirmware(phone);
                phone.Send("tap Inv_fw_update");
                phone.WaitFor("update_status1 Label: Success", 60);
            }
        }

        [Fact]
        public void SameModelUpdateBurnsEveryInverterOfTheCheckedModelOnly()
        {
            using (var phone = Open(() => new DC1_InverterFWupdate(), c => c.Inverters[2].Model = "M10A_120"))
            {
                LoadInverterFirmware(phone);
                Assert.Contains("M10A_120", phone.Screen);
                phone.Send("tap Button_Multi_Upgrade");
                var screen = phone.WaitFor("update_status2 Label: ID:2 Success", 60);
                Assert.Contains("update_status1 Label: ID:1 Success", screen);
                Assert.DoesNotContain("Failed", screen);
            }
        }

        [Fact]
        public void DataCollectorFirmwareFromTheVendorServerIsSentAndStarted()
        {
            using (var phone = Open(() => new DC1_DC1FWupdate()))
            {
                phone.WaitFor("DC1_FW_Version Label: 02.74");
                phone.Send("pick Picker_File_Download_Access Vendor Server");
                phone.Send("tap DC1_file_download");
                phone.WaitFor("download_status Label: Finished: 2.80");
                phone.Send("tap DC1_file_send");
                phone.WaitFor("The data collector firmware update is running.");
                Assert.Equal("2.80", phone.Devices.DataCollector.Firmware);
            }
        }

        [Fact]
        public void DataCollectorFirmwareFromItsUsbStickIsStarted()
        {
            using (var phone = Open(() => new DC1_DC1FWupdate(), c => c.UsbFiles.Add("dc.tar.gz:2.90")))
            {
                phone.WaitFor("DC1_FW_Version Label: 02.74");
                phone.Send("pick Picker_File_Download_Access USB");
                phone.Send("tap DC1_file_download");
                phone.WaitFor("download_status Label: Finished: 2.90");
                phone.Send("tap DC1_file_send");
                phone.WaitFor("The data collector firmware update is running.");
                Assert.Equal("2.90", phone.Devices.DataCollector.Firmware);
            }
        }
    }
}
