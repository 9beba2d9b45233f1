/*
 * Validates the inverter page's cloud settings, saves them to Settings and writes them to the
 * device, and fills latitude and longitude from the phone's location. Btnwrite_Clicked checks each
 * field in a fixed order. On a bad field it turns the entry red and throws one of the shared
 * exception fields ex, ex3, ex5 or ex6, and its catch block matches that object by reference to
 * pick a message. Every text value is sent the same way: a selector number is written to 60566,
 * then the text goes to 60567 and up, two ASCII bytes per word. Both handlers refuse to run while
 * Global.updating or Global.scanning is set.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class InverterPage : ContentPage
	{

        /// <summary>
        /// The cloud address is written to the device before the later fields are validated. A
        /// failure further down therefore leaves the new address already sent, while Settings stays
        /// unchanged.
        /// </summary>
        private async void Btnwrite_Clicked(object sender, EventArgs e)
        {
            // Update takes precedence over scan: if both flags are set, only the update message is
            // shown.
            if (Global.updating)
            {
                await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);//update 4
                return;
            }
            else if (Global.scanning)
            {
                await DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);//scan 5
                return;
            }

            try
            {
                // This alert is awaited, so the writes below begin only after the user dismisses
                // it.
                await DisplayAlert("Loading...", "Please wait several seconds", "ok");

                // Two writes to 60416 come before any setting is sent; 64 * 8 is 512 and 32 * 64
                // is 2048, sent in this order.
                connect.RecieveAndCheck(1, 6, 60416, 64 * 8);
                connect.RecieveAndCheck(1, 6, 60416, 32 * 64);

                // ASCII.ASC replaces this 64-byte buffer in either picker branch, so the zero fill
                // below never reaches the device.
                Byte[] cloud_ip = new Byte[ 64 ];

                for (int i = 0; i < 64; i++)
                {
                    cloud_ip[i] = 0;
                }                
                // Index 0 sends the URL field under selector 2, and index 1 sends the text typed
                // in cloudurl under selector 19. Any other index, including -1 when nothing is
                // picked, throws ex4.
                if (cloudPicker.SelectedIndex == 0)
                {
                    // Allows 3 to 63 characters, checked before padding, so a 63-character address
                    // becomes 64 bytes, or 32 words.
                    if ((URL.Length < 3) || (URL.Length > 63))
                    {
                        throw ex3;
                    }
                    // Characters are checked on the unpadded text; the NUL pad is appended
                    // afterwards and the bytes are rebuilt from the padded string.
                    cloud_ip = ASCII.ASC(URL);
                    for (int i = 0; i < cloud_ip.Length; i++)
                    {
                        if (!ASCII.IsValidPw(cloud_ip[i]))
                        {
                            cloudurl.TextColor = Color.Red;
                            throw ex;
                        }
                    }
                    // Odd lengths get a trailing NUL so the pairing loop always has a byte at i +
                    // 1; for example, "abc" becomes four bytes, or two words.
                    if (URL.Length % 2 == 1)
                    {
                        URL += Convert.ToChar( 0 ).ToString();
                    }
                    cloud_ip = ASCII.ASC(URL);
                    connect.RecieveAndCheck( 1, 6, 60566, 2 );
                    for (int i = 0; i < cloud_ip.Length; i += 2)
                    {
                        // Each word puts the first byte high: "ab" gives 97 * 256 + 98 = 24930 at
                        // 60567, the next pair goes to 60568, and so on.
                        connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( (int)cloud_ip[i] * 256 + (int)cloud_ip[i + 1] ) );
                    }
                    
                }
                else if (cloudPicker.SelectedIndex == 1)
                {
                    if ((cloudurl.Text.Length < 3) || (cloudurl.Text.Length > 63))
                    {
                        cloudurl.TextColor = Color.Red;
                        throw ex3;
                    }
                    cloud_ip = ASCII.ASC(cloudurl.Text);
                    for (int i = 0; i < cloud_ip.Length; i++)
                    {
                        if (!ASCII.IsValidPw(cloud_ip[i]))
                        {
                            cloudurl.TextColor = Color.Red;
                            throw ex;
                        }
                    }
                    if (cloudurl.Text.Length % 2 == 1)
                    {
                        // The pad is appended to cloudurl.Text itself, so the entry keeps the
                        // trailing NUL after a write.
                        cloudurl.Text += Convert.ToChar( 0 ).ToString();
                    }
                    cloud_ip = ASCII.ASC(cloudurl.Text);
                    connect.RecieveAndCheck( 1, 6, 60566, 19 );
                    for (int i = 0; i < cloud_ip.Length; i += 2)
                    {
                        connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( (int)cloud_ip[i] * 256 + (int)cloud_ip[i + 1] ) );
                    }
                }
                else
                {
                    throw ex4;
                }

                Byte[] username_ip = new Byte[ 64 ];


                // If the field still equals show, the address already held in
                // Settings.cloud_username is validated and sent instead, and
                // Settings.cloud_username is not overwritten later.
                if (String.Compare( show, username.Text ) != 0)
                {

                    username.TextColor = Color.Black;
                    if (ASCII.IsValidMail(username.Text))
                    {
                        // Length limits apply only after IsValidMail passes. A 64-character
                        // address is even and needs no pad; a 63-character one is padded to 64
                        // bytes.
                        if ((username.Text.Length < 5) || (username.Text.Length > 64))
                        {
                            username.TextColor = Color.Red;
                            throw ex3;
                        }
                        if (username.Text.Length % 2 == 1)
                        {
                            // The pad goes onto a copy passed to ASC, so the username entry keeps
                            // the text exactly as typed.
                            username_ip = ASCII.ASC(username.Text + Convert.ToChar( 0 ).ToString());
                        }
                        else
                        {
                            username_ip = ASCII.ASC(username.Text);
                        }
                    }
                    else
                    {
                        username.TextColor = Color.Red;
                        throw ex5;
                    }//end mail check
                }
                else
                {
                    username.TextColor = Color.Black;
                    if( ASCII.IsValidMail( Settings.cloud_username ) )
                    {
                        if ( ( Settings.cloud_username.Length < 5 ) || ( Settings.cloud_username.Length > 64 ) )
                        {
                            username.TextColor = Color.Red;
                            throw ex3;
                        }
                        if (Settings.cloud_username.Length % 2 == 1)
                        {
                            username_ip = ASCII.ASC(Settings.cloud_username + Convert.ToChar( 0 ).ToString());
                        }
                        else
                        {
                            username_ip = ASCII.ASC(Settings.cloud_username);
                        }
                    }
                    else
                    {
                        username.TextColor = Color.Red;
                        throw ex5;
                    }
                }//end same username

                Byte[] password_ip = new Byte[ 16 ];
                password.TextColor = Color.Black;
                // Allows 8 to 16 characters, checked before the pad; for example, a 9-character
                // password is sent as 10 bytes, or five words.
                if ( ( password.Text.Length < 8 ) || ( password.Text.Length > 16 ) )
                {
                    password.TextColor = Color.Red;
                    throw ex3;
                }
                if (password.Text.Length % 2 == 1)
                {
                    // The NUL goes into password.Text itself, so the value saved to
                    // Settings.cloud_password later includes it.
                    password.Text += Convert.ToChar( 0 ).ToString();
                }
                password_ip = ASCII.ASC(password.Text);
                // Unlike the cloud address, this character check runs over the padded bytes, so
                // for odd lengths it also sees the NUL pad.
                for (int i = 0; i < password_ip.Length; i++)
                {
                    if (!ASCII.IsValidChar(password_ip[i]))
                    {
                        password.TextColor = Color.Red;
                        throw ex;
                    }
                }

                Byte[] plantname_ip = new Byte[ 16 ];
                plantname.TextColor = Color.Black;
                // Plant names allow 3 to 16 characters. As with the password, the pad is added to
                // the entry text before IsValidPlant checks the bytes.
                if ( ( plantname.Text.Length < 3 ) || ( plantname.Text.Length > 16 ) )
                {
                    plantname.TextColor = Color.Red;
                    throw ex3;
                }
                if (plantname.Text.Length % 2 == 1)
                {
                    plantname.Text += Convert.ToChar( 0 ).ToString();
                }
                plantname_ip = ASCII.ASC(plantname.Text);
                for (int i = 0; i < plantname_ip.Length; i++)
                {
                    if (!ASCII.IsValidPlant(plantname_ip[i]))
                    {
                        plantname.TextColor = Color.Red;
                        throw ex;
                    }
                }

                Byte InvNumber;
                InvNum.TextColor = Color.Black;
                // Convert.ToByte rejects non-numbers and values over 255, which are reported as
                // ex5; the length and range checks below run only if parsing succeeds.
                try
                {
                    InvNumber = Convert.ToByte(InvNum.Text);
                }
                catch (Exception)
                {
                    InvNum.TextColor = Color.Red;
                    throw ex5;
                }
                // Rejects more than two characters even when the number parses: "081" is 81 but
                // fails here with ex3. "0" passes this check and then fails the 1..80 check with
                // ex6.
                if (InvNum.Text.Length > 2)
                {
                    InvNum.TextColor = Color.Red;
                    throw ex3;
                }
                if ((InvNumber > 80) || (InvNumber < 1))
                {
                    InvNum.TextColor = Color.Red;
                    throw ex6;
                }
                
                Byte[] tariffbuf = new Byte[8];

                tariff.TextColor = Color.Black;
                try
                {
                    // Parses with the current culture, rounds to two places and writes the result
                    // back. For example, "12.5" (with a point as decimal separator) becomes
                    // "12.50", five characters, which the pad makes six bytes.
                    tariff.Text = Math.Round(Convert.ToDouble(tariff.Text), 2).ToString("0.00");
                }
                catch (Exception)
                {
                    tariff.TextColor = Color.Red;
                    throw ex5;
                }
                // Values of 100000 or more format to nine or more characters and give ex3;
                // 99999.99 is the largest that fits in eight.
                if ( ( tariff.Text.Length < 3 ) || ( tariff.Text.Length > 8 ) )
                {
                    tariff.TextColor = Color.Red;
                    throw ex3;
                }
                if (tariff.Text.Length % 2 == 1)
                {
                    tariff.Text += Convert.ToChar( 0 ).ToString();
                }                
                tariffbuf = ASCII.ASC(tariff.Text);

                Byte[] latitudebuf = new Byte[10];

                latitude.TextColor = Color.Black;
                try
                {
                    // Unlike tariff, coordinates parse with the invariant culture, so the decimal
                    // separator is always a point, whatever the device language.
                    double la = Math.Round(Convert.ToDouble(latitude.Text, CultureInfo.InvariantCulture), 6);
                    if ( (la<-90.0)||(la>90.0) )
                    {
                        throw ex6;
                    }
                    // Six decimals are always written back: 45.5 becomes "45.500000", nine
                    // characters, padded to ten bytes, or five words.
                    latitude.Text = la.ToString( "0.000000" );
                }
                catch (Exception)
                {
                    latitude.TextColor = Color.Red;
                    throw ex5;
                }
                if ((latitude.Text.Length < 1) || (latitude.Text.Length > 10))
                {
                    latitude.TextColor = Color.Red;
                    throw ex3;
                }
                if (latitude.Text.Length % 2 == 1)
                {
                    latitude.Text += Convert.ToChar( 0 ).ToString();
                }                
                latitudebuf = ASCII.ASC(latitude.Text);

                Byte[] longitudebuf = new Byte[ 10 ];

                longitude.TextColor = Color.Black;
                try
                {
                    // Follows the same steps as latitude, with a limit of ±180.
                    double lo = Math.Round(Convert.ToDouble(longitude.Text, CultureInfo.InvariantCulture), 6);
                    if ( (lo<-180.0)||(lo>180.0) )
                    {
                        throw ex6;
                    }
                    longitude.Text = lo.ToString( "0.000000" );
                }
                catch (Exception)
                {
                    longitude.TextColor = Color.Red;
                    throw ex5;
                }
                if ((longitude.Text.Length < 1) || (longitude.Text.Length > 10))
                {
                    longitude.TextColor = Color.Red;
                    throw ex3;
                }
                if (longitude.Text.Length % 2 == 1)
                {
                    longitude.Text += Convert.ToChar( 0 ).ToString();
                }
                longitudebuf = ASCII.ASC(longitude.Text);


                Byte[] Mail2_ip = new Byte[ 64 ];
                Byte[] Mail3_ip = new Byte[ 64 ];

                // Mail 1 needs no check here because, when its box is ticked, the username bytes
                // already validated above are sent as mail 1.
                if (MailCheckBox1.IsChecked)
                {
                    ///no error
                }
                // Mail 2 and mail 3 are validated only when their boxes are checked; an unchecked
                // address is neither validated nor saved.
                if (MailCheckBox2.IsChecked)
                {
                    Mail2.TextColor = Color.Black;
                    if (ASCII.IsValidMail(Mail2.Text))
                    {
                        if ((Mail2.Text.Length < 5) || (Mail2.Text.Length > 64))
                        {
                            Mail2.TextColor = Color.Red;
                            throw ex3;
                        }
                        if (Mail2.Text.Length % 2 == 1)
                        {
                            Mail2_ip = ASCII.ASC(Mail2.Text + Convert.ToChar(0).ToString());
                        }
                        else
                        {
                            Mail2_ip = ASCII.ASC(Mail2.Text);
                        }
                    }
                    else
                    {
                        Mail2.TextColor = Color.Red;
                        throw ex5;
                    }
                }
                if (MailCheckBox3.IsChecked)
                {
                    Mail3.TextColor = Color.Black;
                    if (ASCII.IsValidMail(Mail3.Text))
                    {
                        if ((Mail3.Text.Length < 5) || (Mail3.Text.Length > 64))
                        {
                            Mail3.TextColor = Color.Red;
                            throw ex3;
                        }
                        if (Mail3.Text.Length % 2 == 1)
                        {
                            Mail3_ip = ASCII.ASC(Mail3.Text + Convert.ToChar(0).ToString());
                        }
                        else
                        {
                            Mail3_ip = ASCII.ASC(Mail3.Text);
                        }
                    }
                    else
                    {
                        Mail3.TextColor = Color.Red;
                        throw ex5;
                    }
                }

                //ok

                if (String.Compare(show, username.Text) != 0)
                {
                    Settings.cloud_username = username.Text;
                }
                // Every check has passed by this point. The username was stored only if it was
                // edited, and unchecked Mail2 or Mail3 text leaves the stored address as it was.
                Settings.cloud_password = password.Text;
                Settings.cloud_plantname = plantname.Text;
                // Stores the raw picker index; the device gets the index plus one further down.
                Settings.cloud_planttype = planttype.SelectedIndex;
                Settings.cloud_inv_number = InvNum.Text;
                Settings.cloud_tariff = tariff.Text;
                Settings.cloud_latitude = latitude.Text;
                Settings.cloud_longitude = longitude.Text;
                if (MailCheckBox1.IsChecked)
                {
                    Settings.cloud_mail1check = true;
                }
                else
                {
                    Settings.cloud_mail1check = false;
                }
                if (MailCheckBox2.IsChecked)
                {
                    Settings.cloud_mail2 = Mail2.Text;
                    Settings.cloud_mail2check = true;
                }
                else
                {
                    Settings.cloud_mail2check = false;
                }
                if (MailCheckBox3.IsChecked)
                {
                    Settings.cloud_mail3 = Mail3.Text;
                    Settings.cloud_mail3check = true;
                }
                else
                {
                    Settings.cloud_mail3check = false;
                }
                
                
                // Each block writes a selector to 60566, then the value's words from 60567 up. The
                // selectors are: 6 username, 7 password, 8 plant name, 15 plant type, 16 inverter
                // number, 9 tariff, 18 tariff picker, 14 latitude, 13 longitude, and 10 to 12 for
                // the three mails.
                connect.RecieveAndCheck( 1, 6, 60566, 6 );
                for (int i = 0; i < username_ip.Length; i += 2)
                {
                    connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( (int)username_ip[i] * 256 + (int)username_ip[i + 1] ) );
                }
                connect.RecieveAndCheck( 1, 6, 60566, 7 );
                for (int i = 0; i < password_ip.Length; i += 2)
                {
                    connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( password_ip[i] * 256 + password_ip[i + 1] ) );
                }
                connect.RecieveAndCheck( 1, 6, 60566, 8 );
                for (int i = 0; i < plantname_ip.Length; i += 2)
                {
                    connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( (int)plantname_ip[i] * 256 + (int)plantname_ip[i + 1] ) );
                }                

                connect.RecieveAndCheck( 1, 6, 60566, 15 );
                // Plant type is sent one-based, so picker index 0 is written as 1.
                connect.RecieveAndCheck( 1, 6, 60567, (UInt16)( planttype.SelectedIndex + 1 ) );

                connect.RecieveAndCheck( 1, 6, 60566, 16 );
                // The inverter number, already limited to 1..80, is sent as a single word.
                connect.RecieveAndCheck( 1, 6, 60567, InvNumber );

                connect.RecieveAndCheck( 1, 6, 60566, 9 );
                for (int i = 0; i < tariffbuf.Length; i += 2)
                {
                    connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( (int)tariffbuf[i] * 256 + (int)tariffbuf[i + 1] ) );
                }                

                connect.RecieveAndCheck( 1, 6, 60566, 18 );
                int TariffCode = Tariff_picker.SelectedIndex;
                // The tariff picker's index is sent as is, without the offset used for plant type.
                connect.RecieveAndCheck( 1, 6, 60567, (UInt16)TariffCode );

                connect.RecieveAndCheck( 1, 6, 60566, 14 );
                for (int i = 0; i < latitudebuf.Length; i += 2)
                {
                    connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( (int)latitudebuf[i] * 256 + (int)latitudebuf[i + 1] ) );
                }

                connect.RecieveAndCheck( 1, 6, 60566, 13 );
                for (int i = 0; i < longitudebuf.Length; i += 2)
                {
                    connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( (int)longitudebuf[i] * 256 + (int)longitudebuf[i + 1] ) );
                }

                // Mail 1 reuses the username bytes. When its box is unchecked, a single zero word
                // is written instead; the loop with i < 2 runs exactly once.
                if (MailCheckBox1.IsChecked)
                {
                    connect.RecieveAndCheck( 1, 6, 60566, 10 );
                    for (int i = 0; i < username_ip.Length; i += 2)
                    {
                        connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( (int)username_ip[i] * 256 + (int)username_ip[i + 1] ) );
                    }
                }
                else
                {
                    connect.RecieveAndCheck( 1, 6, 60566, 10 );
                    for (int i = 0; i < 2; i += 2)
                    {
                        connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), 0 );
                    }
                }

                if (MailCheckBox2.IsChecked)
                {
                    connect.RecieveAndCheck( 1, 6, 60566, 11 );
                    for (int i = 0; i < Mail2_ip.Length; i += 2)
                    {
                        connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( (int)Mail2_ip[i] * 256 + (int)Mail2_ip[i + 1] ) );
                    }
                }
                else
                {
                    // For an unchecked mail 2, the selector is written and then one word is
                    // requested from 60567 with the 3 call. The loop collects at most two
                    // characters from recievedata indexes 3 and 4, stopping at the first zero
                    // byte.
                    connect.RecieveAndCheck( 1, 6, 60566, 11 );
                    connect.RecieveAndCheck( 1, 3, 60567, 1 );
                    string buf = "";
                    for (int i = 3; i < 5; i++)
                    {
                        if (connect.recievedata[i] == 0)
                        {
                            break;
                        }
                        buf += ASCII.Chr( connect.recievedata[i] ).ToString();
                    }

                    // A clearing write of one zero word follows only when that check collected at
                    // least one character; if the byte at index 3 is zero, nothing more is sent.
                    if( !string.IsNullOrEmpty( buf ) )
                    {
                        connect.RecieveAndCheck( 1, 6, 60566, 11 );
                        for (int i = 0; i < 2; i += 2)
                        {
                            connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), 0 );
                        }
                    }
                }
                if (MailCheckBox3.IsChecked)
                {
                    connect.RecieveAndCheck( 1, 6, 60566, 12 );
                    for (int i = 0; i < Mail3_ip.Length; i += 2)
                    {
                        connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), (UInt16)( (int)Mail3_ip[i] * 256 + (int)Mail3_ip[i + 1] ) );
                    }
                }
                else
                {
                    // Runs the same read-then-clear sequence as mail 2, for selector 12.
                    connect.RecieveAndCheck( 1, 6, 60566, 12 );
                    connect.RecieveAndCheck( 1, 3, 60567, 1 );
                    string buf = "";
                    for (int i = 3; i < 5; i++)
                    {
                        if (connect.recievedata[i] == 0)
                        {
                            break;
                        }
                        buf += ASCII.Chr( connect.recievedata[i] ).ToString();
                    }

                    if( !string.IsNullOrEmpty( buf ) )
                    {
                        connect.RecieveAndCheck( 1, 6, 60566, 12 );
                        for (int i = 0; i < 2; i += 2)
                        {
                            connect.RecieveAndCheck( 1, 6, (UInt16)( 60567 + ( i / 2 ) ), 0 );
                        }
                    }
                }

                // Shown only after every write call above has returned without throwing.
                await DisplayAlert( Lang_Display[5], Lang_Display[6], "OK" );//over 5 6
                return;
            }
            catch (Exception ex2)
            {
                // Exceptions are told apart by reference against the shared fields, so only those
                // exact objects match; any other exception of the same type falls through to the
                // last branch.
                if (ex2 == ex)
                {
                    await DisplayAlert( lang.Lang_Display[10], Lang_Display[1], "OK" );//error chardisplay10 1
                    return;
                }
                if (ex2 == ex3)
                {
                    await DisplayAlert( lang.Lang_Display[10], Lang_Display[3], "OK" );//error chardisplay10 3
                    return;
                }
                if (ex2 == ex5)
                {
                    await DisplayAlert( lang.Lang_Display[10], Lang_Display[0], "OK" );
                    return;
                }
                if (ex2 == ex6)
                {
                    await DisplayAlert( lang.Lang_Display[10], Lang_Display[12], "OK" );//error chardisplay10 12
                    return;
                }
                else
                {
                    // Every unmatched exception lands here, including ex4 and anything thrown by
                    // the connect calls, and the page is marked offline. While Global.firstopen is
                    // set, an extra alert appears first and the flag is cleared, so it shows only
                    // once.
                    if (Global.firstopen)
                    {
                        Global.firstopen = false;
                        await DisplayAlert( lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2] );
                    }
                    Global.Refresh.Text = "OFFLINE";
                    await DisplayAlert( lang.Lang_Display[10], lang.Lang_Display[13], "OK" );
                    return;
                }
            }
        }

        /// <summary>
        /// Fills latitude and longitude from the device location, in text the write handler can
        /// parse and validate.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            if (Global.updating)
            {
                await DisplayAlert("", lang.Lang_Display[4], lang.Lang_Display[2]);
                return;
            }
            else if (Global.scanning)
            {
                await DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                return;
            }

            try
            {
                tariff.Unfocus();
                var locator       = Plugin.Geolocator.CrossGeolocator.Current;
                // 10000 is passed as the timeout in milliseconds. A timeout or any other failure
                // goes to the catch before either field is assigned.
                var position      = await locator.GetPositionAsync(10000);
                // Invariant "N6" gives six decimals with a point, matching the invariant parsing
                // in the write handler. Coordinates stay below 1000, so no group separator
                // appears.
                latitude.Text     = position.Latitude.ToString("N6", CultureInfo.InvariantCulture);
                longitude.Text    = position.Longitude.ToString("N6", CultureInfo.InvariantCulture);
                await DisplayAlert("", Lang_Display[9], "OK");
            }
            catch
            {
                await DisplayAlert(lang.Lang_Display[10], Lang_Display[10], "OK");
            }
        }
    }
}
