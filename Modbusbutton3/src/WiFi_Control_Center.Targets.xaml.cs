/*
 * Holds the state of a WiFi selection popup page as fields only: static members are shared by
 * every instance and outlive any single popup, so values set on one page stay visible to the next,
 * while instance fields start fresh with each new popup.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Java.Util;
using Modbusbutton3;
using OxyPlot;
using OxyPlot.Series;
using Plugin.Connectivity.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class WiFi_Control_Center : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// These start as empty strings rather than null, so comparisons and length checks work
        /// before anything is assigned.
        /// </summary>
        public static string Target_DC1_SSID = "";
        public static string Target_Inv_SSID = "";
        public static string Target_Router_SSID = "";
        public static string Target_Router_PW = "";
        public static string Target_Router_Capability = "";

        public static string Update_Password = "";
        public static string Temp_Password = "";
        public static string Target_Update_SSID = "";


        public static bool Check_SSID = true;
        public static bool Is_Checking_Device_Password = false;

        public static string DC1_PW = "";
        public static string Inv_PW = "";
        public static string Router_PW = "";

        /// <summary>
        /// Each static list is created once and shared, so entries added through one popup remain
        /// until something clears them.
        /// </summary>
        public static List<string> WiFi_Inverter_SSID_List = new List<string>();
        public static List<string> WiFi_Inverter_SN_List = new List<string>();
        public static List<string> WiFi_Inverter_PW_List = new List<string>();

        public static List<string> WiFi_Scan_SSID_List = new List<string>();
        public static List<string> WiFi_Scan_SSID_List_Temp = new List<string>();

        public static List<string> WiFi_Scan_Capability_List = new List<string>();
        public static int WiFi_Inv_Index = 0;

        public static int AutoProcess_Connection_Type = 0;
        public static bool Is_Selecting_Device = false;
        /// <summary>
        /// Being private and static, this flag can be changed only inside this class, yet all its
        /// instances share it.
        /// </summary>
        private static bool Is_Trying_Connect = false;

        /// <summary>
        /// What the opening page looks for, as bits: 1 data collector, 2 inverter, 4 router; 8 asks
        /// for a single pick. Pages set it before they push this popup.
        /// </summary>
        public static int Scan_Target = 0;

        /// <summary>
        /// Stays null until assigned, as do the string arrays below.
        /// </summary>
        WifiManager WiFi;

        string[] DC1_SSID_List;
        string[] DC1_PW_List;
        string[] Inv_SSID_List;
        string[] Inv_PW_List;
        string[] Router_SSID_List;
        string[] Router_PW_List;

        string[] Lang_Output;
        string[] Lang_Display;
        string[] Lang_Status;
        string[] Lant_Plant;

        /// <summary>
        /// Unlike the static flags, these belong to each instance, so every new popup starts from
        /// these initial values.
        /// </summary>
        bool Need_Try_Default_PW = false;
        bool First_Try = true;
        bool Enable_Rotation = false;
        bool Is_Special_Router = false;

    }
}
