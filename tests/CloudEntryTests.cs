/*
 * Drives the app from its launch with text commands (type, tap, check, pick, answer) sent through
 * a Phone, and waits for text to show on its screen. After each flow, it checks Settings, Global
 * and the portal and inverter records that phone.Devices holds. The helpers are called in flow
 * order: Start, then LogIn or the buttons on the login page, then ChooseInCentre followed by one
 * AnswerPassword per chosen network. StandIn.Phone, Settings and Global are reached through their
 * type names, so each test sets what it relies on before launching.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace Modbusbutton3.Tests
{
    /// <summary>
    /// The cloud entry from the program's start on the stand-in phone: the login, the
    /// portal, switching to the app, the sign-ups, the new plant, adding an inverter and the
    /// inverter's cloud form, against the device and portal stand-ins.
    /// </summary>
    public class CloudEntryTests
    {
        /// <summary>
        /// The inverter's network name is "Delta-" plus its serial, so later lookups search for the
        /// serial H5A2229000001A1.
        /// </summary>
        const string Owner = "owner@solarportal.example", OwnerPassword = "Owner1234";
        const string Inverter = "Delta-H5A2229000001A1", InverterPassword = "Sun5000pw";

        static void Start(Phone phone)
        {
            // StandIn.Phone is reached through its type, not the phone object, so this is set
            // before every launch.
            StandIn.Phone.MobileData = false;
            phone.Launch<Droid.MainActivity>();
            // The launch gets up to 20 seconds to reach the login page.
            phone.WaitFor("== LoginPage", 20);
        }

        static void LogIn(Phone phone)
        {
            phone.Send("type email " + Owner);
            phone.Send("type password " + OwnerPassword);
            phone.Send("tap Btn_Login");
            // A login leads to the terms page, and Save there works only once the box is checked.
            phone.WaitFor("== DeclarationPage2");
            phone.Send("check ConfirmCheckBox");
            phone.Send("tap Btn_save");
            phone.WaitFor("== WebviewPage", 20);
        }

        /// <summary>Picks the networks in the Wi-Fi centre and answers the password it asks for each.</summary>
        static void ChooseInCentre(Phone phone, params string[] checks)
        {
            // An entry that starts with "pick " is sent as it is; any other entry is a checkbox
            // name. For example, "CheckBox_Inv_SSID_1" becomes "check CheckBox_Inv_SSID_1".
            foreach (var check in checks)
                phone.Send(check.StartsWith("pick ") ? check : "check " + check);
            phone.Send("tap Button_Next");
        }

        /// <summary>Cancels the Wi-Fi centre once its buttons take taps, and waits until it has closed.</summary>
        static void CancelCentre(Phone phone)
        {
            phone.WaitFor("Button_Cancel Button: Cancel", 60);
            // This polls every 200 ms while Cancel shows as disabled. The assertion is the loop's
            // body, so the deadline is checked once per poll and fails after 60 seconds.
            for (var end = DateTime.UtcNow.AddSeconds(60); phone.Screen.Contains("Cancel (disabled)"); Thread.Sleep(200))
                Assert.True(DateTime.UtcNow < end, "the centre kept its buttons off");
            phone.Send("tap Button_Cancel");
            // After the tap, both the popup text and the Global cancel flag must clear within 20
            // seconds.
            for (var end = DateTime.UtcNow.AddSeconds(20); phone.Screen.Contains("popup") || Global.WiFi_Control_Center_Cancel_By_Pressed; Thread.Sleep(100))
                Assert.True(DateTime.UtcNow < end, "the centre stayed open");
        }

        /// <summary>
        /// The prompt is the text followed directly by the SSID, with no space between them.
        /// </summary>
        static void AnswerPassword(Phone phone, string ssid, string password, int seconds = 120)
        {
            phone.WaitFor("Please enter the password from:" + ssid, seconds);
            phone.Send("type Entry_Password " + password);
            phone.Send("tap Button_Next");
        }

        [Fact]
        public void StartsOnTheLoginWhichKeepsTheAccountAndOpensThePortalAfterTheTerms()
        {
            using (var phone = new Phone(devices: true))
            {
                Start(phone);
                phone.Send("type email " + Owner);
                // With no password typed, an "Invalid password" alert is expected, and answering
                // it keeps the login page.
                phone.Send("tap Btn_Login");
                phone.WaitFor("Invalid password");
                phone.Send("answer OK");

                phone.Send("type password " + OwnerPassword);
                phone.Send("tap Btn_Login");
                phone.WaitFor("== DeclarationPage2");
                // Saving before the box is checked brings up a confirmation prompt instead of the
                // portal.
                phone.Send("tap Btn_save");
                phone.WaitFor("Please confirm that you have read and agree");
                phone.Send("answer ok");
                phone.Send("check ConfirmCheckBox");
                phone.Send("tap Btn_save");

                var screen = phone.WaitFor("== WebviewPage", 20);
                // The email is escaped with Uri.EscapeDataString, so "@" becomes %40, while the
                // password goes into the URL unescaped.
                Assert.Contains("Browser WebView: https://solarportal.example/includes/app_login.php?email=" + Uri.EscapeDataString(Owner) + "&password=" + OwnerPassword + "&lang=en-us", screen);
                // A successful login is expected to keep the account in Settings and set IsLogged
                // to 1.
                Assert.Equal(Owner, Settings.Cloud_Email);
                Assert.Equal(OwnerPassword, Settings.Cloud_Pw);
                Assert.Equal(1, Global.IsLogged);
            }
        }

        /// <summary>
        /// There are three cases: joined to the inverter's network, joined to the collector's
        /// network, or joined to none, which opens the Wi-Fi centre.
        /// </summary>
        [Theory]
        [InlineData(Inverter, "== MainPage")]
        [InlineData("DELTA-O9C2135000123", "== DC1_MainPage")]
        [InlineData(null, "popup WiFi_Control_Center")]
        public void SwitchToAppOpensTheDeviceThatAnswersElseTheWiFiCentre(string ssid, string shown)
        {
            using (var phone = new Phone(devices: true))
            {
                // The network is joined before launch. The inverter's SSID uses its password, and
                // the other SSID uses the data collector's WifiPassword.
                if (ssid != null)
                    Assert.True(StandIn.Phone.Join(ssid, ssid == Inverter ? InverterPassword : phone.Devices.DataCollector.WifiPassword));
                Start(phone);
                LogIn(phone);
                phone.Send("tap switch_app.png");
                phone.WaitFor(shown, 60);
                if (ssid == null)
                {
                    // With no network, cancelling the centre is expected to leave the portal page
                    // showing.
                    CancelCentre(phone);
                    Assert.Contains("== WebviewPage", phone.Screen);
                }
            }
        }

        [Fact]
        public void InstallerSignUpWaitsForApprovalThenLogsInAndAUsedEmailGetsItsError()
        {
            using (var phone = new Phone(devices: true))
            {
                Start(phone);
                // The same sign-up is sent twice. Pass 0 expects the approval message and
                // Installer_ID 9999, and pass 1 expects the used-email error.
                for (int time = 0; time < 2; time++)
                {
                    phone.Send("tap Btn_InstallerRegister");
                    phone.WaitFor("== InstallerRegister");
                    phone.Send("pick country_picker Japan");
                    phone.Send("type COMPANY Sunny Roofs");
                    phone.Send("type reg_email fitter@roofs.example");
                    phone.Send("type PHONE +81-5550123");
                    phone.Send("type reg_pw Fitter1234");
                    phone.Send("type reg_pw2 Fitter1234");
                    phone.Send("tap Btn_RegPost");
                    if (time == 0)
                    {
                        phone.WaitFor("Please give us 1 to 2 days", 20);
                        phone.Send("answer ok");
                        phone.WaitFor("== LoginPage");
                        Assert.Equal(9999, Global.Installer_ID);
                    }
                }
                // After the second sign-up, the error, the cloud-connection alert and then the
                // Wi-Fi centre popup are expected in that order.
                phone.WaitFor("The Email is already registered", 20);
                phone.Send("answer ok");
                phone.WaitFor("Can't connect to ObroLix Cloud server");
                phone.Send("answer ok");
                phone.WaitFor("popup WiFi_Control_Center", 30);
                // Single throws if the portal holds the email twice, so this also shows the second
                // sign-up added no account.
                var account = phone.Devices.Portal.Accounts.Single(a => a.Email == "fitter@roofs.example");
                Assert.True(account.Installer);
                Assert.Equal("Japan", account.Region);
            }
        }

        [Theory]
        [InlineData(true, "== AllCountryPage")]
        [InlineData(false, "== MainPage")]
        public void AccountSignUpWithOrWithoutCloud(bool cloud, string next)
        {
            using (var phone = new Phone(devices: true))
            {
                // Location and a GPS fix are set so that Btn_Auto can fill in the plant's
                // position, and a home router is joined for the cloud path.
                StandIn.Phone.LocationEnabled = true;
                StandIn.Phone.Gps = new[] { 52.52, 13.405 };
                Assert.True(StandIn.Phone.Join("HomeRouter", "router-pass"));
                Start(phone);
                phone.Send("tap Btn_Register");
                phone.WaitFor("== RegisterPage");
                phone.Send("type reg_email new@solarportal.example");
                phone.Send("type reg_pw Newpass123");
                phone.Send("type reg_pw2 Newpass123");
                if (cloud)
                {
                    phone.Send("type plant_name Garage");
                    phone.Send("pick country_picker Germany");
                    phone.Send("tap Btn_Auto");
                    phone.WaitFor("popup Running_UI", 15);
                    // The Running_UI popup has to appear first; then every popup must close within
                    // 20 seconds.
                    for (var end = DateTime.UtcNow.AddSeconds(20); phone.Screen.Contains("popup"); Thread.Sleep(100))
                        Assert.True(DateTime.UtcNow < end, "no position");
                }
                else
                    phone.Send("tap ( ) No");
                phone.Send("tap Btn_RegPost");
                phone.WaitFor(next, 30);

                Assert.Equal("new@solarportal.example", Settings.Cloud_Email);
                var portal = phone.Devices.Portal;
                var account = portal.Accounts.Single(a => a.Email == "new@solarportal.example");
                // SingleOrDefault gives null when the account has no plant, which is what the
                // no-cloud case expects.
                var plant = portal.Plants.SingleOrDefault(p => p.Uid == account.Uid);
                if (cloud)
                    Assert.Equal(("Garage", "Germany", 52.52), (plant.Name, plant.Country, double.Parse(plant.Latitude, System.Globalization.CultureInfo.InvariantCulture)));
                else
                    Assert.Null(plant);
            }
        }

        [Fact]
        public void NewPlantIsCreatedAndWrittenIntoTheInverter()
        {
            using (var phone = new Phone(devices: true))
            {
                StandIn.Phone.LocationEnabled = true;
                StandIn.Phone.Gps = new[] { 35.68, 139.69 };
                Start(phone);
                phone.Send("type email " + Owner);
                phone.Send("type password " + OwnerPassword);
                phone.Send("tap Btn_NewPlant");
                phone.WaitFor("Label_Inv_SSID_1 Label: " + Inverter, 60);
                // The inverter and router rows and plant type 1 are chosen, so the passwords are
                // asked for in that order: inverter, then router.
                ChooseInCentre(phone, "CheckBox_Inv_SSID_1", "CheckBox_Router_SSID_1", "pick Picker_Plant_Type 1");
                AnswerPassword(phone, Inverter, InverterPassword);
                AnswerPassword(phone, "HomeRouter", "router-pass");
                phone.WaitFor("Btn_SetPost Button: SET", 180);
                // This waits up to 180 seconds for SET to become enabled, polling every 200 ms.
                for (var end = DateTime.UtcNow.AddSeconds(180); phone.Screen.Contains("SET (disabled)"); Thread.Sleep(200))
                    Assert.True(DateTime.UtcNow < end, "SET stayed disabled");

                phone.Send("type plant_name Carport");
                phone.Send("pick country_picker Japan");
                phone.Send("tap Btn_Auto");
                phone.WaitFor("Location successfully determined", 20);
                phone.Send("answer OK");
                phone.Send("tap Btn_SetPost");
                phone.WaitFor("== MainPage", 180);

                var plant = phone.Devices.Portal.Plants.Single(p => p.Name == "Carport");
                // Last takes the most recent inverter record with this serial.
                var inverter = phone.Devices.Inverters.Last(i => i.Serial == "H5A2229000001A1");
                Assert.Equal("Japan", plant.Country);
                // Cloud field 8 is expected to hold "PIDis" followed by the plant's Pid, and field
                // 6 the owner's email.
                Assert.Equal("PIDis" + plant.Pid, inverter.CloudField(8));
                Assert.Equal(Owner, inverter.CloudField(6));
                // The plant's inverter list must hold exactly this serial.
                Assert.Equal(new[] { inverter.Serial }, plant.Inverters.Values);   // the inverter reported what was written
            }
        }

        [Fact]
        public void AddInverterTakesAFreeIdOfThePlantAndWritesIt()
        {
            using (var phone = new Phone(devices: true))
            {
                Start(phone);
                phone.Send("type email " + Owner);
                phone.Send("type password " + OwnerPassword);
                phone.Send("tap Btn_AddInv");
                phone.WaitFor("Label_Inv_SSID_1 Label: " + Inverter, 60);
                ChooseInCentre(phone, "CheckBox_Inv_SSID_1", "CheckBox_Router_SSID_1", "pick Picker_Plant_Type 1");
                AnswerPassword(phone, Inverter, InverterPassword);
                AnswerPassword(phone, "HomeRouter", "router-pass");
                // Brackets mark the selected item: id 2 is preselected from ids 2 and 3, and
                // Rooftop is the selected plant.
                var screen = phone.WaitFor("id_picker Picker: [2] | 3", 180);
                Assert.Contains("plant_picker Picker: [Rooftop]", screen);

                phone.Send("tap Btn_SetPost");
                phone.WaitFor("== MainPage", 180);
                var inverter = phone.Devices.Inverters.Last(i => i.Serial == "H5A2229000001A1");
                var rooftop = phone.Devices.Portal.Plants.Single(p => p.Name == "Rooftop");
                Assert.Equal(("PIDis" + rooftop.Pid, Owner), (inverter.CloudField(8), inverter.CloudField(6)));
                // The chosen id 2 is expected in the inverter as well as in the portal's plant
                // under key 2.
                Assert.Equal(2, inverter.Read(1, 48163));
                Assert.Equal(inverter.Serial, rooftop.Inverters[2]);   // the portal took the new id from the inverter
            }
        }

        [Fact]
        public void CloudFormReadsAndWritesTheInvertersRegistrationAndUrl()
        {
            using (var phone = new Phone(devices: true))
            {
                Assert.True(StandIn.Phone.Join(Inverter, InverterPassword));
                Start(phone);
                LogIn(phone);
                phone.Send("tap switch_app.png");
                phone.WaitFor("menu: (closed)", 60);
                // This waits up to 5 seconds (50 × 100 ms) for buttonbusy to clear, and goes on
                // without failing if it does not.
                for (int i = 0; i < 50 && Global.buttonbusy != 0; i++)
                    Thread.Sleep(100);
                phone.Send("menu");
                phone.WaitFor("setting.png");
                phone.Send("tap setting.png");
                phone.WaitFor("Network");
                phone.Send("tap Network");
                phone.WaitFor("== CloudPage", 30);
                var inverter = phone.Devices.Inverters.Last(i => i.Serial == "H5A2229000001A1");

                // SET URL is expected to write the cloud host into field 2.
                phone.Send("tap SET URL");
                phone.WaitFor("alert \"Success\"", 20);
                phone.Send("answer OK");
                Assert.Equal("cloud.solarportal.example", inverter.CloudField(2));

                phone.Send("type username " + Owner);
                phone.Send("type password " + OwnerPassword);
                phone.Send("type plantname Rooftop");
                phone.Send("type InvNum 2");
                phone.Send("type tariff 0.25");
                phone.Send("type latitude 52.52");
                phone.Send("type longitude 13.405");
                phone.Send("tap regset");
                phone.WaitFor("Read/Set inverter data success", 30);
                phone.Send("answer OK");
                // Coordinates are expected with six decimals, so 52.52 becomes "52.520000";
                // latitude sits in field 14 and longitude in field 13.
                Assert.Equal((Owner, OwnerPassword, "Rooftop", "52.520000", "13.405000"),
                    (inverter.CloudField(6), inverter.CloudField(7), inverter.CloudField(8), inverter.CloudField(14), inverter.CloudField(13)));

                // The username is overwritten first, so seeing Owner after the read shows the
                // entries were filled from the inverter.
                phone.Send("type username x");
                phone.Send("tap read_inv");
                phone.WaitFor("Please wait several seconds", 20);
                phone.Send("answer ok");
                var screen = phone.WaitFor("Read/Set inverter data success", 30);
                Assert.Contains("username Entry: " + Owner, screen);
                Assert.Contains("InvNum Entry: 2", screen);
            }
        }
    }
}
