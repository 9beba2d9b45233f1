/*
 * Declares two data classes that hold values and have no logic. Inv_Info groups device and network
 * fields whose defaults are null or 0. DrawModel holds one chart point: an X value, a numeric
 * value and a label.
 */
using Xamarin.Forms;
using System.Collections.Generic;


using Plugin.Connectivity;

using Newtonsoft.Json;

using System.Net.Http;
using System.Net.Http.Headers;

namespace Modbusbutton3
{
    public class Inv_Info
    {
        public string SSID { get; set; }
        public string Mac { get; set; }
        public int dBm { get; set; }

        public int id { get; set; }

        public int FW_Ver { get; set; }
        public int Model_Type { get; set; }
        public string Model_Name { get; set; }
        public List<int> Country_Mask { get; set; }

        public int Register_Result { get; set; }

        public string New_Password { get; set; }

        public string country { get; set; }
    }

    public class DrawModel
    {
        public int XValue { get; set; }
        public double DataValue1 { get; set; }
        public string XLabel { get; set; }

        /// <summary>
        /// This is a public field, not a property, and it stays null until assigned. Through it, a
        /// DrawModel can carry a list of further DrawModel points.
        /// </summary>
        public List<DrawModel> RetList;
    }
}
