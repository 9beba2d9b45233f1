/*
 * Handles check changes for boxes 23 to 29 on the inverter firmware update page, and all seven
 * handlers have the same body. Each handler first leaves its own box as the only checked one among
 * the numbered boxes under StackStart. It then scans those boxes in index order for the first
 * checked one. For that box it parses the inverter id from the matching numbered label into the
 * page's id field. It then reads five registers over Modbus and shows each version in its row, or
 * hides the row when the reply reads 255.255. If no box is checked, the rows are hidden and the
 * download button is disabled, and any exception ends in Version_Read_Failed.
 */
using System;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
    public partial class DC1_InverterFWupdate : ContentPage
    {
        /// <summary>
        /// Runs when checkbox23 changes. The other six handlers differ only in which checkbox field
        /// they test and compare, so they behave alike only if all are edited together.
        /// </summary>
        private void checkbox23_chenged(object sender, EventArgs e)
        {
            //체크 할당
            try
            {
                // Covers indexes 1 to countcheck - 1. Each name built from checkbox and i in that
                // range must exist under StackStart; otherwise the null result throws and the
                // catch ends the handler.
                for (int i = 1; i < countcheck; i++)
                {
                    // This test is repeated on each pass. If checkbox23 has just been unchecked,
                    // this loop changes nothing and the scan below decides what is shown.
                    if (checkbox23.IsChecked)
                    {
                        CheckBox c = StackStart.FindByName<CheckBox>(checkbox + i);  //해당 체크박스 선택
                        // The lookup also returns checkbox23 itself when its name falls in the
                        // scanned range. The reference comparison keeps it checked while every
                        // other numbered box is cleared.
                        if (c != checkbox23)
                        {
                            // Clearing a box that was checked raises its CheckedChanged event. Any
                            // handler attached to it runs inside this loop, before the next index
                            // is visited.
                            c.IsChecked = false;
                        }
                    }
                }

                //해당 인버터 ID debug
                Modbus mb = new Modbus();
                // Scans from index 1 upward and stops at the first checked box. Only one inverter
                // is queried per event, even if more than one box is checked.
                for (int i = 1; i < countcheck; i++)
                {

                    if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
                    {
                        // The button is enabled before any read. If a read below throws, it stays
                        // enabled while the catch reports the failure.
                        Download_invfw.IsEnabled = true;
                        // The label text is parsed as an int and then narrowed to 16 bits. In the
                        // default unchecked context, 70000 becomes 4464 (70000 minus 65536) and -1
                        // becomes 65535, rather than failing.
                        id = (UInt16)int.Parse(StackStart.FindByName<Label>(invid + i).Text);

                        //펌웨어 버전 읽기 COMM
                        mb.RecieveAndCheckd(id, 0x03, 0x278B, 1);

                        string s = "";
                        // Offsets 9 and 10 of recievedata are each padded to at least two digits.
                        // So 1 and 5 give "01.05", 12 and 3 give "12.03", and 255 keeps all three
                        // digits.
                        s = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        // The string equals "255.255" only when both offsets hold 255. In that
                        // case the COMM row is hidden instead of showing that text.
                        if (String.Compare(s, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = s;
                        }
                        else
                        {
                            // A hidden row keeps its previous label text. It is rewritten before
                            // the row is shown again, because showing always follows setting Text.
                            stack_ver1.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 DSP
                        mb.RecieveAndCheckd(id, 0x03, 0x278C, 1);
                        // Built right after the DSP read at 0x278C and before the next request. It
                        // reads the same two offsets used for COMM.
                        string s1 = "";
                        s1 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s1, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = s1;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 RED
                        mb.RecieveAndCheckd(id, 0x03, 0x278D, 1);
                        string s2 = "";
                        s2 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s2, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = s2;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 ARC
                        mb.RecieveAndCheckd(id, 0x03, 0x278E, 1);
                        string s3 = "";
                        s3 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s3, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = s3;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 CS
                        mb.RecieveAndCheckd(id, 0x03, 0x278F, 1);
                        string s4 = "";
                        s4 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s4, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = s4;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                        }
                        // Leaving the loop here matters. Without it, the else branch would run for
                        // later unchecked indexes and hide the rows just filled in.
                        break;
                    }
                    else
                    {
                        // Runs for each unchecked box met before the first checked one. When no
                        // box is checked, the last pass leaves all five rows hidden and the button
                        // disabled. A checked box found later turns the button back on.
                        stack_ver1.IsVisible = false;
                        stack_ver2.IsVisible = false;
                        stack_ver3.IsVisible = false;
                        stack_ver4.IsVisible = false;
                        stack_ver5.IsVisible = false;
                        Download_invfw.IsEnabled = false;
                    }
                }
            }
            catch
            {
                // Catches anything from the block, including a missing control, a parse failure or
                // an error from the reads. Rows shown and the button enabled before the failure
                // stay as they were.
                Version_Read_Failed();
            }

        }
        /// <summary>
        /// Same steps as the checkbox23 handler, applied to checkbox24 as the box to keep and to
        /// skip.
        /// </summary>
        private void checkbox24_chenged(object sender, EventArgs e)
        {
            //체크 할당
            try
            {
                // If countcheck is 1 or less, both loops are skipped. Neither the rows nor the
                // download button change then.
                for (int i = 1; i < countcheck; i++)
                {
                    if (checkbox24.IsChecked)
                    {
                        CheckBox c = StackStart.FindByName<CheckBox>(checkbox + i);  //해당 체크박스 선택
                        if (c != checkbox24)
                        {
                            // Only boxes other than checkbox24 are cleared, so after this loop at
                            // most checkbox24 is checked among the scanned names.
                            c.IsChecked = false;
                        }
                    }
                }

                //해당 인버터 ID debug
                Modbus mb = new Modbus();
                // Reuses one Modbus instance, created just above, for all five reads of this
                // event.
                for (int i = 1; i < countcheck; i++)
                {

                    if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
                    {
                        Download_invfw.IsEnabled = true;
                        // The parsed id is stored in the page's id field. It stays set after the
                        // handler returns, even when a later read fails.
                        id = (UInt16)int.Parse(StackStart.FindByName<Label>(invid + i).Text);

                        //펌웨어 버전 읽기 COMM
                        mb.RecieveAndCheckd(id, 0x03, 0x278B, 1);

                        string s = "";
                        // Taken from recievedata after the COMM request at 0x278B. For example, 2
                        // and 10 at offsets 9 and 10 give "02.10".
                        s = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        // Both strings hold only digits and a dot, so Compare returns 0 only when
                        // the text is exactly "255.255".
                        if (String.Compare(s, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = s;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 DSP
                        mb.RecieveAndCheckd(id, 0x03, 0x278C, 1);
                        string s1 = "";
                        // The DSP row uses the register after COMM, 0x278C, with the same
                        // one-register request and formatting.
                        s1 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s1, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = s1;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 RED
                        mb.RecieveAndCheckd(id, 0x03, 0x278D, 1);
                        string s2 = "";
                        s2 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s2, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = s2;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 ARC
                        mb.RecieveAndCheckd(id, 0x03, 0x278E, 1);
                        string s3 = "";
                        s3 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s3, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = s3;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 CS
                        mb.RecieveAndCheckd(id, 0x03, 0x278F, 1);
                        string s4 = "";
                        s4 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s4, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = s4;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                        }
                        // Ends the scan once the first checked box has been handled, so its rows
                        // are not hidden by later indexes.
                        break;
                    }
                    else
                    {
                        // This branch can run several times in one event, once per unchecked box
                        // before a checked one. The repeated hiding leaves the same state each
                        // time.
                        stack_ver1.IsVisible = false;
                        stack_ver2.IsVisible = false;
                        stack_ver3.IsVisible = false;
                        stack_ver4.IsVisible = false;
                        stack_ver5.IsVisible = false;
                        Download_invfw.IsEnabled = false;
                    }
                }
            }
            catch
            {
                // Any failure in the scan or the reads ends here, and no further rows are updated.
                Version_Read_Failed();
            }

        }
        /// <summary>
        /// Same steps as the checkbox23 handler, for checkbox25.
        /// </summary>
        private void checkbox25_chenged(object sender, EventArgs e)
        {
            //체크 할당
            try
            {
                // The name built from checkbox and i is looked up in StackStart again on each
                // pass. Lookups repeat in the scan below.
                for (int i = 1; i < countcheck; i++)
                {
                    if (checkbox25.IsChecked)
                    {
                        CheckBox c = StackStart.FindByName<CheckBox>(checkbox + i);  //해당 체크박스 선택
                        if (c != checkbox25)
                        {
                            // Clearing a box that is already unchecked changes nothing and raises
                            // no change event.
                            c.IsChecked = false;
                        }
                    }
                }

                //해당 인버터 ID debug
                Modbus mb = new Modbus();
                // If checkbox25 was just unchecked, the first loop changed nothing. This scan
                // finds no checked box when the boxes were exclusive, and it ends in the else
                // branch.
                for (int i = 1; i < countcheck; i++)
                {

                    if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
                    {
                        Download_invfw.IsEnabled = true;
                        // Reads the label named from invid and the same index i, so each checkbox
                        // is paired with the label sharing its number.
                        id = (UInt16)int.Parse(StackStart.FindByName<Label>(invid + i).Text);

                        //펌웨어 버전 읽기 COMM
                        mb.RecieveAndCheckd(id, 0x03, 0x278B, 1);

                        string s = "";
                        // The COMM register is 0x278B, the lowest of the five read in sequence up
                        // to 0x278F.
                        s = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = s;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 DSP
                        mb.RecieveAndCheckd(id, 0x03, 0x278C, 1);
                        string s1 = "";
                        // Built from the reply to the 0x278C request, before the RED request
                        // overwrites the working values.
                        s1 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s1, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = s1;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 RED
                        mb.RecieveAndCheckd(id, 0x03, 0x278D, 1);
                        string s2 = "";
                        // The RED row uses register 0x278D. Two 255 values hide the row, and
                        // anything else, such as 3 and 0 giving "03.00", shows it.
                        s2 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s2, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = s2;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 ARC
                        mb.RecieveAndCheckd(id, 0x03, 0x278E, 1);
                        string s3 = "";
                        s3 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s3, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = s3;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 CS
                        mb.RecieveAndCheckd(id, 0x03, 0x278F, 1);
                        string s4 = "";
                        s4 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s4, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = s4;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                        }
                        // Stops at this box. A second checked box at a higher index would never be
                        // queried in this event.
                        break;
                    }
                    else
                    {
                        stack_ver1.IsVisible = false;
                        stack_ver2.IsVisible = false;
                        stack_ver3.IsVisible = false;
                        stack_ver4.IsVisible = false;
                        stack_ver5.IsVisible = false;
                        // Disabling the button is what stops a download when no inverter is
                        // selected, since the checked branch is the only place it is enabled.
                        Download_invfw.IsEnabled = false;
                    }
                }
            }
            catch
            {
                // Reached also when a label's text is empty or not a number, because int.Parse
                // throws on that.
                Version_Read_Failed();
            }

        }
        /// <summary>
        /// Same steps as the checkbox23 handler, for checkbox26.
        /// </summary>
        private void checkbox26_chenged(object sender, EventArgs e)
        {
            //체크 할당
            try
            {
                for (int i = 1; i < countcheck; i++)
                {
                    if (checkbox26.IsChecked)
                    {
                        CheckBox c = StackStart.FindByName<CheckBox>(checkbox + i);  //해당 체크박스 선택
                        if (c != checkbox26)
                        {
                            // Clearing another box can run that box's own handler during this
                            // loop, which itself scans and may query Modbus.
                            c.IsChecked = false;
                        }
                    }
                }

                //해당 인버터 ID debug
                Modbus mb = new Modbus();
                // The scan starts from the updated check states, after the exclusive-clear loop
                // has run.
                for (int i = 1; i < countcheck; i++)
                {

                    if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
                    {
                        Download_invfw.IsEnabled = true;
                        // A label value above 65535 wraps instead of failing here, so the request
                        // goes to a different id than the label shows.
                        id = (UInt16)int.Parse(StackStart.FindByName<Label>(invid + i).Text);

                        //펌웨어 버전 읽기 COMM
                        mb.RecieveAndCheckd(id, 0x03, 0x278B, 1);

                        string s = "";
                        s = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = s;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 DSP
                        mb.RecieveAndCheckd(id, 0x03, 0x278C, 1);
                        string s1 = "";
                        s1 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s1, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = s1;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 RED
                        mb.RecieveAndCheckd(id, 0x03, 0x278D, 1);
                        string s2 = "";
                        // The RED reply is formatted with the same two offsets, 9 and 10, as every
                        // other row.
                        s2 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s2, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = s2;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 ARC
                        mb.RecieveAndCheckd(id, 0x03, 0x278E, 1);
                        string s3 = "";
                        // The ARC row reads register 0x278E. Values 255 and 255 hide it, while 1
                        // and 0 show "01.00".
                        s3 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s3, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = s3;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 CS
                        mb.RecieveAndCheckd(id, 0x03, 0x278F, 1);
                        string s4 = "";
                        s4 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s4, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = s4;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                        }
                        // Keeps the values just written from being cleared by the else branch for
                        // higher indexes.
                        break;
                    }
                    else
                    {
                        // Hides every version row together, so no row from an earlier inverter
                        // stays visible once no box is checked.
                        stack_ver1.IsVisible = false;
                        stack_ver2.IsVisible = false;
                        stack_ver3.IsVisible = false;
                        stack_ver4.IsVisible = false;
                        stack_ver5.IsVisible = false;
                        Download_invfw.IsEnabled = false;
                    }
                }
            }
            catch
            {
                // Any exception, including one from a Modbus reply that is too short to hold
                // offset 10, ends here.
                Version_Read_Failed();
            }
        }
        /// <summary>
        /// Same steps as the checkbox23 handler, for checkbox27.
        /// </summary>
        private void checkbox27_chenged(object sender, EventArgs e)
        {
            //체크 할당
            try
            {
                // The loop bound excludes countcheck itself, so with countcheck 30 the names for
                // indexes 1 to 29 are visited.
                for (int i = 1; i < countcheck; i++)
                {
                    if (checkbox27.IsChecked)
                    {
                        CheckBox c = StackStart.FindByName<CheckBox>(checkbox + i);  //해당 체크박스 선택
                        if (c != checkbox27)
                        {
                            // After this, checkbox27 is the only checked box among the scanned
                            // names, when it is checked.
                            c.IsChecked = false;
                        }
                    }
                }

                //해당 인버터 ID debug
                Modbus mb = new Modbus();
                for (int i = 1; i < countcheck; i++)
                {

                    if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
                    {
                        Download_invfw.IsEnabled = true;
                        // The id is set before any read. If the first read fails, id still holds
                        // this label's value.
                        id = (UInt16)int.Parse(StackStart.FindByName<Label>(invid + i).Text);

                        //펌웨어 버전 읽기 COMM
                        mb.RecieveAndCheckd(id, 0x03, 0x278B, 1);

                        string s = "";
                        // For offsets holding 0 and 7, the COMM text becomes "00.07". Only
                        // "255.255" hides the row.
                        s = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = s;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 DSP
                        mb.RecieveAndCheckd(id, 0x03, 0x278C, 1);
                        string s1 = "";
                        s1 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s1, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = s1;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 RED
                        mb.RecieveAndCheckd(id, 0x03, 0x278D, 1);
                        string s2 = "";
                        s2 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s2, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = s2;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 ARC
                        mb.RecieveAndCheckd(id, 0x03, 0x278E, 1);
                        string s3 = "";
                        // The ARC text uses offsets 9 and 10 of the reply to 0x278E, read before
                        // the CS request.
                        s3 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s3, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = s3;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 CS
                        mb.RecieveAndCheckd(id, 0x03, 0x278F, 1);
                        string s4 = "";
                        // The CS row reads register 0x278F, the last of the five, with the same
                        // two-offset format.
                        s4 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s4, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = s4;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                        }
                        // With the rows filled for this box, leaving the loop makes it the only
                        // inverter shown.
                        break;
                    }
                    else
                    {
                        stack_ver1.IsVisible = false;
                        stack_ver2.IsVisible = false;
                        stack_ver3.IsVisible = false;
                        stack_ver4.IsVisible = false;
                        stack_ver5.IsVisible = false;
                        Download_invfw.IsEnabled = false;
                    }
                }
            }
            catch
            {
                // A failure partway through the five reads leaves earlier rows showing and later
                // rows in their previous state.
                Version_Read_Failed();
            }
        }
        /// <summary>
        /// Same steps as the checkbox23 handler, for checkbox28.
        /// </summary>
        private void checkbox28_chenged(object sender, EventArgs e)
        {
            //체크 할당
            try
            {
                for (int i = 1; i < countcheck; i++)
                {
                    if (checkbox28.IsChecked)
                    {
                        CheckBox c = StackStart.FindByName<CheckBox>(checkbox + i);  //해당 체크박스 선택
                        if (c != checkbox28)
                        {
                            // Only boxes that differ from checkbox28 by reference are cleared, so
                            // a name that resolves to checkbox28 keeps it checked.
                            c.IsChecked = false;
                        }
                    }
                }

                //해당 인버터 ID debug
                Modbus mb = new Modbus();
                // Visits indexes in order, so the lowest-numbered checked box decides which
                // inverter is read.
                for (int i = 1; i < countcheck; i++)
                {

                    if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
                    {
                        Download_invfw.IsEnabled = true;
                        // A non-numeric label throws FormatException into the catch.
                        id = (UInt16)int.Parse(StackStart.FindByName<Label>(invid + i).Text);

                        //펌웨어 버전 읽기 COMM
                        mb.RecieveAndCheckd(id, 0x03, 0x278B, 1);

                        string s = "";
                        // Each request's reply is formatted before the next request is sent, so no
                        // version is read from another register's reply.
                        s = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = s;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 DSP
                        mb.RecieveAndCheckd(id, 0x03, 0x278C, 1);
                        string s1 = "";
                        s1 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s1, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = s1;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 RED
                        mb.RecieveAndCheckd(id, 0x03, 0x278D, 1);
                        string s2 = "";
                        s2 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s2, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = s2;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 ARC
                        mb.RecieveAndCheckd(id, 0x03, 0x278E, 1);
                        string s3 = "";
                        s3 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        // A CS, ARC, RED, DSP or COMM row is hidden independently, so any mix of
                        // the five rows can be visible.
                        if (String.Compare(s3, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = s3;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 CS
                        mb.RecieveAndCheckd(id, 0x03, 0x278F, 1);
                        string s4 = "";
                        s4 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s4, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = s4;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                        }
                        // Leaves the scan with the rows for this inverter in place.
                        break;
                    }
                    else
                    {
                        stack_ver1.IsVisible = false;
                        stack_ver2.IsVisible = false;
                        stack_ver3.IsVisible = false;
                        stack_ver4.IsVisible = false;
                        stack_ver5.IsVisible = false;
                        // Runs whenever the box at this index is unchecked and no checked box was
                        // found before it.
                        Download_invfw.IsEnabled = false;
                    }
                }
            }
            catch
            {
                // Version_Read_Failed is the only error path, and the exception itself is not
                // passed on.
                Version_Read_Failed();
            }
        }
        /// <summary>
        /// Same steps as the checkbox23 handler, for checkbox29.
        /// </summary>
        private void checkbox29_chenged(object sender, EventArgs e)
        {
            //체크 할당
            try
            {
                for (int i = 1; i < countcheck; i++)
                {
                    if (checkbox29.IsChecked)
                    {
                        CheckBox c = StackStart.FindByName<CheckBox>(checkbox + i);  //해당 체크박스 선택
                        if (c != checkbox29)
                        {
                            // Clearing other boxes happens before any Modbus request, so the scan
                            // below sees the exclusive state.
                            c.IsChecked = false;
                        }
                    }
                }

                //해당 인버터 ID debug
                Modbus mb = new Modbus();
                for (int i = 1; i < countcheck; i++)
                {

                    if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
                    {
                        Download_invfw.IsEnabled = true;
                        // The id from this label is used for all five requests of this event.
                        id = (UInt16)int.Parse(StackStart.FindByName<Label>(invid + i).Text);

                        //펌웨어 버전 읽기 COMM
                        mb.RecieveAndCheckd(id, 0x03, 0x278B, 1);

                        string s = "";
                        s = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = s;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 DSP
                        mb.RecieveAndCheckd(id, 0x03, 0x278C, 1);
                        string s1 = "";
                        s1 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s1, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = s1;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 RED
                        mb.RecieveAndCheckd(id, 0x03, 0x278D, 1);
                        string s2 = "";
                        s2 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s2, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = s2;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 ARC
                        mb.RecieveAndCheckd(id, 0x03, 0x278E, 1);
                        string s3 = "";
                        // Built from the ARC reply, 0x278E. Equal bytes of 255 hide the ARC row.
                        s3 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s3, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = s3;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        //펌웨어 버전 읽기 CS
                        mb.RecieveAndCheckd(id, 0x03, 0x278F, 1);
                        string s4 = "";
                        s4 = mb.recievedata[9].ToString("00") + "." + mb.recievedata[10].ToString("00");

                        if (String.Compare(s4, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = s4;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                        }
                        // Prevents later unchecked indexes from hiding the rows and disabling the
                        // button again.
                        break;
                    }
                    else
                    {
                        // When countcheck is 2, only index 1 is scanned. If that box is unchecked,
                        // this branch runs once and leaves everything hidden.
                        stack_ver1.IsVisible = false;
                        stack_ver2.IsVisible = false;
                        stack_ver3.IsVisible = false;
                        stack_ver4.IsVisible = false;
                        stack_ver5.IsVisible = false;
                        Download_invfw.IsEnabled = false;
                    }
                }
            }
            catch
            {
                // Catches every exception type thrown in the block, from the checkbox lookups
                // through the last version read.
                Version_Read_Failed();
            }
        }
    }
}
