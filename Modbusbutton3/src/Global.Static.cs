/*
 * Keeps the app's shared state in public static fields of one class: shared toolbar items,
 * page-flow and status flags, connection and cloud-account values, and fixed tables of grid-code,
 * country and model names. Pages and helpers read and overwrite these fields directly, with no
 * locking, so a reader sees whatever the last writer stored. C# runs the static initializers in
 * text order the first time the class is touched, so every array, list and toolbar item exists
 * before any member is used. The one method turns a pending grant in InstallerNewSN_CanAddSET into
 * Installer_SET and uses up the grant in the same call.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Modbusbutton3
{
    /// <summary>
    /// With no access modifier the class is internal to its assembly. It is not marked static, yet
    /// every member is static, so code reaches the data as Global.Member, and an instance would
    /// hold nothing of its own.
    /// </summary>
    class Global
    {
        /// <summary>
        /// Has no initializer, so it is null until some code stores a page, and any reader must
        /// allow for null.
        /// </summary>
        public static Xamarin.Forms.Page permission_page;

        /// <summary>
        /// Each of these six toolbar items, like Auth further down, is built once when the class
        /// initializes and is then shared by reference. A page that puts one in its ToolbarItems
        /// shows the same object that other pages hold, so a change to its text, icon or click
        /// handler appears on every page that shows it.
        /// </summary>
        public static ToolbarItem Language = new Xamarin.Forms.ToolbarItem();
        public static ToolbarItem Model_Name = new Xamarin.Forms.ToolbarItem();
        public static ToolbarItem Refresh = new Xamarin.Forms.ToolbarItem();
        public static ToolbarItem toolBarItem = new Xamarin.Forms.ToolbarItem();
        public static ToolbarItem Toolbar_ToHome = new Xamarin.Forms.ToolbarItem();
        public static ToolbarItem Toolbar_ToCloud = new Xamarin.Forms.ToolbarItem();
        /// <summary>
        /// Both polling gates start true, so code that tests them goes ahead on the first pass
        /// until something sets them false.
        /// </summary>
        public static bool Enable_Construct_Polling_Inv = true;
        public static bool Enable_Construct_Polling_DC1 = true;
        public static bool Add_To_Cloud_Clicked = true;
        public static bool Is_Not_Setup_Inverter = false;

        /// <summary>
        /// Turns a one-shot grant into the installer setting. With InstallerNewSN_CanAddSET at 1, a
        /// call sets Installer_SET to 1 and clears the grant to 0. A second call with no fresh
        /// grant then takes the else branch and puts Installer_SET back to 0. A grant of 0, 2 or -1
        /// is not equal to 1, so it is left untouched and Installer_SET becomes 0. The method
        /// returns nothing, and its result is read from Installer_SET.
        /// </summary>
        public static void run_test_Installer_SET()
        {
            if (InstallerNewSN_CanAddSET == 1)
            {
                Installer_SET = 1;
                // Clearing the grant here is what makes it single-use; without this line every
                // later call would keep producing 1.
                InstallerNewSN_CanAddSET = 0;
            }
            else
            {
                // Writes 0 rather than keeping the earlier value, so after any call Installer_SET
                // is 1 only when that very call used up a grant.
                Installer_SET = 0;
            }
        }

        public static byte DataCollector_Model = 1; //記錄現在是H3還是H5A的機種 預設 1 = H3
        public static int DataCollector_Ver = 0; //記錄現在的韌體版本號碼
        public static bool Main_Page_Once = true;
        public static bool Is_Jumped = false;
        public static int authority = 0;
        /// <summary>
        /// This is the seventh shared toolbar item and follows the same rule as the six at the top:
        /// one object for every page that shows it.
        /// </summary>
        public static ToolbarItem Auth = new Xamarin.Forms.ToolbarItem();
        public static int nowpage = 0;
        /// <summary>
        /// These three first-visit flags start true and are plain static fields, so once some code
        /// sets one false it stays false for the life of the process unless it is set true again.
        /// </summary>
        public static bool firsthome = true;
        public static bool firstmonitor = true;
        public static bool firstenergy = true;
        /// <summary>
        /// updating, Switching_To_Cloud and scanning all start false. Nothing in this class ties
        /// them together, so more than one may be true at the same moment.
        /// </summary>
        public static bool updating = false;
        public static bool Switching_To_Cloud = false;
        public static bool scanning = false;
        /// <summary>
        /// An int rather than a bool, so it can carry values other than 0 and 1; it starts at 0.
        /// </summary>
        public static int buttonbusy = 0;
        public static bool Is_New_H_Series = false;
        public static bool Is_Japan_Series = false;
        public static bool ChangeFromOnToOff = false;
        public static bool logbypoint = false;
        public static bool updateflag = true;
        /// <summary>
        /// Starts at 0, while Is_Connected_To_DC1 on the next line starts true; they are separate
        /// fields, and changing one leaves the other as it was.
        /// </summary>
        public static int DC1_Connection_Inv_Num = 0;
        public static bool Is_Connected_To_DC1 = true;
        public static int DC1_Registration_Path = 0; // 0 = connect by registration, 1 = connection when select ssid, 2 = connect by pressing register by serial number, 3 = connect from add inverter
        public static bool Is_Starting_DC1_Commission = false;
        /// <summary>
        /// Holds a full HTTP base with scheme and port, while DC1_IP_For_Modbus below holds only
        /// the bare host of the same device. They are separate literals, so moving the device to
        /// another address means editing both, or the HTTP and Modbus paths will reach different
        /// hosts.
        /// </summary>
        public static string DC1_IP = "http://192.168.2.100:81";
        public static string DC1_IP_For_Modbus = "192.168.2.100";
        public static string Last_Connected_SSID = "";
        /// <summary>
        /// These four first-open flags start true and keep their value as long as the process runs;
        /// a false written by one page is what every other page then reads.
        /// </summary>
        public static bool firstopen = true;
        public static bool first_open_app = true;
        public static bool first_open_Declaration = true;
        public static bool fired = true;
        public static int Current_mobile_data_status = 0; // 0 = no sim card, unknown network, 1 = 2G, 2 = 3G, 3 = 4G, 4 = wifi

        /// <summary>
        /// Every selection and Enter_From_ flag in this group starts false. Nothing in this class
        /// makes them mutually exclusive, so several can be true together unless the code that sets
        /// one also clears the others.
        /// </summary>
        public static bool Selected_RetroFit = false;
        public static bool Is_SELRARIA_Maker = false;
        public static bool Is_SIteam = false;
        public static bool Enter_From_Registeration = false;
        public static bool Enter_From_Add_Inverter = false;
        public static bool Enter_From_Network_Registration_Page = false;
        public static bool Enter_From_QuickSetting = false;
        public static bool Enter_From_QuickSetting_WantToCloud = false;
        public static string Local_SN = "";
        public static bool first_Read_SN = false;
        /// <summary>
        /// Plant_Type and cloud_planttype further down are separate ints that both start at 0;
        /// writing one leaves the other unchanged.
        /// </summary>
        public static int Plant_Type = 0;
        public static string Time_Zone = "";

        public static bool AutoProcess_Connection_Type_3_Notice = false; //Global Variable 1.10.23
        public static bool Need_Exit_Button = false;
        /// <summary>
        /// The cloud-password change state is two flags that start false and three strings that
        /// start empty, all kept across pages until they are reassigned.
        /// </summary>
        public static bool Is_Changing_Cloud_Password = false;
        public static bool Is_Typing_New_Cloud_Password = false;
        public static string Cloud_New_Password = "";
        public static string Cloud_New_Password_Transferred = "";
        public static string Which_Device_Is_Changing_Cloud_Password = "";

        /// <summary>
        /// The cloud_ fields make up one set of plant and account values; apart from cloud_tariff,
        /// each starts empty, false or 0.
        /// </summary>
        public static string cloud_username = "";
        public static string cloud_password = "";
        public static string cloud_plantname = "";
        public static int cloud_planttype = 0;
        public static string cloud_inv_number = "";
        /// <summary>
        /// Kept as text with a dot as the decimal separator, so it needs a parse before any
        /// arithmetic. double.Parse under a culture that uses a comma for decimals would not give 4
        /// from this text, while CultureInfo.InvariantCulture would.
        /// </summary>
        public static string cloud_tariff = "4.00";
        public static string cloud_latitude = "";
        public static string cloud_longitude = "";
        public static string cloud_mail2 = "";
        public static string cloud_mail3 = "";
        public static bool cloud_mail1check = false;
        public static bool cloud_mail2check = false;
        public static bool cloud_mail3check = false;
        public static int cloud_CurrencyIndex = 0;
        public static string cloud_country = "";

        /// <summary>
        /// Five slots, all null at start. An index of 5 or more throws IndexOutOfRangeException, so
        /// positions used here must stay within 0 to 4.
        /// </summary>
        public static string[] SN = new string[5];
        public static int Total_SN_number = 0;
        public static bool JumpToService_flag = false;
        public static bool passwd_registered = false;
        public static string expired_date = "";
        public static string sn_show = "";
        public static int engineer_mode = 0;
        public static int service_count = 0;
        public static int meter_ONOFF = 0;
        /// <summary>
        /// One list created at class initialization and shared by reference. Adding to it or
        /// clearing it through this field changes what every reader sees, and this class never
        /// assigns a new list to the field.
        /// </summary>
        public static List<Inv_Info> Inv_Commisssion_Info = new List<Inv_Info>(); //在紀錄到底80相同"042b3000"輸入次數到底是哪一隻機種試用
        /////////////////////////////////////
        //Cloud Commissioning 中, 國家列表的變數及函數
        public static Byte[] record_country_index = new Byte[128];
        public static int countrystate = 1000;
        /// <summary>
        /// Starts at -1, which cannot be a count, just as record_index below starts at -1 and
        /// fisrt_read_country starts false. The working arrays record_country_index and CountryName
        /// have 128 slots each, so any position used with them must lie between 0 and 127.
        /// </summary>
        public static int TotalCountryNum = -1;
        public static bool fisrt_read_country = false;
        /// <summary>
        /// All 128 entries start null, not empty. Reading a slot before it is filled gives null,
        /// and calling a string method on that value throws NullReferenceException.
        /// </summary>
        public static string[] CountryName = new string[128];
        /// <summary>
        /// -1 is a valid position in neither 128-slot array, so indexing with it before it is set
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static int record_index = -1;


        /// <summary>
        /// The default 0 equals both Language_EN and language_EN. Both constant sets below use the
        /// values 0 to 4, so this field can be compared with either set.
        /// </summary>
        public static int LanguageSet = 0; // 2018/6/8, for language issue

        public static string Web_URL = "https://solar-portal.example/";
        /// <summary>
        /// cloud_email and cloud_pw are separate from cloud_username and cloud_password above;
        /// storing one pair leaves the other pair as it was.
        /// </summary>
        public static string cloud_email = "";
        public static string cloud_pw = "";
        public static int Switch_To_Inv_DC1 = 0;
        public static int Main_Entry = 0; //0 = come through registration page, 1 = come through add inverter
        public static int MenuLogin_Clicked = 0;
        public static int count_HomeClicked = 0;
        public static Byte Fail_Safe_Status_Backup = 0;
        public static bool No_Need_To_Scan = false;

        /// <summary>
        /// The four home subscribe and refresh flags all start false and are independent of each
        /// other.
        /// </summary>
        public static bool Is_Subscribe_Home = false;
        public static bool Is_Subscribe_Home_Draw = false;
        public static bool Is_Send_HomeRefresh = false;
        public static bool Is_Send_HomeDrawRefresh = false;

        public static bool first_read_20Y = false;
        /// <summary>
        /// Twenty doubles, all 0.0 until filled. Valid positions are 0 to 19, and first_read_20Y on
        /// the line above starts false.
        /// </summary>
        public static double[] Year20_ARR = new double[20];


        /// <summary>
        /// Six numbered debug strings, plus model and Debug_Msg_PW, all start empty; they are plain
        /// text fields that any page can overwrite.
        /// </summary>
        public static string Debug_Msg_1 = "";
        public static string Debug_Msg_2 = "";
        public static string Debug_Msg_3 = "";
        public static string Debug_Msg_4 = "";
        public static string Debug_Msg_5 = "";
        public static string Debug_Msg_6 = "";
        public static string model = "";
        public static string Debug_Msg_PW = "";
        public static int iOS_Show_WiFi_Solution_Guide_Picture_DC1 = 0;
        public static int iOS_Show_WiFi_Solution_Guide_Picture_Inv = 0;

        public static string CA_Upgrade_Direction_From_Page = "";
        public static bool Back_From_Ca_Upgrade = false;

        public static bool Inv_Is_Scanning_Router = false;
        public static bool Manual_Registration = false;

        public static string Inv_Model_Name = "";
        public static int APP_Try_IP_Num = 0;
        /// <summary>
        /// These Wi-Fi and registration flags start false and the stored page name starts empty;
        /// within this class none of them depends on another.
        /// </summary>
        public static bool WiFi_Control_Center_Need_Show_Cancel = false;
        public static bool WiFi_Control_Center_Cancel_By_Pressed = false;
        public static string WiFi_Control_Center_Cancel_Original_Page = "";
        public static bool Entry_From_Registration_Ethernet_Fail = false;
        public static bool Entry_From_Registration_WiFiRouter_Fail = false;
        public static bool RequestNetwork_Is_Working = false;
        public static bool Requesting_wifi_off_on = false;

        /// <summary>
        /// Each name is found by its position, counting from 0. The trailing numbers mark
        /// checkpoints: 6 is "BELGIUM", 10 is "FRANCE_LV" and 20 is "FRANCE_MV". "Reserved" fills
        /// unused positions so that later names keep their places, and deleting any entry moves
        /// every later name down by one. all_country_table can spell the name at the same position
        /// differently: position 9 is "C10_11" here and "C10_C11" there. A few entries, such as
        /// "SPAIN " and "FRANCE_MV_277 ", end in a space that is part of the string, so an exact
        /// match must include it.
        /// </summary>
        public static string[] all_country_gridcode_table = new string[]
        {
            "DEFAULT", //0
            "CUSTOM", //1
            "NETHERLANDS",

            "Reserved",
            "Reserved",
            "Reserved",

            "BELGIUM", //6
            "Reserved",
            "Reserved",

            "C10_11", //9
            "FRANCE_LV", //10
            "FRANCE LV 600V",
            "FR_LV_VFR2013",
            "Reserved",
            "FR_LV_VFR2014",
            "Reserved",
            "FRA_ISLAND_50HZ",
            "Reserved",
            "FRA_ISLAND_60HZ",
            "Reserved",
            "FRANCE_MV", //20
            "Reserved",
            "FRANCE_MV_277 ",
            "FRA_50Hz_277",
            "FRA_60Hz_277",
            "FRA_LV_VFR2014_277", // 25
            "SPAIN ",
            "Reserved",
            "SPAIN RD661",
            "SPAIN_RD1699",
            "ITALY", // 30
            "Reserved",
            "ITALY_LV",
            "Reserved",
            "ITALY_MV",
            "Reserved", // 35
            "Reserved",
            "ITALY_S1",
            "ITALY_S2",
            "ITALY_6KVA",
            "ITALY_LV_NO_SPI", // 40
            "GREECE",
            "AUSTRIA",
            "Reserved",
            "AUSTRIA PL 4.6K",
            "AU_NZ", // 45
            "AU_NZ_PL",
            "AU_NZ_LV",
            "AU_NZ_MV",
            "AU_NZ_PL_29p99k",
            "AU_2015", // 50
            "NZ_2015",
            "AU 2015 PL 4.99K",
            "NZ 2015 PL 4.99K",
            "AU PL 4.99K",
            "AU PL 2.49K", // 55
            "AU PL 2.99K",
            "AU",
            "NZ",
            "AU_NZ_2005",
            "Reserved", // 60
            "Reserved",
            "AU PL 4.6K",
            "AU Energex",
            "AU ERGON",
            "GERMANY", //65
            "Reserved",
            "GERMANY_LV",
            "Reserved",
            "GERMANY_MV",
            "Reserved", // 70
            "GERMANY_LV_277",
            "GERMANY_MV_277",
            "BDEW_380V",
            "BDEW_400V",
            "BDEW_480V", // 75
            "GERMANY_3P",
            "VDE4105 230",
            "VDE4105 277",
            "DENMARK",
            "Reserved", // 80
            "DK_TR3_2_2_CatA1",
            "DK_TR3_2_2_CatB",
            "DK_TR3_2_2_CatA2",
            "DK_TR3_2_2_CatC",
            "DK_CatA2_277", // 85
            "DK_CatB_277",
            "DK_CatC_277",
            "ENGLAND",
            "Reserved",
            "G59 3 230 HV", // 90
            "UK G59 3 230V",
            "Reserved",
            "UK G59 3 240",
            "UK G59 3 240V",
            "Reserved", // 95
            "UK 230V",
            "UK 240V",
            "UK G83 2",
            "UK G83 2 240V",
            "IRELAND", // 100
            "ISRAEL",
            "SINGAPORE",
            "TAIWAN",
            "Reserved",
            "TAIWAN_480V", // 105
            "TAIWAN 600V",
            "Reserved",
            "TAIWAN_HVRT",
            "KOREA",
            "KOREA_277", // 110
            "USA_240V",
            "USA_208V",
            "SLOVAKIA",
            "Reserved",
            "CZECH", // 115
            "Reserved",
            "PORTUGAL",
            "Reserved",
            "CHINA_STD",
            "CHINA", // 120
            "Reserved",
            "Reserved",
            "CHINA_350",
            "CHINA_350_NORMAL",
            "CHINA_315", // 125
            "CHINA_MV",
            "CHINA 2013",
            "CHINA 2013 277",
            "CHINA 2013 312V",
            "NB T32004 380V", // 130
            "NB T32004 480V",
            "BULGARIA",
            "HUNGARY",
            "THAILAND_MEA",
            "Reserved", // 135
            "THAILAND MEA2013",
            "THAILAND PEA",
            "Reserved",
            "Reserved",
            "INDIA", // 140
            "Reserved",
            "Reserved",
            "INDIA_IEC61727",
            "INDIA_277",
            "INDIA_STD_277", //145
            "INDIA_STD",
            "Reserved",
            "JAPAN_50HZ",
            "COUNTRY_ID_JAPAN_50Hz_550V",
            "COUNTRY_ID_JAPAN_60Hz_550V", // 150
            "JAPAN_60HZ",
            "Reserved",
            "Reserved",
            "JAPAN_S_GND_50HZ",
            "JAPAN_S_GND_60HZ", // 155
            "JAPAN_EHV",
            "JAPAN_50HZ_277",
            "JAPAN_60HZ_277",
            "JAPAN_EHV_277",
            "JAPAN_PL_50HZ", // 160
            "JAPAN_PL_60HZ",
            "JAPAN_50HZ_420V",
            "JAPAN_60HZ_440V",
            "NAMIBIA",
            "Reserved", // 165
            "SWITZERLAND",
            "SWITZERLAND_277",
            "SWEDEN",
            "POLAND",
            "Reserved", // 170
            "Reserved",
            "SOUTH_AFRICA",
            "Reserved",
            "IEEE1547_380V",
            "IEEE1547_400V", // 175
            "IEEE1547_480V",
            "IEEE1547_208V",
            "IEEE1547A_480V",
            "IEEE1547_600V",
            "SRD 1741 SA", // 180
            "1547A_240V",
            "1547A_208V",
            "1547o_240V",
            "1547o_208V",
            "1547 2003 120V ", // 185
            "1741_SA_240V",
            "1741_SA_208V",
            "1741_SA_35kVA_277V",
            "1741_SA_30kVA_277V ",
            "RULE 21", // 190
            "UL1741SA 240V",
            "UL1741SA 208V",
            "UL 480V",
            "HECO_A",
            "HECO_B", // 195
            "TURKEY",
            "Brazil",
            "NORDICS",
            "1741 SA-277V",
            "UL15471 240V", // 200
            "UL15471 208V",
            "1547 2003-138V",
            "NZ_GREEN_GRID",
            "JAPAN_50HZ_202V",
            "JAPAN_60HZ_202V", // 205
            "IEC62909_50Hz",
            "IEC62909_60Hz",
            "HECO_A_600V",
            "HECO_B_600V",
            "Reserved", // 210
            "IEEE1547A_600V",
            "1741_SA_600V",
        };

        /// <summary>
        /// Nine names at positions 0 to 8. The first four match the start of country_name_H3, but
        /// from position 4 on the lists differ ("Germany" here, "Germany LV" there), so a position
        /// chosen in one list does not name the same entry in the other.
        /// </summary>
        public static string[] country_name_H3_fw0212 = new string[]  //9 國家
        {
            "Netherlands",
            "Belgium",
            "Australia",
            "Taiwan",
            "Germany",
            "France",
            "England",
            "Australia & New Zealand",
            "India"
        };

        /// <summary>
        /// Fifteen byte codes in rising order, the same count as the names in country_name_H3. When
        /// the two arrays are read in step, position 0 gives 2 with "Netherlands" and position 14
        /// gives 52 with "India Std.". Adding or dropping an entry in only one of them shifts every
        /// later pairing.
        /// </summary>
        public static Byte[] record_country_index_H3 = new Byte[] //98年後的H3機種支援國家列表: (共計15個)
        {
            2,3,14,16,23,31,32,35,36,38,42,49,50,51,52
        };

        /// <summary>
        /// The order follows position, not the alphabet, over positions 0 to 14, so sorting this
        /// array would change which name sits at each position.
        /// </summary>
        public static string[] country_name_H3 = new string[]  //15 國家
        {
            "Netherlands",
            "Belgium",
            "Australia",
            "Taiwan",
            "Germany LV",
            "FR LV VFR2014",
            "UK G83-2 230",
            "FRA-Is. 50Hz",
            "FRA-Is. 60Hz",
            "AUST-ERGON",
            "India",
            "New Zealand",
            "AUST-Energex",
            "UK G83-2 240",
            "India Std."
        };



        /// <summary>
        /// Sixteen codes in rising order, the same count as country_name_H5A. Compared with
        /// record_country_index_H3, it adds 11, 29 and 43 and lacks 32 and 51, which gives 15 − 2 +
        /// 3 = 16.
        /// </summary>
        public static Byte[] record_country_index_H5A = new Byte[] //98年後的H5A機種支援國家列表 共計16國家
        {
            2,3,11,14,16,23,29,31,35,36,38,42,43,49,50,52
        };

        /// <summary>
        /// Read in step with record_country_index_H5A, position 2 gives code 11 with "UK G59-3 230"
        /// and position 15 gives 52 with "India Std.". After the first two entries, names sit at
        /// other positions than in country_name_H3: "Australia" is at 3 here and at 2 there.
        /// </summary>
        public static string[] country_name_H5A = new string[]  //16 國家
        {
            "Netherlands",
            "Belgium",
            "UK G59-3 230",
            "Australia",
            "Taiwan",
            "Germany LV",
            "UK G59-3 240",
            "FR LV VFR2014",
            "FRA-Is. 50Hz",
            "FRA-Is. 60Hz",
            "AUST-ERGON",
            "India",
            "AUST PL4k6",
            "New Zealand",
            "AUST-Energex",
            "India Std."
        };

        public static int Add_Inverter_or_Plant = 0; // 0 代表正在增加逆變器

        /// <summary>
        /// Positions start at 0 with "Afghanistan". The order is only roughly alphabetical:
        /// "Algeria" comes after "Argentina" and "White Russia" sits among the B names, so a binary
        /// search over the array cannot be relied on. The same names sit at other positions in
        /// world_country_name ("Afghanistan" is 0 here and 6 there), so a position taken from one
        /// of these two lists must not be used to index the other.
        /// </summary>
        public static string[] world_country_name0 = new string[]   //國家,總觀(DC1.0 & DC2.0 version)
        {
            "Afghanistan",
            "Albania",
            "Andorra",
            "Angola",
            "Antarctica",

            "Antigua and Barbuda",
            "Argentina",
            "Algeria",
            "Armenia",
            "Aruba",

            "Australia",
            "Austria",
            "Azerbaijan",
            "United Arab Emirates",
            "Bahamas",
            "Bahrain",
            "Bangladesh",
            "Barbados",
            "White Russia",
            "Belize",
            "Belgium",
            "Benin",
            "Bermuda",
            "Bhutan",
            "Bolivia",
            "Bosnia Hercegovina",
            "Botswana",
            "Bouvet Island",
            "Brazil",
            "Brunei Darussalam",
            "Bulgaria",
            "Burkina Faso",
            "Burundi",
            "Byelorussian SSR",

            "Cameroon",
            "Canada",
            "Cape Verde,Republic of",
            "The Central African Republic",
            "Chile",
            "China",
            "Christmas Island",
            "COCOS Islands",
            "Colombia",
            "Switzerland",
            "Congo",
            "Cook Island",
            "Costa rica",
            "Lvory Coast",
            "Cuba",
            "Cyprus",
            "Czech Republic",
            "Denmark",
            "Djibouti",
            "Gominica",
            "Germany",
            "Dominica",
            "Ecuador",
            "Egypt",
            "Spain",
            "Estonia",
            "Ethiopia",
            "Fiji",

            "Falkland Islands",
            "Finland",
            "France",
            "Gabon",

            "Equatorial Guinea",
            "French Guiana",
            "Gambia",
            "Georgia",
            "Ghana",
            "Gibraltar",
            "Greece",
            "Greenland",
            "United Kingdom",
            "Grenada",
            "Guadeloupe",
            "Guam",
            "Guatemala",
            "Guinea",
            "Guinea-Bissau",
            "Guyana",
            "Croatia",
            "Haiti",
            "Honduras",
            "Hong Kong",
            "Hungary",
            "Iceland",
            "India",
            "Indonesia",
            "Iran",
            "Iraq",
            "British Indian Ocean Territory",
            "Ireland",
            "Israel",
            "Italy",
            "Jamaica",
            "Japan",
            "Jordan",
            "Kazakstan",
            "Kenya",
            "Kiribati",

            "North Korea",
            "Korea",
            "Cambodia",
            "Comoros",
            "kuwait",
            "Kyrgyzstan",
            "Cayman Islands",
            "Laos",
            "Sri Lanka",
            "Latvia",
            "Lebanon",
            "Lesotho",
            "Liberia",
            "Libya",
            "Liechtenstein",
            "Lithuania",
            "Luxembourg",
            "St. Lucia",
            "Macao",
            "Malagasy",
            "Malawi",
            "Malaysia",
            "Maldives",
            "Mali",
            "Malta",
            "Marshall Islands",
            "Micronesia",
            "Mauritania(MQ)",
            "Mauritania(MR)",
            "Mauritius",
            "Mexico",
            "Moldova,Republic of",
            "Monaco",
            "Mongolia",
            "Montserrat",
            "Morocco",
            "Mozambique",
            "Burma",
            "Northern Nariana Islands",
            "Namibia",
            "Naura",
            "Nepal",
            "Netherlands",
            "Neutral Zone",
            "New Caledonia",
            "New Zealand",
            "Nicaragua",
            "Niger",
            "Nigeria",
            "Niue",
            "Norfolk Island",
            "Norway",
            "Oman",
            "Pakistan",
            "French Polynesia",
            "Palau",
            "Panama",
            "Papua,Territory of",
            "Paraguay",
            "Peru",
            "Philippines",
            "Pitcairn Islands",
            "Poland",
            "Portugal",
            "Puerto Rico",
            "Qatar",
            "Romania",
            "Russia",
            "Rwanda",
            "El Salvador",
            "St.Helena",
            "San Marino",
            "Sao Tome and Principe",

            "Saudi Arabia",
            "Senegal",
            "Seychelles",
            "Sierra leone",

            "Singapore",
            "Slovakia",
            "Slovene",
            "Solomon Islands",
            "Somali",
            "Sudan",
            "Surinam",
            "Swaziland",
            "Sweden",
            "Syria",
            "USSR(formerly)",
            "Chad",
            "French Southern Territoties",
            "Taiwan",
            "Tsjikistan",
            "Tanzania",
            "Thailand",
            "Togo",
            "Tokela",
            "Tonga",
            "Trinidad and Tobago",
            "Tunisia",
            "Turkey",
            "East Timor",
            "Turkomanstan",
            "Turks and Caicos Islands",
            "Tuvalu",
            "Uganda",
            "Ukiain",
            "England",
            "America",
            "UM",
            "uruguay",
            "Uzbekstan",
            "Vatican",
            "Venezuela",
            "Vietnam",
            "Virgin Islands(British)",
            "Vigin Islands(U.S.)",
            "West Sahara",
            "Western Samoa",
            "Yemen",
            "Yugoslavia",
            "South Africa",
            "Zaire",
            "Zambia",
            "Zimbabwe"
        };

        /// <summary>
        /// The first six positions repeat names that appear again later in their alphabetical
        /// place: "Australia" is at 0 and again at 16, after "Aruba", and "Taiwan" is at 5 and
        /// again near the end. A search from the start, such as Array.IndexOf, returns the first
        /// copy (0 for "Australia"), so the later copy is reached only by its position. The rest of
        /// the order is loose: "Algeria" follows "Australia", and "Burma" follows "Byelorussian
        /// SSR".
        /// </summary>
        public static string[] world_country_name = new string[]   //國家,總觀(DC1.0 & DC2.0 version)
        {
            "Australia",
            "France",
            "Germany",
            "India",
            "Netherlands",
            "Taiwan",

            "Afghanistan",
            "Albania",
            "Andorra",
            "Angola",
            "Antarctica",

            "America",
            "Antigua and Barbuda",
            "Argentina",
            "Armenia",
            "Aruba",

            "Australia",
            "Austria",
            "Azerbaijan",
            "Algeria",
            "Bahamas",
            "Bahrain",
            "Bangladesh",
            "Barbados",
            "Belize",
            "Belgium",
            "British Indian Ocean Territory",
            "Benin",
            "Bermuda",
            "Bhutan",
            "Bolivia",
            "Bosnia Hercegovina",
            "Botswana",
            "Bouvet Island",
            "Brazil",
            "Brunei Darussalam",
            "Bulgaria",
            "Burkina Faso",
            "Burundi",
            "Byelorussian SSR",

            "Burma",
            "Cameroon",
            "Canada",
            "Cape Verde,Republic of",
            "Chile",
            "China",
            "Christmas Island",
            "COCOS Islands",
            "Colombia",
            "Congo",
            "Cook Island",
            "Chad",
            "Costa rica",
            "Cuba",
            "Cyprus",
            "Czech Republic",
            "Croatia",
            "Cambodia",
            "Comoros",
            "Cayman Islands",

            "Denmark",
            "Djibouti",
            "Dominica",
            "Ecuador",
            "Egypt",
            "England",
            "Estonia",
            "Ethiopia",

            "Equatorial Guinea",
            "El Salvador",
            "East Timor",
            "Fiji",
            "Falkland Islands",
            "Finland",
            "France",
            "French Guiana",
            "French Southern Territoties",
            "Gabon",
            "Gominica",
            "Germany",
            "Gambia",
            "Georgia",
            "Ghana",
            "Gibraltar",
            "Greece",
            "Greenland",
            "Grenada",
            "Guadeloupe",
            "Guam",
            "Guatemala",
            "Guinea",
            "Guinea-Bissau",
            "Guyana",
            "Haiti",
            "Honduras",
            "Hong Kong",
            "Hungary",
            "Iceland",
            "India",
            "Indonesia",
            "Iran",
            "Iraq",
            "Ireland",
            "Israel",
            "Italy",
            "Jamaica",
            "Japan",
            "Jordan",
            "Kazakstan",
            "Kenya",
            "Kiribati",

            "Korea",
            "kuwait",
            "Kyrgyzstan",

            "Laos",
            "Latvia",
            "Lebanon",
            "Lesotho",
            "Liberia",
            "Libya",
            "Liechtenstein",
            "Lithuania",
            "Lvory Coast",
            "Luxembourg",
            "Macao",
            "Malagasy",
            "Malawi",
            "Malaysia",
            "Maldives",
            "Mali",
            "Malta",
            "Marshall Islands",
            "Micronesia",
            "Mauritania(MQ)",
            "Mauritania(MR)",
            "Mauritius",
            "Mexico",
            "Moldova,Republic of",
            "Monaco",
            "Mongolia",
            "Montserrat",
            "Morocco",
            "Mozambique",
            "Northern Nariana Islands",
            "Namibia",
            "Naura",
            "Nepal",
            "North Korea",
            "Netherlands",
            "Neutral Zone",
            "New Caledonia",
            "New Zealand",
            "Nicaragua",
            "Niger",
            "Nigeria",
            "Niue",
            "Norfolk Island",
            "Norway",
            "Oman",
            "Pakistan",
            "French Polynesia",
            "Palau",
            "Panama",
            "Papua,Territory of",
            "Paraguay",
            "Peru",
            "Philippines",
            "Pitcairn Islands",
            "Poland",
            "Portugal",
            "Puerto Rico",
            "Qatar",
            "Romania",
            "Russia",
            "Rwanda",
            "St.Helena",
            "San Marino",
            "St. Lucia",
            "South Africa",
            "Spain",
            "Sao Tome and Principe",

            "Saudi Arabia",
            "Senegal",
            "Seychelles",
            "Sierra leone",
            "Sri Lanka",

            "Singapore",
            "Slovakia",
            "Slovene",
            "Solomon Islands",
            "Somali",
            "Sudan",
            "Surinam",
            "Swaziland",
            "Sweden",
            "Switzerland",
            "Syria",
            "Taiwan",
            "Tsjikistan",
            "The Central African Republic",
            "Tanzania",
            "Thailand",
            "Togo",
            "Tokela",
            "Tonga",
            "Trinidad and Tobago",
            "Tunisia",
            "Turkey",
            "Turkomanstan",
            "Turks and Caicos Islands",
            "Tuvalu",
            "Uganda",
            "Ukiain",
            "United Kingdom",
            "United Arab Emirates",
            "USSR(formerly)",
            "UM",
            "uruguay",
            "Uzbekstan",
            "Vatican",
            "Venezuela",
            "Vietnam",
            "Virgin Islands(British)",
            "Vigin Islands(U.S.)",
            "Western Samoa",
            "White Russia",
            "West Sahara",
            "Yemen",
            "Yugoslavia",
            "Zaire",
            "Zambia",
            "Zimbabwe"
        };



        /// <summary>
        /// The array is zero-based, while the trailing notes count from 1. "Netherlands" is element
        /// 0 beside note 1 and "Germany" is element 8 beside note 9, so subtract one from a note to
        /// get the array position. The last element, "Nordics", is at 35.
        /// </summary>
        public static string[] all_country_name = new string[]  //36 國家
        {
            "Netherlands", //1 getCountryIDNetherlands()
            "Belgium",//2getCountryIDBelgium(),
            "France",//3getCountryIDFrance()
            "Spain",//4getCountryIDSpain();
            "Italy",//5getCountryIDItaly();
            "Greece",//6getCountryIDGreece();
            "Austria", //7getCountryIDAustria();
            "Australia & New Zealand", //8getCountryIDAusNewZealand();
            "Germany", //9getCountryIDGermany();
            "Denmark", //10getCountryIDDenmark();
            "England", //11getCountryIDEngland();
            "Ireland", //12getCountryIDIreland();
            "Israel", //13getCountryIDIsrael();
            "Singapore", //14getCountryIDSingapore();
            "Taiwan", //15getCountryIDTaiwan();
            "Korea", //16getCountryIDKorea();
            "USA", //17getCountryIDUSA();
            "Slovakia", //18getCountryIDSlovakia();
            "Czech", //19getCountryIDCzech();
            "Portugal", //20getCountryIDPortugal();
            "China", //21getCountryIDChina();
            "Bulgaria", //22getCountryIDBulgary();
            "Hungary", //23getCountryIDHungary();
            "Thailand", //24getCountryIDThailand();
            "India", //25getCountryIDIndia();
            "Japan", //26getCountryIDJapan();
            "Namibia", //27getCountryIDNamibia();
            "Switzerland", //28getCountryIDSwitzerland();
            "Sweden", //29getCountryIDSweden();
            "Poland", //30getCountryIDPoland();
            "South Africa", //31getCountryIDSOUTHAfrica();
            "UL", //32getCountryIDUL();
            "Hawayi", //33getCountryIsHawayi();
            "Turkey", //34"TURKEY" 2018/4/18 add;
            "Brazil", //35 "Brazil" 2018/4/18 add;
            "Nordics" //36 "Nordics" 2018/5/8 add;
        };

        /// <summary>
        /// Each name is found by its position, from 0 to 269. Up to "CA_CSA_19_600V" at 214 the
        /// trailing numbers equal the position; from "DK1_400V_TpA_GC1_0" on they run 13 higher.
        /// That entry, noted as 228, is element 215, and "DK2_800V_TpD_GC1_0", noted as 272, is
        /// element 259. The ten closing "Reserved" entries fill positions 260 to 269. The same name
        /// can sit at another position in all_country_table_old: "GERMANY" is 65 here and 64 there.
        /// </summary>
        public static string[] all_country_table = new string[]  //270 個條目
        {
            "DEFAULT",//0
            "CUSTOM",
            "NETHERLANDS", //Dutch grid code
            "NL_400V_NEN_5492_19",
            "NL_480V_NEN_5492_19",
            "Reserved",
            "BELGIUM", //Belgium
            "Reserved",
            "Reserved",
            "C10_C11",
            "FRANCE_LV",  // 10作為法國 FRANCE_LV GridCode
            "FR_600V_50H_SEI4_18",
            "FRANCE_VFR2013",
            "FR_400V_50H_SEI4_18",
            "FRANCE_VFR2014",
            "FR_400V_VFR2019_19",
            "FRANCE_ISLAND_50HZ",
            "FR_480V_50H_SEI4_18",
            "FRANCE_ISLAND_60HZ",
            "FR LV UTE 18 800V",
            "FRANCE_MV", // 20
            "FRANCE_MV_600V",
            "FRANCE_MV_277",
            "FRANCE_50Hz_277",
            "FRANCE_60Hz_277",
            "FRANCE_LV_VFR2014_277", // 25
            "SPAIN",
            "ES_400V_RD244SC_19",
            "SPAIN_RD661",
            "SPAIN_RD1699",
            "ITALY", // 30
            "Reserved",
            "ITALY_LV",
            "Reserved",
            "ITALY_MV",
            "ITALY_S1_SINGLE_PHASE", // 35
            "ITALY_S2_SINGLE_PHASE",
            "ITALY_S1",
            "ITALY_S2",
            "ITALY_6KVA",
            "ITALY_LV_NO_SPI", // 40
            "GREECE",
            "AUSTRIA",
            "AU_WP",
            "AUSTRIA_PL_4p6k",
            "AU_NZ", // 45 在同一個國家/地區代碼 60 中設置三個子設置
            "AU_NZ_PL",
            "AU_NZ_LV",
            "AU_NZ_MV",
            "AU_NZ_PL_29p99k",
            "AU_2015", // 50
            "NZ_2015",
            "AU_2015_PL_4p99k",
            "NZ_2015_PL_4p99k",
            "AU_PL_4p99k",
            "AU_PL_2p49k", // 55
            "AU_PL_2p99k",
            "AU",
            "NZ",
            "AU_NZ_2005",
            "50_MG", // 60
            "AU_VIC",
            "AU_PL_4p6K",
            "AU_Energex",
            "AU_ERGON",
            "GERMANY", // 65
            "DE_400V_4110_18",
            "GERMANY_LV",
            "DE_600V_4110_18",
            "GERMANY_MV",
            "DE_480V_4110_18", // 70
            "GERMANY_LV_277",
            "GERMANY_MV_277",
            "BDEW_380V",
            "BDEW_400V",
            "BDEW_480V", // 75
            "GERMANY_3P",
            "DE_400V_4105_18",
            "DE_480V_4105_18",
            "DENMARK",
            "AU_SA", // 80
            "DK_TR3_2_2_CatA1",
            "DK_TR3_2_2_CatB",
            "DK_TR3_2_2_CatA2",
            "DK_TR3_2_2_CatC",
            "DK_CatA2_277", // 85
            "DK_CatB_277",
            "DK_CatC_277",
            "ENGLAND",
            "Reserved",
            "G59_3_230_HV", // 90
            "UK_G59_3_230V",
            "Reserved",
            "UK_G59_3_240",
            "UK_G59_3_240V",
            "Reserved", // 95
            "UK_230V",
            "UK_240V",
            "UK_G83_2",
            "UK_G83_2_240V",
            "IRELAND", // 100
            "ISRAEL",
            "SINGAPORE",
            "TAIWAN",
            "TAIWAN_380V",
            "TAIWAN_480V", // 105
            "TAIWAN_600V",
            "TAIWAN_800V",
            "TAIWAN_HVRT",
            "KOREA",
            "KOREA_277", // 110
            "USA_240V",
            "USA_208V",
            "SLOVAKIA",
            "PL_400V_PN549_1_19",
            "CZECH", // 115
            "EU_MV_50549_19",
            "PORTUGAL",
            "EU_MV_50549_19_600V",
            "CHINA_STD",
            "CHINA", // 120
            "Reserved",
            "Reserved",
            "CHINA_350",
            "CHINA_350_NORMAL",
            "CHINA_315", // 125
            "CHINA_MV",
            "CHINA_2013",
            "CHINA_2013_277",
            "CHINA_2013_312V",
            "NB_T32004_380V", // 130
            "NB_T32004_480V",
            "BULGARIA",
            "HUNGARY",
            "THAILAND_MEA",
            "Reserved", // 135
            "THAILAND_MEA2013",
            "THAILAND_PEA",
            "Reserved",
            "Reserved",
            "INDIA", // 140
            "INDIA_19_800V",
            "INDIA_19_600V",
            "INDIA_IEC61727",
            "INDIA_277",
            "INDIA_STD_277", //145
            "INDIA_STD",
            "Reserved",
            "JAPAN_50HZ",
            "JAPAN_50HZ_550V",
            "JAPAN_60HZ_550V", // 150
            "JAPAN_60HZ",
            "JAPAN_EHV_550V",
            "JAPAN_H6J",
            "JAPAN_S_GND_50HZ",
            "JAPAN_S_GND_60HZ", // 155
            "JAPAN_EHV",
            "JAPAN_50HZ_277",
            "JAPAN_60HZ_277",
            "JAPAN_EHV_277",
            "JAPAN_PL_50HZ", // 160
            "JAPAN_PL_60HZ",
            "JAPAN_50HZ_420V",
            "JAPAN_60HZ_440V",
            "NAMIBIA",
            "DE_800V_4110_18", // 165
            "SWITZERLAND",
            "SWITZERLAND_277",
            "SWEDEN",
            "POLAND",
            "PL_400V_PN_5492_19", // 170
            "PL_480V_PN_5492_19",
            "SOUTH_AFRICA",
            "ZA_NRS_097_17_230V",
            "IEEE1547_380V",
            "IEEE1547_400V", // 175
            "IEEE1547_480V",
            "IEEE1547_208V",
            "IEEE1547A_480V",
            "IEEE1547_600V",
            "SRD_1741_SA", // 180
            "1547A_240V",
            "1547A_208V",
            "1547o_240V",
            "1547o_208V",
            "1547_2003_120V", // 185
            "1741_SA_240V",
            "1741_SA_208V",
            "1741_SA_35kVA_277V",
            "1741_SA_30kVA_277V",
            "RULE_21", // 190
            "UL1741SA_240V",
            "UL1741SA_208V",
            "UL_480V",
            "HECO_A",
            "HECO_B", // 195
            "TURKEY",
            "BRAZIL",
            "NORDICS",
            "1741_SA_277V",
            "UL15471 240V", // 200
            "UL15471 208V",
            "1547_2003_138V",
            "NZ_GREEN_GRID",
            "BRAZIL_19_600V",
            "SLOVAKIA_RMA_600V", // 205
            "IEC62909_50Hz",
            "IEC62909_60Hz",
            "HECO_A_600V",
            "HECO_B_600V",
            "EU_MV_50549_19_480V", // 210
            "IEEE1547A_600V",
            "1741_SA_600V",
            "CHINA_2018",
            "CA_CSA_19_600V",
            "DK1_400V_TpA_GC1_0", // "Country:228"
            "DK2_400V_TpA_GC1_0", // "Country:229"
            "DK1_400V_TpB_GC1_0", // "Country:230"
            "DK2_400V_TpB_GC1_0", // "Country:231"
            "DK1_400V_TpC_GC1_0", // "Country:232"
            "DK2_400V_TpC_GC1_0", // "Country:233"
            "DK1_480V_TpB_GC1_0", // "Country:234"
            "DK2_480V_TpB_GC1_0", // "Country:235"
            "DK1_480V_TpC_GC1_0", // "Country:236"
            "DK2_480V_TpC_GC1_0", // "Country:237"
            "DK1_600V_TpB_GC1_0", // "Country:238"
            "DK1_600V_TpC_GC1_0", // "Country:239"
            "DK2_600V_TpB_GC1_0", // "Country:240"
            "DK2_600V_TpC_GC1_0", // "Country:241"
            "SE_400V_SS_5492_19",    //242s
            "SE_480V_SS_5492_19",    //243
            "US_M125HV_480V",    //244
            "DE_400V_4120_18", // "Country:245"
            "BE_400_HT_C11e21_19",   // "Country:246"
            "CH_NA_EEA_17",    // "Country:247"
            "AT_400V_TorTpA11_19",  // "Country:248"
            "AT_400V_TorTpB11_19", //249, Country:
            "BE_400V_C11TpA21_19", //250, Country:
            "FR_480V_VFR2019_19", //251
            "FR_MV_ENEDIS_20_600V", //252
            "AU_ESSENTIAL", //253
            "AU_HORIZON", //254
            "AU_ENDEAVOUR", //255
            "AU_AUSGRID", //256
            "FR_400_10Ev5_HTA_20", //257
            "FR_480_10Ev5_HTA_20", //258
            "IEEE1547_1_20_480V", //259
            "UL1741_SA_20_277V", //260
            "BE_SPGP_C11TpA21_19", //261
            "DE_600V_4120_18", //262
            "AS4777_2_AU_A", //263
            "AS4777_2_AU_B", //264
            "AS4777_2_AU_C", //265
            "AS4777_2_AU_NZ", //266
            "DK1_800V_TpB_GC1_0", //267
            "DK1_800V_TpC_GC1_0", //268
            "DK1_800V_TpD_GC1_0", //269
            "DK2_800V_TpB_GC1_0", //270
            "DK2_800V_TpC_GC1_0", //271
            "DK2_800V_TpD_GC1_0", //272
            "Reserved",
            "Reserved",
            "Reserved", // 275
            "Reserved",
            "Reserved",
            "Reserved",
            "Reserved",
            "Reserved",
            "Reserved",
            "Reserved"
        };

        /// <summary>
        /// Positions run 0 to 199 and follow their own numbering, so an index from
        /// all_country_table does not carry over to this table. Some names repeat: "ITALY" is at 30
        /// and at 119, and "1547o_208V" is at 178 and at 179. A search by name from the start, such
        /// as Array.IndexOf, returns the lower position (30 for "ITALY"), so the later copy is
        /// reached only by index. Position 124 has no note; it lies between the entries noted 123
        /// and 125.
        /// </summary>
        public static string[] all_country_table_old = new string[] //200 個條目
        {
            "DEFAULT",//0
            "CUSTOM",//1
            "NETHERLANDS",//2
            "NETHERLANDS (M20A)",//3
            "NETHERLANDS(C1000)",//4
            "NETHERLANDS(H3A)",//5
            "BELGIUM",//6
            "BELGIUM(M20A)",//7
            "BELGIUM(H3A)",//8   2018/5/21 此條目調整
            "C10_11",//9
            "FRANCE_LV",//10
            "FRANCE_LV(H3A)",//11
            "FR_LV_VFR2013",//12
            "FRANCE_VFR2013(H3A)",//13   2018/5/21 此條目調整
            "FR_LV_VFR2014",//14
            "FRANCE_VFR2014(H3A)",//15
            "FRA_ISLAND_50HZ",//16
            "FR_ISANDS_50HZ(H3A)",//17
            "FRA_ISLAND_60HZ",//18
            "FR_ISANDS_60HZ(H3A)",//19
            "FRANCE_MV",//20
            "FRANCE_MV(M20A)",//21
            "FRANCE_MV_277 ",//22
            "FRA_50Hz_277",//23
            "FRA_60Hz_277",//24
            "FRA_LV_VFR2014_277", // 25
            "SPAIN ",//26
            "SPAIN (20A)",//27
            "SPAIN RD661",//28
            "SPAIN_RD1699",//29
            "ITALY", // 30
            "ITALY(H3A)",//31
            "ITALY_LV",//32
            "ITALY_LV(M20A)",//33
            "ITALY_MV",//34
            "ITALY_MV(M20A)",//35
            "ITALY_MV(C1000)",//36
            "ITALY_S1",//37
            "ITALY_S2",//38
            "ITALY_6KVA",//39
            "ITALY_LV_NO_SPI",//40
            "GREECE", // 41
            "AUSTRIA", // 42
            "AUSTRIA(H3A)",//43
            "AU_NZ", // 44
            "AU_NZ_PL",//45
            "AU_NZ_LV",//46
            "AU_NZ_MV",//47
            "AU_NZ_PL_29p99k",//48
            "AU_2015",//49
            "NZ_2015",//50 
            "AU_2015_PL_4_99K",//51
            "NZ_2015_PL_4_99K",//52
            "AUST_PL4k99",//53
            "AUST_PL2k49",//54
            "AUST_PL2k99",//55
            "AUSTRIA_PL4k6",//56
            "AU",//57
            "NZ",//58
            "AU_NZ_2005",//59
            "AUSTRALIA ",//60
            "NEW_ZEALAND",//61
            "AUST_PL4k6",//62
            "AUST_Energex", //63
            "GERMANY", // 64
            "GERMANY(H3A)", // 65
            "GERMANY_LV", // 66
            "GERMANY_LV(C1000)", // 67
            "GERMANY_MV", // 68
            "GERMANY_MV(C1000)", // 69
            "GERMANY_LV_277", // 70
            "GERMANY_MV_277", // 71
            "BDEW_380V", // 72
            "BDEW_400V", // 73
            "BDEW_480V", // 74
            "GERMANY_3P", // 75
            "DENMARK", // 76
            "DENMARK(H3A)", // 77  2018/5/21 - n/a
            "DK_TR3_2_2_CatA1",//78
            "DK_TR3_2_2_CatB",//79
            "DK_TR3_2_2_CatA2",//80
            "DK_TR3_2_2_CatC",//81
            "DK_CatA2_277",//82
            "DK_CatB_277",//83
            "DK_CatC_277", // 84
            "ENGLAND",//85
            "ENGLAND(20A)",//86
            "IRELAND", // 87
            "ISRAEL", // 88  2018/5/21 The number is "68" in "V35412-4025A" of H3 app. Changed from NZ to Israel.
            "SINGAPORE", // 89
            "TAIWAN",//90
            "TAIWAN(H3A)",//91
            "TAIWAN_480V", // 92
            "TAIWAN(C1000)", // 93
            "TAIWAN_HVRT", // 94
            "KOREA", // 95
            "KOREA_277", // 96
            "USA_240V", // 97
            "USA_208V", // 98
            "UL_480V", // 99
            "SLOVAKIA", // 100
            "SLOVAKIA(H3A)", // 101
            "CZECH", // 102
            "CZECH(H3A)", // 103
            "PORTUGAL", // 104
            "PORTUGAL(H3A)", // 105
            "CHINA_STD",//106
            "CHINA", // 107
            "CHINA(C1000)", // 108
            "CHINA(H3A)", // 109
            "CHINA_350", // 110
            "CHINA_350_NORMAL", // 111
            "CHINA_315", // 112
            "CHINA_MV", // 113
            "THAILAND_MEA", // 114
            "CHINA_2013_277", // 115
            "CHINA_2013_312V", // 116
            "BULGARIA", // 117
            "HUNGARY", // 118
            "ITALY", // 119
            "THAILAND(H3A)",//120
            "THAILAND_MEA2013", // 121
            "THAILAND_PEA", // 122
            "THAILAND_PEA(M20A)",//123
            "THAILAND_PEA(H3A)",
            "INDIA", // 125
            "INDIA(C1000)", // 126
            "INDIA(H3A)", // 127
            "INDIA_IEC61727", // 128
            "INDIA_277", // 129
            "INDIA_STD_277", // 130
            "INDIA_STD", // 131
            "INDIA_STD(H3A)", // 132
            "JAPAN_50HZ", // 133
            "JAPAN_50HZ(20A)",//134
            "JAPAN_50HZ(C1000)",
            "JAPAN_60HZ", // 136
            "JAPAN_60HZ(20A)",//137
            "JAPAN_60HZ(C1000)",
            "JAPAN_S_GND_50HZ", // 139
            "JAPAN_S_GND_60HZ", // 140
            "JAPAN_EHV", // 141
            "JAPAN_50HZ_277", // 142
            "JAPAN_60HZ_277", // 143
            "JAPAN_EHV_277", // 144
            "JAPAN_PL_50HZ", // 145
            "JAPAN_PL_60HZ", // 146
            "JAPAN_50HZ_420V", // 147
            "JAPAN_60HZ_440V", // 148
            "NAMIBIA",//149
            "NAMIBIA(20A)",//150
            "SWITZERLAND", // 151
            "SWITZERLAND(H3A)", // 152
            "G59_3_230_HV",//153 v53913_xxxx
            "UK_G59_3_230V",//154
            "UK_G59_3_230V(H3A)",//155
            "UK_G59_3_240", // 156
            "UK_G59_3_240V",//157
            "UK_G59_3_240V(H3A)",//158
            "UK_230V",//159
            "UK_240V",//160
            "UK_G83_2", // 161
            "UK_G83_2_240V",//162
            "SWEDEN",//163
            "POLAND",//164
            "POLAND(M20A)",//165
            "POLAND(H3A)",//166
            "SOUTH_AFRICA",//167
            "SOUTH_AFRICA(M20A)",//168
            "IEEE1547_380V", // 169
            "IEEE1547_400V", // 170
            "IEEE1547_480V", // 171
            "IEEE1547_208V", // 172
            "IEEE1547A_480V", // 173 
            "IEEE1547_600V", // 174
            "1547A_240V", // 175
            "1547A_208V", // 176
            "1547o_240V", // 177
            "1547o_208V", // 178
            "1547o_208V", // 179

            //2015/12/10
            "1741_SA_240V", // 180
            "1741_SA_208V", // 181
            "1741_SA_35kVA_277V", // 182
            "1741_SA_30kVA_277V ", // 183

            //2015/12/15 
            "NB_T32004_380V", // 184
            "NB_T32004_480V", // 185

            //2015/12/25
            "VDE4105_230", // 186
            "VDE4105_277", // 187

            //2016/3/3 
            "HECO_A", // 188
            "HECO_B", // 189
            "RULE_21", // 190

            "BULGRY",//191

            "TURKEY", // 192 2017/8/18 DC2 Android 抓到時號
            "AUST_ERGON",   // 193
            "Brazil",   // 194
            "NORDICS",  // 195

            "UL1741SA(240)", // 196
            "UL1741SA(208)", // 197
            "IEEE1547_600V(BT)",   //198
            "TAIWAN_480V(BT)", //199
        };
        public static int Choose_Model = 0; // value = 0 代表H3/1.5/2.0, value = 1代表 5A

        /// <summary>
        /// Eight entries at positions 0 to 7, in pairs that differ only in the last digit of the
        /// numeric suffix, such as positions 0 and 1 or 6 and 7.
        /// </summary>
        public static string[] model_list_H3 = new string[]  // 8個 條目
        {
            "H2.5_210",
            "H2.5_211",
            "H3_210",
            "H3_211",
            "H3A_220",
            "H3A_221",
            "H4A_220",
            "H4A_221",
        };

        /// <summary>
        /// Two entries, at positions 0 and 1, that form one such pair.
        /// </summary>
        public static string[] model_list_H5A = new string[] //2 個 條目
        {
            "H5A_220",
            "H5A_221",
        };
        /// <summary>
        /// Four entries at positions 0 to 3; unlike the other two model lists, they do not come in
        /// pairs.
        /// </summary>
        public static string[] model_list_H12U = new string[] //4 個 條目
        {
            "H8.8U_140",
            "H10U_160",
            "H12U_160",
            "H14U_160",
        };
        /// <summary>
        /// An int that starts at 1; nothing here limits it to the two values in its note, so any
        /// int written to it is kept.
        /// </summary>
        public static int WantToCloud = 1;  //記錄使用者是不是要使用雲端 ( 0 = 不要, 1 = 要)
        public static int IsLogged = 0;//記錄使用者是否已登入過
        public static int Iaminstaller = 0;//記錄使用者是不是idea installer
        public static int permission = 0;//記錄雲端權限
        public static bool FirstHomePage_OnAppearing = true;
        public static bool loop = false;
        public static int Installer_ID = 0;//紀錄安裝商ID
        /// <summary>
        /// run_test_Installer_SET overwrites this field on every call, so a value written here
        /// directly is replaced by that call's 0 or 1.
        /// </summary>
        public static int Installer_SET = 0;//紀錄企業用戶
        /// <summary>
        /// Only the value 1 counts as a grant in run_test_Installer_SET, which resets it to 0 after
        /// use; any other value is left as it is.
        /// </summary>
        public static int InstallerNewSN_CanAddSET = 0;	//紀錄數量過後可否調整企業用戶，重新檢查sn
        /// <summary>
        /// Kept as the text "10", not a number, so a comparison with an inverter count needs a
        /// parse first.
        /// </summary>
        public static string Installer_Limit_Inv = "10";      //紀錄新註冊sn後之顯示逆變器個數 
        public static int On_Cloud = 0; //在H3B30測試
        public static int On_Sub1G = 0;	//支援搜尋1GSSID
        public static int Choose_DC1_H3A = 0; // A 款 DC1.0 顯示H3 特定國家

        // Inverter main page (MainPage) and its live-data pages.
        public static bool Inv_Is_Updating = false;
        public static int updateastask = 0;
        /// <summary>Register that Start_CA_Upgrade writes to start the inverter's own update.</summary>
        public static ushort writeupdatefile;
        /// <summary>
        /// A ushort that starts at 1, so it holds values from 0 to 65535 and never a negative one.
        /// </summary>
        public static ushort Modbusaddress = 1;
        public static int cloud_counter = 0;
        public static int grid_state_first = 0;
        public static bool pwrctrl = false;
        public static string ftp_source = "";
        /// <summary>Shared client for the Internet check; null means each check makes its own.</summary>
        public static System.Net.Http.HttpClient renrano_client_user;
        /// <summary>
        /// inverter_IP and inverter_port are both text that starts empty; the port is not stored as
        /// a number, so any numeric use needs a parse first.
        /// </summary>
        public static string inverter_IP = "";
        public static string inverter_port = "";
        public static string inv_country = "";
        /// <summary>
        /// SetCountry is an int, separate from the inv_country text above, so changing one does not
        /// update the other.
        /// </summary>
        public static int SetCountry = 0;
        public static int RefreshOver = 0;
        public static bool awaitnav = false; // a page change is under way (InverterPage refuses to set meanwhile)
        /// <summary>
        /// These are compile-time constants, so their values are built into every use. They share
        /// the values 0 to 4 with the lower-case language_ set below, and code that mixes the two
        /// sets works only while both keep the same numbers.
        /// </summary>
        public const int Language_EN = 0, Language_CH = 1, Language_DE = 2, Language_FR = 3, Language_JP = 4; // LanguageSet 的值
        public static int Is_SELRARIA_OEM = 0; // 1 = SELRARIA OEM 版本
        /// <summary>
        /// Starts at 0, outside the 1 to 3 range given in its note, until some code assigns a
        /// number.
        /// </summary>
        public static int SELRARIA_OEM_No = 0; // SELRARIA OEM 的編號 (1..3)
        // DC1 history pages (connection log): the values of LanguageSet.
        public const int language_EN = 0, language_CH = 1, language_DE = 2, language_FR = 3, language_JP = 4;
        // The inverter link of the main page's test_inverter and of MonitorPage's reset.
        public static Modbus TCPManager;
        /// <summary>
        /// Like TCPManager above, it has no initializer and is null until assigned. The two are
        /// separate references, so setting one leaves the other null.
        /// </summary>
        public static Modbus Connect;
    }
}
