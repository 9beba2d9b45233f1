/*
 * Holds app-wide values as static members: fixed message and version strings, a settings accessor,
 * shared state flags, and references to controls that pages assign and read. Because every member
 * is static, the class is used without an instance. A page that assigns a control here replaces it
 * for every other reader.
 */
using System;
using System.Collections.Generic;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services.Media;
using Xamarin.Forms;
using XLabs.Forms.Services;
using XLabs.Platform.Services.IO;
using Plugin.Settings;
using Modbusbutton3;
using Plugin.Settings.Abstractions;
using OxyPlot.Xamarin.Forms;

namespace Modbusbutton3
{
    /// <summary>
    /// Deriving from ContentPage adds nothing the shown members rely on, since all of them are
    /// static.
    /// </summary>
    public class Global : ContentPage
    {
        /// <summary>
        /// Returns CrossSettings.Current on each read rather than caching it.
        /// </summary>
        public static ISettings AppSettings
        {
            get { return CrossSettings.Current; }
        }

        //App Version Control

        public const string Version = "Version_3.70";

        //Initial page

        public const string NOSERVICE = "Not for product on Web";
        public const string NORESPONSE = "Not respond with your device";
        public const string NORESPONSETitle = "Failed";

        public const string ENTERDATATitle = "Enter Data";
        public const string RESENDMESSGE = "Resend Message Continuosly";
        /// <summary>
        /// The count of five appears only in this text; no member here holds a retry limit.
        /// </summary>
        public const string RESENDMESSGEFAIL = "Resend Message Over 5 times";

        public const string NOWIFI = "Please check your WIFI";
        public const string NOWIFITitle = "Failed";


        //used

        public static string MMI_no;
        public static string MMI_no_set;
        public static string[] MMI_no_multi;

        public static double genlat, genlong;

        public static int densityaverage;
        public static int meboardaverage;
        public static int countaverage;

        /// <summary>
        /// Starts as "WEB" on every launch, since it is a plain static and not a stored setting.
        /// </summary>
        public static string connect_mode = "WEB";

        /// <summary>
        /// Starts true. The month chart's error path in DC1_ProductionPage sets it false.
        /// </summary>
        public static bool firstopen = true;
        /// <summary>
        /// The production page's month chart sets this item's text to OFFLINE on failure, so it
        /// must be assigned before that chart can fail.
        /// </summary>
        public static ToolbarItem Refresh;

        //Language select

        public static int Lang_Mode;
        public static int Lang_Global_Test;

        //Define basic title pageitem -----------------------------------------------------------------

        //Display Title
        public static Label ServerLabel,GraphLabel,RunTimeLabel,WeatherLabel, SetLabel,LangLabel,MMINOLabel,MMITXT,Modbuslabel;
        public static Switch Serverswitch,Graphswitch,RunTimeswitch,Weatherswitch,Setswitch,Langswitch,MMIswitch,Modbusswitch;

        //Input Entry
        public static Entry deviceID,Monitorname,SYSTEMNAME;

        //Special for List Page 
        public static Picker MMINO;

        // Special for Enter MMI no 
        public static StackLayout PanLayout;
        public static Picker Device_Set;
        public static Entry DeviceInput;



        //Define  DC1 pageitem -----------------------------------------------------------------
        public static Label DC1_SOLAREnergy, DC1_ONLINEEnergy, DC1_ALARM, DC1_Current, DC1_PV;
        public static Label DC1_SOLAREnergy_V, DC1_ONLINEEnergy_V, DC1_ALARM_V, DC1_Current_V, DC1_PV_V;

        public static PlotView DC1_SOLAREnergy_Chart,DC1_SOLAREnergy_Month_Chart;

        public static Picker DC1_SOLAREnergy_Month,DC1_SOLAREnergy_Year,DC1_SOLAREnergy_Day;
 

        //Define  DC2 pageitem -----------------------------------------------------------------
        public static Label DC2_SOLAREnergy, DC2_ONLINEEnergy, DC2_ALARM, DC2_Current, DC2_PV;
        public static Label DC2_SOLAREnergy_V, DC2_ONLINEEnergy_V, DC2_ALARM_V, DC2_Current_V, DC2_PV_V;

        //Define display item tab page----------------------------------------------------------
        public static TabbedPage Title_Tab;
        public static ContentPage DC12_Tab_Page,DC1_Tab_Page,DC2_Tab_Page;

        //----------------------------------------------------------------Summary.cs 
        public static StackLayout SummaryPage;
        public static Grid SummaryGridLayout;


    }
}
