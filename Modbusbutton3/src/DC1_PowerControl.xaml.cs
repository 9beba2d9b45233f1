/*
 * Partial of a Xamarin.Forms page class that binds the controls declared in its XAML to fields,
 * refreshes the shown date and time on request, and offers two background helpers that report
 * results as codes rather than exceptions. One helper reads through a Modbus object and returns 0
 * on success or 1 on any exception. The other sends an HTTP GET and returns the response body, or
 * "-1" on any failure. Two nested classes give plain property shapes for JSON handled with
 * Newtonsoft.Json.
 */
using System;
using Xamarin.Forms;

using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.Forms.Xaml; 

using System.Timers;

namespace Modbusbutton3
{
    public partial class DC1_PowerControl : ContentPage
    {
        /// <summary>
        /// Takes a DC1_MainPage sender and a string argument but uses neither; its only effect is
        /// calling Update_Date_Time, so it fits wherever a callback with this two-argument shape is
        /// expected.
        /// </summary>
        void gmu(DC1_MainPage sender, string arg)
        {
            Update_Date_Time();
        }

        /// <summary>
        /// Property bag with a single string property; with Newtonsoft.Json defaults it maps to a
        /// JSON key named url.
        /// </summary>
        public class Time_Info_Get
        {
            public string url { get; set; }
        }
        /// <summary>
        /// Property bag with one int property; with Newtonsoft.Json defaults it maps to a JSON key
        /// named ACTION, and a JSON value that cannot convert to int makes deserialization throw.
        /// </summary>
        public class SFresult_RES
        {
            public int ACTION { get; set; }
        }


