/*
 * Stores the app's preferences, login fields, cloud-profile fields, Wi-Fi list strings and log
 * texts in the platform key-value store returned by CrossSettings.Current. Each setting is made of
 * a key string, a default and a static property. The getter asks the store for the key and falls
 * back to the default when nothing is saved, and the setter adds or overwrites the value under
 * that key. Nothing is cached in this class, so every get and set goes to the store, and a value
 * written by one page is read by any other without a required order of calls.
 * Connection_Page_State is the one member kept only in memory.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;


namespace Modbusbutton3
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The key string is the only link between a property and its saved value. If the text of a
        /// key changes, the property reads its default again, because values saved under the old
        /// text are no longer looked up.
        /// </summary>
        private const string SettingsKey = "settings_key";
        /// <summary>
        /// GeneralSettings returns "def" until something is written under SettingsKey.
        /// </summary>
        private static readonly string SettingsDefault = "def";
        private const string DisplayLanguageKey = "display_language_key";
        /// <summary>
        /// DisplayLanguage returns "EN" while no language has been saved.
        /// </summary>
        private static readonly string DisplayLanguageDefault = "EN";

        private const string Tariff_Unit = "Tariff_Unit_int_key";
        /// <summary>
        /// Integer settings have no range checks here. Any int written through a setter is stored
        /// as given and read back unchanged.
        /// </summary>
        private static readonly int Tariff_Unit_Default = 0;

        private const string first_OpenAPP = "first_OpenAPP_int_key";
        /// <summary>
        /// The default 0 is also a value a caller can store. A read of 0 therefore cannot tell
        /// "never written" from "written as 0".
        /// </summary>
        private static readonly int first_OpenAPP_Default = 0;

        private const string first_LoginToAPP = "first_LoginToAPP_int_key";
        private static readonly int first_LoginToAPP_Default = 0;

        private const string Installer_LoginToAPP = "Installer_LoginToAPP_int_key";
        private static readonly int InstallerLoginToAPP_Default = 0;
        /// <summary>
        /// This key differs from Installer_LoginToAPP only by the trailing 2. The two flags live in
        /// separate entries and change independently.
        /// </summary>
        private const string Installer_LoginToAPP2 = "Installer_LoginToAPP_int_key2";
        private static readonly int InstallerLoginToAPP2_Default = 0;

        private const string Installer_ID = "Installer_ID_int_key";
        private static readonly int Installer_ID_Default = 0;

        /// <summary>
        /// The count and the serial string below are separate entries, so writing InstallerSN_Array
        /// leaves InstallerSNcount as it was, and the other way round.
        /// </summary>
        private const string Installer_SN_count = "Installer_SN_count_int_key";
        private static readonly int Installer_SN_count_Default = 0;

        private const string Installer_SN_Array = "Installer_SN_Array_string_key";
        /// <summary>
        /// string.Empty and "" are the same value, so this default behaves like the other
        /// empty-string defaults.
        /// </summary>
        private static readonly string Installer_SN_Array_Default = string.Empty;

        private const string Installer_Email = "Installer_Email_string_key";
        private static readonly string Installer_Email_Default = "";
        private const string Installer_Password = "Installer_Password_string_key";
        private static readonly string Installer_Password_Default = "";

        private const string WantToCloud_key = "WantToCloud_int_key";
        /// <summary>
        /// Unlike the other integer defaults, this one is 1, so WantToCloud reads 1 until a
        /// different value is saved.
        /// </summary>
        private static readonly int WantToCloud_Default = 1;

        private const string cloud_emailKey = "display_cloud_email";
        private static readonly string cloud_emailDefault = "";

        /// <summary>
        /// "display_cloud_pw" is a different key from "display_cloud_password" below. Cloud_Pw and
        /// cloud_password are therefore two stored values, and setting one leaves the other
        /// unchanged.
        /// </summary>
        private const string cloud_pwKey = "display_cloud_pw";
        private static readonly string cloud_pwDefault = "";

        private const string cloud_genderKey = "display_cloud_gender";
        private static readonly string cloud_genderDefault = "";

        private const string cloud_usernameKey = "display_cloud_username";
        private static readonly string cloud_usernameDefault = "";

        private const string cloud_familynameKey = "display_cloud_family";
        private static readonly string cloud_familynameDefault = "";

        private const string cloud_passwordKey = "display_cloud_password";
        private static readonly string cloud_passwordDefault = "";

        private const string cloud_plantnameKey = "display_cloud_plantname";
        private static readonly string cloud_plantnameDefault = "";

        private const string cloud_tariffKey = "display_cloud_tariff";
        private static readonly string cloud_tariffDefault = "";

        private const string cloud_inv_numberKey = "display_cloud_inv_number";
        /// <summary>
        /// Numeric-looking defaults such as this "1" and the "0" latitude and longitude are kept as
        /// text. Callers receive strings and must parse them; for example, "0" parses to 0 and "1"
        /// to 1.
        /// </summary>
        private static readonly string cloud_inv_numberDefault = "1";

        private const string cloud_latitudeKey = "display_cloud_latitude";
        private static readonly string cloud_latitudeDefault = "0";

        private const string cloud_longitudeKey = "display_cloud_longitude";
        private static readonly string cloud_longitudeDefault = "0";

        private const string cloud_mail2Key = "display_cloud_mail2";
        private static readonly string cloud_mail2Default = "";

        private const string cloud_mail3Key = "display_cloud_mail3";
        private static readonly string cloud_mail3Default = "";

        private const string cloud_planttypeKey = "cloud_planttype_int_key";
        /// <summary>
        /// Index and type settings default to 0, so a caller that uses them as list positions gets
        /// the first position before anything is saved.
        /// </summary>
        private static readonly int cloud_planttype_Default = 0;

        private const string cloud_CurrencyIndexKey = "cloud_CurrencyIndex_int_key";
        private static readonly int cloud_CurrencyIndex_Default = 0;

        private const string cloud_mail1checkKey = "cloud_mail1check_bool_key";
        /// <summary>
        /// The three mail check flags start false, and each has its own key. They are independent
        /// of each other and of the address strings.
        /// </summary>
        private static readonly bool cloud_mail1check_Default = false;

        private const string cloud_mail2checkKey = "cloud_mail2check_bool_key";
        private static readonly bool cloud_mail2check_Default = false;

        private const string cloud_mail3checkKey = "cloud_mail3check_bool_key";
        private static readonly bool cloud_mail3check_Default = false;

        private const string cloud_ModelKey = "display_cloud_Model";
        private static readonly string cloud_ModelDefault = "";

        private const string cloud_countryKey = "display_cloud_country";
        /// <summary>
        /// The country text and the country index below are separate entries. Writing one does not
        /// update the other, so code that keeps both in step must set both.
        /// </summary>
        private static readonly string cloud_countryDefault = "";

        private const string cloud_countryIndexKey = "cloud_countryIndex_int_key";
        private static readonly int cloud_countryIndex_Default = 0;

        private const string Already_Read_20YearKey = "Already_Read_20Year_bool_key";
        /// <summary>
        /// Already_Read_20Year reads false until true is stored.
        /// </summary>
        private static readonly bool Already_Read_20Year_Default = false;

        /// <summary>
        /// The key text mentions int, but Year20_ARR reads and writes a string under it. The suffix
        /// is only part of the key name and does not set the stored type.
        /// </summary>
        private const string Year20_ARRKey = "Year20_ARR_int_key";
        private static readonly string Year20_ARR_Default = "";

        private const string Year20_MaxEYearKey = "Year20_MaxEYear_double_key";
        /// <summary>
        /// The default 10 is a double, matching Year20_MaxEYear, so a read before any write gives
        /// 10.0.
        /// </summary>
        private static readonly double Year20_MaxEYear_Default = 10;

        /// <summary>
        /// The key text mentions double, yet Year20_thismonth stores and reads an int under it and
        /// defaults to 0.
        /// </summary>
        private const string Year20_thismonthKey = "Year20_thismonth_double_key";
        private static readonly int Year20_thismonth_Default = 0;

        private const string First_INSTALLKey = "First_INSTALL_key";
        private static readonly int First_INSTALL_Default = 0;

        /// <summary>
        /// This is a plain static field, not backed by the store. It is 0 at each process start, it
        /// is shared by all code in the process, and its value is lost when the process ends.
        /// </summary>
        public static int Connection_Page_State = 0;

        private const string Choose_DC1_H3AKey = "Choose_DC1_H3A";
        private static readonly int Choose_DC1_H3A_Default = 0;

        private const string Remember_Password_EnableKey = "Remember_Password_Enable";
        /// <summary>
        /// Remember_Password_Enable reads true before any value is saved. The other bool settings
        /// here default to false.
        /// </summary>
        private static readonly bool Remember_Password_Enable_Default = true;

        private const string Remember_PasswordKey = "Remember_Password";
        private static readonly string Remember_Password_Default = "";

        private const string SSID_List_DC1Key = "DC1_SSID_List";
        /// <summary>
        /// The default consists only of commas. If a caller splits it on commas, every field is
        /// empty, which gives a list of blank entries before anything is saved.
        /// </summary>
        private static readonly string SSID_List_DC1_Default = ",,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,";

        private const string PW_List_DC1Key = "DC1_PW_List";
        private static readonly string PW_List_DC1_Default = ",,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,";

        /// <summary>
        /// The Inv and Router lists use the same all-comma default shape, but each has its own key.
        /// Each of the six list strings is stored and replaced as a whole, independently of the
        /// others.
        /// </summary>
        private const string SSID_List_InvKey = "Inv_SSID_List";
        private static readonly string SSID_List_Inv_Default = ",,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,";

        private const string PW_List_InvKey = "Inv_PW_List";
        private static readonly string PW_List_Inv_Default = ",,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,";

        private const string SSID_List_RouterKey = "Router_SSID_List";
        private static readonly string SSID_List_Router_Default = ",,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,";

        private const string PW_List_RouterKey = "Router_PW_List";
        private static readonly string PW_List_Router_Default = ",,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,";

        /// <summary>
        /// These log keys are public, unlike the private keys above, so code outside this class can
        /// refer to the exact key names.
        /// </summary>
        public const string Log_Item_6Key    = "Log_Item_6";
        public const string Log_Item_8Key    = "Log_Item_8";
        public const string Log_Item_5Key   = "Log_Item_5";
        public const string Log_Item_9Key = "Log_Item_9";
        public const string Log_Item_10Key = "Log_Item_10";
        public const string Log_Item_Scan_Key = "Log_Item_Scan";
        public const string Log_Item_SN_List_Key = "Log_Item_SN_List";
        public const string Log_AU_Key = "Log_AU";
        public const string Log_Delete_Key = "Log_DELETE";
        public const string Log_AU_Item24_Key = "Log_AU_Item24";
        public const string Log_Ralletra_Key = "Log_Ralletra";
        public const string Log_Item_Hean_Key = "Log_Item_Hean";
        public const string Log_4G_Key = "Log_4G";
        public const string Log_CA_Key = "Log_CA";
        public const string Log_GPS_Key = "Log_GPS";
        public const string Log_Plant_Name_Key = "Log_Plant_Name";
        public const string Log_B2_Key = "Log_B2";
        public const string Log_Item_11Key = "Log_Item_11";
        /// <summary>
        /// These two are stored under "Grid_Gray" and "Inv_ModbusTCP", which lack the "Log_" prefix
        /// carried by the other log key strings. Only the constants, not a naming pattern, identify
        /// them.
        /// </summary>
        public const string Log_Grid_Gray_Key = "Grid_Gray";
        public const string Log_Inv_ModbusTCP_Key = "Inv_ModbusTCP";

        /// <summary>
        /// Each log default is a non-empty readable text, and it is public. For example, if reading
        /// Log_Item_6 returns exactly "Log_Item_6 default", nothing different was saved under its
        /// key, because a saved value would be returned instead.
        /// </summary>
        public static readonly string Log_Item_6_Default = "Log_Item_6 default";
        public static readonly string Log_Item_8_Default = "Log_Item_8 default";
        public static readonly string Log_Item_5_Default = "Log_Item_5 default";
        public static readonly string Log_Item_9_Default = "Log_Item_9 default";
        public static readonly string Log_Item_10_Default = "Log_Item_10 default";
        public static readonly string Log_Item_Scan_Default = "Log_Item_Scan default";
        public static readonly string Log_Item_SN_List_Default = "Log_Item_SN_List default";
        public static readonly string Log_AU_Default = "Log_AU default";
        public static readonly string Log_DELETE_Default = "Log_DELETE default";
        public static readonly string Log_AU_Item24_Default = "Log_AU_Item24 default";
        public static readonly string Log_Ralletra_Default = "Log_Ralletra default";
        public static readonly string Log_Item_Hean_Default = "Log_Item_Hean default";
        public static readonly string Log_4G_Default = "Log_4G default";
        public static readonly string Log_CA_Default = "Log_CA default";
        public static readonly string Log_GPS_Default = "Log_GPS default";
        public static readonly string Log_Plant_Name_Default = "Log_Plant_Name default";
        public static readonly string Log_B2_Default = "Log_B2 default";
        public static readonly string Log_Item_11_Default = "Log_Item_11 default";
        public static readonly string Log_Grid_Gray_Default = "Log_Grid_Gray default";
        public static readonly string Log_Inv_ModbusTCP_Default = "Log_Inv_ModbusTCP default";
        /// <summary>
        /// The store is fetched on every access rather than kept in a field, so each property call
        /// goes through whatever CrossSettings.Current returns at that moment.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// General setting to a particular string value.
        /// </summary>
        public static string GeneralSettings
        {
            get
            {
                // GetValueOrDefault returns the value saved under the key, or the given default
                // when the key has none. Before the first write, GeneralSettings therefore yields
                // "def".
                return AppSettings.GetValueOrDefault<string>(SettingsKey, SettingsDefault);
            }
            set
            {
                // AddOrUpdateValue creates the entry on the first write and overwrites it later.
                // After that, every get returns the written value instead of the default.
                AppSettings.AddOrUpdateValue<string>(SettingsKey, value);
            }
        }

        public static string DisplayLanguage
        {
            get
            {
                // On a first run with nothing saved, this returns "EN".
                return AppSettings.GetValueOrDefault<string>(DisplayLanguageKey, DisplayLanguageDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(DisplayLanguageKey, value);
            }
        }

        public static int TariffUnit
        {
            get
            {
                // Uses the int overload, so the value is read and written as an int under the
                // Tariff_Unit key.
                return AppSettings.GetValueOrDefault<int>(Tariff_Unit, Tariff_Unit_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(Tariff_Unit, value);
            }
        }
        public static int First_OpenAPP
        {
            get
            {
                return AppSettings.GetValueOrDefault<int>(first_OpenAPP, first_OpenAPP_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(first_OpenAPP, value);
            }
        }
        public static int First_LoginToAPP
        {
            get
            {
                return AppSettings.GetValueOrDefault<int>(first_LoginToAPP, first_LoginToAPP_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(first_LoginToAPP, value);
            }
        }
        public static int InstallerLoginToAPP
        {
            get
            {
                // The value is read under the key without the trailing 2, so it never sees what
                // InstallerLoginToAPP2 writes.
                return AppSettings.GetValueOrDefault<int>(Installer_LoginToAPP, InstallerLoginToAPP_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(Installer_LoginToAPP, value);
            }
        }
        public static int InstallerLoginToAPP2
        {
            get
            {
                // The value is read under the key that ends in 2, so it is kept apart from
                // InstallerLoginToAPP.
                return AppSettings.GetValueOrDefault<int>(Installer_LoginToAPP2, InstallerLoginToAPP2_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(Installer_LoginToAPP2, value);
            }
        }
        public static int InstallerID
        {
            get
            {
                return AppSettings.GetValueOrDefault<int>(Installer_ID, Installer_ID_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(Installer_ID, value);
            }
        }

        public static int InstallerSNcount
        {
            get
            {
                // Returns 0 until a count is written. It is not worked out from InstallerSN_Array.
                return AppSettings.GetValueOrDefault<int>(Installer_SN_count, Installer_SN_count_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(Installer_SN_count, value);
            }
        }

        public static string InstallerSN_Array
        {
            get
            {
                // The whole serial list is one string. Changing one entry means reading the
                // string, editing it and writing the full string back.
                return AppSettings.GetValueOrDefault<string>(Installer_SN_Array, Installer_SN_Array_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(Installer_SN_Array, value);
            }
        }
        public static string InstallerEmail
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(Installer_Email, Installer_Email_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(Installer_Email, value);
            }
        }
        public static string InstallerPassword
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(Installer_Password, Installer_Password_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(Installer_Password, value);
            }
        }


        public static int WantToCloud
        {
            get
            {
                // A fresh store yields 1 here, unlike most integer settings.
                return AppSettings.GetValueOrDefault<int>(WantToCloud_key, WantToCloud_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(WantToCloud_key, value);
            }
        }

        public static string Cloud_Email
        {
            get
            {
                // The first cloud mail address is kept under its own key, apart from cloud_mail2
                // and cloud_mail3.
                return AppSettings.GetValueOrDefault<string>(cloud_emailKey, cloud_emailDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_emailKey, value);
            }
        }
        public static string Cloud_Pw
        {
            get
            {
                // Reads "display_cloud_pw" only. A value saved through cloud_password is not
                // returned here.
                return AppSettings.GetValueOrDefault<string>(cloud_pwKey, cloud_pwDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_pwKey, value);
            }
        }
        public static string cloud_gender
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(cloud_genderKey, cloud_genderDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_genderKey, value);
            }
        }
        public static string cloud_username
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(cloud_usernameKey, cloud_usernameDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_usernameKey, value);
            }
        }
        public static string cloud_familyname
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(cloud_familynameKey, cloud_familynameDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_familynameKey, value);
            }
        }
        public static string cloud_password
        {
            get
            {
                // Reads "display_cloud_password" only, which is a separate entry from Cloud_Pw.
                return AppSettings.GetValueOrDefault<string>(cloud_passwordKey, cloud_passwordDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_passwordKey, value);
            }
        }
        public static string cloud_plantname
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(cloud_plantnameKey, cloud_plantnameDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_plantnameKey, value);
            }
        }
        public static string cloud_tariff
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(cloud_tariffKey, cloud_tariffDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_tariffKey, value);
            }
        }
        public static string cloud_inv_number
        {
            get
            {
                // Returns the text "1" until something else is saved. Callers that need a number
                // must parse it.
                return AppSettings.GetValueOrDefault<string>(cloud_inv_numberKey, cloud_inv_numberDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_inv_numberKey, value);
            }
        }
        public static string cloud_latitude
        {
            get
            {
                // Latitude is kept as a string and defaults to "0".
                return AppSettings.GetValueOrDefault<string>(cloud_latitudeKey, cloud_latitudeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_latitudeKey, value);
            }
        }
        public static string cloud_longitude
        {
            get
            {
                // Longitude is kept as a string and defaults to "0", like latitude.
                return AppSettings.GetValueOrDefault<string>(cloud_longitudeKey, cloud_longitudeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_longitudeKey, value);
            }
        }
        public static string cloud_mail2
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(cloud_mail2Key, cloud_mail2Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_mail2Key, value);
            }
        }
        public static string cloud_mail3
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(cloud_mail3Key, cloud_mail3Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_mail3Key, value);
            }
        }
        public static int cloud_planttype
        {
            get
            {
                // Plant type is stored as an int and defaults to 0.
                return AppSettings.GetValueOrDefault<int>(cloud_planttypeKey, cloud_planttype_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(cloud_planttypeKey, value);
            }
        }
        public static int cloud_CurrencyIndex
        {
            get
            {
                // Currency index is stored as an int and defaults to 0.
                return AppSettings.GetValueOrDefault<int>(cloud_CurrencyIndexKey, cloud_CurrencyIndex_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(cloud_CurrencyIndexKey, value);
            }
        }
        public static bool cloud_mail1check
        {
            get
            {
                // Returns false until true is written. Its key is separate from the two other
                // check flags.
                return AppSettings.GetValueOrDefault<bool>(cloud_mail1checkKey, cloud_mail1check_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(cloud_mail1checkKey, value);
            }
        }
        public static bool cloud_mail2check
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(cloud_mail2checkKey, cloud_mail2check_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(cloud_mail2checkKey, value);
            }
        }
        public static bool cloud_mail3check
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(cloud_mail3checkKey, cloud_mail3check_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(cloud_mail3checkKey, value);
            }
        }

        public static string cloud_Model
        {
            get
            {
                // The model string defaults to empty.
                return AppSettings.GetValueOrDefault<string>(cloud_ModelKey, cloud_ModelDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_ModelKey, value);
            }
        }

        public static string cloud_country
        {
            get
            {
                // Country text, separate from cloud_countryIndex.
                return AppSettings.GetValueOrDefault<string>(cloud_countryKey, cloud_countryDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(cloud_countryKey, value);
            }
        }
        public static int cloud_countryIndex
        {
            get
            {
                // Country index, separate from cloud_country. It defaults to 0.
                return AppSettings.GetValueOrDefault<int>(cloud_countryIndexKey, cloud_countryIndex_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(cloud_countryIndexKey, value);
            }
        }

        public static bool Already_Read_20Year
        {
            get
            {
                return AppSettings.GetValueOrDefault<bool>(Already_Read_20YearKey, Already_Read_20Year_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(Already_Read_20YearKey, value);
            }
        }

        public static string Year20_ARR
        {
            get
            {
                // The string read here has no format check; whatever text was written is returned
                // as it is.
                return AppSettings.GetValueOrDefault<string>(Year20_ARRKey, Year20_ARR_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(Year20_ARRKey, value);
            }
        }
        public static double Year20_MaxEYear
        {
            get
            {
                // Uses the double overload, so a stored 12.5 reads back as 12.5, and an empty
                // store gives 10.
                return AppSettings.GetValueOrDefault<double>(Year20_MaxEYearKey, Year20_MaxEYear_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<double>(Year20_MaxEYearKey, value);
            }
        }
        public static int Year20_thismonth
        {
            get
            {
                // Uses the int overload, even though the key text mentions double.
                return AppSettings.GetValueOrDefault<int>(Year20_thismonthKey, Year20_thismonth_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(Year20_thismonthKey, value);
            }
        }

        public static int First_INSTALL
        {
            get
            {
                // Returns 0 until a value is written.
                return AppSettings.GetValueOrDefault<int>(First_INSTALLKey, First_INSTALL_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(First_INSTALLKey, value);
            }
        }

        public static int Choose_DC1_H3A
        {
            get
            {
                // Returns 0 until a value is written. There is no check on which ints may be
                // stored.
                return AppSettings.GetValueOrDefault<int>(Choose_DC1_H3AKey, Choose_DC1_H3A_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<int>(Choose_DC1_H3AKey, value);
            }
        }

        public static bool Remember_Password_Enable
        {
            get
            {
                // Returns true on a fresh store.
                return AppSettings.GetValueOrDefault<bool>(Remember_Password_EnableKey, Remember_Password_Enable_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<bool>(Remember_Password_EnableKey, value);
            }
        }

        public static string Remember_Password
        {
            get
            {
                // This is stored separately from the enable flag above. Setting the flag to false
                // does not clear this value.
                return AppSettings.GetValueOrDefault<string>(Remember_PasswordKey, Remember_Password_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(Remember_PasswordKey, value);
            }
        }
        public static string DC1_SSID_List
        {
            get
            {
                // The list is one string; reading before any save returns the all-comma default.
                return AppSettings.GetValueOrDefault<string>(SSID_List_DC1Key, SSID_List_DC1_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(SSID_List_DC1Key, value);
            }
        }
        public static string DC1_PW_List
        {
            get
            {
                // The password list is kept under its own key, so updating the SSID list does not
                // change it.
                return AppSettings.GetValueOrDefault<string>(PW_List_DC1Key, PW_List_DC1_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(PW_List_DC1Key, value);
            }
        }

        public static string Inv_SSID_List
        {
            get
            {
                // Same one-string scheme as the DC1 lists, under the Inv_SSID_List key.
                return AppSettings.GetValueOrDefault<string>(SSID_List_InvKey, SSID_List_Inv_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(SSID_List_InvKey, value);
            }
        }
        public static string Inv_PW_List
        {
            get
            {
                // Inv password list under its own key, with the all-comma default.
                return AppSettings.GetValueOrDefault<string>(PW_List_InvKey, PW_List_Inv_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(PW_List_InvKey, value);
            }
        }

        public static string Router_SSID_List
        {
            get
            {
                // Router SSID list as one string; the setter replaces it whole.
                return AppSettings.GetValueOrDefault<string>(SSID_List_RouterKey, SSID_List_Router_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(SSID_List_RouterKey, value);
            }
        }

        public static string Router_PW_List
        {
            get
            {
                // Router password list under its own key, with the all-comma default.
                return AppSettings.GetValueOrDefault<string>(PW_List_RouterKey, PW_List_Router_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(PW_List_RouterKey, value);
            }
        }


        public static string Log_Item_6
        {
            get
            {
                // The type argument is left out here. C# infers string from the string default, so
                // this is the same generic call as in the typed properties.
                return AppSettings.GetValueOrDefault(Log_Item_6Key, Log_Item_6_Default);
            }
            set
            {
                // The value's type, string, also selects the string overload when writing.
                AppSettings.AddOrUpdateValue(Log_Item_6Key, value);
            }
        }
        public static string Log_Item_8
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Item_8Key, Log_Item_8_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Item_8Key, value);
            }
        }
        public static string Log_Item_5
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Item_5Key, Log_Item_5_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Item_5Key, value);
            }
        }
        public static string Log_Item_9
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Item_9Key, Log_Item_9_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Item_9Key, value);
            }
        }
        public static string Log_Item_10
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Item_10Key, Log_Item_10_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Item_10Key, value);
            }
        }
        public static string Log_Item_Scan
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Item_Scan_Key, Log_Item_Scan_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Item_Scan_Key, value);
            }
        }
        public static string Log_Item_SN_List
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Item_SN_List_Key, Log_Item_SN_List_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Item_SN_List_Key, value);
            }
        }
        public static string Log_AU
        {
            get
            {
                // Returns the public default text until another value is saved.
                return AppSettings.GetValueOrDefault(Log_AU_Key, Log_AU_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_AU_Key, value);
            }
        }
        public static string Log_DELETE
        {
            get
            {
                // The constant is named Log_Delete_Key, but the text stored under it is
                // "Log_DELETE".
                return AppSettings.GetValueOrDefault(Log_Delete_Key, Log_DELETE_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Delete_Key, value);
            }
        }
        public static string Log_AU_Item24
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_AU_Item24_Key, Log_AU_Item24_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_AU_Item24_Key, value);
            }
        }
        public static string Log_Ralletra
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Ralletra_Key, Log_Ralletra_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Ralletra_Key, value);
            }
        }
        public static string Log_Item_Hean
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Item_Hean_Key, Log_Item_Hean_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Item_Hean_Key, value);
            }
        }
        public static string Log_4G
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_4G_Key, Log_4G_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_4G_Key, value);
            }
        }
        public static string Log_CA
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_CA_Key, Log_CA_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_CA_Key, value);
            }
        }
        public static string Log_GPS
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_GPS_Key, Log_GPS_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_GPS_Key, value);
            }
        }
        public static string Log_Plant_Name
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Plant_Name_Key, Log_Plant_Name_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Plant_Name_Key, value);
            }
        }

        public static string Log_B2
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_B2_Key, Log_B2_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_B2_Key, value);
            }
        }
        public static string Log_Item_11
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Item_11Key, Log_Item_11_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Item_11Key, value);
            }
        }
        public static string Log_Grid_Gray
        {
            get
            {
                // Read under the "Grid_Gray" key, not a "Log_" key.
                return AppSettings.GetValueOrDefault(Log_Grid_Gray_Key, Log_Grid_Gray_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Grid_Gray_Key, value);
            }
        }
        public static string Log_Inv_ModbusTCP
        {
            get
            {
                // Read under the "Inv_ModbusTCP" key, not a "Log_" key.
                return AppSettings.GetValueOrDefault(Log_Inv_ModbusTCP_Key, Log_Inv_ModbusTCP_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Inv_ModbusTCP_Key, value);
            }
        }
        /// <summary>
        /// The key and default are declared next to this property rather than with the other log
        /// constants, but they follow the same public pattern.
        /// </summary>
        public const string Log_Shane_Key = "Log_Shane";
        public static readonly string Log_Shane_Default = "Log_Shane default";
        public static string Log_Shane
        {
            get
            {
                return AppSettings.GetValueOrDefault(Log_Shane_Key, Log_Shane_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Log_Shane_Key, value);
            }
        }
        /// <summary>
        /// The key is private, like the non-log settings.
        /// </summary>
        private const string Use_Old_5190DialogKey = "Use_Old_5190Dialog";
        private static readonly bool Use_Old_5190Dialog_Default = false;
        public static bool Use_Old_5190Dialog
        {
            get
            {
                // Here the type argument is inferred as bool from the bool default, so the value
                // reads false until true is stored.
                return AppSettings.GetValueOrDefault(Use_Old_5190DialogKey, Use_Old_5190Dialog_Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(Use_Old_5190DialogKey, value);
            }
        }

    }
}
