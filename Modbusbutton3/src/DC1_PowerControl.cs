/*
 * Sends the power-suppression settings chosen on this page to a device as an HTTP GET query and
 * reports the outcome in alerts. Set_Button_Pressed reads the mode picker and checks that the
 * fields that mode needs are filled and pass Check_White_Space_Exist. It then builds a
 * PowerSuppress query, awaits Http_Get_Request, deserializes the JSON reply into SFresult_RES and
 * shows success when ACTION is 1. Modes 1 and 2 send the ID, both caps and the file choice, adding
 * the URL only for file index 0. Mode 3 sends the caps and a rate, and mode 0 sends the mode
 * alone.
 */
using System;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using XLabs.Ioc;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Plugin.Geolocator;

namespace Modbusbutton3
{
    public partial class DC1_PowerControl : ContentPage
    {




        #region private method 

        /// <summary>
        /// The handler awaits each step in turn: the request first, then the alert. A mode index
        /// outside 0 to 3, such as -1 when nothing is picked, matches no branch, so no request is
        /// sent and no alert appears.
        /// </summary>
        private async void Set_Button_Pressed(object sender, EventArgs e)
        {
            // Any exception from the request, the JSON parsing or the alerts is caught below and
            // shown as a failed setting.
            try{
                // Mode 0 reads no entry fields, so the query is just "PowerSuppress?PSmode=0".
                if(psmode_picker.SelectedIndex== 0){
                    var response = await Http_Get_Request("PowerSuppress?PSmode="+ psmode_picker.SelectedIndex.ToString());

                    // An empty response deserializes to null. Reading ACTION then throws, and the
                    // catch below shows the failure alert.
                    SFresult_RES result = JsonConvert.DeserializeObject<SFresult_RES>(response);

                    // ACTION equal to 1 is the only value treated as success; any other value
                    // shows the retry alert.
                    if (result.ACTION == 1)
                    {
                        await DisplayAlert("", "設定が成功しました。", "ok");
                    }
                    else
                    {

                        await DisplayAlert("", "失敗しました、もう一度やり直してください。", "ok");
                    }


                }else if (psmode_picker.SelectedIndex == 1)
                {

                    // The URL is required here even when the file index later leaves it out of the
                    // query. A null Text compares unequal to String.Empty without throwing, so the
                    // order of the null and empty checks does not matter.
                    if (psfile_picker.SelectedIndex != -1 && psurl_entry.Text!=null && psurl_entry.Text != String.Empty && pspid_entry.Text!=null && pspid_entry.Text != String.Empty && pspvcap_entry.Text != String.Empty && pspvcap_entry.Text != null && pssigncap_entry.Text!=null && pssigncap_entry.Text != String.Empty)
                    {
                        // The values are concatenated into the query without encoding, so any
                        // value flagged here stops the handler before a request is made.
                        if (Check_White_Space_Exist(psurl_entry.Text) || Check_White_Space_Exist(pspid_entry.Text) || Check_White_Space_Exist(pspvcap_entry.Text) || Check_White_Space_Exist(pssigncap_entry.Text))
                        {
                            await DisplayAlert("", "The value cannot contain white space.", "OK");
                            return;
                        }

                        // Example: mode 1, file 0, URL "a", ID "b", caps "3" and "4" give
                        // "PowerSuppress?PSmode=1&PSurl=a&PSpid=b&PSpvcap=3&PSsigncap=4&PSfile=0".
                        if (psfile_picker.SelectedIndex == 0)
                        {
                            var response = await Http_Get_Request("PowerSuppress?PSmode=" + psmode_picker.SelectedIndex.ToString() + "&PSurl=" + psurl_entry.Text + "&PSpid=" + pspid_entry.Text + "&PSpvcap=" + pspvcap_entry.Text + "&PSsigncap=" + pssigncap_entry.Text + "&PSfile=" + psfile_picker.SelectedIndex.ToString());

                            SFresult_RES result = JsonConvert.DeserializeObject<SFresult_RES>(response);

                            if (result.ACTION == 1)
                            {
                                await DisplayAlert("", "設定が成功しました。", "ok");
                            }
                            else
                            {

                                await DisplayAlert("", "失敗しました、もう一度やり直してください。", "ok");
                            }
                            
                        }
                        else
                        {
                            // PSurl is left out for any file index other than 0. A reply whose
                            // ACTION is not 1 is reported as a missing USB device rather than as a
                            // general failure.
                            var response = await Http_Get_Request("PowerSuppress?PSmode=" + psmode_picker.SelectedIndex.ToString() + "&PSpid=" + pspid_entry.Text + "&PSpvcap=" + pspvcap_entry.Text + "&PSsigncap=" + pssigncap_entry.Text + "&PSfile=" + psfile_picker.SelectedIndex.ToString());

                            SFresult_RES result = JsonConvert.DeserializeObject<SFresult_RES>(response);

                            if (result.ACTION == 1)
                            {
                                await DisplayAlert("", "設定が成功しました。", "ok");
                            }
                            else
                            {

                                await DisplayAlert("", "USBが見つかりません。", "ok");
                            }
               
                        }
                       


                    }
                    else
                    {
                         // At least one required field is empty or the file picker has no
                         // selection, so no request is sent.
                         await DisplayAlert("", "設定失敗", "ok");
                    }

                }else if (psmode_picker.SelectedIndex == 2)
                {

                    // Uses the same required fields as mode 1.
                    if (psfile_picker.SelectedIndex != -1  && psurl_entry.Text != String.Empty && psurl_entry.Text != null && pspid_entry.Text != String.Empty && pspid_entry.Text != null && pspvcap_entry.Text != String.Empty && pspvcap_entry.Text != null && pssigncap_entry.Text != String.Empty && pssigncap_entry.Text != null)
                    {

                        if (Check_White_Space_Exist(psurl_entry.Text) || Check_White_Space_Exist(pspid_entry.Text) || Check_White_Space_Exist(pspvcap_entry.Text) || Check_White_Space_Exist(pssigncap_entry.Text))
                        {
                            await DisplayAlert("", "The value cannot contain white space.", "OK");
                            return;
                        }
                        // Builds the same queries as mode 1; only the failure text for file index
                        // 0 differs.
                        if (psfile_picker.SelectedIndex == 0)
                        {
                            var response = await Http_Get_Request("PowerSuppress?PSmode=" + psmode_picker.SelectedIndex.ToString() + "&PSurl=" + psurl_entry.Text + "&PSpid=" + pspid_entry.Text + "&PSpvcap=" + pspvcap_entry.Text + "&PSsigncap=" + pssigncap_entry.Text + "&PSfile=" + psfile_picker.SelectedIndex.ToString());

                            SFresult_RES result = JsonConvert.DeserializeObject<SFresult_RES>(response);

                            if (result.ACTION == 1)
                            {
                                await DisplayAlert("", "設定が成功しました。", "ok");
                            }
                            else
                            {

                                await DisplayAlert("", "設定失敗", "ok");
                            }


                        }
                        else
                        {
                            var response = await Http_Get_Request("PowerSuppress?PSmode=" + psmode_picker.SelectedIndex.ToString()  + "&PSpid=" + pspid_entry.Text + "&PSpvcap=" + pspvcap_entry.Text + "&PSsigncap=" + pssigncap_entry.Text + "&PSfile=" + psfile_picker.SelectedIndex.ToString());

                            SFresult_RES result = JsonConvert.DeserializeObject<SFresult_RES>(response);

                            if (result.ACTION == 1)
                            {
                                await DisplayAlert("", "設定が成功しました。", "ok");
                            }
                            else
                            {

                                await DisplayAlert("", "USBが見つかりません。", "ok");
                            }


                        }


                    }
                    else
                    {
                        await DisplayAlert("", "設定失敗", "ok");
                    }

                }else if (psmode_picker.SelectedIndex == 3)
                {

                    // Mode 3 does not use the file picker, URL or ID, but needs a rate in addition
                    // to the two caps.
                    if (pspvcap_entry.Text != null && pspvcap_entry.Text != String.Empty && pssigncap_entry.Text != null && pssigncap_entry.Text != String.Empty && psrate_entry.Text != null && psrate_entry.Text != String.Empty)
                    {


                        if (Check_White_Space_Exist(psrate_entry.Text) || Check_White_Space_Exist(pspvcap_entry.Text) || Check_White_Space_Exist(pssigncap_entry.Text))
                        {
                            await DisplayAlert("", "The value cannot contain white space.", "OK");
                            return;
                        }
                        // Example: caps "3" and "4" with rate "50" give
                        // "PowerSuppress?PSmode=3&PSpvcap=3&PSsigncap=4&PSrate=50".
                        var response = await Http_Get_Request("PowerSuppress?PSmode=" + psmode_picker.SelectedIndex.ToString() + "&PSpvcap=" + pspvcap_entry.Text + "&PSsigncap=" + pssigncap_entry.Text + "&PSrate=" + psrate_entry.Text);

                        SFresult_RES result = JsonConvert.DeserializeObject<SFresult_RES>(response);

                        if (result.ACTION == 1)
                        {
                            await DisplayAlert("", "設定が成功しました。", "ok");
                        }
                        else
                        {

                            await DisplayAlert("", "設定失敗", "ok");
                        }





                    }
                    else
                    {
                        await DisplayAlert("", "設定失敗", "ok");
                    }

                }



            }
            catch
            {
                // The handler is async void, so catching here keeps a failed request or bad reply
                // from escaping the handler as an unhandled exception.
                await DisplayAlert("", "設定失敗", "ok");
            }

        }

        #endregion
    }
}
