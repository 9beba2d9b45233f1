/*
 * Tests the data collector's network section and its sign-up page: registration, internet
 * connection, network settings, passwords and serial number. Start runs an optional set-up on the
 * collector object before the phone joins the collector's Wi-Fi and launches, so the app sees that
 * state on its first read. OpenNetwork, OpenPasswords and OpenRegistration build on Start and stop
 * at a marker that only the loaded page shows. Results are checked on phone.Devices (the
 * collector, the portal's accounts and plants, and the air's network list) after the matching
 * alert appears.
 */
using System.Linq;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The data collector's network section: from the start, with the phone on the collector's
    /// Wi-Fi, the cloud login, the portal's switch to the app and the menu's Network.
    /// </summary>
    public class NetworkTests
    {
        /// <summary>
        /// The collector's SSID and Wi-Fi password that Start joins.
        /// </summary>
        const string Collector = "DELTA-O9C2135000123", CollectorPassword = "MITEDEX1";

        static Phone Start(System.Action<Devices.DataCollector> setup = null)
        {
            var phone = new Phone(devices: true);
            // Runs before the join and the launch, so any change the set-up makes is in place
            // before the app starts.
            setup?.Invoke(phone.Devices.DataCollector);
            StandIn.Phone.Join(Collector, CollectorPassword);
            phone.Launch<Droid.MainActivity>();
            phone.SwitchToTheApp();
            phone.WaitFor("DC1_HomePage", 30);
            return phone;
        }

        /// <summary>Opens the network section at its first tab.</summary>
        static Phone OpenNetwork(System.Action<Devices.DataCollector> setup = null)
        {
            var phone = Start(setup);
            for (int i = 0; i < 100 && Global.buttonbusy != 0; i++)   // a menu entry does nothing while the last one is busy
                System.Threading.Thread.Sleep(100);
            // These three taps are not awaited one by one. Only the first tab's Btn_set, within 30
            // seconds, confirms that the section opened.
            phone.Send("menu");
            phone.Send("tap setting.png");
            phone.Send("tap Network");
            phone.WaitFor("Btn_set Button", 30);
            return phone;
        }

        /// <summary>Registers the collector to the owner's plant "Rooftop" in Germany.</summary>
        static void RegisterOwner(Devices.DataCollector c)
        {
            c.Email = "owner@solarportal.example";
            c.CloudPassword = "Owner1234";
            c.PlantName = "Rooftop";
            c.Country = "Germany";
            c.RegistrationTimeZone = "GMT+1";
        }

        /// <summary>
        /// Taps a tab by its title and waits up to 30 seconds for text that only that tab shows
        /// once it is loaded.
        /// </summary>
        static void Tab(Phone phone, string title, string loaded)
        {
            phone.Send("tap " + title);
            phone.WaitFor(loaded, 30);
        }

        [Fact]
        public void RegistrationIsReadFromAndWrittenIntoTheCollector()
        {
            using (var phone = OpenNetwork(c =>
            {
                c.Email = "old@solarportal.example";
                c.CloudPassword = "Old+Pass1";
                c.PlantName = "Shed";
                c.Country = "France";
                c.RegistrationTimeZone = "GMT+2";
            }))
            {
                var screen = phone.WaitFor("pw_Entry Entry: Old+Pass1", 30);   // the collector keeps it as Old%2BPass1
                Assert.Contains("email_Entry Entry: old@solarportal.example", screen);
                // The stored time zone shows as the selected picker entry.
                Assert.Contains("[GMT+2]", screen);

                phone.Send("type email_Entry owner@solarportal.example");
                phone.Send("type pw_Entry Owner1234");
                phone.Send("type confirmpw_Entry Owner1234");
                phone.Send("type PlantName_Entry Rooftop");
                phone.Send("pick PlantTypePicker 1");
                phone.Send("pick Country_picker Germany");
                phone.Send("pick TimeZone_picker GMT+1");
                phone.Send("tap Btn_set");
                // Saving asks which interface the collector will use. The registration fields are
                // checked before that question is answered.
                phone.WaitFor("Which interface will this Data Collector use", 40);

                var collector = phone.Devices.DataCollector;
                Assert.Equal(("owner@solarportal.example", "Owner1234", "Rooftop", "Germany", "GMT+1"),
                    (collector.Email, collector.CloudPassword, collector.PlantName, collector.Country, collector.RegistrationTimeZone));
                // Register 133 is 1 after the set.
                Assert.Equal(1, collector.Registers[133]);

                // Answering "WiFi Router" opens the scan page and sets the collector's interface
                // to Wi-Fi.
                phone.Send("answer WiFi Router");
                phone.WaitFor("== DC1_Network_ScanPage", 20);
                Assert.Equal("Wi-Fi", collector.Interface);
            }
        }

        [Fact]
        public void CollectorJoinsTheChosenRouterAndReachesTheCloud()
        {
            using (var phone = OpenNetwork())
            {
                var collector = phone.Devices.DataCollector;
                // Called after the page is open. The registration only has to be in place on the
                // collector before the cloud step that follows the router join.
                RegisterOwner(collector);

                // The list shows each router's name and level separated by two spaces. The weaker
                // router is listed as well.
                Tab(phone, "INTERNET CONNECTION", "HomeRouter  -40dBm");
                Assert.Contains("Office-5G  -79dBm", phone.Screen);
                phone.Send("tap HomeRouter");
                phone.Send("type connectpw router-pass");
                phone.Send("tap connectbtn");
                phone.WaitFor("Cloud register success", 60);

                Assert.Equal("HomeRouter", collector.Router);
                // The portal must then hold a Rooftop plant that lists the collector's serial.
                Assert.Contains(phone.Devices.Portal.Plants, p => p.Name == "Rooftop" && p.DataCollectors.Contains(collector.Serial));
                phone.Send("answer Yes");
                // Yes opens the web view logged in with the email URL-encoded, so @ appears as
                // %40.
                Assert.Contains("app_login.php?email=owner%40solarportal.example&password=Owner1234", phone.WaitFor("WebviewPage", 30));
            }
        }

        [Fact]
        public void WrongRouterPasswordOrCloudLoginLeavesTheCollectorWithoutCloud()
        {
            using (var phone = OpenNetwork(c => c.Router = null))   // a collector on no router yet
            {
                var collector = phone.Devices.DataCollector;
                collector.Email = "owner@solarportal.example";
                collector.CloudPassword = "Owner4321";   // not the account's
                collector.PlantName = "Rooftop";
                collector.Country = "Germany";
                collector.RegistrationTimeZone = "GMT+1";

                Tab(phone, "INTERNET CONNECTION", "HomeRouter  -40dBm");
                phone.Send("tap HomeRouter");
                phone.Send("type connectpw wrong-pass");
                phone.Send("tap connectbtn");
                // A wrong router password ends in the no-information alert, and the collector's
                // Router stays null.
                phone.WaitFor("No information is available for this data collector.", 60);
                Assert.Null(collector.Router);

                phone.Send("answer ok");
                phone.Send("tap HomeRouter");
                phone.Send("type connectpw router-pass");
                phone.Send("tap connectbtn");
                // The right router password joins HomeRouter, but the cloud login is refused
                // because the collector holds the wrong account password.
                phone.WaitFor("Error in e-mail address and/or password", 60);
                Assert.Equal("HomeRouter", collector.Router);
            }
        }

        [Fact]
        public void ScreenAnswersWhileTheScanWaitsForTheFirstRouter()
        {
            using (var phone = OpenNetwork(RegisterOwner))
            {
                var air = phone.Devices.Air;
                var unnamed = new Devices.WifiNetwork { Ssid = "", Level = -30 };   // heard first, no name yet
                // Every access to Networks in these tests is locked, because the scan reads the
                // list while it runs.
                lock (air.Networks) air.Networks.Add(unnamed);
                phone.Send("tap INTERNET CONNECTION");

                // Measures how slowly the screen answers while the scan waits on the unnamed
                // network. Removing that network afterwards lets the scan list HomeRouter.
                var slowest = phone.SlowestAnswer(8);
                lock (air.Networks) air.Networks.Remove(unnamed);
                phone.WaitFor("HomeRouter  -40dBm", 30);
                // The slowest answer must stay under one second.
                Assert.True(slowest < System.TimeSpan.FromSeconds(1), "the screen took " + slowest);
            }
        }

        [Fact]
        public void StaticEthernetSettingsAreSavedAndReadBack()
        {
            using (var phone = OpenNetwork())
            {
                // Answering No to the tab's question shows the form. A gateway entry starting with
                // 127.0. marks the form as loaded.
                Tab(phone, "Network Setting", "Would you like to use");
                phone.Send("answer No");
                phone.WaitFor("GatewayIP_Entry Entry: 127.0.");
                phone.Send("pick Interface_picker Ethernet");
                phone.Send("pick Protocol_picker static");
                phone.Send("type IP_Entry 192.168.1.50");
                phone.Send("type SubnetMask_Entry 255.255.255.0");
                phone.Send("type GatewayIP_Entry 192.168.1.1");
                phone.Send("type DNS1_Entry 8.8.8.8");
                phone.Send("type DNS2_Entry 8.8.4.4");
                phone.Send("tap Btn_set");
                phone.WaitFor("Changes saved", 20);

                var collector = phone.Devices.DataCollector;
                // Compares five fields at once as a tuple. The subnet mask and first DNS are typed
                // but not checked.
                Assert.Equal(("Ethernet", "static", "192.168.1.50", "192.168.1.1", "8.8.4.4"),
                    (collector.Interface, collector.Protocol, collector.IpAddress, collector.Gateway, collector.Dns2));

                phone.Send("answer ok");
                // Leaving for the scan tab and coming back makes the form read the collector
                // again, so the saved static values must reappear.
                Tab(phone, "INTERNET CONNECTION", "== DC1_Network_ScanPage");
                Tab(phone, "Network Setting", "Would you like to use");
                phone.Send("answer No");
                var screen = phone.WaitFor("IP_Entry Entry: 192.168.1.50");
                Assert.Contains("Protocol_picker Picker: dhcp | [static]", screen);
            }
        }

        [Fact]
        public void DhcpAndWifiLockTheAddressFields()
        {
            using (var phone = OpenNetwork())
            {
                Tab(phone, "Network Setting", "Would you like to use");
                phone.Send("answer No");
                phone.WaitFor("GatewayIP_Entry Entry: 127.0.");
                // Under dhcp the IP entry refuses typing.
                phone.Send("pick Protocol_picker dhcp");
                phone.Send("type IP_Entry 192.168.1.50");
                phone.WaitFor("Entry takes no typing");

                phone.Send("pick Interface_picker Ethernet");
                phone.Send("pick Protocol_picker static");
                phone.Send("type IP_Entry 192.168.1.51");
                phone.WaitFor("IP_Entry Entry: 192.168.1.51");
                // Switching the interface to Wi-Fi forces dhcp back as the selection.
                phone.Send("pick Interface_picker Wi-Fi");
                phone.WaitFor("Protocol_picker Picker: [dhcp] | static");
            }
        }

        /// <summary>The collector in Wi-Fi mode with one listed Wi-Fi inverter (id 4).</summary>
        static void WifiInverter(Devices.DataCollector collector, bool connected)
        {
            // Register 101 is set to 2. connected decides whether the collector can reach the
            // inverter when its password is changed.
            collector.Registers[101] = 2;
            lock (collector.Inverters)
                collector.Inverters.Add(new Devices.DataCollector.Inverter { Id = 4, Serial = "H5A2229000001A1", Link = "Wifi", Listed = true, Connected = connected, Password = "Sun5000pw" });
        }

        /// <summary>The passwords tab, once it has loaded the collector's inverters and mode.</summary>
        static Phone OpenPasswords(System.Action<Devices.DataCollector> setup = null, string loaded = "id_picker Picker: [ALL]")
        {
            // loaded defaults to the id picker showing ALL. The collector password test passes its
            // own marker instead.
            var phone = OpenNetwork(setup);
            Tab(phone, "Change Password", loaded);
            return phone;
        }

        [Fact]
        public void InverterWifiPasswordIsChangedThroughTheCollector()
        {
            using (var phone = OpenPasswords(c => WifiInverter(c, connected: true)))
            {
                // Entry 1 of PW_Picker narrows the id picker to the one listed inverter, id 4.
                phone.Send("pick PW_Picker 1");
                phone.WaitFor("id_picker Picker: [4]");
                phone.Send("type newpw NewInvPw12");
                phone.Send("type confirmpw NewInvPw12");
                phone.Send("tap pwset");
                phone.WaitFor("The inverter password has been updated!", 40);
                // The new password must end up on the collector's Wi-Fi inverter entry.
                Assert.Equal("NewInvPw12", phone.Devices.DataCollector.Inverters.Single(i => i.Link == "Wifi").Password);
            }
        }

        [Fact]
        public void InverterPasswordChecksAndFailures()
        {
            using (var phone = OpenPasswords(c => WifiInverter(c, connected: false)))
            {
                phone.Send("pick PW_Picker 1");
                phone.WaitFor("id_picker Picker: [4]");
                phone.Send("type newpw NewInvPw12");
                // A mismatched confirmation is refused with the alert before anything is sent.
                phone.Send("type confirmpw NewInvPw13");
                phone.Send("tap pwset");
                phone.WaitFor("must be the same as in 'New Password'");
                phone.Send("answer ok");

                phone.Send("type confirmpw NewInvPw12");
                phone.Send("tap pwset");
                // With connected false, the change fails for id 4 and the inverter keeps its old
                // password.
                phone.WaitFor("Inverter ID with 4 change password failed", 40);
                Assert.Equal("Sun5000pw", phone.Devices.DataCollector.Inverters.Single(i => i.Link == "Wifi").Password);
            }
        }

        [Fact]
        public void CollectorWifiPasswordIsChanged()
        {
            // The tab loads with the collector's current value in the new-password entry.
            using (var phone = OpenPasswords(loaded: "newpw_DC1 Entry: Owner1234"))
            {
                phone.Send("pick PW_Picker_DC1 1");
                phone.Send("type newpw_DC1 short");
                phone.Send("type confirmpw_DC1 short");
                phone.Send("tap pwset_DC1");
                // Five characters fall below the 8-to-16 rule.
                phone.WaitFor("The password must be 8 to 16 characters long!");
                phone.Send("answer ok");

                phone.Send("type newpw_DC1 NewDc1Pass");
                phone.Send("type confirmpw_DC1 NewDc1Pass");
                phone.Send("tap pwset_DC1");
                phone.WaitFor("Please restart the Wi-Fi", 90);
                // Both the collector's stored Wi-Fi password and its network's password change, so
                // the phone needs the new one to join again.
                Assert.Equal("NewDc1Pass", phone.Devices.DataCollector.WifiPassword);
                Assert.Equal("NewDc1Pass", phone.Devices.DataCollector.Network.Password);
            }
        }

        [Fact]
        public void SerialNumberIsWrittenFromItsTab()
        {
            // The set-up lambda is used here to set a Global before the launch, not to change the
            // collector.
            using (var phone = Start(c => Global.Iaminstaller = 1))   // as an installer: the time zone and serial number tabs
            {
                phone.Send("menu");
                phone.Send("tap setting.png");
                phone.Send("tap Network");
                // As an installer, Network opens on the time zone tab, which warns of a data
                // mismatch as it opens.
                phone.WaitFor("== DC1_TimeZonePage", 30);
                phone.WaitFor("data mismatch", 20);   // the time tab's warning as it opens
                phone.Send("answer ok");
                Tab(phone, "SN set", "Btn_Sn_set Button");
                // This serial is 22 characters long, over the 20-character limit.
                phone.Send("type SN_Entry O9C2135009999123456789");
                phone.Send("tap Btn_Sn_set");
                phone.WaitFor("Serial Number Length Can't > 20");
                phone.Send("answer ok");

                // 13 characters are accepted and become the collector's serial.
                phone.Send("type SN_Entry O9C2135009999");
                phone.Send("tap Btn_Sn_set");
                phone.WaitFor("Set Success", 20);
                Assert.Equal("O9C2135009999", phone.Devices.DataCollector.Serial);
            }
        }

        /// <summary>The registration page from the data collector's terms, not as a first installation.</summary>
        static Phone OpenRegistration()
        {
            var phone = Start();
            phone.Send("tap TermsofService");
            phone.WaitFor("== DC1_DeclarationPage2", 20);
            phone.Send("check ConfirmCheckBox");
            phone.Send("tap Btn_save");
            phone.WaitFor("guide you through the initial installation", 20);
            // No declines the guided installation and leaves the plain registration form open.
            phone.Send("answer No");
            return phone;
        }

        [Fact]
        public void AccountAndPlantAreRegisteredInTheCloud()
        {
            using (var phone = OpenRegistration())
            {
                phone.Send("type reg_email newowner@solarportal.example");
                phone.Send("type reg_pw Sunny2024x");
                phone.Send("type reg_pw2 Sunny2024x");
                phone.Send("type plant_name Garage");
                phone.Send("pick PlantTypePicker 1");
                phone.Send("pick TimeZone_picker GMT+1");
                phone.Send("pick country_picker Germany");
                phone.Send("pick LocationRadioGroup 0");
                phone.Send("tap Btn_RegPost");
                // A successful sign-up returns to the login page.
                phone.WaitFor("== LoginPage", 40);

                var portal = phone.Devices.Portal;
                var account = portal.Accounts.Single(a => a.Email == "newowner@solarportal.example");
                Assert.Equal("Sunny2024x", account.Password);
                Assert.Contains(portal.Plants, p => p.Uid == account.Uid && p.Name == "Garage" && p.Country == "Germany");
                // The new email is kept in Settings.Cloud_Email.
                Assert.Equal("newowner@solarportal.example", Settings.Cloud_Email);
            }
        }

        [Fact]
        public void RegistrationPasswordNeedsLettersAndDigits()
        {
            using (var phone = OpenRegistration())
            {
                phone.Send("type reg_email newowner@solarportal.example");
                // A letters-only password fails the digit rule, and no account is created.
                phone.Send("type reg_pw Sunnyday");
                phone.Send("type reg_pw2 Sunnyday");
                phone.Send("tap Btn_RegPost");
                phone.WaitFor("Password must contain at least one digit.", 20);
                Assert.DoesNotContain(phone.Devices.Portal.Accounts, a => a.Email == "newowner@solarportal.example");

                // A space is no valid character.
                phone.Send("answer OK");
                phone.Send("type reg_pw Sunny 2024");
                phone.Send("type reg_pw2 Sunny 2024");
                phone.Send("tap Btn_RegPost");
                phone.WaitFor("Invalid password", 20);
            }
        }

        [Fact]
        public void ScanThatHearsOnlyAnUnnamedRouterFirstStopsTheSpinner()
        {
            using (var phone = OpenNetwork(RegisterOwner))
            {
                var air = phone.Devices.Air;
                lock (air.Networks) air.Networks.Add(new Devices.WifiNetwork { Ssid = "", Level = -30 });   // first on every retry
                phone.Send("tap INTERNET CONNECTION");
                // With the unnamed network always heard first, the scan gives up within 60 seconds
                // with "Scan failed".
                phone.WaitFor("Scan failed", 60);
                phone.Send("answer ok");
                // Once the alert is answered, the searching text must be gone from the screen.
                Assert.DoesNotContain("Wi-Fi searching is ongoing by DC1", phone.Screen);
            }
        }
    }
}
