/*
 * Prepares a firmware-update page for the inverters listed in shared global state. When the page
 * appears it hides two buttons, zeroes send_count and copies the IDs in Global.all_id_data into a
 * local list. Only when Global.inv_connect is false does it also hide the per-inverter Id_btn
 * buttons, clear their checkboxes and zero their Modebar sliders. The download, update,
 * type-picker and multi-upgrade handlers share one behaviour: they show the message
 * Lang_Output[2], titled "Error" when Global.upgrade_inv_id is 0 and untitled otherwise.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Modbusbutton3
{
    // Members of an older layout of this page (Id_btn buttons, Modebar sliders, Download_loc_filepath,
    // Opendrop; Global.all_id_data, inv_connect, upgrade_inv_id), moved unchanged out of
    // DC1_InverterFWupdate.xaml.cs. Kept out of the build.
    public partial class DC1_InverterFWupdate : ContentPage
    {
        protected async override void OnAppearing()
        {
            // Every step sits in one try with an empty catch, so a failed cast or a missing
            // control ends the method silently and skips the steps after it.
            try
            {
                var all_id = new List<string>();

                ((Button)this.FindByName("Download_loc_filepath")).IsVisible = false;
                ((Button)this.FindByName("Opendrop")).IsVisible = false;
                send_count = 0;

                // The copy loop is 1-based and runs up to and including inv_count, so entry 0 of
                // all_id_data is never read; with inv_count 3 it reads entries 1, 2 and 3.
                for (int i = 1; i <= Global.inv_count; i++)
                {
                    all_id.Add(Global.all_id_data[i].ID.ToString());
                }
                if (Global.inv_connect == false)
                {
                    for (int i = 0; i < Global.inv_count; i++)
                    {
                        // Control names are 1-based while i starts at 0, so i = 0 looks up
                        // "Id_btn1" and "Modebar1"; the checkbox name prefix comes from the
                        // checkbox field.
                        Button btn = (Button)Xamarin.Forms.NameScopeExtensions.FindByName(this, "Id_btn" + (i + 1).ToString());
                        btn.IsVisible = false;         
                        //Page1
                        Xamarin.Forms.CheckBox ch = (Xamarin.Forms.CheckBox)Xamarin.Forms.NameScopeExtensions.FindByName(this, checkbox + (i + 1).ToString());
                        ch.IsChecked = false;
                        Xamarin.Forms.Slider modebar = (Xamarin.Forms.Slider)Xamarin.Forms.NameScopeExtensions.FindByName(this, "Modebar" + (i + 1).ToString());
                        modebar.Value = 0;
                    }
                }
            }
            catch
            {
            }
        }

        private async void Btn_Inv_file_download_Clicked(object sender, EventArgs e)
        {
            // Both branches show the same text; upgrade_inv_id only decides whether the alert has
            // the "Error" title.
            if (Global.upgrade_inv_id == 0)
            {
                await DisplayAlert("Error", Lang_Output[2], "OK");

            }
            else
            {
                await DisplayAlert("", Lang_Output[2], "OK");
            }
        }

        private async void Btn_Inv_update_Clicked(object sender, EventArgs e)
        {
            if (Global.upgrade_inv_id == 0)
            {
                await DisplayAlert("Error", Lang_Output[2], "OK");

            }
            else
            {
                await DisplayAlert("", Lang_Output[2], "OK");
            }
        }

        private async void Type_pickerchanged(object sender, EventArgs e)
        {
            if (Global.upgrade_inv_id == 0)
            {
                await DisplayAlert("Error", Lang_Output[2], "OK");

            }
            else
            {
                await DisplayAlert("", Lang_Output[2], "OK");
            }
        }

        private async void Button_Multi_Upgrade_Clicked(object sender, EventArgs e)
        {
            if (Global.upgrade_inv_id == 0)
            {
                await DisplayAlert("Error", Lang_Output[2], "OK");

            }
            else
            {
                await DisplayAlert("", Lang_Output[2], "OK");
            }
        }
    }
}
