/*
 * Handles the install page's set button. It writes the chosen device ID over the connection, and
 * for models that are not new H-series it also writes a country code first. It then writes the
 * current time as two 16-bit registers, reads them back, confirms to the user and replaces the
 * main page. Connection failures show alerts and can mark the refresh label offline.
 */
using System;

using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class InstallPage : ContentPage
    {
        /// <summary>
        /// The outer try covers every connection call, including those made after an await, so
        /// failures reach the catch below.
        /// </summary>
        public async void Setbutton(object sender, EventArgs e)
        {
            //time

            try
            {

                // New H-series models skip the country step and write only the ID, to a different
                // register than the country path uses.
                if (Global.Is_New_H_Series) {
                    // The picker index is zero-based, so index 0 writes ID 1.
                    connect.RecieveAndCheck(1, 6, 44040, System.Convert.ToUInt16(ID_Val.SelectedIndex + 1));

                    // A failed format check marks the picker red and stops before any time is
                    // written.
                    if (!connect.FormatCheck)
                    {
                        ID_Val.TextColor = Color.Red;
                        return;
                    }


                    devicetime = System.DateTime.Now;
                    // Elapsed seconds since RTCStartDate are split into high and low 16-bit words:
                    // 100000 s gives 1 in register 784 and 34464 in register 785.
                    TimeSpan procal = devicetime - RTCStartDate;

                    connect.RecieveAndCheck(1, 6, 784, (ushort)(procal.TotalSeconds / 65536));
                    connect.RecieveAndCheck(1, 6, 785, (ushort)(procal.TotalSeconds % 65536));

                    // Blocks synchronously for 500 ms before the two-register read-back.
                    System.Threading.Tasks.Task.Delay(500).Wait();

                    connect.RecieveAndCheck(1, 3, 784, 2);

                    Global.Refresh.Text = "REFRESH";


                    // Rebuilds the count from the read-back words as high * 65536 + low.
                    Rtc = (ulong)connect.bytetovalue(connect.recievedata, 1) * 65536 + (ulong)connect.bytetovalue(connect.recievedata, 2);

                    // The read-back count is treated as seconds counted from the Unix epoch.
                    invertertime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(Rtc));

                    await DisplayAlert(Lang_Display [0], Lang_Display [1], "OK");

                    Global.Main_Entry = 1;
                    Global.run_test_Installer_SET ();

                    // Replacing the root page discards this page, so the handler returns
                    // immediately afterwards.
                    Application.Current.MainPage = new Modbusbutton3.MainPage();
                    return;
                }

                // Index 0 counts as no country chosen and falls through to the online check below.
                if (CountryPicker.SelectedIndex > 0)
                {

                    if (Is_M10A)
                    {
                        // Looked up by picker index; entry 0 is never read because this branch
                        // needs an index above 0.
                        int[] temp_Country_M10A = { 71, 63, 66, 38, 39, 8, 3, 24, 48, 47, 110, 57, 72, 44, 45, 35, 28, 29, 37, 52, 17, 42, 2, 64, 67, 56, 55, 43, 16, 32, 33, 11, 1 };
                        connect.RecieveAndCheck(1, 6, 797, System.Convert.ToUInt16(temp_Country_M10A[CountryPicker.SelectedIndex]));
                    }
                    else if (Is_Supported_Logic_ID)
                    {
                        // Matches by the picker's displayed text; the last match wins, and the ID
                        // stays 0 if nothing matches.
                        int Country_ID = 0;
                        for (int i = 0; i < Global.all_country_table.Length; i++) {
                            if (String.Compare(Global.all_country_table [i], (string)CountryPicker.SelectedItem) == 0) {
                                Country_ID = i;
                            }
                        }
                        connect.RecieveAndCheck(1, 6, 48161, System.Convert.ToUInt16(Country_ID));
                    }
                    else
                    {
                        // Maps the picker index through record_country_index and, on success,
                        // keeps both the code and the index in Global.
                        connect.RecieveAndCheck(1, 6, 797, Global.record_country_index [CountryPicker.SelectedIndex]);
                        if (!connect.FormatCheck)
                        {
                            CountryPicker.TextColor = Color.Red;
                            return;
                        }

                        Global.countrystate = Global.record_country_index [CountryPicker.SelectedIndex];
                        Global.record_index = CountryPicker.SelectedIndex;
                    }

                    // Every country path then writes the ID to register 48163 and repeats the
                    // time-sync steps of the H-series path.
                    connect.RecieveAndCheck(1, 6, 48163, System.Convert.ToUInt16(ID_Val.SelectedIndex + 1));

                    if (!connect.FormatCheck)
                    {
                        ID_Val.TextColor = Color.Red;
                        return;
                    }


                    devicetime = System.DateTime.Now;
                    TimeSpan procal = devicetime - RTCStartDate;

                    connect.RecieveAndCheck(1, 6, 784, (ushort)(procal.TotalSeconds / 65536));
                    connect.RecieveAndCheck(1, 6, 785, (ushort)(procal.TotalSeconds % 65536));

                    System.Threading.Tasks.Task.Delay(500).Wait();

                    connect.RecieveAndCheck(1, 3, 784, 2);

                    Global.Refresh.Text = "REFRESH";


                    Rtc = (ulong)connect.bytetovalue(connect.recievedata, 1) * 65536 + (ulong)connect.bytetovalue(connect.recievedata, 2);

                    invertertime = new DateTime(1970, 1, 1).Add(TimeSpan.FromSeconds(Rtc));

                    await DisplayAlert(Lang_Display [0], Lang_Display [1], "OK");

                    Global.Main_Entry = 1;
                    Global.run_test_Installer_SET ();

                    Application.Current.MainPage = new Modbusbutton3.MainPage();
                    return;
                }
                else
                {
                    try{
                        // Success and failure each show an alert, and the inner catch keeps this
                        // branch's failures out of the outer handler.
                        connect.RecieveAndCheck(1, 3, 784, 2); //onlie check
                        await DisplayAlert(Lang_Display [2], Lang_Display[3], "OK");
                    }
                    catch {
                        await DisplayAlert("", lang.Lang_Display[15], "ok");
                    }
                }

            }

            catch (Exception ex)
            {
                // Compared by reference: a branch matches only when the thrown object is the very
                // instance held in that field.
                if (ex == this.ex)
                {
                    await DisplayAlert(Lang_Display [2], Lang_Display [4], "OK");
                }

                else if (ex == this.ex2)
                {
                    await DisplayAlert(Lang_Display [2], Lang_Display [5], "OK");

                }

                else if (ex == this.ex3)
                {

                    await DisplayAlert(Lang_Display [2], Lang_Display [6], "OK");

                }

                else if (ex == this.ex4)
                {

                    await DisplayAlert(Lang_Display [2], Lang_Display [7], "OK");

                }
                else
                {

                    if (Global.firstopen == true)
                    {
                        // Cleared before the alert, so the extra alert appears only once.
                        Global.firstopen = false;

                        await DisplayAlert(lang.Lang_Display [0], lang.Lang_Display [1], lang.Lang_Display [2]);

                    }

                    await DisplayAlert("", lang.Lang_Display [15], "ok");

                    // Any other failure marks the refresh label OFFLINE, the opposite of the
                    // REFRESH set after a successful sync.
                    Global.Refresh.Text = "OFFLINE";
                }

            }



        }
    }
}
