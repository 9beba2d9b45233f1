// Stand-in for the cloud portal (solarportal.example and the other portal hosts the app names):
// the php calls of the app answered from the portal's own accounts, plants,
// inverter ids and data-collector registrations. Forms come form-urlencoded (or in the query);
// the answers are the number codes, texts and JSON the app parses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Devices
{
    public sealed class Portal
    {
        public sealed class Account
        {
            public int Uid;
            public string Email, Password, Username, FamilyName, Gender, Company, Region, Phone, AgentSn;
            public bool Installer;
        }

        public sealed class Plant
        {
            public int Pid, Uid;
            public string Name, Country, Latitude, Longitude, InverterType;
            public readonly SortedDictionary<int, string> Inverters = new SortedDictionary<int, string>();   // id -> serial
            public readonly SortedSet<string> DataCollectors = new SortedSet<string>();
        }

        public static readonly string[] Hosts = { "solarportal.example", "solar-portal.example", "solarcloud.example", "monitor.example" };

        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<Plant> Plants = new List<Plant>();
        public readonly HashSet<string> Agents = new HashSet<string> { "AG10001", "AG10002" };
        /// <summary>Data collectors that reached the portal: serial -> (email, password, plant name).</summary>
        public readonly Dictionary<string, (string email, string password, string plant)> OnlineDataCollectors = new Dictionary<string, (string, string, string)>();
        int nextUid = 1001, nextPid = 41;

        public Portal()
        {
            var owner = AddAccount("owner@solarportal.example", "Owner1234", "owner", "Solar", "0");
            var plant = AddPlant(owner, "Rooftop", "Germany", "52.520000", "13.405000", "none");
            plant.Inverters[1] = "H5A2229000001A1";
        }

        Account AddAccount(string email, string password, string username, string family, string gender)
        {
            var account = new Account { Uid = nextUid++, Email = email, Password = password, Username = username, FamilyName = family, Gender = gender };
            Accounts.Add(account);
            return account;
        }

        Plant AddPlant(Account owner, string name, string country, string lat, string lon, string type)
        {
            var plant = new Plant { Pid = ++nextPid, Uid = owner.Uid, Name = name, Country = country, Latitude = lat, Longitude = lon, InverterType = type };
            Plants.Add(plant);
            return plant;
        }

        Account Find(string email) => Accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));

        Account Login(string email, string password)
        {
            var account = Find(email);
            return account != null && account.Password == password ? account : null;
        }

        static string Field(Dictionary<string, string> form, params string[] names)
        {
            foreach (var name in names) { string v; if (form.TryGetValue(name, out v)) return v ?? ""; }
            return "";
        }

        static bool ValidMail(string mail) => Regex.IsMatch(mail ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        static bool ValidPlantName(string name) => name.Length > 0 && name.Length <= 16 && Regex.IsMatch(name, @"^[A-Za-z0-9 _-]+$");
        static bool ValidCoordinate(string text, double limit) { double v; return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) && Math.Abs(v) <= limit; }

        public HttpResponse Handle(HttpRequest request)
        {
            string path = Regex.Replace(request.Path, "/+", "/");
            var form = request.Form();
            lock (Accounts)
            {
                switch (path)
                {
                    case "/includes/app_get_plt.php": return PlantsOf(form);
                    case "/includes/app_get_id_in_invplt.php": return InverterIds(form);
                    case "/rm_app_new_plant.php": return NewPlant(form);
                    case "/includes/app_get_plt_id.php": return PlantId(form);
                    case "/includes/app_installer_register.php": return InstallerSignUp(form);
                    case "/rm_app_reg.php": return SignUp(form);
                    case "/includes/app_login.php": return LoginPage(form);
                    case "/includes/app_check_dc1_reg.php": return DataCollectorRegistration(form);
                    case "/includes/app_check_status.php": return DataCollectorStatus(form);
                    case "/includes/app_change_pwd.php": return ChangePassword(form);
                    case "/":
                    case "/index.php": return HttpResponse.Html("<html><body><h1>Solar portal</h1><p>" + WebUtility.HtmlEncode(request.Query) + "</p></body></html>");
                }
            }
            return HttpResponse.NotFound(path);
        }

        /// <summary>A: the plants of an account, or "1" when it has none or the login fails.</summary>
        HttpResponse PlantsOf(Dictionary<string, string> form)
        {
            var account = Login(Field(form, "email"), Field(form, "password"));
            var plants = account == null ? new List<Plant>() : Plants.Where(p => p.Uid == account.Uid).ToList();
            if (plants.Count == 0) return HttpResponse.Text("1");
            return HttpResponse.Json(new { uid = account.Uid, pid = plants.Select(p => p.Pid), pltnm = plants.Select(p => p.Name), country = plants.Select(p => p.Country) });
        }

        /// <summary>B: the inverter ids used in a plant, or "99" when none.</summary>
        HttpResponse InverterIds(Dictionary<string, string> form)
        {
            var plant = Plants.FirstOrDefault(p => p.Uid.ToString() == Field(form, "u") && p.Pid.ToString() == Field(form, "p"));
            if (plant == null || plant.Inverters.Count == 0) return HttpResponse.Text("99");
            return HttpResponse.Json(new { ID = plant.Inverters.Keys.Select(id => id.ToString()) });
        }

        /// <summary>C: a new plant: 0 ok; 6 email, 7 plant name, 8 country, 9 lat, 10 lon, 15 name used, 100 format.</summary>
        HttpResponse NewPlant(Dictionary<string, string> form)
        {
            string name = Field(form, "pltnm"), country = Field(form, "country"), lat = Field(form, "lat"), lon = Field(form, "lon");
            if (!form.ContainsKey("eml") || !form.ContainsKey("pltnm")) return HttpResponse.Text("100");
            var account = Login(Field(form, "eml"), Field(form, "pwd"));
            if (account == null) return HttpResponse.Text("6");
            if (!ValidPlantName(name)) return HttpResponse.Text("7");
            if (country.Trim().Length == 0) return HttpResponse.Text("8");
            if (!ValidCoordinate(lat, 90)) return HttpResponse.Text("9");
            if (!ValidCoordinate(lon, 180)) return HttpResponse.Text("10");
            if (Plants.Any(p => p.Uid == account.Uid && p.Name == name)) return HttpResponse.Text("15");
            AddPlant(account, name, country, lat, lon, Field(form, "invtp"));
            return HttpResponse.Text("0");
        }

        /// <summary>D: the plant id the inverter stores as its plant ("PIDis" + pid), or "2".</summary>
        HttpResponse PlantId(Dictionary<string, string> form)
        {
            var account = Find(Field(form, "email", "eml"));
            string name = Field(form, "plant_name", "pltnm");
            var plant = account == null ? null : Plants.FirstOrDefault(p => p.Uid == account.Uid && p.Name == name);
            return HttpResponse.Text(plant == null ? "2" : "PIDis" + plant.Pid);
        }

        /// <summary>E: installer sign-up: {user_id, uid}; "US=1" unknown agent; 2..8 field errors (8 email used); the app sends no user name.</summary>
        HttpResponse InstallerSignUp(Dictionary<string, string> form)
        {
            string email = Field(form, "email"), password = Field(form, "password"), agent = Field(form, "agent_sn");
            if (agent.Length > 0 && !Agents.Contains(agent)) return HttpResponse.Text("US=1");
            if (Field(form, "company").Trim().Length == 0) return HttpResponse.Text("2");
            if (Field(form, "region").Trim().Length == 0) return HttpResponse.Text("3");
            if (!ValidMail(email)) return HttpResponse.Text("4");
            if (!Regex.IsMatch(Field(form, "number"), @"^\+?[0-9 -]{6,20}$")) return HttpResponse.Text("5");
            if (password.Length < 8 || password.Length > 16) return HttpResponse.Text("6");
            if (Field(form, "confirm_password") != password) return HttpResponse.Text("7");
            if (Find(email) != null) return HttpResponse.Text("8");
            var account = AddAccount(email, password, Field(form, "username"), Field(form, "fanm"), Field(form, "gender"));
            account.Installer = true; account.Company = Field(form, "company"); account.Region = Field(form, "region");
            account.Phone = Field(form, "number"); account.AgentSn = agent;
            return HttpResponse.Json(new { user_id = account.Uid, uid = "INS" + account.Uid });
        }

        /// <summary>F: account sign-up, with a first plant when usecloud is 1: 0 ok; 11 email used, 7 plant name, 15 plant name used.</summary>
        HttpResponse SignUp(Dictionary<string, string> form)
        {
            string email = Field(form, "email", "eml"), password = Field(form, "password", "pwd");
            if (!ValidMail(email) || password.Length == 0) return HttpResponse.Text("99");
            if (Find(email) != null) return HttpResponse.Text("11");
            bool cloud = Field(form, "usecloud") == "1";
            string plant = Field(form, "plantname", "pltnm");
            if (cloud && !ValidPlantName(plant)) return HttpResponse.Text("7");
            var account = AddAccount(email, password, Field(form, "username"), Field(form, "family_name", "fanm", "fnm"), Field(form, "gender"));
            if (cloud) AddPlant(account, plant, Field(form, "country"), Field(form, "latitude", "lat"), Field(form, "longitude", "lon"), Field(form, "invtype", "invtp"));
            return HttpResponse.Text("0");
        }

        /// <summary>H: the portal page the app's web view opens after login.</summary>
        HttpResponse LoginPage(Dictionary<string, string> form)
        {
            var account = Login(Field(form, "email"), Field(form, "password"));
            bool ja = Field(form, "lang") == "ja-jp";
            if (account == null)
                return HttpResponse.Html("<html><body><h1>" + (ja ? "ログインに失敗しました" : "Login failed") + "</h1></body></html>");
            var rows = Plants.Where(p => p.Uid == account.Uid)
                .Select(p => "<li>" + WebUtility.HtmlEncode(p.Name) + " (" + WebUtility.HtmlEncode(p.Country) + "): " + p.Inverters.Count + " inverter(s), "
                             + p.DataCollectors.Count + " data collector(s)</li>");
            return HttpResponse.Html("<html><body><h1>" + (ja ? "ようこそ " : "Welcome ") + WebUtility.HtmlEncode(account.Username ?? account.Email)
                                     + "</h1><ul>" + string.Join("", rows) + "</ul></body></html>");
        }

        /// <summary>
        /// The data collector's registration as the app polls it: "0" when the collector has reached
        /// the portal with this account and is now in the plant, "16" when it already was, "1"
        /// while it has not reached the portal, "17" for a wrong login (the app's Register_Message table).
        /// </summary>
        HttpResponse DataCollectorRegistration(Dictionary<string, string> form)
        {
            string sn = Field(form, "sn");
            var account = Login(Field(form, "email"), Field(form, "password"));
            if (account == null) return HttpResponse.Text("17");
            (string email, string password, string plant) seen;
            if (!OnlineDataCollectors.TryGetValue(sn, out seen) || !string.Equals(seen.email, account.Email, StringComparison.OrdinalIgnoreCase)) return HttpResponse.Text("1");
            string name = Field(form, "pltnm");
            if (name.Length == 0) name = seen.plant;
            var plant = Plants.FirstOrDefault(p => p.Uid == account.Uid && p.Name == name) ?? AddPlant(account, name, "", "0", "0", "none");
            return HttpResponse.Text(plant.DataCollectors.Add(sn) ? "0" : "16");
        }

        /// <summary>The collector's cloud status: 0 when it has reached the portal, 30 while waiting for it.</summary>
        HttpResponse DataCollectorStatus(Dictionary<string, string> form) =>
            HttpResponse.Text(OnlineDataCollectors.ContainsKey(Field(form, "sn")) ? "0" : "30");

        /// <summary>Password change: 0 ok; 1 unknown email, 2 wrong old password, 3 new one not 8..16, 4 unchanged.</summary>
        HttpResponse ChangePassword(Dictionary<string, string> form)
        {
            var account = Find(Field(form, "email"));
            string next = Field(form, "pwd_new");
            if (account == null) return HttpResponse.Text("1");
            if (account.Password != Field(form, "pwd_old")) return HttpResponse.Text("2");
            if (next.Length < 8 || next.Length > 16) return HttpResponse.Text("3");
            if (next == account.Password) return HttpResponse.Text("4");
            account.Password = next;
            return HttpResponse.Text("0");
        }

        /// <summary>An inverter reports the registration written into it: its id joins the plant.</summary>
        public void InverterRegistered(string serial, string email, string password, string plantField, int id)
        {
            lock (Accounts)
            {
                var account = Login(email, password);
                if (account == null) return;
                var plant = plantField.StartsWith("PIDis")
                    ? Plants.FirstOrDefault(p => "PIDis" + p.Pid == plantField && p.Uid == account.Uid)
                    : Plants.FirstOrDefault(p => p.Uid == account.Uid && p.Name == plantField);
                if (plant == null) return;
                foreach (var key in plant.Inverters.Where(pair => pair.Value == serial).Select(pair => pair.Key).ToList()) plant.Inverters.Remove(key);
                plant.Inverters[id] = serial;
            }
        }

        /// <summary>A data collector with a router connection reaches the portal with the account stored in it
        /// and joins that account's plant of the name stored with it: 0, or 16 when it already was in a plant,
        /// 17 for a wrong login.</summary>
        public int DataCollectorOnline(string serial, string email, string password, string plant)
        {
            lock (Accounts)
            {
                var account = Login(email, password);
                if (account == null) return 17;
                OnlineDataCollectors[serial] = (email, password, plant);
                if (Plants.Any(p => p.DataCollectors.Contains(serial))) return 16;
                (Plants.FirstOrDefault(p => p.Uid == account.Uid && p.Name == plant) ?? AddPlant(account, plant, "", "0", "0", "none")).DataCollectors.Add(serial);
                return 0;
            }
        }
    }
}
