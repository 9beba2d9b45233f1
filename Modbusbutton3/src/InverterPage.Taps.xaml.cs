/*
 * Event handlers for InverterPage that clear and send a cloud server address, refill the scheme
 * picker when the plant type changes, and block the back button. TapCloudSet takes the address
 * from URL or from the typed field, checks its length and bytes, and sends it through connect as a
 * value 2 at 60566 followed by one 16-bit word per byte pair. Errors are told apart by reference
 * comparison with the page's shared exception fields ex, ex2, ex3 and ex4, and any other exception
 * is reported as offline.
 */
using System;
using Xamarin.Forms;



namespace Modbusbutton3
{
    public partial class InverterPage : ContentPage
    {
        private void TapCloudReset(Object sender, EventArgs args)
        {
            // Clearing the text and selecting option 0 makes the next send use URL instead of the
            // typed address.
            cloudurl.Text = "";
            cloudPicker.SelectedIndex = 0;

        }

        private void TapCloudSet(Object sender, EventArgs args)
        {
            // No write is attempted while an update or a scan is running, and only an alert is
            // shown.
            if (Global.updating)
            {
                DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
            }
            else if (Global.scanning)
            {
                DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
            }
            else
            {
                try
                {
                    byte[] ASC0 = new byte[64];
                    for (int i = 0; i < 64; i++)
                    {
                        ASC0[i] = 0;
                    }
                    if (cloudPicker.SelectedIndex == 0)
                    {
                        // A length of 3 to 63 characters is accepted, so after padding the address
                        // fills at most 64 bytes.
                        if (URL.Length < 3 || URL.Length > 63)
                            throw ex3;
                        // An odd length gets a NUL character appended so the bytes pair into whole
                        // words, for example "abcde" becomes 6 bytes.
                        if (URL.Length % 2 == 1)
                            URL += Convert.ToChar(0).ToString();
                        ASC0 = ASCII.ASC(URL);
                    }
                    else if (cloudPicker.SelectedIndex == 1)
                    {
                        if (cloudurl.Text.Length < 3 || cloudurl.Text.Length > 63)
                        {
                            cloudurl.TextColor = Color.Red;
                            throw ex3;
                        }
                        if (cloudurl.Text.Length % 2 == 1)
                            cloudurl.Text += Convert.ToChar(0).ToString();
                        ASC0 = ASCII.ASC(cloudurl.Text);
                    }
                    else
                    {
                        throw ex4;
                    }
                    // Each byte must pass ASCII.IsValidPw, so the appended NUL must pass too.
                    for (int j = 0; j < ASC0.Length; j++)
                    {
                       if (!ASCII.IsValidPw(ASC0[j]))
                        {
                            cloudurl.TextColor = Color.Red;
                            throw ex;
                        }
                    }
                    connect.RecieveAndCheck(1, 6, 60566, 2);
                    for (int i = 0; i < ASC0.Length; i += 2)
                    {

                        // The high byte comes first: bytes 'a','b' give 97*256+98 = 24930, and 6
                        // bytes fill addresses 60567 to 60569.
                        connect.RecieveAndCheck(1, 6, (ushort)(60567 + i / 2), (ushort)(ASC0[i] * 256 + ASC0[i + 1]));
                    }
                    DisplayAlert(Lang_Display[5], "", "OK");
                }
                catch (Exception e)
                {
                    if (e == ex)
                    {
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[21], "OK");
                    }
                    else if (e == ex2)
                    {
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[22], "OK");
                    }
                    else if (e == ex3)
                    {
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[23], "OK");
                    }
                    else if (e == ex4)
                    {
                        DisplayAlert(lang.Lang_Display[10], Lang_Display[24], "OK");
                    }
                    else
                    {
                        // Only the first failure shows the extra alert, because the flag is
                        // cleared, and every failure sets Refresh to OFFLINE.
                        if (Global.firstopen)
                        {
                            Global.firstopen = false;
                            DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                        }
                        Global.Refresh.Text = "OFFLINE";
                        DisplayAlert(lang.Lang_Display[10], "OFFLINE", "OK");
                    }
                }

            }
        }
        private void Tariff_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
       
        }

        private void planttype_pickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (planttype.SelectedIndex == 3)
            {
    // Index 3 offers two schemes, and every other plant type offers only FiT/PPA.
    scheme_type.Items.Clear();
                scheme_type.Items.Add("NMA");
                scheme_type.Items.Add("Self-Consumption");
            }
            else
            {
                scheme_type.Items.Clear();
                scheme_type.Items.Add("FiT/PPA");
            }
            // The items are rebuilt just above, so the first entry is reselected to keep a valid
            // choice.
            scheme_type.SelectedIndex = 0;
        }
            protected override bool OnBackButtonPressed()
        {
            // Returning true handles the back press, so the page does not navigate back.
            return true;
        }


    }
}
