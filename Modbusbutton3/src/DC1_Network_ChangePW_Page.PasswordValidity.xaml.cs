/*
 * Checks a password for characters outside the 7-bit ASCII range and returns a validity flag
 * together with the offending characters joined by commas.
 */
using System;
using Xamarin.Forms;
using XLabs.Forms;


using Newtonsoft.Json;



using System.IO;


using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;


namespace Modbusbutton3
{
    public partial class DC1_Network_ChangePW_Page : ContentPage
    {

        /// <summary>
        /// Item1 is false when any character's code exceeds 127, and Item2 lists every such
        /// character in order, repeats kept. For example, "aé€b" gives (false, "é,€"), and an empty
        /// password gives (true, "").
        /// </summary>
        public Tuple<bool, string> Check_Password_Validity(string pwd)
        {
            bool Validity = true;
            string BadCharstring = "";
            char ThisChar;
            try
            {
                string CSpwd = pwd;

                for (int i = 0; i < CSpwd.Length; i++)
                {
                    ThisChar = CSpwd[i];
                    if (ThisChar > 127 || ThisChar < 0)
                    {
                        Validity = false;
                        // Each bad character is followed by a comma, so the last one is trimmed
                        // after the loop.
                        BadCharstring = BadCharstring + ThisChar.ToString() + ",";
                    }
                }
                // Remove the last char which is an extra comma
                if (BadCharstring.Length > 0)
                { BadCharstring = BadCharstring.Substring(0, BadCharstring.Length - 1); }

            }
            catch
            { }

            return Tuple.Create(Validity, BadCharstring);
        }




    }
}
