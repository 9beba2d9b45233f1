using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xamarin.Forms;

namespace Modbusbutton3
{
    // Repeats of the page's JSON classes (RS485_Info, WiFi_Info, Energy_Info, File_Info,
    // app_home_req) in other forms, moved unchanged out of DC1_ProductionPage.xaml.cs (the first
    // three and the first File_Info) and DC1_ProductionPage.Download.xaml.cs (app_home_req without its url,
    // and the second File_Info); the page builds the forms in DC1_ProductionPage.Messages.xaml.cs, whose
    // members the code reads (.id, .check_con, .energy, .Status) and whose request carries its url.
    // Kept out of the build.
    public partial class DC1_ProductionPage : ContentPage
    {
        /// <summary>
        /// Pack = 1 removes padding between fields. The fields take 18 bytes (7 ushorts and one
        /// int), and Size stretches the marshalled struct to 66 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 66)]
        public struct RS485_Info
        {
            public ushort Production, AC_Freq, Energy_Year, Energy_Month, Energy_Day, Energy_Today, Energy_Curve;
            public int Total_Energy;
        }

        /// <summary>
        /// The fields take 20 bytes, padded to the declared 34. The field order differs from
        /// RS485_Info: AC_Freq is an int placed after Total_Energy, so the two layouts cannot be
        /// read with each other's offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 34)]
        public struct WiFi_Info
        {
            public ushort Production, Energy_Year, Energy_Month, Energy_Day, Energy_Today, Energy_Curve;
            public int Total_Energy, AC_Freq;
        }

        /// <summary>
        /// Energy is an array reference, so a default instance holds null until an array is
        /// assigned.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 76)]
        public struct Energy_Info
        {
            public ushort[] Energy;
        }
        class File_Info
        {
            public string File_Path;
        }
    }

    public partial class DC1_ProductionPage : ContentPage
    {
        /// <summary>
        /// The property names are the JSON keys the inverter receives. Renaming any of them changes
        /// the request body.
        /// </summary>
        public class app_home_req
        {
            public string request { get; set; }
            public string y { get; set; }
            public string m { get; set; }
            public string d { get; set; }
            public List<int> id { get; set; }
        }

        public class File_Info
        {
            public Int32 Status { get; set; }
        }

    }
}
