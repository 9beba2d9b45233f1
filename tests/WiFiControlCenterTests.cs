using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>The Wi-Fi control centre opened as the pages open it, against the stand-ins' air.</summary>
    public class WiFiControlCenterTests
    {
        const string Inverter = "Delta-H5A2229000001A1";

        /// <summary>Shows a page and opens the centre over it as the pages do: Scan_Target set, the
        /// popup pushed, then Is_Selecting_Device polled; the returned flag is set when the wait ends.</summary>
        static Func<bool> Open(Phone phone, int target)
        {
            // A GPS fix is set and mobile data turned off before the centre opens, so it scans
            // only the Wi-Fi air.
            StandIn.Phone.Gps = new[] { 25.03, 121.56 };
            StandIn.Phone.MobileData = false;
            var opener = new ContentPage { Title = "Opener", Content = new Label { Text = "opener" } };
            phone.Show(() => opener);
            phone.WaitFor("Opener");
            // Written on the UI thread and read by the test thread through the returned closure.
            bool done = false;
            StandIn.UiThread.Post(async () =>
            {
                Global.WiFi_Control_Center_Need_Show_Cancel = true;
                WiFi_Control_Center.Scan_Target = target;
                await opener.Navigation.PushPopupAsync(new WiFi_Control_Center());
                // The centre clears Is_Selecting_Device when it closes. This loop checks once a
                // second, so done can lag the close by up to a second.
                while (WiFi_Control_Center.Is_Selecting_Device)
                    await Task.Delay(TimeSpan.FromSeconds(1));
                done = true;
            });
            // The caller waits on this closure, not on the popup, so "closed" means the opener's
            // wait has ended.
            return () => done;
        }

        /// <summary>
        /// The assertion sits inside the loop. It fails only when the deadline passes while the
        /// condition is still false, and it returns as soon as the condition holds.
        /// </summary>
        static void WaitUntil(Func<bool> condition, int seconds)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !condition(); Thread.Sleep(100))
                Assert.True(DateTime.UtcNow < end, "timed out");
        }

        [Fact]
        public void JoinsTheChosenInverterAskingAgainAfterAWrongPasswordAndKeepsIt()
        {
            using (var phone = new Phone(devices: true))
            {
                // Scan target 2 lists inverters. The row labelled _1 is the first inverter heard.
                var closed = Open(phone, 2);
                phone.WaitFor("Label_Inv_SSID_1 Label: " + Inverter, 30);
                phone.Send("check CheckBox_Inv_SSID_1");
                phone.Send("tap Button_Next");
                phone.WaitFor("Please enter the password from:" + Inverter, 90);

                phone.Send("type Entry_Password not-the-password");
                phone.Send("tap Button_Next");
                // A wrong password shows the Running_UI popup while the join is tried. The centre
                // then asks for the password again rather than closing.
                phone.WaitFor("popup Running_UI");
                phone.WaitFor("Please enter the password from:" + Inverter, 90);

                // The centre closes only once the joined inverter answers its Modbus check (FC4 49152).
                phone.Send("type Entry_Password Sun5000pw");
                phone.Send("tap Button_Next");
                WaitUntil(closed, 90);

                Assert.Equal(Inverter, StandIn.Phone.Connected.Ssid);
                Assert.DoesNotContain("popup", phone.Screen);
                // A successful join stores the password in the history under type 1 for this SSID,
                // and the inverter's serial is added to the SN list.
                Assert.Equal("Sun5000pw", WiFi_Control_Center.Get_Passowrd_From_History_Public(1, Inverter));
                Assert.Contains("H5A2229000001A1", WiFi_Control_Center.WiFi_Inverter_SN_List);
            }
        }

        [Fact]
        public void JoinsWithThePasswordKeptInTheHistoryWithoutAsking()
        {
            using (var phone = new Phone(devices: true))
            {
                // Two entries for the same SSID: the join succeeds without a prompt, so the later
                // password, Sun5000pw, is the one used.
                WiFi_Control_Center.Update_SSID_History_Public(1, Inverter, "old-password");
                WiFi_Control_Center.Update_SSID_History_Public(1, Inverter, "Sun5000pw");
                var closed = Open(phone, 2);
                phone.WaitFor("Label_Inv_SSID_1 Label: " + Inverter, 30);
                phone.Send("check CheckBox_Inv_SSID_1");
                phone.Send("tap Button_Next");
                WaitUntil(closed, 60);

                Assert.Equal(Inverter, StandIn.Phone.Connected.Ssid);
                // The scan log has no password-input step, which shows the prompt never opened.
                Assert.DoesNotContain("WiFi_Password_Input", Settings.Log_Item_Scan);
                // The kept inverter SSID list holds this SSID exactly once, even after two history
                // updates.
                Assert.Single(Settings.Inv_SSID_List.Split(','), ssid => ssid == Inverter);
            }
        }

        [Fact]
        public void TryingAnotherNetworkEndsTheJoinOfTheInverter()
        {
            using (var phone = new Phone(devices: true))
            {
                StandIn.Phone.MobileData = false;
                phone.Show(() => new ContentPage { Title = "Opener", Content = new Label { Text = "opener" } });
                phone.WaitFor("Opener");
                // Null until Connect_To_Inv returns, so "still running" is told apart from a false
                // result.
                bool? joined = null;
                StandIn.UiThread.Post(async () =>
                {
                    // Connect_To_Inv is called without the popup, using only the target SSID set
                    // in this static. With no saved password it asks for one.
                    WiFi_Control_Center.Target_Inv_SSID = Inverter;
                    joined = await new WiFi_Control_Center().Connect_To_Inv();
                });
                phone.WaitFor("Please enter the password from:" + Inverter, 120);
                // Cancelling the password prompt ends the join, and Connect_To_Inv returns false.
                phone.Send("tap Button_Cancel");
                WaitUntil(() => joined != null, 10);
                Assert.False(joined);
            }
        }

        [Fact]
        public void SortsTheNetworksItHearsAndCancelTellsTheOpener()
        {
            using (var phone = new Phone())
            {
                // A custom air file, named through PHONE_AIR, fixes each network's SSID, signal
                // level and subnet, so the list order on screen is known in advance.
                var air = Path.Combine(phone.Home, "air.json");
                File.WriteAllText(air, "[" +
                    "{'ssid':'DELTA-O9C2135000123','level':-48,'subnet':'127.0.240'}," +
                    "{'ssid':'Delta-H5A2229000001A1','level':-80,'subnet':'127.0.241'}," +
                    "{'ssid':'Delta-Office229000001','level':-60,'subnet':'127.0.242'}," +
                    "{'ssid':'Delta-H5A','level':-60,'subnet':'127.0.243'}," +
                    "{'ssid':'HomeRouter','level':-40,'subnet':'127.0.244'}]");
                var before = Environment.GetEnvironmentVariable("PHONE_AIR");
                Environment.SetEnvironmentVariable("PHONE_AIR", air);
                try
                {
                    // Scan target 7 shows the collector, inverter and router lists together.
                    var closed = Open(phone, 7);
                    var screen = phone.WaitFor("Label_Router_SSID_5 Label: " + Inverter, 30);
                    Assert.Contains("Label_DC1_SSID_1 Label: DELTA-O9C2135000123", screen);
                    // Only the full inverter SSID is listed as an inverter, and -80 dBm is
                    // labelled Weak. The short Delta-H5A name appears among the routers instead.
                    Assert.Contains("Label_Inv_SSID_1 Label: " + Inverter + "\n  Label_Inv_DBm_1 Label:  | -80dBm(Weak)", screen);
                    Assert.DoesNotContain("Label_Inv_SSID_2", screen);
                    Assert.Contains("Label_Router_SSID_1 Label: Delta-Office229000001", screen);
                    Assert.Contains("Label_Router_SSID_2 Label: Delta-H5A\n", screen);
                    // HomeRouter at -40 dBm has no strength label. The router list runs
                    // Delta-Office, Delta-H5A, HomeRouter, the collector, then the inverter.
                    Assert.Contains("Label_Router_SSID_3 Label: HomeRouter\n  Label_Router_DBm_3 Label:  | -40dBm\n  Seperate_Dotted_Line_3", screen);
                    Assert.Contains("Label_Router_SSID_4 Label: DELTA-O9C2135000123", screen);

                    phone.Send("tap Button_Cancel");
                    WaitUntil(closed, 10);
                    // Cancel records in a static Global flag that the user closed the centre. That
                    // flag is how the opener learns the centre was cancelled.
                    Assert.True(Global.WiFi_Control_Center_Cancel_By_Pressed);
                    Assert.DoesNotContain("popup", phone.Screen);
                }
                finally
                {
                    // Both the environment variable and the static flag outlive this test, so both
                    // are put back whatever the assertions do.
                    Environment.SetEnvironmentVariable("PHONE_AIR", before);
                    Global.WiFi_Control_Center_Cancel_By_Pressed = false;
                }
            }
        }
    }
}