        /// <summary>
        /// Loads this page's XAML and then copies each named element into its same-named field.
        /// Every name string passed to FindByName must match an x:Name in the XAML exactly, and the
        /// generic type must match that element's type. Renaming a control therefore means changing
        /// the XAML, the field and its lookup here together.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Must run first, because the named elements only exist in the page's name scope once
            // the XAML has been loaded; any lookup placed above this line would not find its
            // element.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Modbusbutton3.DC1_PowerControl));
            // Lookups run in a fixed order but do not depend on each other, so adding or removing
            // one does not affect the rest.
            PCS_Schedule_StackLayout = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "PCS_Schedule_StackLayout");
            stack_psmode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_psmode");
            psmode_label = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "psmode_label");
            psmode_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "psmode_picker");
            stack_psfile = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_psfile");
            psfilee_label = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "psfilee_label");
            psfile_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "psfile_picker");
            stack_psrate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_psrate");
            psrate_label = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "psrate_label");
            psrate_entry = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "psrate_entry");
            stack_Site = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_Site");
            Site_label = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Site_label");
            Site_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "Site_picker");
            stack_psurl = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_psurl");
            psurl_label = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "psurl_label");
            psurl_entry = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "psurl_entry");
            stack_pspid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_pspid");
            pspid_label = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "pspid_label");
            pspid_entry = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "pspid_entry");
            stack_pspvcap = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_pspvcap");
            pspvcap_label = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "pspvcap_label");
            pspvcap_entry = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "pspvcap_entry");
            stack_pssigncap = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_pssigncap");
            pssigncap_label = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "pssigncap_label");
            pssigncap_entry = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "pssigncap_entry");
            // Two labels are bound for the error code here: one carrying the caption and one,
            // errorcode_val, holding the value shown beside it.
            stack_errorcode = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "stack_errorcode");
            errorcode_label = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "errorcode_label");
            errorcode_val = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "errorcode_val");
            set_button = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "set_button");
            Label_DC1_Time = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Label_DC1_Time");
            Date_Label0 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Date_Label0");
            // The year, month and day are three separate pickers, each with a label bound just
            // before it.
            Year_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "Year_picker");
            Date_Labell = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Date_Labell");
            Month_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "Month_picker");
            Date_Label2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "Date_Label2");
            Day_picker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "Day_picker");
            Btn_Update_Schedule = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "Btn_Update_Schedule");
            // The 48 schedule labels are bound one by one with numbered names from 1 to 48. Adding
            // a slot needs a new field, a new lookup here and a matching element in the XAML.
            PCS_Schedule_1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_1");
            PCS_Schedule_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_2");
            PCS_Schedule_3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_3");
            PCS_Schedule_4 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_4");
            PCS_Schedule_5 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_5");
            PCS_Schedule_6 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_6");
            PCS_Schedule_7 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_7");
            PCS_Schedule_8 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_8");
            PCS_Schedule_9 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_9");
            PCS_Schedule_10 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_10");
            PCS_Schedule_11 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_11");
            PCS_Schedule_12 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_12");
            PCS_Schedule_13 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_13");
            PCS_Schedule_14 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_14");
            PCS_Schedule_15 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_15");
            PCS_Schedule_16 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_16");
            PCS_Schedule_17 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_17");
            PCS_Schedule_18 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_18");
            PCS_Schedule_19 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_19");
            PCS_Schedule_20 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_20");
            PCS_Schedule_21 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_21");
            PCS_Schedule_22 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_22");
            PCS_Schedule_23 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_23");
            PCS_Schedule_24 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_24");
            PCS_Schedule_25 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_25");
            PCS_Schedule_26 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_26");
            PCS_Schedule_27 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_27");
            PCS_Schedule_28 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_28");
            PCS_Schedule_29 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_29");
            PCS_Schedule_30 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_30");
            PCS_Schedule_31 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_31");
            PCS_Schedule_32 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_32");
            PCS_Schedule_33 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_33");
            PCS_Schedule_34 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_34");
            PCS_Schedule_35 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_35");
            PCS_Schedule_36 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_36");
            PCS_Schedule_37 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_37");
            PCS_Schedule_38 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_38");
            PCS_Schedule_39 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_39");
            PCS_Schedule_40 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_40");
            PCS_Schedule_41 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_41");
            PCS_Schedule_42 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_42");
            PCS_Schedule_43 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_43");
            PCS_Schedule_44 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_44");
            PCS_Schedule_45 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_45");
            PCS_Schedule_46 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_46");
            PCS_Schedule_47 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_47");
            PCS_Schedule_48 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "PCS_Schedule_48");
        }

        /// <summary>
        /// ガバ監視
        /// </summary>
        async Task<int> gabastart()
        {
            // Any exception from constructing the Modbus object, receiving or converting is caught
            // and turned into the return value 1. A clean pass returns 0, so callers learn only
            // success or failure and never the value that was read.
            try
            {
                // Creates a fresh Modbus instance on each call, so nothing read here carries over
                // between calls.
                Modbus modbus = new Modbus();
                // The method contains no await, so this call and the rest of the try block run on
                // the caller's thread before the returned task exists; the task is already
                // complete when the caller receives it.
                modbus.RecieveAndCheckd(1, 3, 101, 1);
                // Converts the bytes held in recievedata, which the receive call on the line above
                // fills, so the two calls must stay in this order on the same instance.
                modbus.bytetovalue(modbus.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }


        }

        /// <summary>
        /// Builds the request address by plain string concatenation of the URL member and Get_url,
        /// with no separator added, so the caller's fragment must supply any slash or query text
        /// itself. Returns the body text on a success status code and the string "-1" otherwise, so
        /// callers should compare against "-1". A server body that is itself "-1" cannot be told
        /// apart from a failure.
        /// </summary>
        async Task<string> Get_Request(string Get_url)
        {
            try
            {
                // A new HttpClient is created on every call and given its own timeout.
                HttpClient client = new HttpClient();
                // A request still running after 20 seconds is cancelled; HttpClient reports this
                // as a TaskCanceledException, which the catch below handles like any network
                // error.
                client.Timeout = TimeSpan.FromSeconds(20);
                HttpResponseMessage response = await client.GetAsync(URL + Get_url);
                // Any status outside the 2xx range takes the "-1" path silently, with no alert,
                // unlike the exception path below.
                if (response.IsSuccessStatusCode)
                {
                    // The body is returned exactly as received; parsing it, for example into the
                    // nested JSON classes, is left to the caller.
                    return await response.Content.ReadAsStringAsync();
                }
                return "-1";
            }
            catch (Exception)
            {
                // Shown only when an exception occurs, such as an unreachable host or a timeout.
                // The message asks the user to connect the mobile device to the data collector.
                // Because the alert is awaited, "-1" is returned only after the user dismisses it.
                await DisplayAlert("", "モバイル機器をデータコレクタに接続してください。", "ok");
                return "-1";
            }
        }
    }

}
