/*
 * Turns numeric codes into display text, turns one label back into a number, and tests single bits
 * of a byte or int. All members are static and keep no state. EventMessage, WiFi_Event_HiByte_CMD
 * and WiFi_Event_LowByte_MSG read Global.LanguageSet on every call to pick a language branch.
 * WiFi_Event_HiByte_CMD names a Wi-Fi command code, and WiFi_Event_LowByte_MSG takes that same
 * code to choose which table its event code is read from. WiFi_EventMessage takes one wider id and
 * has no language branch. Group by group, its ids equal a fixed offset plus those event codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
// ADD Library
//

namespace Modbusbutton3
{
    /// <summary>
    /// The class has no fields, so its methods share no state. Calls can come in any order, and for
    /// the same input only the value of Global.LanguageSet at the moment of the call can change a
    /// result. It has no access modifier, so this top-level class is internal: only its own
    /// assembly can use it. Every member is called through the class name, because none of them is
    /// an instance member.
    /// </summary>
    class FunctionTable
    {
        // When function want to access a bit of integer
        public static bool GetBit(byte b, int bitNumber)
        {
            // b is widened to int before the AND, so bit numbers 0 to 7 test real bits and 8 to 31
            // always give false. C# keeps only the low five bits of an int shift count, so
            // bitNumber 32 behaves like 0 and -1 behaves like 31. Example: GetBit(0x05, 2)
            // computes 5 & 4 = 4 and returns true. GetBit(0x05, 1) computes 5 & 2 = 0 and returns
            // false. GetBit(0x05, 32) tests bit 0 and returns true.
            return (b & (1 << bitNumber)) != 0;
        }

        public static bool GetBit(int I, int bitNumber)
        {
            return (I & (1 << bitNumber)) != 0;
        }
    
    
        /// <summary>
        /// Maps a stored index to a DRM label for display. Only indices 0, 1 and 6 to 9 are listed.
        /// Indices 2 to 5, anything above 9 and every negative index match no case and come back as
        /// "Disable", the same text as index 0. Example: DRMs(3) and DRMs(0) both return "Disable",
        /// so the text alone can't show which of the two was stored.
        /// </summary>
        public static string DRMs(int index)
        {
            // The starting value doubles as the fallback, because the switch below has no default
            // branch. Changing it here changes the result for every unlisted index, while case 0
            // would still return "Disable" through its own assignment.
            string DRMs = "Disable";
            switch (index)
            {
                case 0: DRMs = "Disable"; break;
                // From index 1 on, a label's digit is the index minus one: 1 gives "DRM 0", 6
                // gives "DRM 5" and 9 gives "DRM 8". The string overload below holds the same six
                // pairs in reverse. Adding or renumbering a label here therefore needs the
                // matching change there, or a round trip through both methods returns a different
                // index.
                case 1: DRMs = "DRM 0"; break;
                case 6: DRMs = "DRM 5"; break;
                case 7: DRMs = "DRM 6"; break;
                case 8: DRMs = "DRM 7"; break;
                case 9: DRMs = "DRM 8"; break;
            }
            return DRMs;
        }

        /// <summary>
        /// Reverses DRMs(int) for the six labels it can return. A C# switch on a string compares
        /// with ordinal, case-sensitive equality, so "drm 5", or "DRM 5 " with a trailing space,
        /// matches nothing and gives 0. A null message also matches no case and reaches the final
        /// return 0 without throwing.
        /// </summary>
        public static int DRMs(string message)
        {
            switch (message)
            {
                case "Disable": return 0;
                // Returns 1, not 0, so "DRM 0" stays distinct from "Disable", which owns 0.
                // Round-trip example: DRMs("DRM 0") is 1, and DRMs(1) is "DRM 0" again. The same
                // holds for each of the other five listed labels.
                case "DRM 0": return 1;                
                case "DRM 5": return 6;
                case "DRM 6": return 7;
                case "DRM 7": return 8;
                case "DRM 8": return 9;
            }
            // Unknown text ends here with 0, the value of "Disable", so a caller can't tell a bad
            // label from a disabled setting. An unlisted index also collapses on a round trip:
            // DRMs(4) gives "Disable", which maps back to 0, not 4.
            return 0;
        }

        /// <summary>
        /// Maps ids 0 to 42, one case each with no gaps. Any other id, negatives included, gets the
        /// empty string set below. The switch matches the number it is given, so moving a label to
        /// another number changes what every existing id shows. New labels therefore need fresh
        /// numbers after 42, not a shift of the later cases.
        /// </summary>
        public static string Country(int countryid)
        {
            // The empty string is the result for every id outside 0 to 42, because the switch has
            // no default branch. A display bound to this result shows nothing for such ids, unlike
            // InverterStatus, which always returns a label.
            string countryname = "";
            switch (countryid)
            {
                case 0: countryname = "Default"; break;
                case 1: countryname = "Customer"; break;
                case 2: countryname = "Netherlands"; break;
                case 3: countryname = "Belgium"; break;
                case 4: countryname = "France LV"; break;
                case 5: countryname = "Spain"; break;
                // Ids 6, 26 and 28 all begin with "Italy", 4, 30 and 31 all begin with "France
                // LV", and 9 and 23 both name Germany. Those labels differ only in their suffixes,
                // so shortening them for display could make two ids look the same.
                case 6: countryname = "Italy LV/SPI"; break;
                case 7: countryname = "Greece"; break;
                case 8: countryname = "Austria"; break;
                case 9: countryname = "Germany(3P)"; break;
                case 10: countryname = "Denmark"; break;
                case 11: countryname = "England"; break;
                case 12: countryname = "Ireland"; break;
                case 13: countryname = "Israel"; break;
                case 14: countryname = "Australia"; break;
                case 15: countryname = "Singapore"; break;
                case 16: countryname = "Taiwan"; break;
                case 17: countryname = "Korea"; break;
                // Ids 18 and 19 share a country and differ only in the part after the underscore.
                // The same holds for the two Thailand entries at 33 and 34 and the two French
                // Islands entries at 35 and 36, where the label suffix is the only distinction.
                case 18: countryname = "USA_240V"; break;
                case 19: countryname = "USA_208V"; break;
                case 20: countryname = "Slovakia"; break;
                case 21: countryname = "Czech Republic"; break;
                case 22: countryname = "Portugal"; break;
                case 23: countryname = "Germany"; break;
                case 24: countryname = "Bulgary"; break;
                case 25: countryname = "Spain RD1699"; break;
                case 26: countryname = "Italy MV"; break;
                case 27: countryname = "China"; break;
                case 28: countryname = "Italy LV / no SPI"; break;
                case 29: countryname = "UK G59 - 2 240"; break;
                case 30: countryname = "France LV VFR2013"; break;
                case 31: countryname = "France LV VFR2014"; break;
                case 32: countryname = "UK G83-2"; break;
                case 33: countryname = "Thailand MEA"; break;
                case 34: countryname = "Thailand PEA"; break;
                case 35: countryname = "French Islands 50Hz"; break;
                case 36: countryname = "French Islands 60Hz"; break;
                case 37: countryname = "Turkey"; break;
                case 38: countryname = "Queensland"; break;
                case 39: countryname = "Brazil"; break;
                case 40: countryname = "Nordics"; break;
                case 41: countryname = "Switzerland"; break;
                case 42: countryname = "India"; break;
            }
            // The label is returned unchanged, with no trimming and no language switch, so these
            // names stay as written whatever Global.LanguageSet holds.
            return countryname;
        }


        /// <summary>
        /// Maps status 0 to 9 to upper-case English labels. The default branch catches negatives
        /// and values above 9, so, unlike Country, this method returns a non-empty string for every
        /// input. InverterStatus_CH and InverterStatus_JP use the same numbering, so a new status
        /// needs a case in all three to keep them aligned.
        /// </summary>
        public static string InverterStatus(int status)
        {
            // The empty starting value is always overwritten, because every path through the
            // switch, default included, assigns a label.
            string Inverterstatus = "";
            switch (status)
            {
                case 0: Inverterstatus = "STANDBY"; break;
                case 1: Inverterstatus = "COUNTDOWN"; break;
                case 2: Inverterstatus = "ON GRID"; break;
                case 3: Inverterstatus = "NO DC"; break;
                case 4: Inverterstatus = "ALARM"; break;
                case 5: Inverterstatus = "RESERVED"; break;
                case 6: Inverterstatus = "STANDALONE"; break;
                case 7: Inverterstatus = "OFF"; break;
                // Status 8 is the only mixed-case label here. InverterStatus_CH and
                // InverterStatus_JP keep this exact English text, so status 8 reads the same in
                // all three methods.
                case 8: Inverterstatus = "Check DC Power"; break;
                case 9: Inverterstatus = "NO CONNECTION"; break;
                // Catches everything outside 0 to 9, for example -1 or 10, so callers never
                // receive the empty starting value from this method.
                default: Inverterstatus = "UNKNOWN"; break;

            }
            return Inverterstatus;
        }

        /// <summary>
        /// Uses the same numbering as InverterStatus, with localized labels. Statuses 5 and 8 keep
        /// English text here ("RESERVED" and "Check DC Power"), and the default text differs from
        /// "UNKNOWN". Code that compares results against the English labels therefore matches only
        /// for those two statuses. None of the three status methods reads Global.LanguageSet, so
        /// the caller decides which one to call.
        /// </summary>
        public static string InverterStatus_CH(int status)
        {
            string Inverterstatus = "";
            switch (status)
            {
                case 0: Inverterstatus = "待機"; break;
                case 1: Inverterstatus = "倒數中"; break;
                case 2: Inverterstatus = "發電中"; break;
                case 3: Inverterstatus = "無DC"; break;
                case 4: Inverterstatus = "警報"; break;
                // Status 5 stays in English in this method, while InverterStatus_JP translates it.
                // Two localized screens can therefore show different scripts for the same status
                // value.
                case 5: Inverterstatus = "RESERVED"; break;
                case 6: Inverterstatus = "獨立運轉"; break;
                case 7: Inverterstatus = "關機"; break;
                case 8: Inverterstatus = "Check DC Power"; break;
                case 9: Inverterstatus = "無連線"; break;
                // This default covers negatives and values above 9. InverterStatus_JP uses the
                // identical default text, so both localized methods show the same label for an
                // out-of-range status.
                default: Inverterstatus = "未知"; break;
            }
            return Inverterstatus;
        }

        /// <summary>
        /// Uses the same numbering again. Unlike InverterStatus_CH, status 5 is translated here,
        /// and only status 8 keeps the English "Check DC Power". As in the other two status
        /// methods, the default branch means the result is never empty.
        /// </summary>
        public static string InverterStatus_JP(int status)
        {
            string Inverterstatus = "";
            switch (status)
            {
                case 0: Inverterstatus = "待機"; break;
                case 1: Inverterstatus = "カウントダウン"; break;
                case 2: Inverterstatus = "連係"; break;
                case 3: Inverterstatus = "直流電力なし"; break;
                case 4: Inverterstatus = "アラーム"; break;
                case 5: Inverterstatus = "予約済み"; break;
                case 6: Inverterstatus = "自立"; break;
                case 7: Inverterstatus = "停止"; break;
                case 8: Inverterstatus = "Check DC Power"; break;
                case 9: Inverterstatus = "接続なし"; break;
                default: Inverterstatus = "未知"; break;

            }
            return Inverterstatus;
        }

       

        /// <summary>
        /// Converts a 1-based month number to a fixed three-letter English abbreviation: 1 gives
        /// "Jan" and 12 gives "Dec". It reads no culture setting and no Global.LanguageSet, so the
        /// text is the same under every language. A zero-based month would be off by one: 0, meant
        /// as January, gives "", and 11, meant as December, gives "Nov".
        /// </summary>
        public static string convertmonth(int I)
        {
            string month = "";

            switch (I)
            {
                case 1: month = "Jan"; break;
                case 2: month = "Feb"; break;
                case 3: month = "Mar"; break;
                case 4: month = "Apr"; break;
                case 5: month = "May"; break;
                case 6: month = "Jun"; break;
                case 7: month = "Jul"; break;
                case 8: month = "Aug"; break;
                case 9: month = "Sep"; break;
                case 10: month = "Oct"; break;
                case 11: month = "Nov"; break;
                case 12: month = "Dec"; break;
                // Values outside 1 to 12, such as 0, 13 or -1, give the empty string. The starting
                // value is already "", so this branch changes nothing; it only makes the fallback
                // explicit in the switch.
                default: month = ""; break;
            }

            return month;
        }




        //---------Inverter event message
        public static string EventMessage(int eventid)
        {
            // These five tables are parallel arrays read with one shared index. Inserting,
            // removing or reordering an entry in any one of them shifts every later id for that
            // language only. Each table must also keep at least 240 entries, or the lookup below
            // throws IndexOutOfRangeException. The tables are built anew on every call, so nothing
            // here is cached between calls.
            string[] ENGEV_NAME = {"F01 - DC Injection", "F02 - DC Injection", "F03 - DC Injection", "F04 - DC Injection", "F05 - Temperature High", "F06 - Amb Temp Fault", "F07 - Temperature Low", "F08 - Boost Temp Fault", "F09 - Bidir. Temp Fault", "F10 - Inveter Temp Fault", "F11 - Choke Temp High", "F12 - Load RLY Fault", "F13 - AC RLY Fault", "F14 - FW Unmatch", "F15 - AC Sensor Fault", "F16 - Vdc Sensor Fault", "F17 - Idc Sensor Fault", "F18 - AC Sensor Fault", "F19 - Idc Sensor Fault", "F20 - Eff. Abnormal", "F21 - Fan Fail", "F22 - Red COMM Fault", "F23 - DSP COMM Fault", "F24 - Ground Cur. High", "F25 - Insulation", "F26 -Iac Unbalance", "F27 - RCMU Fault", "F28 - AC RLY Short", "F29 - AC RLY Open", "F30 - Bus Unbalance", "F31 - Bus Voltage High", "F32 - Bus Voltage Low", "F33 - Bus Voltage High", "F34 - Bus Voltage Low", "F35 - Bus Voltage High", "F36 - AC Current High", "F37 - AC Current High", "F38 - AC Current High", "F39 - AC Current High", "F40 - AC Current High", "F41 - AC Current High", "F42 - AC CT Fault", "F43 - AC CT Fault", "F44 - AC CT Fault", "F45 - AC Current High", "F46 - Reserved", "F47 - SA Voltage High", "F48 - SA Over Load", "F49 - Reserved", "F50 - ZC Circuit Fault", "F51 - Inv Circuit Fault", "F52 - Boost Circuit Fault", "F53 - Reserved", "F54 - Reserved", "F55 - Thermal Fuse Fault", "F56 - HW Ver. Unmatch", "F57 - AC Aux Fault", "F58 - Arc Circuit Fault", "F59 - Arc Fault", "F60 - DC Current High", "F61 - DC Current High", "F62 - DC Current High", "F63 - DC Current High", "F64 - DC Current High", "F65 - DC Current High", "F66 - Reserved", "F67 - Reserved", "F68 - Reserved", "F69 - Reserved", "F70 - DC Current High", "F71 - DC Current High", "F72 - DC Current High", "F73 - DC Current High", "F74 - Ext COMM. Fault", "F75 - SA Fuse Abnormal", "F76 - DC RLY Fault", "F77 - Grid CT Fault", "F78 - Reserved", "F79 - Reserved", "F80 - DC RLY Short", "F81 - DC RLY Open", "F82 - BT RLY Fault", "F83 - BT RLY Short", "F84 - BT RLY Open", "F85 - ATS Grid RLY Fault","F86 - ATS Grid RLY Short", "F87 - ATS Grid RLY Open","F88 - ATS Load RLY Fault", "F89 - ATS Load RLY Short", "F90 - ATS Load RLY Open", "F91 - ATS AC Current High", "F92 - ATS Temperature High", "F93 - ATS Temperature Low", "F94 - Temp. Sensor Fault", "F95 - ATS AC Sensor Fault", "F96 - ATS COMM. Fault","F97 - Battery Over Voltage", "F98 - Battery Under Voltage", "F99 - Battery Over Temperature", "F100 - Battery Under Temperature", "F101 - Battery Over Current", "F102 - Battery Cell Voltage Imbalancing" , "F103 - Battery Temporary Failure", "F104 - Battery Permanent Failure", "F105 - BMS Vdc Sensor Fault", "F106 - BMS HW Ver. Unmatch", "F107 - Reserved", "F108 - Reserved", "F109 - Reserved", "F110 - Reserved", "F111 - Reserved", "F112 - Battery Communication Fail", "F113 - Battery End of Life", "F114 - Fail safe", "F115 - Reserved", "F116 - Reserved", "F117 - Reserved", "F118 - Reserved", "F119 - Reserved", "F120 - Reserved", "F121 - Reserved", "F122 - Reserved", "F123 - Reserved", "F124 - Reserved", "F125 - Reserved", "F126 - Reserved", "F127 - Reserved", "F128 - Reserved", "E01 - AC Freq High", "E02 - AC Freq Low", "E03 - Island", "E04 - Island", "E05 - Island", "E06 - Phase Jump", "E07 - Grid Quality", "E08 - AC phase abnormal", "E09 - No Grid", "E10 - AC Volt Low", "E11 - AC Volt High", "E12 - AC Volt High", "E13 - AC Volt High", "E14 - AC Volt High", "E15 - AC Volt Low", "E16 - AC Volt High", "E17 - AC Volt High", "E18 - AC Volt High", "E19 - Reserved", "E20 - AC Volt Low", "E21 - AC Volt High", "E22 - AC Volt High", "E23 - AC Volt High", "E24 - Reserved", "E25 - EPO", "E26 - AC Freq High", "E27 - AC Freq Low", "E28 - AC Volt Low", "E29 - DC Voltage High", "E30 - DC Voltage High", "E31 - DC Voltage High", "E32 - Reversed", "E33 - Reserved", "E34 - Insulation Fault", "E35 - OVGR", "E36 - Remote OFF", "E37 - Reserved","E38 - Reserved", "E39 - Reserved", "E40 - Reserved", "E41 - Reserved", "E42 - Reserved", "E43 - Reserved", "E44 - Reserved", "E45 - Reserved", "E46 - Reserved", "E47 - Reserved", "E48 - Reserved", "E49 - Reserved", "E50 - Reserved", "E51 - Reserved", "E52 - Reserved", "E53 - Reserved", "E54 - Reserved", "E55 - Reserved", "E56 - Reserved", "E57 - Reserved", "E58 - Reserved", "E59 - Reserved", "E60 - Reserved", "E61 - Reserved", "E62 - Reserved", "E63 - Reserved", "E64 - Reserved", "E65 - Reserved", "E66 - Reserved", "E67 - Reserved", "E68 - Reserved", "E69 - Reserved","E70 - Reserved", "E71 - Reserved", "E72 - Reserved", "E73 - Reserved", "E74 - Reserved", "E75 - Reserved", "E76 - Reserved", "E77 - Reserved", "E78 - Reserved", "E79 - Reserved", "E80 - Reserved", "W01 - DC  Voltage Low", "W02 - DC  Voltage Low", "W03 - Reserved", "W04 - PID RLY Fault", "W05 - PID Current High", "W06 - Reserved", "W07 - Derating", "W08 - String Fault", "W09 - Inner Fan Fail", "W10 - Door Opened", "W11 - Fan Fail", "W12 - Reserved", "W13 - Reserved", "W14 - EPO Button", "W15 - SPD", "W16 - Reserved", "W17 - DC SPD Fault", "W18 - AC SPD Fault", "W19 - Aux Power Fault", "W20 - SA Night Mode Shut Down", "W21 - Reserved", "W22 - String COMM Fault", "W23 - String Current Low", "W24 - External Fault 1", "W25 - External Fault 2", "W26 - Battery Alarm", "W27 - Battery Derating", "W28 - Reserved", "W29 - Reserved", "W30 - Reserved", "W31 - DC SW Fault 1", "W32 - DC SW Fault 2" };
            // The tables do not always agree on which ids are named. Slot 50 (id 51) is "Inv
            // Circuit Fault" in English but reserved here. Slot 146 (id 147, text E19) is reserved
            // in English but named here. Whether an event shows as reserved therefore depends on
            // Global.LanguageSet. Several runs inside this table, such as F80 to F96 and W22 to
            // W32, are English text.
            string[] CH_NAME = { "F01 - 直流注入(R 相)", "F02 - 直流注入(S 相)", "F03 - 直流注入(T 相)", "F04 - 總直流注入", "F05 - NTC 過溫", "F06 - NTC 電路故障", "F07 - NTC 低溫", "F08 - 散熱器NTC1電路故障", "F09 - 散熱器NTC2電路故障", "F10 - 散熱器NTC3電路故障", "F11 - 逆變器阻塞溫度", "F12 - 電驛開路(獨立工作模式)", "F13 - 電驛開路", "F14 - 韌體不相容", "F15 - DSP ADC Vgrid / Iout 偏置失敗", "F16 - ADC Vin / Vbus 偏置故障", "F17 - ADC Iin / Iboost偏置失敗", "F18 - Red ADC Vgrid 偏置失敗", "F19 - ADC Iout_dc 偏置失敗", "F20 - 效率異常", "F21 - 風扇故障", "F22 - 內部通訊異常(與Red)", "F23 - 內部通訊異常(與Comm)", "F24 - 漏電流過高", "F25 - 絕緣組抗異常", "F26 - 三相電流不平衡", "F27 - 漏電流偵測線路異常", "F28 - 電驛測試:短路", "F29 - 電驛測試:開路", "F30 - Bus電壓不平衡", "F31 - P Bus電壓過高", "F32 - P Bus電壓過低", "F33 - N Bus電壓過高", "F34 - N Bus電壓過低", "F35 - Bus電壓過高", "F36 - 輸出暫態電流過高(R相)", "F37 - 輸出電流過高(R相)", "F38 - 輸出暫態電流過高(S相)", "F39 - 輸出電流過高(S相)", "F40 - 輸出暫態電流過高(T相)", "F41 - 輸出電流過高(T相)", "F42 - 電流偵測線路異常(A)", "F43 - 電流偵測線路異常(B)", "F44 - 電流偵測線路異常(C)", "F45 - 過電流硬體偵測線路異常", "F46 - 逆變器異常", "F47 - 輸出電壓過高(獨立工作模式)", "F48 - 輸出負載過高(獨立工作模式)", "F49 - Reserved", "F50 - 零交越線路異常", "F51 - Reserved", "F52 - Reserved", "F53 - Reserved", "F54 - Reserved", "F55 - 溫度保險絲開路", "F56 - 硬體不相容", "F57 - 交流輔助電源異常", "F58 - 電弧偵測線路異常", "F59 - 電弧發生", "F60 - PV1電流過高", "F61 - PV2 電流過高", "F62 - PV3電流過高", "F63 - PV4電流過高", "F64 - Reserved", "F65 - Reserved", "F66 - Reserved", "F67 - Reserved", "F68 - Reserved", "F69 - Reserved", "F70 - PV1暫態電流過高", "F71 - PV2暫態電流過高", "F72 - PV3暫態電流過高", "F73 - PV4暫態電流過高", "F74 - 外部通訊異常", "F75 - Reserved", "F76 - 直流電驛異常", "F77 - 外部CT異常", "F78 - Reserved", "F79 - Reserved", "F80 - DC Relay Test Short", "F81 - DC Relay Test Open", "F82 - BT Relay Fail", "F83 - BT Relay Test Short", "F84 - BT Relay Test Open", "F85 - ATS Grid Relay Fail", "F86 - ATS Grid Relay Test Short", "F87 - ATS Grid Relay Test Open", "F88 - ATS Load Relay Fail", "F89 - ATS Load Relay Test Short", "F90 - ATS Load Relay Test Open", "F91 - ATS AC Current Over Rating", "F92 - ATS Over Temperature", "F93 - ATS Under Temperature", "F94 - ATS Heat Sink Circuit Fail", "F95 - ATS Bias Fail", "F96 - Internal Communication Fault (ATS)", "F97 - 電池電壓過高", "F98 - 電池電壓過低", "F99 - 電池溫度過高", "F100 - 電池溫度過低", "F101 - 電池電流過高", "F102 - 電池電壓不平衡", "F103 - 電池暫時異常", "F104 - 電池異常", "F105 - Reserved", "F106 - Reserved", "F107 - Reserved", "F108 - Reserved", "F109 - Reserved", "F110 - Reserved", "F111 - Reserved", "F112 - 電池通訊異常", "F113 - Battery SOH under rating", "F114 - Fail safe", "F115 - Reserved", "F116 - Reserved", "F117 - Reserved", "F118 - Reserved", "F119 - Reserved", "F120 - Reserved", "F121 - Reserved", "F122 - Reserved", "F123 - Reserved", "F124 - Reserved", "F125 - Reserved", "F126 - Reserved", "F127 - Reserved", "F128 - Reserved", "E01 - 市電頻率過高", "E02 - 市電頻率過低", "E03 - Anti_Passive", "E04 - Anti_OFR", "E05 - Anti_UFR", "E06 - 相位錯序", "E07 - 市電品質不良", "E08 - 交流接線異常", "E09 - 無市電", "E10 - 市電電壓過低(R相)", "E11 - 市電電壓過高(R相)", "E12 - 市電暫態電壓過高(R相)", "E13 - 市電電壓過高(R相)(慢速保護)", "E14 - LN_OVR", "E15 - 市電相電壓過高", "E16 - 市電電壓過低(S相)", "E17 - 市電電壓過高(S相)", "E18 - 市電暫態電壓過高(S相)", "E19 - 市電電壓過高(S相)(慢速保護)", "E20 - 市電頻率異常", "E21 - 市電電壓過低(T相)", "E22 - 市電電壓過高(T相)", "E23 - 市電電壓過高(T相)(慢速保護)", "E24 - Reserved", "E25 - 緊急電源切斷", "E26 - 市電頻率過高(慢速保護)", "E27 - 市電頻率過低(慢速保護)", "E28 - 市電電壓過低(慢速保護)", "E29 - PV輸入電壓過高(獨立工作模式)", "E30 - PV輸入電壓過高(String 1)", "E31 - PV輸入電壓過高(String 2)", "E32 - L/N Reversed", "E33 - 交流測短路", "E34 - 絕緣異常", "E35 - Reserved", "E36 - Reserved", "E37 - Reserved", "E38 - Reserved", "E39 - Reserved", "E40 - Reserved", "E41 - Reserved", "E42 - Reserved", "E43 - Reserved", "E44 - Reserved", "E45 - Reserved", "E46 - Reserved", "E47 - Reserved", "E48 - Reserved", "E49 - Reserved", "E50 - Reserved", "E51 - Reserved", "E52 - Reserved", "E53 - Reserved", "E54 - Reserved", "E55 - Reserved", "E56 - Reserved", "E57 - Reserved", "E58 - Reserved", "E59 - Reserved", "E60 - Reserved", "E61 - Reserved", "E62 - Reserved", "E63 - Reserved", "E64 - Reserved", "E65 - Reserved", "E66 - Reserved", "E67 - Reserved", "E68 - Reserved", "E69 - Reserved", "E70 - Reserved", "E71 - Reserved", "E72 - Reserved", "E73 - Reserved", "E74 - Reserved", "E75 - Reserved", "E76 - Reserved", "E77 - Reserved", "E78 - Reserved", "E79 - Reserved", "E80 - Reserved", "W01 - MPPT1 電壓過低", "W02 - MPPT2 電壓過低", "W03 - Vst不穩定", "W04 - PID電驛異常", "W05 - PID電流過高", "W06 - Reserved", "W07 - 輸出功率限制", "W08 - Reserved", "W09 - 內部風扇異常", "W10 - 機櫃門開啟", "W11 - 風扇異常", "W12 - String Bus 通訊異常", "W13 - 變壓器通訊異常", "W14 - 緊急電源切斷(使用者)", "W15 - 突波保護裝置異常", "W16 - 絕緣異常", "W17 - 直流突波保護裝置異常", "W18 - 交流突波保護裝置異常", "W19 - 直流輔助電源異常", "W20 - 獨立工作模式中斷", "W21 - Reserved", "W22 - String COMM Fault", "W23 - String Current Low", "W24 - External Fault 1", "W25 - External Fault 2", "W26 - Battery Alarm", "W27 - Battery Derating", "W28 - Reserved", "W29 - Reserved", "W30 - Reserved", "W31 - DC SW Fault 1", "W32 - DC SW Fault 2" };
            // Slot 50 (id 51) is named here, as in English. Slot 162 (id 163, text E35) is also
            // named here and in English, while the CH, DE and FR tables leave it reserved. The
            // last two slots, 238 and 239 (W31 and W32), hold the same English text in all five
            // tables.
            string[] JA_NAME = { "F01 - 直流分検出", "F02 - 直流分検出", "F03 - 直流分検出", "F04 - 直流分検出", "F05 - 高温異常", "F06 - 温度検出異常", "F07 - 低温異常", "F08 - 温度異常", "F09 - 温度異常", "F10 - 温度異常", "F11 - 温度異常", "F12 - 自立リレー接続不可", "F13 - リレー接続不可", "F14 - ファームウェア不一致", "F15 - 制御フィードバック信号異常", "F16 - 制御フィードバック信号異常", "F17 - 制御フィードバック信号異常", "F18 - 制御フィードバック信号異常", "F19 - 制御フィードバック信号異常", "F20 - 変換効率異常", "F21 - ファン異常", "F22 - 内部通信異常", "F23 - 内部通信異常", "F24 - 直流地絡", "F25 - 絶縁異常", "F26 - 内部電源異常", "F27 - 直流地絡検出回路異常", "F28 - リレー溶着検出", "F29 - リレー接続不可", "F30 - 入力接続不良", "F31 - 昇圧部過電圧", "F32 - 昇圧部不足電圧", "F33 - 昇圧部過電圧", "F34 - 昇圧部不足電圧", "F35 - 昇圧部過電圧", "F36 - 出力過電流", "F37 - 出力過電流", "F38 - 出力過電流", "F39 - 出力過電流", "F40 - 出力過電流", "F41 - 出力過電流", "F42 - CTセンサー不良", "F43 - CTセンサー不良", "F44 - CTセンサー不良", "F45 - 系統高調波異常", "F46 - Reserved", "F47 - 自立出力過電圧", "F48 - 過負荷", "F49 - Reserved", "F50 - 交流電圧検出異常", "F51 - インバーター回路異常", "F52 - 昇圧回路異常", "F53 - Reserved", "F54 - Reserved", "F55 - 温度センサー異常", "F56 - ハードウェア異常", "F57 - AC Aux 異常", "F58 - Arc 回路異常", "F59 - Arc 異常", "F60 - 入力過電流", "F61 - 入力過電流", "F62 - 入力過電流", "F63 - 入力過電流", "F64 - 入力過電流", "F65 - 入力過電流", "F66 - Reserved", "F67 - Reserved", "F68 - Reserved", "F69 - Reserved", "F70 - 入力過電流", "F71 - 入力過電流", "F72 - 入力過電流", "F73 - 入力過電流", "F74 - 外部通信異常", "F75 - 自立モード出力異常", "F76 - DCリレー異常", "F77 - 外部CT異常", "F78 - Reserved", "F79 - Reserved", "F80 - DCリレーテスト溶着検出", "F81 - DCリレーテスト接続不可", "F82 - BTリレー接続不可", "F83 - BTリレーテスト溶着検出", "F84 - BTリレーテスト接続不可", "F85 - ATSリレー接続不可", "F86 - ATSリレーテスト溶着検出", "F87 - ATSリレーテスト接続不可", "F88 - ATS負荷リレー接続不可", "F89 - ATS負荷リレー溶着検出", "F90 - ATS負荷リレー接続不可", "F91 - ATS過電流", "F92 - ATS高温異常", "F93 - ATS低温異常", "F94 - ATS温度回路異常", "F95 - ATS制御フィードバック信号異常", "F96 - ATS通信異常", "F97 - 蓄電池過電圧", "F98 - 蓄電池不足電圧", "F99 - 蓄電池高温異常", "F100 - 蓄電池低温異常", "F101 - 蓄電池過電流", "F102 - セル電圧アンバランス", "F103 - 蓄電池内部通信異常", "F104 - 蓄電池異常", "F105 - Reserved", "F106 - Reserved", "F107 - Reserved", "F108 - Reserved", "F109 - Reserved", "F110 - Reserved", "F111 - Reserved", "F112 - 蓄電池-PCS通信異常", "F113 - 蓄電池寿命", "F114 - Fail safe", "F115 - Reserved", "F116 - Reserved", "F117 - Reserved", "F118 - Reserved", "F119 - Reserved", "F120 - Reserved", "F121 - Reserved", "F122 - Reserved", "F123 - Reserved", "F124 - Reserved", "F125 - Reserved", "F126 - Reserved", "F127 - Reserved", "F128 - Reserved", "E01 - 系統過周波数", "E02 - 系統不足周波数", "E03 - 単独運転受動的方式検出", "E04 - 単独運転能動的方式検出", "E05 - 単独運転能動的方式検出", "E06 - 系統位相ずれ検出", "E07 - 系統電圧歪率異常", "E08 - 系統接続不良", "E09 - 系統未接続", "E10 - 系統不足電圧", "E11 - 系統過電圧", "E12 - 系統過電圧", "E13 - 系統過電圧", "E14 - 相間過電圧", "E15 - 系統不足電圧", "E16 - 系統過電圧", "E17 - 系統過電圧", "E18 - 系統過電圧", "E19 - Reserved", "E20 - 系統不足電圧", "E21 - 系統過電圧", "E22 - 系統過電圧", "E23 - 系統過電圧", "E24 - Reserved", "E25 - EPO動作中", "E26 - 系統過周波数", "E27 - 系統不足周波数", "E28 - 系統不足電圧", "E29 - 太陽電池過電圧", "E30 - 太陽電池過電圧", "E31 - 太陽電池過電圧", "E32 - Reversed", "E33 - Reserved", "E34 - 絶縁異常", "E35 - 地絡過電圧", "E36 - Reserved", "E37 - Reserved", "E38 - Reserved", "E39 - Reserved", "E40 - Reserved", "E41 - Reserved", "E42 - Reserved", "E43 - Reserved", "E44 - Reserved", "E45 - Reserved", "E46 - Reserved", "E47 - Reserved", "E48 - Reserved", "E49 - Reserved", "E50 - Reserved", "E51 - Reserved", "E52 - Reserved", "E53 - Reserved", "E54 - Reserved", "E55 - Reserved", "E56 - Reserved", "E57 - Reserved", "E58 - Reserved", "E59 - Reserved", "E60 - Reserved", "E61 - Reserved", "E62 - Reserved", "E63 - Reserved", "E64 - Reserved", "E65 - Reserved", "E66 - Reserved", "E67 - Reserved", "E68 - Reserved", "E69 - Reserved", "E70 - Reserved", "E71 - Reserved", "E72 - Reserved", "E73 - Reserved", "E74 - Reserved", "E75 - Reserved", "E76 - Reserved", "E77 - Reserved", "E78 - Reserved", "E79 - Reserved", "E80 - Reserved", "W01 - 太陽電池不足電圧", "W02 - 太陽電池不足電圧", "W03 - Reserved", "W04 - PIDリレー異常", "W05 - PIDリレー過電流", "W06 - Reserved", "W07 - 出力抑制", "W08 - ストリング異常検出", "W09 - 内部ファン異常", "W10 - ドアーオープン", "W11 - ファン異常", "W12 - Reserved", "W13 - Reserved", "W14 - EPO動作中", "W15 - SPD異常", "W16 - Reserved", "W17 - DC SPD異常", "W18 - AC SPD異常", "W19 - Aux Power異常", "W20 - 自立運転操作警告", "W21 - Reserved", "W22 - ストリング監視通信異常", "W23 - DC配線異常", "W24 - 外部接点 1", "W25 - 外部接点 2", "W26 - 蓄電池モジュール異常警告", "W27 - 蓄電池充放電抑制", "W28 - Reserved", "W29 - Reserved", "W30 - Reserved", "W31 - DC SW Fault 1", "W32 - DC SW Fault 2" };
            // Slots 79 to 95 (ids 80 to 96, texts F80 to F96) are all reserved here, while English
            // names each of them, so in German those events show only their F number. Reserved
            // slots mix two placeholder words: some use the German word and others the English
            // "Reserved", such as F49 and F105 to F111. A text search for one word misses the
            // other.
            string[] DE_NAME = { "F01 - Phase L1: DC-Einspeisung", "F02 - Phase L2: DC-Einspeisung", "F03 - Phase L2: DC-Einspeisung", "F04 - DC-Einspeisung Gesamt", "F05 - Übertemperatur am NTC-Temperaturensor gemessen", "F06 - Ausfall des NTC-Temperatursensors", "F07 - Untertemperatur am NTC-Temperaturensor erkannt", "F08 - Kühlkörper NTC1 Stromkreisausfall", "F09 - Kühlkörper NTC2 Stromkreisausfall", "F10 - Kühlkörper NTC3 Stromkreisausfall", "F11 - Übertemperatur an der Wechselrichterdrossel", "F12 - Relais offen (Standalone)", "F13 - Relais offen", "F14 - Firmware-Inkompatibilität", "F15 - ADC V_grid/V_st/I_out Polarisierungsfehler", "F16 - ADC V_in/V_bus Polarisierungsfehler", "F17 - ADC I_in/I_boost Polarisierungsfehler", "F18 - ADC V_grid Polarisierungsfehler", "F19 - ADC I_out_dc Polarisierungsfehler", "F20 - Anormaler Wirkungsgrad", "F21 - Lüfterausfall", "F22 - Interner Kommunikationsfehler (redundant)", "F23 - Interner Kommunikationsfehler (Display)", "F24 - Fehlerstrom über Nennwert", "F25 - Isolation", "F26 - Dreiphasen-Stromunsymmetrie", "F27 - RCMU Stromkreisausfall", "F28 - Test - Relais geschlossen", "F29 - Test - Relais offen", "F30 - Unsymmetrische Spannung am DC-Bus", "F31 - Überspannung am DC-Bus positiv", "F32 - Unterspannung am DC-Bus positiv", "F33 - Überspannung am DC-Bus negativ", "F34 - Unterspannung am DC-Bus negativ", "F35 - Spannung des DC-Bus über Nennwert", "F36 - Ausgangsstrom an Phase L1: Überschreitung des Grenzwerts für transiente Ströme", "F37 - Ausgangsstrom an Phase L1: Überschreitung des Grenzwerts für den Ausgangsstrom ", "F38 - Ausgangsstrom an Phase L2: Überschreitung des Grenzwerts für transiente Ströme", "F39 - Ausgangsstrom an Phase L2: Überschreitung des Grenzwerts für den Ausgangsstrom ", "F40 - Ausgangsstrom an Phase L3: Überschreitung des Grenzwerts für transiente Ströme", "F41 - Ausgangsstrom an Phase L3: Überschreitung des Grenzwerts für den Ausgangsstrom ", "F42 - CT-Sensor Ausfall (A)", "F43 - CT-Sensor Ausfall (B)", "F44 - CT-Sensor Ausfall (C)", "F45 - HW OOCP Schaltkreis", "F46 - Ausfall des Wechselrichters", "F47 - Überspannung (Standalone)", "F48 - Überlast (Standalone)", "F49 - Reserved", "F50 - Ausfall der Phasennulldurchgangsdetektionsschaltung", "F51 - Reserviert", "F52 - Reserviert", "F53 - Reserviert", "F54 - Reserviert", "F55 - Thermosicherung offen", "F56 - Hardware-Inkompatibilität", "F57 - Ausfall der AC-Hilfsstromversorgung", "F58 - Fehler in der Lichtbogenerkennungsschaltung", "F59 - Störlichtbogen erfasst", "F60 - DC1: Stromstärke zu hoch", "F61 - DC2: Stromstärke zu hoch", "F62 - DC3: Stromstärke zu hoch", "F63 - DC4: Stromstärke zu hoch", "F64 - Reserviert", "F65 - Reserviert", "F66 - Reserviert", "F67 - Reserviert", "F68 - Reserviert", "F69 - Reserviert", "F70 - DC1: Transiente Ströme zu hoch", "F71 - DC2: Transiente Ströme zu hoch", "F72 - DC3: Transiente Ströme zu hoch", "F73 - DC4: Transiente Ströme zu hoch", "F74 - Fehler bei externer Kommunikation", "F75 - Reserviert", "F76 - Ausfall DC-Relais", "F77 - Fehler Externer CT", "F78 - Reserviert", "F79 - Reserviert", "F80 - Reserviert", "F81 - Reserviert", "F82 - Reserviert", "F83 - Reserviert", "F84 - Reserviert", "F85 - Reserviert", "F86 - Reserviert", "F87 - Reserviert", "F88 - Reserviert", "F89 - Reserviert", "F90 - Reserviert", "F91 - Reserviert", "F92 - Reserviert", "F93 - Reserviert", "F94 - Reserviert", "F95 - Reserviert", "F96 - Reserviert", "F97 - Batterie Überspannung", "F98 - Batterie Unterspannung", "F99 - Batterietemperatur zu hoch", "F100 - Batterietemperatur zu niedrig", "F101 - Batteriestrom zu hoch", "F102 - Spannung der Batteriezellen unterschiedlich", "F103 - Temporärer Batterieausfall", "F104 - Dauerhafter Batterieausfall", "F105 - Reserved", "F106 - Reserved", "F107 - Reserved", "F108 - Reserved", "F109 - Reserved", "F110 - Reserved", "F111 - Reserved", "F112 - Fehler bei der Kommunikation mit der Batterie", "F113 - Reserved", "F114 - Fail safe", "F115 - Reserved", "F116 - Reserved", "F117 - Reserved", "F118 - Reserved", "F119 - Reserved", "F120 - Reserved", "F121 - Reserved", "F122 - Reserved", "F123 - Reserved", "F124 - Reserved", "F125 - Reserved", "F126 - Reserved", "F127 - Reserved", "F128 - Reserved", "E01 - Frequenz zu hoch", "E02 - Frequenz zu niedrig", "E03 - Anti_Passive", "E04 - Anti_OFR", "E05 - Anti_UFR", "E06 - Phasensprung", "E07 - Netzqualität", "E08 - Keine Verbindung zum AC-Netz möglich", "E09 - Kein Netz", "E10 - Phase L1: Spannung liegt unterhalb des Nennspannungsbereichs", "E11 - Phase L1: Spannung liegt oberhalb des Nennspannungsbereichs", "E12 - Phase L1: Bereich der transiente Überspannung überschritten", "E13 - Phase L1: Bereich der langsamen Überspannung überschritten", "E14 - LN_OVR", "E15 - Phase L2: Spannung liegt unterhalb des Nennspannungsbereichs", "E16 - Phase L2: Spannung liegt oberhalb des Nennspannungsbereichs", "E17 - Phase L2: Bereich der transiente Überspannung überschritten", "E18 - Phase L2: Bereich der langsamen Überspannung überschritten", "E19 - Frequenzabweichung", "E20 - Phase L3: Spannung liegt unterhalb des Nennspannungsbereichs", "E21 - Phase L3: Spannung liegt oberhalb des Nennspannungsbereichs", "E22 - Phase L3: Bereich der transiente Überspannung überschritten", "E23 - Phase L3: Bereich der langsamen Überspannung überschritten", "E24 - Reserviert", "E25 - Externe Abschaltung (Not-Aus, EPO)", "E26 - Bereich Langsame Überfrequenz", "E27 - Bereich Langsame Unterfrequenz", "E28 - Bereich Langsame Unterspannung", "E29 - DC-Eingangsspannung zu hoch (Standalone)", "E30 - DC-Eingangsspannung zu hoch ", "E31 - DC-Eingangsspannung zu hoch ", "E32 - L und N vertauscht", "E33 - AC-Kurzschluss", "E34 - Isolation", "E35 - Reserved", "E36 - Reserved", "E37 - Reserved", "E38 - Reserviert", "E39 - Reserviert", "E40 - Reserviert", "E41 - Reserviert", "E42 - Reserviert", "E43 - Reserviert", "E44 - Reserviert", "E45 - Reserviert", "E46 - Reserviert", "E47 - Reserviert", "E48 - Reserviert", "E49 - Reserviert", "E50 - Reserviert", "E51 - Reserviert", "E52 - Reserviert", "E53 - Reserviert", "E54 - Reserviert", "E55 - Reserviert", "E56 - Reserviert", "E57 - Reserviert", "E58 - Reserviert", "E59 - Reserviert", "E60 - Reserviert", "E61 - Reserviert", "E62 - Reserviert", "E63 - Reserviert", "E64 - Reserviert", "E65 - Reserviert", "E66 - Reserviert", "E67 - Reserviert", "E68 - Reserviert", "E69 - Reserviert", "E70 - Reserviert", "E71 - Reserviert", "E72 - Reserviert", "E73 - Reserviert", "E74 - Reserviert", "E75 - Reserviert", "E76 - Reserviert", "E77 - Reserviert", "E78 - Reserviert", "E79 - Reserviert", "E80 - Reserviert", "W01 - DC1 Unterspannung", "W02 - DC2 Unterspannung", "W03 - Vst instabil", "W04 - Fehler PID-Relais", "W05 - PID Überstrom", "W06 - Reserviert", "W07 - Abregelung (De-rating)", "W08 - Reserviert", "W09 - Fehler Interner Lüfter", "W10 - Tür ist offen", "W11 - Lüfterfehler", "W12 - Kommunikationsfehler String-Bus", "W13 - Kommunikationsfehler Transformator", "W14 - Externe Abschaltung durch Nutzer", "W15 - Überspannungsableiter", "W16 - Isolation", "W17 - DC-Überspannung", "W18 - AC-Überspannung", "W19 - Fehler DC-Hilfsspannung", "W20 - Standalone Nachtmodus abgeschaltet", "W21 - Reserved", "W22 - String COMM Fault", "W23 - String Current Low", "W24 - External Fault 1", "W25 - External Fault 2", "W26 - Battery Alarm", "W27 - Battery Derating", "W28 - Reserved", "W29 - Reserved", "W30 - Reserved", "W31 - DC SW Fault 1", "W32 - DC SW Fault 2" };
            // As in the German table, F81 to F96 are reserved here, and F80 uses the English
            // placeholder while its neighbours use the French one. Most entries are French, but
            // F114 and W21 to W32 are English and identical to the same slots in the other tables.
            string[] FR_NAME = { "F01 - Injection de courant DC (L1)", "F02 - Injection de courant DC (L2)", "F03 - Injection de courant DC (L3)", "F04 - Injection de DC Total", "F05 - Surchauffe détectée sur le capteur de température NTC", "F06 - Défaut de capteur de température NTC", "F07 - Température basse détectée sur le capteur de température NTC", "F08 - Défaut du circuit de mesure de T n°1, sur dissipateur thernique", "F09 - Défaut du circuit de mesure de T n°2, sur dissipateur thernique", "F10 - Défaut du circuit de mesure de T n°3, sur dissipateur thernique", "F11 - Surchauffe de l'inducatnce du circuit de l'onduleur", "F12 - Relais ouvert (mode autonome)", "F13 - Relais ouvert", "F14 - Incompatibilité de Firmware", "F15 - CAN V_grid/V_st/I_out Erreur de polarisation", "F16 - CAN V_in/V_bus Erreur de polarisation", "F17 - CAN I_in/I_boost Erreur de polarisation", "F18 - CAN V_grid Erreur de polarisation", "F19 - CAN I_out_dc Erreur de polarisation", "F20 - Rendement anormal", "F21 - Panne de ventilateur", "F22 - Erreur de communication interne ( block : redondant)", "F23 - Erreur de communication interne ( block : display)", "F24 - Dépassement du niveau de courant résiduel autorisé", "F25 - Isolation", "F26 - Déséquilibre de courant triphasé", "F27 - Panne du circuit de détection de courant différentiel", "F28 - Test - relais fermé", "F29 - Test - relais ouvert", "F30 - Déséquilibre des tensions du bus CC ", "F31 - Sur-tension au niveau de la composante positive du bus CC", "F32 - Sous-tension au niveau de la composante positive du bus CC", "F33 - Sur-tension au niveau de la composante négative du bus CC", "F34 - Sous-tension au niveau de la composante négative du bus CC", "F35 - Tension du bus supérieure à la valeur nominale", "F36 - Courant de sortie : dépassement du seuil normal de courants transitoires (L1)", "F37 - Sur intensité du courant de sortie (L1)", "F38 - Courant de sortie : dépassement du seuil normal de courants transitoires (L2)", "F39 - Sur intensité du courant de sortie (L2)", "F40 - Courant de sortie : dépassement du seuil normal de courants transitoires (L3)", "F41 - Sur intensité du courant de sortie (L3)", "F42 - Défaillance Thermocouple (A)", "F43 - Défaillance Thermocouple (B)", "F44 - Défaillance Thermocouple (C)", "F45 - Circuit HW OOCP", "F46 - Défaillance du circuit onduleur", "F47 - Défaut de surtension de sortie (mode autonome)", "F48 - Sur-charge de la sortie (mode autonome)", "F49 - Reserved", "F50 - Défaillance du circuit de détection du passage à zero de la phase", "F51 - Reserved", "F52 - Reserved", "F53 - Reserved", "F54 - Reserved", "F55 - Ouverture des protections thermiques", "F56 - Problème de comptabilité matérielle", "F57 - Panne d'alimentation auxiliaire CA", "F58 - Défaut du crircuit de détection des arcs électriques", "F59 - Arc électrique détecté", "F60 - Surintensité du courant de DC1", "F61 - Surintensité du courant de DC2", "F62 - Surintensité du courant de DC3", "F63 - Surintensité du courant de DC4", "F64 - Réservé", "F65 - Réservé", "F66 - Réservé", "F67 - Réservé", "F68 - Réservé", "F69 - Réservé", "F70 - Dépassement du niveau nominal des courants transitoires du DC1", "F71 - Dépassement du niveau nominal des courants transitoires du DC2", "F72 - Dépassement du niveau nominal des courants transitoires du DC3", "F73 - Dépassement du niveau nominal des courants transitoires du DC4", "F74 - Erreur de communication externe", "F75 - Réservé", "F76 - Défaillance du relais DC", "F77 - Défaillance du themocouple de mesure de température exterieure", "F78 - Reserved", "F79 - Reserved", "F80 - Reserved", "F81 - Réservé", "F82 - Réservé", "F83 - Réservé", "F84 - Réservé", "F85 - Réservé", "F86 - Réservé", "F87 - Réservé", "F88 - Réservé", "F89 - Réservé", "F90 - Réservé", "F91 - Réservé", "F92 - Réservé", "F93 - Réservé", "F94 - Réservé", "F95 - Réservé", "F96 - Réservé", "F97 - Surtension de la batterie", "F98 - Sous-tension de la batterie", "F99 - Surchauffe de la batterie", "F100 - Température de la batterie trop basse", "F101 - Surintensité de la batterie", "F102 - Déséquilibre des tensions des cellules de la batterie", "F103 - Défaut intermittent de la batterie", "F104 - Défaillance permanente de la batterie", "F105 - Réservé", "F106 - Réservé", "F107 - Réservé", "F108 - Réservé", "F109 - Réservé", "F110 - Réservé", "F111 - Réservé", "F112 - Erreur de communication avec la batterie", "F113 - Réservé", "F114 - Fail safe", "F115 - Réservé", "F116 - Réservé", "F117 - Réservé", "F118 - Réservé", "F119 - Réservé", "F120 - Réservé", "F121 - Réservé", "F122 - Réservé", "F123 - Réservé", "F124 - Réservé", "F125 - Réservé", "F126 - Réservé", "F127 - Réservé", "F128 - Réservé", "E01 - Sortie de la plage de fréquence", "E02 - En dessous de la plage de fréquence", "E03 - Détection passive de l'Ilotage", "E04 - Détection d'une fluctuation haute de fréquence : OFR ", "E05 - Détection d'une fluctuation basse de fréquence : UFR ", "E06 - Saut de phase", "E07 - Qualité du réseau", "E08 - Echec de connexion au réseau AC", "E09 - Pas de réseau", "E10 - Phase L1 : Tension basse de la plage nominale", "E11 - Phase L1 : Tension haute de la plage nominale ", "E12 - Phase L1 : Niveau haut de la plage de transitoires autorisé", "E13 - Phase L1 : Tension haute, de la plage à moyenne glissant", "E14 - LN_OVR", "E15 - Tension basse de la plage nominale (phase L2)", "E16 - Tension haute de la plage nominale (phase L2)", "E17 - Niveau haut de la plage de transitoires autorisé (phase L2)", "E18 - Tension haute, de la plage à moyenne glissant (phase L2)", "E19 - Fréquence Anormale", "E20 - Tension basse de la plage nominale (phase L3)", "E21 - Tension haute de la plage nominale (phase L3)", "E22 - Niveau haut de la plage de transitoires autorisé (phase L3)", "E23 - Tension haute, de la plage à moyenne glissante (phase L3)", "E24 - Réservé", "E25 - EPO (Control Externe de production de puissance)", "E26 - Freq. haute, de la plage à moyenne glissante", "E27 - Freq. basse, de la plage à moyenne glissante", "E28 - Tension basse, de la plage à moyenne glissante", "E29 - Tension d'entrée DC trop élevée (autonome)", "E30 - Tension d'entrée DC trop élevée", "E31 - Tension d'entrée DC trop élevée", "E32 - L/N Inversé", "E33 - AC court", "E34 - Isolation", "E35 - Réservé", "E36 - Réservé", "E37 - Réservé", "E38 - Réservé", "E39 - Réservé", "E40 - Réservé", "E41 - Réservé", "E42 - Réservé", "E43 - Réservé", "E44 - Réservé", "E45 - Réservé", "E46 - Réservé", "E47 - Réservé", "E48 - Réservé", "E49 - Réservé", "E50 - Réservé", "E51 - Réservé", "E52 - Réservé", "E53 - Réservé", "E54 - Réservé", "E55 - Réservé", "E56 - Réservé", "E57 - Réservé", "E58 - Réservé", "E59 - Réservé", "E60 - Réservé", "E61 - Réservé", "E62 - Réservé", "E63 - Réservé", "E64 - Réservé", "E65 - Réservé", "E66 - Réservé", "E67 - Réservé", "E68 - Réservé", "E69 - Réservé", "E70 - Réservé", "E71 - Réservé", "E72 - Réservé", "E73 - Réservé", "E74 - Réservé", "E75 - Réservé", "E76 - Réservé", "E77 - Réservé", "E78 - Réservé", "E79 - Réservé", "E80 - Réservé","W01 - DC1 Sous-tension", "W02 - DC2 Sous-tension", "W03 - Vst instable", "W04 - Erreur relais PID", "W05 - PID Surintensité de courant", "W06 - Réservé", "W07 - Déclassement", "W08 - Réservé", "W09 - Erreur Ventilateur interne", "W10 - Porte ouverte", "W11 - Panne de ventilateur", "W12 - Erreur de communication sur le bus", "W13 - Erreur de communication avec le transformateur", "W14 - Arrêt initié avec usage EPO", "W15 - Parasurtenseurs", "W16 - Isolation", "W17 - Surtension DC", "W18 - surtension AC", "W19 - Erreur Tension auxiliaire DC", "W20 - Mode nuit autonome désactivé", "W21 - Reserved", "W22 - String COMM Fault", "W23 - String Current Low", "W24 - External Fault 1", "W25 - External Fault 2", "W26 - Battery Alarm", "W27 - Battery Derating", "W28 - Reserved", "W29 - Reserved", "W30 - Reserved", "W31 - DC SW Fault 1", "W32 - DC SW Fault 2" };
            // Stays empty when Global.LanguageSet is outside 0 to 4, because the switch below has
            // no default branch. Such a setting gives "" for every id rather than falling back to
            // English text.
            string bufferstr = "";
            // Global.LanguageSet is read on every call, so a language change takes effect on the
            // next call with no reset. All five branches share the same three-way split on
            // eventid. They differ only in the table they index and, for case 4, in the
            // placeholder word used for ids outside the tables.
            switch (Global.LanguageSet)
            {
                case 0:
                    //English
                    if (eventid <= 0)
                    {
                        // Zero and negative ids skip the tables, which keeps eventid - 1 from
                        // going negative. The id is printed as is, without zero padding: 0 gives
                        // "F0 - Reserved" and -5 gives "F-5 - Reserved". This differs from the
                        // two-digit "F01" style the table entries use.
                        bufferstr = "F" + eventid.ToString() + " - Reserved";
                    }
                    else if (eventid >= 1 && eventid <= 240)
                    {
                        // Ids are 1-based and slots are 0-based. Slots 0 to 127 hold F01 to F128,
                        // slots 128 to 207 hold E01 to E80, and slots 208 to 239 hold W01 to W32.
                        // Example: id 1 gives "F01 - DC Injection", id 129 gives "E01 - AC Freq
                        // High" and id 209 gives "W01 - DC  Voltage Low".
                        bufferstr = ENGEV_NAME[(eventid - 1)];
                    }
                    else
                    {
                        // Ids above 240 never read a table. The text is built from the raw id, not
                        // from a W number: 241 gives "W241 - Reserved" and 300 gives "W300 -
                        // Reserved". The bound of 240 stops at slot 239, which is W32, so id 240
                        // is the last id that returns table text.
                        bufferstr = "W" + eventid.ToString() + " - Reserved";
                    }
                    break;

                // The placeholders built in this branch stay English ("Reserved"). An id of 0 or
                // less, or above 240, therefore shows English words even with CH_NAME selected.
                // Only case 4 localizes these built texts.
                case 1:
                    //台湾    
                    if (eventid <= 0)
                    {
                        bufferstr = "F" + eventid.ToString() + " - Reserved";
                    }
                    else if (eventid >= 1 && eventid <= 240)
                    {
                        // Uses the same slot arithmetic as the English branch. Id 147 reads slot
                        // 146, which is named in this table but is "E19 - Reserved" in English.
                        bufferstr = CH_NAME[(eventid - 1)];
                    }
                    else
                    {
                        // Id 241 gives "W241 - Reserved", the same text as the English branch,
                        // because the raw id is printed and no table is read.
                        bufferstr = "W" + eventid.ToString() + " - Reserved";
                    }
                    break;

                case 2:
                    //German   
                    if (eventid <= 0)
                    {
                        // Non-positive ids give the English placeholder here too, so 0 gives "F0 -
                        // Reserved" rather than the German word that DE_NAME uses for most of its
                        // reserved slots.
                        bufferstr = "F" + eventid.ToString() + " - Reserved";
                    }
                    else if (eventid >= 1 && eventid <= 240)
                    {
                        // Example: id 80 reads slot 79, which is "F80 - Reserviert" here but "F80
                        // - DC RLY Short" in English. The same event can appear named in one
                        // language and reserved in another.
                        bufferstr = DE_NAME[(eventid - 1)];
                    }
                    else
                    {
                        bufferstr = "W" + eventid.ToString() + " - Reserved";
                    }
                    break;
 
                 case 3:
                    //France
                    if (eventid <= 0)
                    {
                        // Uses the same check as the other branches, and the French placeholder
                        // word is not used for these ids, so -1 gives "F-1 - Reserved".
                        bufferstr = "F" + eventid.ToString() + " - Reserved";
                    }
                    else if (eventid >= 1 && eventid <= 240)
                    {
                        // Example: id 81 reads slot 80, which is "F81 - Réservé" here, while the
                        // English table names that slot "F81 - DC RLY Open".
                        bufferstr = FR_NAME[(eventid - 1)];
                    }
                    else
                    {
                        // Ids above 240 print in English here too: 300 gives "W300 - Reserved",
                        // while FR_NAME itself writes most reserved slots as "Réservé".
                        bufferstr = "W" + eventid.ToString() + " - Reserved";
                    }
                    break;

                // This is the only branch whose built placeholders are localized, both for ids of
                // 0 or less and for ids above 240. Every other branch, including the CH, DE and FR
                // ones, uses the English "Reserved" for those ids.
                case 4:
                    //Japan
                    if (eventid <= 0)
                    {
                        // Example: id 0 gives "F0 - 予約済み". The JA_NAME table itself keeps the
                        // English "Reserved" for its own reserved slots, such as F46, so the two
                        // placeholder forms appear side by side in this language.
                        bufferstr = "F" + eventid.ToString() + " - 予約済み";
                    }
                    else if (eventid >= 1 && eventid <= 240)
                    {
                        // Example: id 163 reads slot 162, "E35 - 地絡過電圧", a slot that the CH, DE
                        // and FR tables leave reserved.
                        bufferstr = JA_NAME[(eventid - 1)];
                    }
                    else
                    {
                        // Ids above 240 give "W<id> - 予約済み" with the raw id, e.g. "W241 - 予約済み".
                        bufferstr = "W" + eventid.ToString() + " - 予約済み";
                    }
                    break;
            }
            // Returns "" only when Global.LanguageSet matched no case. Every matched branch sets a
            // non-empty string on each of its three paths.
            return bufferstr;
        }
        //---------Inverter event message

        //---------WiFi & WPS Message
        public static string WiFi_EventMessage(int eventid)
        {
            // Converts one wider Wi-Fi event id to English text and, unlike the other Wi-Fi
            // lookups, reads no language setting. Three groups of ids are handled: 3072 to 3088,
            // small ids from 2 to 75, and ids from 47895 up. Every other id returns the default
            // text. All cases and the default assign non-empty text, so this empty start is always
            // replaced.
            string bufferstr = "";
            // The switch uses the full int, so an id must match exactly. There is no masking or
            // range test, and an id one away from a listed case falls to the default.
            switch (eventid)
            {

                // Ids 3072 to 3088 run in the same order as cloud event codes 0 to 16 of
                // WiFi_Event_LowByte_MSG, so id 3072 + n carries the same message as cloud code n.
                // Example: 3081 - 3072 = 9, and both give "Tariff Error". Cloud codes 17 to 20
                // have no id in this group, so 3089 to 3092 give the default text.
                case 3072://update pass
                    bufferstr = "Update Pass";
                    break;
                case 3073://update pass 資料格式錯誤
                    bufferstr = "Data Format Error";
                    break;
                case 3074://update pass email格式錯誤
                    bufferstr = "Email Error";
                    break;
                case 3075://update pass 密碼格式錯誤
                    bufferstr = "Password Error";
                    break;
                // The capitalization differs from the cloud table: "SN error" here against "SN
                // Error" there, and "MAC error" against "MAC Error". The two methods therefore
                // don't return identical strings for the same event, which matters to any exact
                // comparison.
                case 3076://update pass sn 錯誤
                    bufferstr = "SN error";
                    break;
                case 3077://update pass MAC錯誤
                    bufferstr = "MAC error";
                    break;
                case 3078://update pass Plant Name
                    bufferstr = "Plant Name Error";
                    break;
                case 3079://update pass Inverter Type
                    bufferstr = "Inverter Type Error";
                    break;
                case 3080://update pass Capacity 錯誤
                    bufferstr = "Capacity Error";
                    break;
                case 3081://update pass Tariff 錯誤
                    bufferstr = "Tariff Error";
                    break;
                case 3082://update pass id 錯誤
                    bufferstr = "ID Error";
                    break;
                case 3083://update pass Informed Email 錯誤
                    bufferstr = "Informed Email Error";
                    break;
                case 3084://update pass Latitude/Longitude 錯誤
                    bufferstr = "Latitude/Longitude Error";
                    break;
                case 3085://update pass Plant Type 錯誤
                    bufferstr = "Plant Type Error";
                    break;
                case 3086://update pass Inverter Num 錯誤
                    bufferstr = "Inverter Num Error";
                    break;
                // 3087 - 3072 = 15 and 3088 - 3072 = 16, so these two ids are cloud codes 15 and
                // 16. Code 16 is the last cloud code this method covers.
                case 3087://update pass 重複異常 
                    bufferstr = "Duplicated Registration";
                    break;
                case 3088://update pass 重複異常plant
                    bufferstr = "Duplicated Registration in Same Plant";
                    break;



                // WPS +
                case 2:
                    // Ids 2 to 75 in this group use the same numbers as the general table that
                    // WiFi_Event_LowByte_MSG uses for command codes 0 to 63, with reworded text in
                    // places. That table also lists code 0, which here falls to the default.
                    // Numbers between the listed ones, such as 7, 11 or 74, also reach the
                    // default.
                    bufferstr = "Scan command issued while module is already associated with an Access Point ";
                    break;
                case 3:
                    bufferstr = "No AP found";
                    break;
                case 4:
                    bufferstr = "Wrong PSK is issued while the module client tries to join an Access Point with WEP security enabled";
                    break;
                case 5:
                    bufferstr = "Invalid band";
                    break;
                case 6:
                    bufferstr = "Association not done or in unassociated state";
                    break;
                case 8:
                    bufferstr = "Deauthentication received from AP";
                    break;
                case 9:
                    bufferstr = "Failed to associate to Access Point during “Join”";
                    break;
                case 10:
                    bufferstr = "Invalid channel";
                    break;
                case 14:
                    // One code carries two numbered causes, so the text lists both. The general
                    // table in WiFi_Event_LowByte_MSG does the same for code 14 but rewords the
                    // second cause, so the two methods show different text for it.
                    bufferstr = "1) Authentication failure during “Join” 2) Unable to find AP during join which was found during scan. ";
                    break;
                case 20:
                    bufferstr = "Wi-Fi Direct or EAP configuration is not done";
                    break;
                case 21:
                    bufferstr = "Memory allocation failed or Store configuration check sum failed";
                    break;
                case 22:
                    bufferstr = "Information is wrong or insufficient in Join command";
                    break;
                case 24:
                    bufferstr = "Push button command given before the expiry of previous push button command.";
                    break;
                case 25:
                    bufferstr = "1) Access Point not found 2) Rejoin failure";
                    break;
                case 26:
                    bufferstr = "Frequency not supported";
                    break;
                case 30:
                    bufferstr = "Unable to start Group Owner negotiation";
                    break;
                case 32:
                    bufferstr = "Unable to join";
                    break;
                case 33:
                    bufferstr = "Command given in incorrect state";
                    break;
                case 35:
                    bufferstr = "Unable to form Access Point";
                    break;
                case 36:
                    bufferstr = "Wrong Scan input parameters supplied to “Scan” command";
                    break;
                case 37:
                    bufferstr = "Command issued during re-join in progress";
                    break;
                case 38:
                    bufferstr = "Wrong parameters the command request";
                    break;
                case 40:
                    // The bound of 8 to 63 bytes exists only as text. This method checks no key;
                    // it only turns the code into words.
                    bufferstr = "PSK length less than 8 bytes or more than 63 bytes";
                    break;
                case 42:
                    bufferstr = "Group Owner negotiation failed in Wi-Fi Direct mode";
                    break;
                case 43:
                    // Code 43 packs two situations into one text joined by a slash. The general
                    // table in WiFi_Event_LowByte_MSG words code 43 differently, so the two
                    // methods show different text for it.
                    bufferstr = "Association between nodes failed in Wi-Fi Direct mode/ WPS Failed due to timeout";
                    break;
                case 44:
                    bufferstr = "If a command is issued by the Host when the module is internally executing auto-join or auto-create";
                    break;
                case 51:
                    bufferstr = "Fixed data rate is not supported by connecting AP.";
                    break;
                case 57:
                    bufferstr = "Wrong PMK length";
                    break;
                case 58:
                    bufferstr = "SSID not present for PMK generation";
                    break;
                case 59:
                    bufferstr = "SSID incorrect for PMK generation(more than 34 bytes)";
                    break;
                case 60:
                    bufferstr = "Band not supported";
                    break;
                case 64:
                    bufferstr = "WEP key not given";
                    break;
                case 66:
                    bufferstr = "PSK or PMK not given";
                    break;
                case 67:
                    bufferstr = "Security mode given in join command is invalid";
                    break;
                case 68:
                    bufferstr = "Beacon misscount reaches max beacon miss count(Deauth due to beacon miss )";
                    break;
                case 69:
                    bufferstr = "Deauth received from supplicant";
                    break;
                case 70:
                    bufferstr = "Deauth received from AP after channel switching";
                    break;
                case 71:
                    bufferstr = "Synchronization missed";
                    break;
                case 72:
                    bufferstr = "Authentication timeout occurred";
                    break;
                case 73:
                    bufferstr = "Association timeout";
                    break;
                case 75:
                    bufferstr = "Scanned SSID and SSID given in Join are not matching";
                    break;
                // WPS -

                case 47895:
                    // From here on, each id is 47872 more than an event code of the HTTP table in
                    // WiFi_Event_LowByte_MSG, which serves command codes 0x90 to 0xBF. Example:
                    // 47895 - 47872 = 23 and 48033 - 47872 = 161, matching that table's cases 23
                    // and 161. That table's codes 56 and 225 have no id here, so 47928 and 48097
                    // give the default text.
                    bufferstr = "No more entries found for multicast";
                    break;
                case 48033:
                    // Texts in this run combine a DNS message and an SMTP message for one number.
                    // The HTTP table in WiFi_Event_LowByte_MSG does the same for code 161 and its
                    // neighbours, with reworded text.
                    bufferstr = "No DNS server was specified, SMTP over size mail data";
                    break;
                case 48035:
                    bufferstr = "DNS query failed, SMTP internal error";
                    break;
                case 48036:
                    bufferstr = "Bad DNS address, SMTP server error code received";
                    break;
                case 48040:
                    bufferstr = "Parameter error, SMTP Hello reply error";
                    break;
                case 48042:
                    bufferstr = "SMTP RCPT reply error";
                    break;
                case 48044:
                    // 48044 - 47872 = 172. The HTTP table in WiFi_Event_LowByte_MSG words code 172
                    // as two separate sentences, so these two methods give different text for the
                    // same event.
                    bufferstr = "SMTP data reply errorDNS query failed";
                    break;
                case 48047:
                    bufferstr = "DNS duplicate entry.Empty DNS server list.";
                    break;
                case 48050:
                    bufferstr = "SMTP client not initialized";
                    break;
                case 48051:
                    bufferstr = "DNS IPv6 not suported";
                    break;
                case 48112:
                    // 48112 - 47872 = 240, the highest code in that HTTP table, so this is the
                    // last id of the group.
                    bufferstr = "HTTP/HTTPS password is too long";
                    break;
                case 65390:
                    // Ids in this run are 65280 more than the event codes of the table that
                    // WiFi_Event_LowByte_MSG uses for command codes 0xD0 to 0xFF. Example: 65390 -
                    // 65280 = 110 and 65532 - 65280 = 252. All eleven codes of that table have an
                    // id here.
                    bufferstr = "Invalid operating mode";
                    break;
                case 65391:
                    bufferstr = "JSON not supported";
                    break;
                case 65392:
                    bufferstr = "SSL not supported";
                    break;
                case 65395:
                    // 65395 - 65280 = 115. Codes 113 and 114 are missing from both this group and
                    // the matching table, so ids 65393 and 65394 give the default text.
                    bufferstr = "DHCP server not set in AP mode";
                    break;
                case 65396:
                    bufferstr = "Feature not enabled";
                    break;
                case 65436:
                    bufferstr = "DHCP handshake failure";
                    break;
                case 65437:
                    bufferstr = "DHCP lease time expired";
                    break;
                case 65467:
                    // 65467 - 65280 = 187, and the wording here matches that table's code 187
                    // exactly, unlike several texts in the 47872 group.
                    bufferstr = "Invalid content in the DNS response to the DNS Resolution query";
                    break;
                case 65477:
                    bufferstr = "Station count exceeded max station supported";
                    break;
                case 65528:
                    // 65528 - 65280 = 248. The example in the text is part of the message, not a
                    // check this method performs.
                    bufferstr = "Invalid command (e.g. parameters insufficient or invalid in the command).";
                    break;
                case 65532:
                    bufferstr = "IP configuration failed";
                    break;
                default:
                    // Catches every other id, including 0, 1, 3089 and any negative value, so this
                    // method returns a non-empty string for any input.
                    bufferstr = "Unkown Message";
                    break;
            }
            return bufferstr;
        }

        /// <summary>
        /// Names the command code of a Wi-Fi event. Each name except "Cloud" answers to three codes
        /// that share a low nibble: the base code, the base XOR 0xB0 and the base XOR 0xF0.
        /// Example: 0x14, 0x14 ^ 0xB0 = 0xA4 and 0x14 ^ 0xF0 = 0xE4 all give "Client scan". The
        /// five language branches are identical except that branch 3 names the 0x01 family "Serveur
        /// DNS".
        /// </summary>
        public static string WiFi_Event_HiByte_CMD(int eventid)
        {
            // Returned unchanged when Global.LanguageSet is outside 0 to 4, because the language
            // switch has no default branch.
            string bufferstr = "";
            // Read on every call. The same code gives the same name in every branch except 0x01,
            // 0xB1 and 0xF1, so this switch affects only that one name and the empty result for
            // out-of-range settings.
            switch (Global.LanguageSet)
            {
                case 0:
                    switch (eventid)
                    {
                        // 0x60 has no aliases and no language variant. It is also the code that
                        // WiFi_Event_LowByte_MSG tests first, routing the event code to its cloud
                        // table.
                        case 0x60://cloud傳送 00-15
                            bufferstr = "Cloud";
                            break;
                        // Base codes 0x00 to 0x02 fall in the 0 to 63 range of
                        // WiFi_Event_LowByte_MSG, their 0xB_ aliases in its 0x90 to 0xBF range,
                        // and their 0xF_ aliases in its 0xD0 to 0xFF range. The same command name
                        // here can therefore send an event code to three different event tables
                        // there.
                        case 0x00://http傳送 00-15
                        case 0xB0:
                        case 0xF0:
                            bufferstr = "HTTP post";
                            break;
                        case 0x01:
                        case 0xB1:
                        case 0xF1:
                            bufferstr = "DNS server";
                            break;

                        case 0x02:
                        case 0xB2:
                        case 0xF2:
                            bufferstr = "DNS get";
                            break;

                        // Client commands use base codes 0x10 to 0x18, with aliases 0xA0 to 0xA8
                        // and 0xE0 to 0xE8. Low nibbles 9 to 0xE have no name and reach the
                        // default, while 0x1F has its own case below.
                        case 0x10:
                        case 0xA0:
                        case 0xE0:
                            bufferstr = "Client set_opermode";
                            break;
                        case 0x11:
                        case 0xA1:
                        case 0xE1:
                            bufferstr = "Client band_select";
                            break;

                        case 0x12:
                        case 0xA2:
                        case 0xE2:
                            bufferstr = "Client init";
                            break;
                        case 0x13:
                        case 0xA3:
                        case 0xE3:
                            bufferstr = "Client timeout";
                            break;
                        // 0x14 is also the one client base code that WiFi_Event_LowByte_MSG tests
                        // on its own inside 0 to 63, where it lists only event code 0. The aliases
                        // 0xA4 and 0xE4 instead reach that method's HTTP table and its 0xD0 to
                        // 0xFF table.
                        case 0x14:
                        case 0xA4:
                        case 0xE4:
                            bufferstr = "Client scan";
                            break;
                        case 0x15:
                        case 0xA5:
                        case 0xE5:
                            bufferstr = "Client set_psk";
                            break;

                        case 0x16:
                        case 0xA6:
                        case 0xE6:
                            bufferstr = "Client join";
                            break;
                        case 0x17:
                        case 0xA7:
                        case 0xE7:
                            bufferstr = "Client set_ipconf";
                            break;
                        case 0x18:
                        case 0xA8:
                        case 0xE8:
                            bufferstr = "Client set_ltcp";
                            break;


                        // AP commands use base codes 0x20 to 0x26, with aliases 0x90 to 0x96 and
                        // 0xD0 to 0xD6. Codes 0x27 to 0x2E have no name and fall to the default,
                        // while 0x2F has its own case below.
                        case 0x20:
                        case 0x90:
                        case 0xD0:
                            bufferstr = "AP set_opermode";
                            break;
                        case 0x21:
                        case 0x91:
                        case 0xD1:
                            bufferstr = "AP band_select";
                            break;
                        case 0x22:
                        case 0x92:
                        case 0xD2:
                            bufferstr = "AP init";
                            break;


                        case 0x23:
                        case 0x93:
                        case 0xD3:
                            bufferstr = "AP set_ipconf";
                            break;
                        case 0x24:
                        case 0x94:
                        case 0xD4:
                            bufferstr = "AP set_apconf";
                            break;
                        case 0x25:
                        case 0x95:
                        case 0xD5:
                            bufferstr = "AP join";
                            break;
                        case 0x26:
                        case 0x96:
                        case 0xD6:
                            bufferstr = "AP set_ltcp";
                            break;


                        // 0x1F is 31 and 0x2F is 47, the two codes for which
                        // WiFi_Event_LowByte_MSG returns "Client pass", "AP pass" and the user
                        // connect and disconnect texts. Here both give an empty name and have no
                        // aliases, so for these codes only the event text carries content.
                        case 0x1F:

                            bufferstr = "";
                            break;
                        case 0x2F:

                            bufferstr = "";
                            break;
                        // Any other code returns "Unkown Message", with the same text in every
                        // language branch of this method. Examples are 0x03, 0x19, 0x27, 0x61 and
                        // any negative value.
                        default:
                            bufferstr = "Unkown Message";
                            break;
                    }

                    break;
                // Branch 1 repeats branch 0 case for case with the same English texts. A change to
                // a command name has to be made in all five branches to keep them equal.
                case 1:

                    switch (eventid)
                    {
                        case 0x60://cloud傳送 00-15
                            bufferstr = "Cloud";
                            break;
                        case 0x00://http傳送 00-15
                        case 0xB0:
                        case 0xF0:
                            bufferstr = "HTTP post";
                            break;
                        case 0x01:
                        case 0xB1:
                        case 0xF1:
                            bufferstr = "DNS server";
                            break;

                        case 0x02:
                        case 0xB2:
                        case 0xF2:
                            bufferstr = "DNS get";
                            break;

                        case 0x10:
                        case 0xA0:
                        case 0xE0:
                            bufferstr = "Client set_opermode";
                            break;
                        case 0x11:
                        case 0xA1:
                        case 0xE1:
                            bufferstr = "Client band_select";
                            break;

                        case 0x12:
                        case 0xA2:
                        case 0xE2:
                            bufferstr = "Client init";
                            break;
                        case 0x13:
                        case 0xA3:
                        case 0xE3:
                            bufferstr = "Client timeout";
                            break;
                        case 0x14:
                        case 0xA4:
                        case 0xE4:
                            bufferstr = "Client scan";
                            break;
                        case 0x15:
                        case 0xA5:
                        case 0xE5:
                            bufferstr = "Client set_psk";
                            break;

                        case 0x16:
                        case 0xA6:
                        case 0xE6:
                            bufferstr = "Client join";
                            break;
                        case 0x17:
                        case 0xA7:
                        case 0xE7:
                            bufferstr = "Client set_ipconf";
                            break;
                        case 0x18:
                        case 0xA8:
                        case 0xE8:
                            bufferstr = "Client set_ltcp";
                            break;


                        case 0x20:
                        case 0x90:
                        case 0xD0:
                            bufferstr = "AP set_opermode";
                            break;
                        case 0x21:
                        case 0x91:
                        case 0xD1:
                            bufferstr = "AP band_select";
                            break;
                        case 0x22:
                        case 0x92:
                        case 0xD2:
                            bufferstr = "AP init";
                            break;


                        case 0x23:
                        case 0x93:
                        case 0xD3:
                            bufferstr = "AP set_ipconf";
                            break;
                        case 0x24:
                        case 0x94:
                        case 0xD4:
                            bufferstr = "AP set_apconf";
                            break;
                        case 0x25:
                        case 0x95:
                        case 0xD5:
                            bufferstr = "AP join";
                            break;
                        case 0x26:
                        case 0x96:
                        case 0xD6:
                            bufferstr = "AP set_ltcp";
                            break;


                        case 0x1F:

                            bufferstr = "";
                            break;
                        case 0x2F:

                            bufferstr = "";
                            break;
                        default:
                            bufferstr = "Unkown Message";
                            break;
                    }
                    break;

                // Branch 2 is also a copy of branch 0, so command names stay English with this
                // setting, while EventMessage shows German text.
                case 2:
                    switch (eventid)
                    {
                        case 0x60://cloud傳送 00-15
                            bufferstr = "Cloud";
                            break;
                        case 0x00://http傳送 00-15
                        case 0xB0:
                        case 0xF0:
                            bufferstr = "HTTP post";
                            break;
                        case 0x01:
                        case 0xB1:
                        case 0xF1:
                            bufferstr = "DNS server";
                            break;

                        case 0x02:
                        case 0xB2:
                        case 0xF2:
                            bufferstr = "DNS get";
                            break;

                        case 0x10:
                        case 0xA0:
                        case 0xE0:
                            bufferstr = "Client set_opermode";
                            break;
                        case 0x11:
                        case 0xA1:
                        case 0xE1:
                            bufferstr = "Client band_select";
                            break;

                        case 0x12:
                        case 0xA2:
                        case 0xE2:
                            bufferstr = "Client init";
                            break;
                        case 0x13:
                        case 0xA3:
                        case 0xE3:
                            bufferstr = "Client timeout";
                            break;
                        case 0x14:
                        case 0xA4:
                        case 0xE4:
                            bufferstr = "Client scan";
                            break;
                        case 0x15:
                        case 0xA5:
                        case 0xE5:
                            bufferstr = "Client set_psk";
                            break;

                        case 0x16:
                        case 0xA6:
                        case 0xE6:
                            bufferstr = "Client join";
                            break;
                        case 0x17:
                        case 0xA7:
                        case 0xE7:
                            bufferstr = "Client set_ipconf";
                            break;
                        case 0x18:
                        case 0xA8:
                        case 0xE8:
                            bufferstr = "Client set_ltcp";
                            break;
                        case 0x20:
                        case 0x90:
                        case 0xD0:
                            bufferstr = "AP set_opermode";
                            break;
                        case 0x21:
                        case 0x91:
                        case 0xD1:
                            bufferstr = "AP band_select";
                            break;
                        case 0x22:
                        case 0x92:
                        case 0xD2:
                            bufferstr = "AP init";
                            break;


                        case 0x23:
                        case 0x93:
                        case 0xD3:
                            bufferstr = "AP set_ipconf";
                            break;
                        case 0x24:
                        case 0x94:
                        case 0xD4:
                            bufferstr = "AP set_apconf";
                            break;
                        case 0x25:
                        case 0x95:
                        case 0xD5:
                            bufferstr = "AP join";
                            break;
                        case 0x26:
                        case 0x96:
                        case 0xD6:
                            bufferstr = "AP set_ltcp";
                            break;


                        case 0x1F:

                            bufferstr = "";
                            break;
                        case 0x2F:

                            bufferstr = "";
                            break;
                        default:
                            bufferstr = "Unkown Message";
                            break;
                    }
                    break;
                // Branch 3 differs from branch 0 only at the DNS server codes below. Every other
                // name and the default text are the same English text.
                case 3:
                    switch (eventid)
                    {
                        case 0x60://cloud傳送 00-15
                            bufferstr = "Cloud";
                            break;
                        case 0x00://http傳送 00-15
                        case 0xB0:
                        case 0xF0:
                            bufferstr = "HTTP post";
                            break;
                        case 0x01:
                        case 0xB1:
                        case 0xF1:
                            // This is the only translated command name in the method: 0x01, 0xB1
                            // and 0xF1 give "Serveur DNS" here and "DNS server" in the other four
                            // branches.
                            bufferstr = "Serveur DNS";
                            break;

                        case 0x02:
                        case 0xB2:
                        case 0xF2:
                            bufferstr = "DNS get";
                            break;

                        case 0x10:
                        case 0xA0:
                        case 0xE0:
                            bufferstr = "Client set_opermode";
                            break;
                        case 0x11:
                        case 0xA1:
                        case 0xE1:
                            bufferstr = "Client band_select";
                            break;

                        case 0x12:
                        case 0xA2:
                        case 0xE2:
                            bufferstr = "Client init";
                            break;
                        case 0x13:
                        case 0xA3:
                        case 0xE3:
                            bufferstr = "Client timeout";
                            break;
                        case 0x14:
                        case 0xA4:
                        case 0xE4:
                            bufferstr = "Client scan";
                            break;
                        case 0x15:
                        case 0xA5:
                        case 0xE5:
                            bufferstr = "Client set_psk";
                            break;

                        case 0x16:
                        case 0xA6:
                        case 0xE6:
                            bufferstr = "Client join";
                            break;
                        case 0x17:
                        case 0xA7:
                        case 0xE7:
                            bufferstr = "Client set_ipconf";
                            break;
                        case 0x18:
                        case 0xA8:
                        case 0xE8:
                            bufferstr = "Client set_ltcp";
                            break;


                        case 0x20:
                        case 0x90:
                        case 0xD0:
                            bufferstr = "AP set_opermode";
                            break;
                        case 0x21:
                        case 0x91:
                        case 0xD1:
                            bufferstr = "AP band_select";
                            break;
                        case 0x22:
                        case 0x92:
                        case 0xD2:
                            bufferstr = "AP init";
                            break;


                        case 0x23:
                        case 0x93:
                        case 0xD3:
                            bufferstr = "AP set_ipconf";
                            break;
                        case 0x24:
                        case 0x94:
                        case 0xD4:
                            bufferstr = "AP set_apconf";
                            break;
                        case 0x25:
                        case 0x95:
                        case 0xD5:
                            bufferstr = "AP join";
                            break;
                        case 0x26:
                        case 0x96:
                        case 0xD6:
                            bufferstr = "AP set_ltcp";
                            break;


                        case 0x1F:

                            bufferstr = "";
                            break;
                        case 0x2F:

                            bufferstr = "";
                            break;
                        default:
                            bufferstr = "Unkown Message";
                            break;
                    }
                    break;
                // Branch 4 is identical to branch 0, so command names stay English with this
                // setting, even though EventMessage localizes event texts for it.
                case 4:
                    switch (eventid)
                    {
                        case 0x60://cloud傳送 00-15
                            bufferstr = "Cloud";
                            break;
                        case 0x00://http傳送 00-15
                        case 0xB0:
                        case 0xF0:
                            bufferstr = "HTTP post";
                            break;
                        case 0x01:
                        case 0xB1:
                        case 0xF1:
                            bufferstr = "DNS server";
                            break;

                        case 0x02:
                        case 0xB2:
                        case 0xF2:
                            bufferstr = "DNS get";
                            break;

                        case 0x10:
                        case 0xA0:
                        case 0xE0:
                            bufferstr = "Client set_opermode";
                            break;
                        case 0x11:
                        case 0xA1:
                        case 0xE1:
                            bufferstr = "Client band_select";
                            break;

                        case 0x12:
                        case 0xA2:
                        case 0xE2:
                            bufferstr = "Client init";
                            break;
                        case 0x13:
                        case 0xA3:
                        case 0xE3:
                            bufferstr = "Client timeout";
                            break;
                        case 0x14:
                        case 0xA4:
                        case 0xE4:
                            bufferstr = "Client scan";
                            break;
                        case 0x15:
                        case 0xA5:
                        case 0xE5:
                            bufferstr = "Client set_psk";
                            break;

                        case 0x16:
                        case 0xA6:
                        case 0xE6:
                            bufferstr = "Client join";
                            break;
                        case 0x17:
                        case 0xA7:
                        case 0xE7:
                            bufferstr = "Client set_ipconf";
                            break;
                        case 0x18:
                        case 0xA8:
                        case 0xE8:
                            bufferstr = "Client set_ltcp";
                            break;


                        case 0x20:
                        case 0x90:
                        case 0xD0:
                            bufferstr = "AP set_opermode";
                            break;
                        case 0x21:
                        case 0x91:
                        case 0xD1:
                            bufferstr = "AP band_select";
                            break;
                        case 0x22:
                        case 0x92:
                        case 0xD2:
                            bufferstr = "AP init";
                            break;


                        case 0x23:
                        case 0x93:
                        case 0xD3:
                            bufferstr = "AP set_ipconf";
                            break;
                        case 0x24:
                        case 0x94:
                        case 0xD4:
                            bufferstr = "AP set_apconf";
                            break;
                        case 0x25:
                        case 0x95:
                        case 0xD5:
                            bufferstr = "AP join";
                            break;
                        case 0x26:
                        case 0x96:
                        case 0xD6:
                            bufferstr = "AP set_ltcp";
                            break;


                        case 0x1F:

                            bufferstr = "";
                            break;
                        case 0x2F:

                            bufferstr = "";
                            break;
                        default:
                            bufferstr = "Unkown Message";
                            break;
                    }
                    break;
            }
            // An empty result means one of two things: Global.LanguageSet is outside 0 to 4, or
            // the code is 0x1F or 0x2F.
            return bufferstr;
        }
        /// <summary>
        /// Turns an event code into text, choosing the table by cmd first and by language second.
        /// cmd 0x60 selects the cloud table. cmd 0 to 63 selects a Wi-Fi join table with special
        /// cases 31, 47 and 0x14. cmd 0x90 to 0xBF selects an HTTP, DNS and SMTP table, and 0xD0 to
        /// 0xFF a table of DHCP, DNS and mode codes. Any other cmd, including 0x40 to 0x5F, 0x61 to
        /// 0x8F, 0xC0 to 0xCF and values outside 0 to 0xFF, gives "Unknown Message".
        /// </summary>
        public static string WiFi_Event_LowByte_MSG(int eventid, int cmd)
        {
            // Stays empty when Global.LanguageSet is outside 0 to 4 inside any cmd range. It also
            // stays empty when cmd is 31, 47 or 0x14 and the event code is one those branches
            // don't list.
            string bufferstr = "";
            // This check comes first, but 0x60 (96) lies outside 0 to 63 and every later range, so
            // reordering the checks would not change any result.
            if (cmd == 0x60)//cloud傳送
            {
                switch (Global.LanguageSet)
                {
                    // Branch 0 of the cloud table covers codes 0 to 20 in English. A code's
                    // meaning depends on cmd: code 3 here is "Password Error", while code 3 with
                    // cmd 0x10 reads the general table and gives "No AP (access point) found".
                    case 0:
                        switch (eventid)
                        {
                            case 0:
                                bufferstr = "Update Pass";
                                break;
                            case 1:
                                bufferstr = "Data Format Error";
                                break;
                            case 2:
                                bufferstr = "Email Error";
                                break;
                            case 3:
                                bufferstr = "Password Error";
                                break;
                            case 4:
                                bufferstr = "SN Error";
                                break;
                            case 5:
                                bufferstr = "MAC Error";
                                break;
                            case 6:
                                bufferstr = "Plant Name Error";
                                break;
                            case 7:
                                bufferstr = "Inverter Type Error";
                                break;
                            case 8:
                                bufferstr = "Capacity Error";
                                break;
                            case 9:
                                bufferstr = "Tariff Error";
                                break;
                            case 10:
                                bufferstr = "ID Error";
                                break;
                            case 11:
                                bufferstr = "Informed Email Error";
                                break;
                            case 12:
                                bufferstr = "Latitude/Longitude Error";
                                break;
                            case 13:
                                bufferstr = "Plant Type Error";
                                break;
                            case 14:
                                bufferstr = "Inverter Num Error";
                                break;
                            case 15:
                                bufferstr = "Duplicated Registration";
                                break;
                            case 16:
                                bufferstr = "Duplicated Registration in Same Plant";
                                break;
                            // Codes 17 to 20 exist only in this table. WiFi_EventMessage stops at
                            // 3088, which is cloud code 16, so these four codes have no wider id
                            // there.
                            case 17:
                                bufferstr = "Account Error";
                                break;
                            case 18:
                                bufferstr = "Registered inverter are more than inverter num";
                                break;
                            case 19:
                                bufferstr = "The inverter ID was assigned twice.";
                                break;
                            case 20:
                                bufferstr = "Currency Error";
                                break;

                            // Any cloud code other than 0 to 20 gives "Unkown Message" in branches
                            // 0, 1 and 4. Branches 2 and 3 give a translated default text instead.
                            default:
                                bufferstr = "Unkown Message";
                                break;
                        }

                        break;
                    // Branch 1 repeats branch 0 word for word, so cloud messages stay English with
                    // this language setting.
                    case 1:
                        switch (eventid)
                        {
                            case 0:
                                bufferstr = "Update Pass";
                                break;
                            case 1:
                                bufferstr = "Data Format Error";
                                break;
                            case 2:
                                bufferstr = "Email Error";
                                break;
                            case 3:
                                bufferstr = "Password Error";
                                break;
                            case 4:
                                bufferstr = "SN Error";
                                break;
                            case 5:
                                bufferstr = "MAC Error";
                                break;
                            case 6:
                                bufferstr = "Plant Name Error";
                                break;
                            case 7:
                                bufferstr = "Inverter Type Error";
                                break;
                            case 8:
                                bufferstr = "Capacity Error";
                                break;
                            case 9:
                                bufferstr = "Tariff Error";
                                break;
                            case 10:
                                bufferstr = "ID Error";
                                break;
                            case 11:
                                bufferstr = "Informed Email Error";
                                break;
                            case 12:
                                bufferstr = "Latitude/Longitude Error";
                                break;
                            case 13:
                                bufferstr = "Plant Type Error";
                                break;
                            case 14:
                                bufferstr = "Inverter Num Error";
                                break;
                            case 15:
                                bufferstr = "Duplicated Registration";
                                break;
                            case 16:
                                bufferstr = "Duplicated Registration in Same Plant";
                                break;
                            case 17:
                                bufferstr = "Account Error";
                                break;
                            case 18:
                                bufferstr = "Registered inverter are more than inverter num";
                                break;
                            case 19:
                                bufferstr = "The inverter ID was assigned twice.";
                                break;
                            case 20:
                                bufferstr = "Currency Error";
                                break;

                            default:
                                bufferstr = "Unkown Message";
                                break;
                        }
                        break;
                    // German branch. Every code from 0 to 20 is translated except 12, which keeps
                    // the English "lat/lon error". Codes 2 and 11 share the same German text, so
                    // the two events look identical on screen in this language.
                    case 2:
                        switch (eventid)
                        {
                            case 0:
                                bufferstr = "Aktualisierung des Passworts";
                                break;
                            case 1:
                                bufferstr = "Datenformatfehler";
                                break;
                            case 2:
                                bufferstr = "Fehler bei E-Mail-Adressse";
                                break;
                            case 3:
                                bufferstr = "Fehler bei Passwort";
                                break;
                            case 4:
                                bufferstr = "Fehler bei Seriennummer";
                                break;
                            case 5:
                                bufferstr = "Fehler bei MAC-Adresse";
                                break;
                            case 6:
                                bufferstr = "Fehler bei Anlagenname";
                                break;
                            case 7:
                                bufferstr = "Fehler bei Wechselrichtertyp";
                                break;
                            case 8:
                                bufferstr = "Fehler bei Anlagenleistung";
                                break;
                            case 9:
                                bufferstr = "Fehler bei Einspeisetarif";
                                break;
                            case 10:
                                bufferstr = "Fehler bei Wechselrichter-ID";
                                break;
                            case 11:
                                bufferstr = "Fehler bei E-Mail-Adressse";
                                break;
                            case 12:
                                bufferstr = "lat/lon error";
                                break;
                            case 13:
                                bufferstr = "Fehler bei Anlagentyp";
                                break;
                            case 14:
                                bufferstr = "Fehler bei Anzahl der Wechselrichter";
                                break;
                            case 15:
                                bufferstr = "Doppelte Registrierung";
                                break;
                            case 16:
                                bufferstr = "Doppelte Registrierung in der gleichen Anlage";
                                break;
                            case 17:
                                bufferstr = "Fehler bei Benutzerkonto";
                                break;
                            case 18:
                                bufferstr = "Die Anzahl der gefundenen Wechselrichter entspricht nicht der angegebenen Anzahl.";
                                break;
                            case 19:
                                bufferstr = "Die Wechselrichter-ID ist doppelt vergeben.";
                                break;
                            case 20:
                                bufferstr = "Fehler bei Währung";
                                break;

                            default:
                                bufferstr = "Unbekannte Nachricht";
                                break;
                        }
                        break;
                    // French branch. Codes 0 to 20 and the default are French, and code 12 uses a
                    // short "lat/lon" form like the German branch.
                    case 3:
                        switch (eventid)
                        {
                            case 0:
                                bufferstr = "Mise à jour du mot de passe";
                                break;
                            case 1:
                                bufferstr = "Erreur de format de données";
                                break;
                            case 2:
                                // Code 2 is the one French-branch text that is not fully French.
                                // Unlike the German branch, codes 2 and 11 have different texts
                                // here.
                                bufferstr = "Error e-mail";
                                break;
                            case 3:
                                bufferstr = "Erreur de mot de passe";
                                break;
                            case 4:
                                bufferstr = "Erreur de Numéro de Série";
                                break;
                            case 5:
                                bufferstr = "Erreur d'adresse MAC";
                                break;
                            case 6:
                                bufferstr = "Erreur de nom de centrale";
                                break;
                            case 7:
                                bufferstr = "Erreur sur le type d'onduleur";
                                break;
                            case 8:
                                bufferstr = "Erreur de capacité";
                                break;
                            case 9:
                                bufferstr = "Erreur de Tarif";
                                break;
                            case 10:
                                bufferstr = "Erreur d'ID";
                                break;
                            case 11:
                                bufferstr = "Erreur sur l'adresse email entrée";
                                break;
                            case 12:
                                bufferstr = "Erreur lat/lon";
                                break;
                            case 13:
                                bufferstr = "Erreur sur le type de centrale";
                                break;
                            case 14:
                                bufferstr = "Erreur sur le numéro d'onduleur";
                                break;
                            case 15:
                                bufferstr = "Duplication de requête d'enregistrement";
                                break;
                            case 16:
                                bufferstr = "Duplication d'enregistrement pour une même centrale";
                                break;
                            case 17:
                                bufferstr = "Erreur de compte";
                                break;
                            case 18:
                                bufferstr = "Le nombre d'onduleurs enregistrés ne correspond pas à la quantité indiquée";
                                break;
                            case 19:
                                bufferstr = "ID utilisé deux fois";
                                break;
                            case 20:
                                bufferstr = "Erreur sur la devise";
                                break;

                            default:
                                bufferstr = "Message inconnu";
                                break;
                        }
                        break;
                    // Branch 4 uses the same English texts as branch 0, so this table gives
                    // English output in three of the five language settings.
                    case 4:
                        switch (eventid)
                        {
                            case 0:
                                bufferstr = "Update Pass";
                                break;
                            case 1:
                                bufferstr = "Data Format Error";
                                break;
                            case 2:
                                bufferstr = "Email Error";
                                break;
                            case 3:
                                bufferstr = "Password Error";
                                break;
                            case 4:
                                bufferstr = "SN Error";
                                break;
                            case 5:
                                bufferstr = "MAC Error";
                                break;
                            case 6:
                                bufferstr = "Plant Name Error";
                                break;
                            case 7:
                                bufferstr = "Inverter Type Error";
                                break;
                            case 8:
                                bufferstr = "Capacity Error";
                                break;
                            case 9:
                                bufferstr = "Tariff Error";
                                break;
                            case 10:
                                bufferstr = "ID Error";
                                break;
                            case 11:
                                bufferstr = "Informed Email Error";
                                break;
                            case 12:
                                bufferstr = "Latitude/Longitude Error";
                                break;
                            case 13:
                                bufferstr = "Plant Type Error";
                                break;
                            case 14:
                                bufferstr = "Inverter Num Error";
                                break;
                            case 15:
                                bufferstr = "Duplicated Registration";
                                break;
                            case 16:
                                bufferstr = "Duplicated Registration in Same Plant";
                                break;
                            case 17:
                                bufferstr = "Account Error";
                                break;
                            case 18:
                                bufferstr = "Registered inverter are more than inverter num";
                                break;
                            case 19:
                                bufferstr = "The inverter ID was assigned twice.";
                                break;
                            case 20:
                                bufferstr = "Currency Error";
                                break;

                            default:
                                bufferstr = "Unkown Message";
                                break;
                        }
                        break;
                }
            }
            else if (cmd >= 0 && cmd <= 63)//cmd= MSG_CFG_AER
            {
                // Within 0 to 63, cmd 31, 47 and 0x14 are tested before the general table. Every
                // other cmd in this range uses that general table, including the HTTP base codes
                // 0x00 to 0x02. All five language branches below hold the same English texts.
                switch (Global.LanguageSet)
                {
                    case 0:
                        // cmd 31 (0x1F) lists only code 0. Any other code leaves the result empty,
                        // because this inner switch has no default branch.
                        if (cmd == 31)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Client pass";
                                    break;
                            }
                        }
                        else if (cmd == 47)
                        {
                            // cmd 47 (0x2F) lists codes 0 to 2. Code 3 or higher leaves the result
                            // empty, because this inner switch has no default branch either.
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "AP pass";
                                    break;

                                // Codes 1 and 2 exist only under cmd 47. The same codes under any
                                // other cmd from 0 to 63 read the general table, where 1 is
                                // unlisted and gives the default text and 2 gives the scan
                                // message.
                                case 1:
                                    bufferstr = "User connect";
                                    break;
                                case 2:
                                    bufferstr = "User disconnect";
                                    break;
                            }
                        }
                        else if (cmd == 0x14)
                        {
                            // cmd 0x14 is 20, the base code that WiFi_Event_HiByte_CMD names
                            // "Client scan". Only code 0 is listed, with the same text as code 0
                            // of the general table. Any other code with this cmd gives "" rather
                            // than the general table's entry: event 3 with cmd 0x14 is empty,
                            // while event 3 with cmd 0x13 is "No AP (access point) found".
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Unable to find AP (access point)";
                                    break;
                            }
                        }
                        else
                        {
                            // This is the general table for the remaining cmd values from 0 to 63.
                            // Unlike the three special cases, it has a default, so unlisted codes
                            // such as 1, 7 or 74 give "Unkown Message" instead of "".
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Unable to find AP (access point)";
                                    break;
                                case 2:
                                    bufferstr = "Scan command issued while module is already associated with an Access Point ";
                                    break;
                                case 3:
                                    bufferstr = "No AP (access point) found";
                                    break;
                                case 4:
                                    bufferstr = "PSK error occured while trying to connect to an access point which is protected with WEP.";
                                    break;
                                case 5:
                                    bufferstr = "Invalid frequency band";
                                    break;
                                case 6:
                                    bufferstr = "Association not done or incomplete";
                                    break;
                                case 8:
                                    bufferstr = "Deauthentication received from AP (Access Point)";
                                    break;
                                case 9:
                                    bufferstr = "Failed to associate to Access Point with“Join”";
                                    break;
                                case 10:
                                    bufferstr = "Invalid channel";
                                    break;
                                case 14:
                                    bufferstr = "1) Authentication failure during “Join” 2) Unable to use \"Join\" to connect to the Access Point which was found during the scan.";
                                    break;
                                case 20:
                                    bufferstr = "Wi-Fi Direct or EAP configuration is not done";
                                    break;
                                case 21:
                                    bufferstr = "Memory allocation failed or check sum error during save operation.";
                                    break;
                                case 22:
                                    bufferstr = "Wrong or incomplete information in \"Join\" command";
                                    break;
                                case 24:
                                    bufferstr = "Previous command is still being processed.";
                                    break;
                                case 25:
                                    bufferstr = "1) Access Point not found 2) Rejoin failure";
                                    break;
                                case 26:
                                    bufferstr = "Frequency not supported";
                                    break;
                                case 30:
                                    bufferstr = "Unable to start Group Owner negotiation";
                                    break;
                                case 32:
                                    bufferstr = "Unable to join";
                                    break;
                                case 33:
                                    bufferstr = "Incomplete command sent.";
                                    break;
                                case 35:
                                    bufferstr = "Unable to form Access Point.";
                                    break;
                                case 36:
                                    bufferstr = "Wrong scan input parameters supplied to \"Scan\" command";
                                    break;
                                case 37:
                                    bufferstr = "\"Join\" command still in progress";
                                    break;
                                case 38:
                                    bufferstr = "Wrong parameters in command";
                                    break;
                                case 40:
                                    bufferstr = "PSK key length less than 8 bytes or more than 63 bytes";
                                    break;
                                case 42:
                                    bufferstr = "Negotiation with Group Owner failed in Wi-Fi Direct mode.";
                                    break;
                                case 43:
                                    bufferstr = "Could connect to Access Point via Wi-Fi Direct or WPS because the Access Point does not respond.";
                                    break;
                                case 44:
                                    bufferstr = "If a command is issued by the Host when the module is internally executing auto-join or auto-create";
                                    break;
                                case 51:
                                    bufferstr = "Fixed data rate is not supported by connecting to the AP (Access Point).";
                                    break;
                                case 57:
                                    bufferstr = "Wrong PMK length";
                                    break;
                                case 58:
                                    bufferstr = "SSID not present for PMK generation";
                                    break;
                                case 59:
                                    bufferstr = "SSID incorrect for PMK generation(more than 34 bytes)";
                                    break;
                                case 60:
                                    bufferstr = "Band not supported";
                                    break;
                                case 64:
                                    bufferstr = "WEP key not entered";
                                    break;
                                case 66:
                                    bufferstr = "PSK or PMK not entered";
                                    break;
                                case 67:
                                    bufferstr = "Security mode given in \"Join\" command is invalid";
                                    break;
                                case 68:
                                    bufferstr = "The connection to the access point has been disconnected (Deauth) since the counter of the Beacon process has reached the maximum value.";
                                    break;
                                case 69:
                                    bufferstr = "\"Deauth\" received from supplicant";
                                    break;
                                case 70:
                                    bufferstr = "\"Deauth\" received from AP (Access Point) after channel switching";
                                    break;
                                case 71:
                                    bufferstr = "Synchronization failed";
                                    break;
                                case 72:
                                    bufferstr = "Authentication timeout occurred";
                                    break;
                                case 73:
                                    bufferstr = "Timeout during connection to the AP (Access Point)";
                                    break;
                                case 75:
                                    bufferstr = "Scanned SSID and SSID given in \"Join\" command do not match.";
                                    break;
                                default:
                                    bufferstr = "Unkown Message";
                                    break;
                            }
                        }
                        break;

                    // Branch 1 holds the same texts as branch 0 for every cmd in this range. That
                    // includes the empty results for unlisted codes under cmd 31, 47 and 0x14.
                    case 1:
                        if (cmd == 31)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Client pass";
                                    break;
                            }
                        }


                        else if (cmd == 47)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "AP pass";
                                    break;


                                case 1:
                                    bufferstr = "User connect";
                                    break;
                                case 2:
                                    bufferstr = "User disconnect";

                                    break;
                            }
                        }
                        else if (cmd == 0x14)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Unable to find AP (access point)";
                                    break;
                            }
                        }
                        else
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Unable to find AP (access point)";
                                    break;
                                case 2:
                                    bufferstr = "Scan command issued while module is already associated with an Access Point ";
                                    break;
                                case 3:
                                    bufferstr = "No AP (access point) found";
                                    break;
                                case 4:
                                    bufferstr = "PSK error occured while trying to connect to an access point which is protected with WEP.";
                                    break;
                                case 5:
                                    bufferstr = "Invalid frequency band";
                                    break;
                                case 6:
                                    bufferstr = "Association not done or incomplete";
                                    break;
                                case 8:
                                    bufferstr = "Deauthentication received from AP (Access Point)";
                                    break;
                                case 9:
                                    bufferstr = "Failed to associate to Access Point with“Join”";
                                    break;
                                case 10:
                                    bufferstr = "Invalid channel";
                                    break;
                                case 14:
                                    bufferstr = "1) Authentication failure during “Join” 2) Unable to use \"Join\" to connect to the Access Point which was found during the scan.";
                                    break;
                                case 20:
                                    bufferstr = "Wi-Fi Direct or EAP configuration is not done";
                                    break;
                                case 21:
                                    bufferstr = "Memory allocation failed or check sum error during save operation.";
                                    break;
                                case 22:
                                    bufferstr = "Wrong or incomplete information in \"Join\" command";
                                    break;
                                case 24:
                                    bufferstr = "Previous command is still being processed.";
                                    break;
                                case 25:
                                    bufferstr = "1) Access Point not found 2) Rejoin failure";
                                    break;
                                case 26:
                                    bufferstr = "Frequency not supported";
                                    break;
                                case 30:
                                    bufferstr = "Unable to start Group Owner negotiation";
                                    break;
                                case 32:
                                    bufferstr = "Unable to join";
                                    break;
                                case 33:
                                    bufferstr = "Incomplete command sent.";
                                    break;
                                case 35:
                                    bufferstr = "Unable to form Access Point.";
                                    break;
                                case 36:
                                    bufferstr = "Wrong scan input parameters supplied to \"Scan\" command";
                                    break;
                                case 37:
                                    bufferstr = "\"Join\" command still in progress";
                                    break;
                                case 38:
                                    bufferstr = "Wrong parameters in command";
                                    break;
                                case 40:
                                    bufferstr = "PSK key length less than 8 bytes or more than 63 bytes";
                                    break;
                                case 42:
                                    bufferstr = "Negotiation with Group Owner failed in Wi-Fi Direct mode.";
                                    break;
                                case 43:
                                    bufferstr = "Could connect to Access Point via Wi-Fi Direct or WPS because the Access Point does not respond.";
                                    break;
                                case 44:
                                    bufferstr = "If a command is issued by the Host when the module is internally executing auto-join or auto-create";
                                    break;
                                case 51:
                                    bufferstr = "Fixed data rate is not supported by connecting to the AP (Access Point).";
                                    break;
                                case 57:
                                    bufferstr = "Wrong PMK length";
                                    break;
                                case 58:
                                    bufferstr = "SSID not present for PMK generation";
                                    break;
                                case 59:
                                    bufferstr = "SSID incorrect for PMK generation(more than 34 bytes)";
                                    break;
                                case 60:
                                    bufferstr = "Band not supported";
                                    break;
                                case 64:
                                    bufferstr = "WEP key not entered";
                                    break;
                                case 66:
                                    bufferstr = "PSK or PMK not entered";
                                    break;
                                case 67:
                                    bufferstr = "Security mode given in \"Join\" command is invalid";
                                    break;
                                case 68:
                                    bufferstr = "The connection to the access point has been disconnected (Deauth) since the counter of the Beacon process has reached the maximum value.";
                                    break;
                                case 69:
                                    bufferstr = "\"Deauth\" received from supplicant";
                                    break;
                                case 70:
                                    bufferstr = "\"Deauth\" received from AP (Access Point) after channel switching";
                                    break;
                                case 71:
                                    bufferstr = "Synchronization failed";
                                    break;
                                case 72:
                                    bufferstr = "Authentication timeout occurred";
                                    break;
                                case 73:
                                    bufferstr = "Timeout during connection to the AP (Access Point)";
                                    break;
                                case 75:
                                    bufferstr = "Scanned SSID and SSID given in \"Join\" command do not match.";
                                    break;
                                default:
                                    bufferstr = "Unkown Message";
                                    break;
                            }
                        }
                        break;
                    // Branch 2 is again English, so German users see English text for every cmd
                    // from 0 to 63, while the cloud table is translated for them.
                    case 2:

                        if (cmd == 31)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Client pass";
                                    break;
                            }
                        }


                        else if (cmd == 47)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "AP pass";
                                    break;


                                case 1:
                                    bufferstr = "User connect";
                                    break;
                                case 2:
                                    bufferstr = "User disconnect";

                                    break;
                            }
                        }
                        else if (cmd == 0x14)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Unable to find AP (access point)";
                                    break;
                            }
                        }
                        else
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Unable to find AP (access point)";
                                    break;
                                case 2:
                                    bufferstr = "Scan command issued while module is already associated with an Access Point ";
                                    break;
                                case 3:
                                    bufferstr = "No AP (access point) found";
                                    break;
                                case 4:
                                    bufferstr = "PSK error occured while trying to connect to an access point which is protected with WEP.";
                                    break;
                                case 5:
                                    bufferstr = "Invalid frequency band";
                                    break;
                                case 6:
                                    bufferstr = "Association not done or incomplete";
                                    break;
                                case 8:
                                    bufferstr = "Deauthentication received from AP (Access Point)";
                                    break;
                                case 9:
                                    bufferstr = "Failed to associate to Access Point with“Join”";
                                    break;
                                case 10:
                                    bufferstr = "Invalid channel";
                                    break;
                                case 14:
                                    bufferstr = "1) Authentication failure during “Join” 2) Unable to use \"Join\" to connect to the Access Point which was found during the scan.";
                                    break;
                                case 20:
                                    bufferstr = "Wi-Fi Direct or EAP configuration is not done";
                                    break;
                                case 21:
                                    bufferstr = "Memory allocation failed or check sum error during save operation.";
                                    break;
                                case 22:
                                    bufferstr = "Wrong or incomplete information in \"Join\" command";
                                    break;
                                case 24:
                                    bufferstr = "Previous command is still being processed.";
                                    break;
                                case 25:
                                    bufferstr = "1) Access Point not found 2) Rejoin failure";
                                    break;
                                case 26:
                                    bufferstr = "Frequency not supported";
                                    break;
                                case 30:
                                    bufferstr = "Unable to start Group Owner negotiation";
                                    break;
                                case 32:
                                    bufferstr = "Unable to join";
                                    break;
                                case 33:
                                    bufferstr = "Incomplete command sent.";
                                    break;
                                case 35:
                                    bufferstr = "Unable to form Access Point.";
                                    break;
                                case 36:
                                    bufferstr = "Wrong scan input parameters supplied to \"Scan\" command";
                                    break;
                                case 37:
                                    bufferstr = "\"Join\" command still in progress";
                                    break;
                                case 38:
                                    bufferstr = "Wrong parameters in command";
                                    break;
                                case 40:
                                    bufferstr = "PSK key length less than 8 bytes or more than 63 bytes";
                                    break;
                                case 42:
                                    bufferstr = "Negotiation with Group Owner failed in Wi-Fi Direct mode.";
                                    break;
                                case 43:
                                    bufferstr = "Could connect to Access Point via Wi-Fi Direct or WPS because the Access Point does not respond.";
                                    break;
                                case 44:
                                    bufferstr = "If a command is issued by the Host when the module is internally executing auto-join or auto-create";
                                    break;
                                case 51:
                                    bufferstr = "Fixed data rate is not supported by connecting to the AP (Access Point).";
                                    break;
                                case 57:
                                    bufferstr = "Wrong PMK length";
                                    break;
                                case 58:
                                    bufferstr = "SSID not present for PMK generation";
                                    break;
                                case 59:
                                    bufferstr = "SSID incorrect for PMK generation(more than 34 bytes)";
                                    break;
                                case 60:
                                    bufferstr = "Band not supported";
                                    break;
                                case 64:
                                    bufferstr = "WEP key not entered";
                                    break;
                                case 66:
                                    bufferstr = "PSK or PMK not entered";
                                    break;
                                case 67:
                                    bufferstr = "Security mode given in \"Join\" command is invalid";
                                    break;
                                case 68:
                                    bufferstr = "The connection to the access point has been disconnected (Deauth) since the counter of the Beacon process has reached the maximum value.";
                                    break;
                                case 69:
                                    bufferstr = "\"Deauth\" received from supplicant";
                                    break;
                                case 70:
                                    bufferstr = "\"Deauth\" received from AP (Access Point) after channel switching";
                                    break;
                                case 71:
                                    bufferstr = "Synchronization failed";
                                    break;
                                case 72:
                                    bufferstr = "Authentication timeout occurred";
                                    break;
                                case 73:
                                    bufferstr = "Timeout during connection to the AP (Access Point)";
                                    break;
                                case 75:
                                    bufferstr = "Scanned SSID and SSID given in \"Join\" command do not match.";
                                    break;
                                default:
                                    bufferstr = "Unkown Message";
                                    break;
                            }
                        }
                        break;
                    // Branch 3 is the same English copy, so the French setting has no French text
                    // in this cmd range either.
                    case 3:
                        if (cmd == 31)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Client pass";
                                    break;
                            }
                        }


                        else if (cmd == 47)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "AP pass";
                                    break;


                                case 1:
                                    bufferstr = "User connect";
                                    break;
                                case 2:
                                    bufferstr = "User disconnect";

                                    break;
                            }
                        }
                        else if (cmd == 0x14)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Unable to find AP (access point)";
                                    break;
                            }
                        }
                        else
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Unable to find AP (access point)";
                                    break;
                                case 2:
                                    bufferstr = "Scan command issued while module is already associated with an Access Point ";
                                    break;
                                case 3:
                                    bufferstr = "No AP (access point) found";
                                    break;
                                case 4:
                                    bufferstr = "PSK error occured while trying to connect to an access point which is protected with WEP.";
                                    break;
                                case 5:
                                    bufferstr = "Invalid frequency band";
                                    break;
                                case 6:
                                    bufferstr = "Association not done or incomplete";
                                    break;
                                case 8:
                                    bufferstr = "Deauthentication received from AP (Access Point)";
                                    break;
                                case 9:
                                    bufferstr = "Failed to associate to Access Point with“Join”";
                                    break;
                                case 10:
                                    bufferstr = "Invalid channel";
                                    break;
                                case 14:
                                    bufferstr = "1) Authentication failure during “Join” 2) Unable to use \"Join\" to connect to the Access Point which was found during the scan.";
                                    break;
                                case 20:
                                    bufferstr = "Wi-Fi Direct or EAP configuration is not done";
                                    break;
                                case 21:
                                    bufferstr = "Memory allocation failed or check sum error during save operation.";
                                    break;
                                case 22:
                                    bufferstr = "Wrong or incomplete information in \"Join\" command";
                                    break;
                                case 24:
                                    bufferstr = "Previous command is still being processed.";
                                    break;
                                case 25:
                                    bufferstr = "1) Access Point not found 2) Rejoin failure";
                                    break;
                                case 26:
                                    bufferstr = "Frequency not supported";
                                    break;
                                case 30:
                                    bufferstr = "Unable to start Group Owner negotiation";
                                    break;
                                case 32:
                                    bufferstr = "Unable to join";
                                    break;
                                case 33:
                                    bufferstr = "Incomplete command sent.";
                                    break;
                                case 35:
                                    bufferstr = "Unable to form Access Point.";
                                    break;
                                case 36:
                                    bufferstr = "Wrong scan input parameters supplied to \"Scan\" command";
                                    break;
                                case 37:
                                    bufferstr = "\"Join\" command still in progress";
                                    break;
                                case 38:
                                    bufferstr = "Wrong parameters in command";
                                    break;
                                case 40:
                                    bufferstr = "PSK key length less than 8 bytes or more than 63 bytes";
                                    break;
                                case 42:
                                    bufferstr = "Negotiation with Group Owner failed in Wi-Fi Direct mode.";
                                    break;
                                case 43:
                                    bufferstr = "Could connect to Access Point via Wi-Fi Direct or WPS because the Access Point does not respond.";
                                    break;
                                case 44:
                                    bufferstr = "If a command is issued by the Host when the module is internally executing auto-join or auto-create";
                                    break;
                                case 51:
                                    bufferstr = "Fixed data rate is not supported by connecting to the AP (Access Point).";
                                    break;
                                case 57:
                                    bufferstr = "Wrong PMK length";
                                    break;
                                case 58:
                                    bufferstr = "SSID not present for PMK generation";
                                    break;
                                case 59:
                                    bufferstr = "SSID incorrect for PMK generation(more than 34 bytes)";
                                    break;
                                case 60:
                                    bufferstr = "Band not supported";
                                    break;
                                case 64:
                                    bufferstr = "WEP key not entered";
                                    break;
                                case 66:
                                    bufferstr = "PSK or PMK not entered";
                                    break;
                                case 67:
                                    bufferstr = "Security mode given in \"Join\" command is invalid";
                                    break;
                                case 68:
                                    bufferstr = "The connection to the access point has been disconnected (Deauth) since the counter of the Beacon process has reached the maximum value.";
                                    break;
                                case 69:
                                    bufferstr = "\"Deauth\" received from supplicant";
                                    break;
                                case 70:
                                    bufferstr = "\"Deauth\" received from AP (Access Point) after channel switching";
                                    break;
                                case 71:
                                    bufferstr = "Synchronization failed";
                                    break;
                                case 72:
                                    bufferstr = "Authentication timeout occurred";
                                    break;
                                case 73:
                                    bufferstr = "Timeout during connection to the AP (Access Point)";
                                    break;
                                case 75:
                                    bufferstr = "Scanned SSID and SSID given in \"Join\" command do not match.";
                                    break;
                                default:
                                    bufferstr = "Unkown Message";
                                    break;
                            }
                        }
                        break;
                    // Branch 4 is the last copy. A change to any message in this range must be
                    // repeated in all five branches to keep them in step.
                    case 4:
                        if (cmd == 31)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Client pass";
                                    break;
                            }
                        }


                        else if (cmd == 47)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "AP pass";
                                    break;


                                case 1:
                                    bufferstr = "User connect";
                                    break;
                                case 2:
                                    bufferstr = "User disconnect";

                                    break;
                            }
                        }
                        else if (cmd == 0x14)
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Unable to find AP (access point)";
                                    break;
                            }
                        }
                        else
                        {
                            switch (eventid)
                            {
                                case 0:
                                    bufferstr = "Unable to find AP (access point)";
                                    break;
                                case 2:
                                    bufferstr = "Scan command issued while module is already associated with an Access Point ";
                                    break;
                                case 3:
                                    bufferstr = "No AP (access point) found";
                                    break;
                                case 4:
                                    bufferstr = "PSK error occured while trying to connect to an access point which is protected with WEP.";
                                    break;
                                case 5:
                                    bufferstr = "Invalid frequency band";
                                    break;
                                case 6:
                                    bufferstr = "Association not done or incomplete";
                                    break;
                                case 8:
                                    bufferstr = "Deauthentication received from AP (Access Point)";
                                    break;
                                case 9:
                                    bufferstr = "Failed to associate to Access Point with“Join”";
                                    break;
                                case 10:
                                    bufferstr = "Invalid channel";
                                    break;
                                case 14:
                                    bufferstr = "1) Authentication failure during “Join” 2) Unable to use \"Join\" to connect to the Access Point which was found during the scan.";
                                    break;
                                case 20:
                                    bufferstr = "Wi-Fi Direct or EAP configuration is not done";
                                    break;
                                case 21:
                                    bufferstr = "Memory allocation failed or check sum error during save operation.";
                                    break;
                                case 22:
                                    bufferstr = "Wrong or incomplete information in \"Join\" command";
                                    break;
                                case 24:
                                    bufferstr = "Previous command is still being processed.";
                                    break;
                                case 25:
                                    bufferstr = "1) Access Point not found 2) Rejoin failure";
                                    break;
                                case 26:
                                    bufferstr = "Frequency not supported";
                                    break;
                                case 30:
                                    bufferstr = "Unable to start Group Owner negotiation";
                                    break;
                                case 32:
                                    bufferstr = "Unable to join";
                                    break;
                                case 33:
                                    bufferstr = "Incomplete command sent.";
                                    break;
                                case 35:
                                    bufferstr = "Unable to form Access Point.";
                                    break;
                                case 36:
                                    bufferstr = "Wrong scan input parameters supplied to \"Scan\" command";
                                    break;
                                case 37:
                                    bufferstr = "\"Join\" command still in progress";
                                    break;
                                case 38:
                                    bufferstr = "Wrong parameters in command";
                                    break;
                                case 40:
                                    bufferstr = "PSK key length less than 8 bytes or more than 63 bytes";
                                    break;
                                case 42:
                                    bufferstr = "Negotiation with Group Owner failed in Wi-Fi Direct mode.";
                                    break;
                                case 43:
                                    bufferstr = "Could connect to Access Point via Wi-Fi Direct or WPS because the Access Point does not respond.";
                                    break;
                                case 44:
                                    bufferstr = "If a command is issued by the Host when the module is internally executing auto-join or auto-create";
                                    break;
                                case 51:
                                    bufferstr = "Fixed data rate is not supported by connecting to the AP (Access Point).";
                                    break;
                                case 57:
                                    bufferstr = "Wrong PMK length";
                                    break;
                                case 58:
                                    bufferstr = "SSID not present for PMK generation";
                                    break;
                                case 59:
                                    bufferstr = "SSID incorrect for PMK generation(more than 34 bytes)";
                                    break;
                                case 60:
                                    bufferstr = "Band not supported";
                                    break;
                                case 64:
                                    bufferstr = "WEP key not entered";
                                    break;
                                case 66:
                                    bufferstr = "PSK or PMK not entered";
                                    break;
                                case 67:
                                    bufferstr = "Security mode given in \"Join\" command is invalid";
                                    break;
                                case 68:
                                    bufferstr = "The connection to the access point has been disconnected (Deauth) since the counter of the Beacon process has reached the maximum value.";
                                    break;
                                case 69:
                                    bufferstr = "\"Deauth\" received from supplicant";
                                    break;
                                case 70:
                                    bufferstr = "\"Deauth\" received from AP (Access Point) after channel switching";
                                    break;
                                case 71:
                                    bufferstr = "Synchronization failed";
                                    break;
                                case 72:
                                    bufferstr = "Authentication timeout occurred";
                                    break;
                                case 73:
                                    bufferstr = "Timeout during connection to the AP (Access Point)";
                                    break;
                                case 75:
                                    bufferstr = "Scanned SSID and SSID given in \"Join\" command do not match.";
                                    break;
                                default:
                                    bufferstr = "Unkown Message";
                                    break;
                            }
                        }
                        break;
                }
            }
            else if (cmd >= 0x90 && cmd <= 0xBF)//HTTP
            {
                // cmd 0x90 to 0xBF covers the 0x9_, 0xA_ and 0xB_ aliases that
                // WiFi_Event_HiByte_CMD names. An AP, Client or HTTP command sent with one of
                // these codes therefore reads this table. Example: cmd 0x94, named "AP
                // set_apconf", with code 225 gives "HTTP Timeout" in branch 0.
                switch (Global.LanguageSet)
                {
                    case 0:
                        // Codes are matched exactly and are not in numeric order: 56 and 225
                        // appear after 240 below. Any unlisted code, such as 0 or 24, gives the
                        // default text.
                        switch (eventid)
                        {
                            case 23:
                                bufferstr = "No more entries found for multicast";
                                break;
                            case 161:
                                bufferstr = "No DNS server specified. Data SMTP server not suitable";
                                break;
                            case 163:
                                bufferstr = "DNS query failed, SMTP internal error";
                                break;
                            case 164:
                                bufferstr = "Wrong DNS address. SMTP server error code received";
                                break;
                            case 168:
                                bufferstr = "Parameter error, SMTP Hello reply error";
                                break;
                            case 170:
                                bufferstr = "SMTP RCPT reply error";
                                break;
                            case 172:
                                bufferstr = "No data from SMTP server. No response from DNS server.";
                                break;
                            case 175:
                                bufferstr = "Duplicate data for DNS server. List of DNS servers is empty.";
                                break;
                            case 178:
                                bufferstr = "SMTP client not initialized";
                                break;
                            case 179:
                                bufferstr = "DNS IPv6 not suported";
                                break;
                            case 240:
                                bufferstr = "HTTP/HTTPS password is too long";
                                break;
                            // Codes 56 and 225 are the only listed codes whose text changes
                            // between branches. All others, from 23 to 240, keep the same English
                            // text in all five branches.
                            case 56:
                                bufferstr = "Attempt to connect through an unknown TCP server request / connection aborted by the server.";
                                break;
                            case 225:
                                bufferstr = "HTTP Timeout";
                                break;

                            // This is the default text for this table in branch 0. Branches 2 and
                            // 3 translate it, and branches 1 and 4 keep this spelling.
                            default:
                                bufferstr = "Unkown Message";
                                break;
                        }
                        break;
                    // Branch 1 differs from branch 0 only at code 56, which uses other wording,
                    // and branch 4 uses this branch's wording as well.
                    case 1:
                        switch (eventid)
                        {
                            case 23:
                                bufferstr = "No more entries found for multicast";
                                break;
                            case 161:
                                bufferstr = "No DNS server specified. Data SMTP server not suitable";
                                break;
                            case 163:
                                bufferstr = "DNS query failed, SMTP internal error";
                                break;
                            case 164:
                                bufferstr = "Wrong DNS address. SMTP server error code received";
                                break;
                            case 168:
                                bufferstr = "Parameter error, SMTP Hello reply error";
                                break;
                            case 170:
                                bufferstr = "SMTP RCPT reply error";
                                break;
                            case 172:
                                bufferstr = "No data from SMTP server. No response from DNS server.";
                                break;
                            case 175:
                                bufferstr = "Duplicate data for DNS server. List of DNS servers is empty.";
                                break;
                            case 178:
                                bufferstr = "SMTP client not initialized";
                                break;
                            case 179:
                                bufferstr = "DNS IPv6 not suported";
                                break;
                            case 240:
                                bufferstr = "HTTP/HTTPS password is too long";
                                break;
                            case 56:
                                bufferstr = "Trying to connect non-existent TCP server socket/ Connection got terminated by the server.";
                                break;
                            case 225:
                                bufferstr = "HTTP Timeout";
                                break;

                            default:
                                bufferstr = "Unkown Message";
                                break;
                        }
                        break;
                    // German branch. Codes 56 and 225 and the default are German, and all other
                    // codes keep the English text of branch 0.
                    case 2:
                        switch (eventid)
                        {
                            case 23:
                                bufferstr = "No more entries found for multicast";
                                break;
                            case 161:
                                bufferstr = "No DNS server specified. Data SMTP server not suitable";
                                break;
                            case 163:
                                bufferstr = "DNS query failed, SMTP internal error";
                                break;
                            case 164:
                                bufferstr = "Wrong DNS address. SMTP server error code received";
                                break;
                            case 168:
                                bufferstr = "Parameter error, SMTP Hello reply error";
                                break;
                            case 170:
                                bufferstr = "SMTP RCPT reply error";
                                break;
                            case 172:
                                bufferstr = "No data from SMTP server. No response from DNS server.";
                                break;
                            case 175:
                                bufferstr = "Duplicate data for DNS server. List of DNS servers is empty.";
                                break;
                            case 178:
                                bufferstr = "SMTP client not initialized";
                                break;
                            case 179:
                                bufferstr = "DNS IPv6 not suported";
                                break;
                            case 240:
                                bufferstr = "HTTP/HTTPS password is too long";
                                break;
                            case 56:
                                bufferstr = "Verbindungsversuch über eine unbekannte TCP-Serveranfrage / Verbindungsabbruch durch den Server.";
                                break;
                            case 225:
                                bufferstr = "HTTP Zeitüberschreitung";
                                break;

                            default:
                                bufferstr = "Unbekannte Nachricht";
                                break;
                        }
                        break;
                    // French branch. As in the German one, only codes 56 and 225 and the default
                    // are translated.
                    case 3:
                        switch (eventid)
                        {
                            case 23:
                                bufferstr = "No more entries found for multicast";
                                break;
                            case 161:
                                bufferstr = "No DNS server specified. Data SMTP server not suitable";
                                break;
                            case 163:
                                bufferstr = "DNS query failed, SMTP internal error";
                                break;
                            case 164:
                                bufferstr = "Wrong DNS address. SMTP server error code received";
                                break;
                            case 168:
                                bufferstr = "Parameter error, SMTP Hello reply error";
                                break;
                            case 170:
                                bufferstr = "SMTP RCPT reply error";
                                break;
                            case 172:
                                bufferstr = "No data from SMTP server. No response from DNS server.";
                                break;
                            case 175:
                                bufferstr = "Duplicate data for DNS server. List of DNS servers is empty.";
                                break;
                            case 178:
                                bufferstr = "SMTP client not initialized";
                                break;
                            case 179:
                                bufferstr = "DNS IPv6 not suported";
                                break;
                            case 240:
                                bufferstr = "HTTP/HTTPS password is too long";
                                break;
                            case 56:
                                bufferstr = "Tentative de connexion au travers d'une requête de serveur TCP inconnue / connection interompue par le serveur.";
                                break;
                            case 225:
                                bufferstr = "Délai de réponse à une requête HTTP écoulé";
                                break;

                            default:
                                bufferstr = "Message inconnu";
                                break;
                        }
                        break;
                    // Branch 4 matches branch 1 exactly, including its code 56 wording, rather
                    // than branch 0.
                    case 4:
                        switch (eventid)
                        {
                            case 23:
                                bufferstr = "No more entries found for multicast";
                                break;
                            case 161:
                                bufferstr = "No DNS server specified. Data SMTP server not suitable";
                                break;
                            case 163:
                                bufferstr = "DNS query failed, SMTP internal error";
                                break;
                            case 164:
                                bufferstr = "Wrong DNS address. SMTP server error code received";
                                break;
                            case 168:
                                bufferstr = "Parameter error, SMTP Hello reply error";
                                break;
                            case 170:
                                bufferstr = "SMTP RCPT reply error";
                                break;
                            case 172:
                                bufferstr = "No data from SMTP server. No response from DNS server.";
                                break;
                            case 175:
                                bufferstr = "Duplicate data for DNS server. List of DNS servers is empty.";
                                break;
                            case 178:
                                bufferstr = "SMTP client not initialized";
                                break;
                            case 179:
                                bufferstr = "DNS IPv6 not suported";
                                break;
                            case 240:
                                bufferstr = "HTTP/HTTPS password is too long";
                                break;
                            case 56:
                                bufferstr = "Trying to connect non-existent TCP server socket/ Connection got terminated by the server.";
                                break;
                            case 225:
                                bufferstr = "HTTP Timeout";
                                break;

                            default:
                                bufferstr = "Unkown Message";
                                break;
                        }
                        break;
                }
            }
            else if (cmd >= 0xD0 && cmd <= 0xFF)
            {
                // cmd 0xD0 to 0xFF covers the 0xD_, 0xE_ and 0xF_ aliases of
                // WiFi_Event_HiByte_CMD. All five branches share the same eleven English texts and
                // differ only in the default text.
                switch (Global.LanguageSet)
                {
                    // Example: cmd 0xE6, which WiFi_Event_HiByte_CMD names "Client join", with
                    // code 110 lands here and gives "Invalid operating mode".
                    case 0:
                        switch (eventid)
                        {
                            case 110:
                                bufferstr = "Invalid operating mode";
                                break;
                            case 111:
                                bufferstr = "JSON not supported";
                                break;
                            case 112:
                                bufferstr = "SSL not supported";
                                break;
                            case 115:
                                bufferstr = "No DHCP server provided by the AP (Access Point)";
                                break;
                            case 116:
                                bufferstr = "Feature not enabled";
                                break;
                            case 156:
                                bufferstr = "Handshake failure with DHCP server";
                                break;
                            case 157:
                                bufferstr = "DHCP lease time expired";
                                break;
                            case 187:
                                bufferstr = "Invalid content in the DNS response to the DNS Resolution query";
                                break;
                            case 197:
                                bufferstr = "Maximum number of stations exceeded.";
                                break;
                            // With cmd 0xF0, which WiFi_Event_HiByte_CMD names "HTTP post", this
                            // table applies rather than the HTTP table, so code 248 gives this
                            // text, while code 240 gives the default.
                            case 248:
                                bufferstr = "Invalid command (e.g. missing or invalid parameters).";
                                break;
                            case 252:
                                bufferstr = "IP configuration failed";
                                break;
                            // The default here is "Unknown Message" in branches 0, 1 and 4. The
                            // cloud, general and HTTP tables use "Unkown Message" in those
                            // branches, so code that matches the unknown text would need to accept
                            // both forms.
                            default:
                                bufferstr = "Unknown Message";
                                break;
                        }
                        break;
                    case 1:
                        switch (eventid)
                        {
                            case 110:
                                bufferstr = "Invalid operating mode";
                                break;
                            case 111:
                                bufferstr = "JSON not supported";
                                break;
                            case 112:
                                bufferstr = "SSL not supported";
                                break;
                            case 115:
                                bufferstr = "No DHCP server provided by the AP (Access Point)";
                                break;
                            case 116:
                                bufferstr = "Feature not enabled";
                                break;
                            case 156:
                                bufferstr = "Handshake failure with DHCP server";
                                break;
                            case 157:
                                bufferstr = "DHCP lease time expired";
                                break;
                            case 187:
                                bufferstr = "Invalid content in the DNS response to the DNS Resolution query";
                                break;
                            case 197:
                                bufferstr = "Maximum number of stations exceeded.";
                                break;
                            case 248:
                                bufferstr = "Invalid command (e.g. missing or invalid parameters).";
                                break;
                            case 252:
                                bufferstr = "IP configuration failed";
                                break;
                            default:
                                bufferstr = "Unknown Message";
                                break;
                        }
                        break;
                    // German branch: only the default text is translated, and the eleven listed
                    // codes stay English.
                    case 2:
                        switch (eventid)
                        {
                            case 110:
                                bufferstr = "Invalid operating mode";
                                break;
                            case 111:
                                bufferstr = "JSON not supported";
                                break;
                            case 112:
                                bufferstr = "SSL not supported";
                                break;
                            case 115:
                                bufferstr = "No DHCP server provided by the AP (Access Point)";
                                break;
                            case 116:
                                bufferstr = "Feature not enabled";
                                break;
                            case 156:
                                bufferstr = "Handshake failure with DHCP server";
                                break;
                            case 157:
                                bufferstr = "DHCP lease time expired";
                                break;
                            case 187:
                                bufferstr = "Invalid content in the DNS response to the DNS Resolution query";
                                break;
                            case 197:
                                bufferstr = "Maximum number of stations exceeded.";
                                break;
                            case 248:
                                bufferstr = "Invalid command (e.g. missing or invalid parameters).";
                                break;
                            case 252:
                                bufferstr = "IP configuration failed";
                                break;
                            default:
                                bufferstr = "Unbekannte Nachricht";
                                break;
                        }
                        break;
                    // French branch: only the default text is translated, and the eleven listed
                    // codes stay English.
                    case 3:
                        switch (eventid)
                        {
                            case 110:
                                bufferstr = "Invalid operating mode";
                                break;
                            case 111:
                                bufferstr = "JSON not supported";
                                break;
                            case 112:
                                bufferstr = "SSL not supported";
                                break;
                            case 115:
                                bufferstr = "No DHCP server provided by the AP (Access Point)";
                                break;
                            case 116:
                                bufferstr = "Feature not enabled";
                                break;
                            case 156:
                                bufferstr = "Handshake failure with DHCP server";
                                break;
                            case 157:
                                bufferstr = "DHCP lease time expired";
                                break;
                            case 187:
                                bufferstr = "Invalid content in the DNS response to the DNS Resolution query";
                                break;
                            case 197:
                                bufferstr = "Maximum number of stations exceeded.";
                                break;
                            case 248:
                                bufferstr = "Invalid command (e.g. missing or invalid parameters).";
                                break;
                            case 252:
                                bufferstr = "IP configuration failed";
                                break;
                            default:
                                bufferstr = "Message inconnu";
                                break;
                        }
                        break;
                    // Branch 4 is identical to branch 0, including the "Unknown Message" default.
                    case 4:
                        switch (eventid)
                        {
                            case 110:
                                bufferstr = "Invalid operating mode";
                                break;
                            case 111:
                                bufferstr = "JSON not supported";
                                break;
                            case 112:
                                bufferstr = "SSL not supported";
                                break;
                            case 115:
                                bufferstr = "No DHCP server provided by the AP (Access Point)";
                                break;
                            case 116:
                                bufferstr = "Feature not enabled";
                                break;
                            case 156:
                                bufferstr = "Handshake failure with DHCP server";
                                break;
                            case 157:
                                bufferstr = "DHCP lease time expired";
                                break;
                            case 187:
                                bufferstr = "Invalid content in the DNS response to the DNS Resolution query";
                                break;
                            case 197:
                                bufferstr = "Maximum number of stations exceeded.";
                                break;
                            case 248:
                                bufferstr = "Invalid command (e.g. missing or invalid parameters).";
                                break;
                            case 252:
                                bufferstr = "IP configuration failed";
                                break;
                            default:
                                bufferstr = "Unknown Message";
                                break;
                        }
                        break;
                }
            }
            else
            {
                // Reached for cmd 0x40 to 0x5F, 0x61 to 0x8F and 0xC0 to 0xCF, for negative
                // values, and for values above 0xFF, for example 0x50 or 0x100. This path doesn't
                // read Global.LanguageSet, so it gives English text even when the language setting
                // is outside 0 to 4.
                bufferstr = "Unknown Message";
            }

            return bufferstr;
        }
        /// <summary>
        /// Replaces Lang_Output with a new array of the same length holding the same string
        /// references. The array the caller passed in is never written to; only the caller's
        /// variable is rebound to the new one. A null sourceArray throws NullReferenceException at
        /// .Length before Lang_Output is touched.
        /// </summary>
        public static int CopyString(string[]sourceArray,ref string[]Lang_Output)
        {
            // Allocating at the source length means the copy below fits exactly from index 0. An
            // empty source gives an empty array, not null.
            Lang_Output = new string[sourceArray.Length];
            // Array.CopyTo copies element references. Because strings are immutable, later
            // reassigning a slot of sourceArray doesn't reach Lang_Output, and the reverse holds
            // too.
            sourceArray.CopyTo(Lang_Output, 0);
            // The return value carries no information, because every completed call returns 0.
            // Failure surfaces only as an exception from the allocation or the copy.
            return 0;
        }
    }
}
