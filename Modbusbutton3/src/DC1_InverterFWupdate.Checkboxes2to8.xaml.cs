/*
 * Makes checkboxes 2 to 8 act as a single selection and, on each change, reads five version values
 * from the selected device over Modbus and shows them. Each handler first clears the other boxes
 * when its own box is on, then scans the boxes in index order and stops at the first checked one.
 * For that box it parses the device id from the label with the same index and stores it in the id
 * field. It then reads registers 10123 to 10127 through one Modbus object. The five version rows,
 * their value labels and the Download_invfw button are page state that all seven handlers set.
 */
using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{	
	public partial class DC1_InverterFWupdate : ContentPage
	{
        /// <summary>
        /// Runs when checkbox2 changes. Checking it unchecks the other boxes in the range. The rows
        /// then show the versions of whichever box is checked first in index order, and the
        /// download button stays on only while some box is checked. Unchecking it leaves the other
        /// boxes as they are, so the scan may find no checked box and hide everything.
        /// </summary>
        private void checkbox2_chenged(object sender, EventArgs e)
        {
            // Every failure lands in the catch at the end. That covers a missing named
            // control (null), an id label that is not an integer, and any exception from the
            // Modbus object. The handler then hides the rows, turns download off and tells the
            // user.
            try
            {
                Modbus _Imodbus;

                // Covers indices 1 to countcheck - 1, so that range must match the boxes named
                // with the checkbox prefix. The test on checkbox2 does not change inside the loop,
                // so when checkbox2 is off no box is touched. With countcheck at 1 or less,
                // neither loop runs and the rows keep their last state.
                for (int j = 1; j < countcheck; j++)
                {
                    if (checkbox2.IsChecked)
                    {
                        var ch = StackStart.FindByName<CheckBox>(checkbox + j.ToString());

                        // The comparison is by reference, so the box that raised the event stays
                        // checked. Every other box in the range is set off, which leaves checkbox2
                        // as the only checked one among them.
                        if (ch != checkbox2)
                        {
                            ch.IsChecked = false;
                        }
                    }
                }

                // One instance serves all five reads below. recievedata is read right after each
                // call and before the next call, so each value comes from its own request.
                _Imodbus = new Modbus();

                // Scans in index order. Each unchecked box met before the checked one hides the
                // rows and turns download off, so the state is reset before the checked box fills
                // it in.
                for (int i = 1; i < countcheck; i++)
                {
                    CheckBox ch;

                    ch = StackStart.FindByName<CheckBox>(checkbox + i.ToString());
                    if (ch.IsChecked)
                    {
                        // Turned on before any read. If the id parse or a read then throws, the
                        // catch sets the final state.
                        Download_invfw.IsEnabled = true;

                        // The label with the same index as the box holds the device id as text. id
                        // is a field, so the parsed value stays after the handler returns.
                        id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);

                        // Function code 3 is the Modbus request for reading holding registers.
                        // Here it reads one register at address 10123, and the reply feeds the
                        // COMM row.
                        _Imodbus.RecieveAndCheckd(id, 3, 10123, 1);
                        string value1 = "";
                        // Indices 9 and 10 are each padded to two digits and joined with a dot: 2
                        // and 7 give "02.07", and 12 and 34 give "12.34". The padding only adds
                        // zeros, so 255 stays "255".
                        value1 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        // Only both values at 255 produce exactly "255.255", which hides the row.
                        // Any other pair is shown, such as 255 and 0, which gives "255.00".
                        if (String.Compare(value1, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = value1;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        // Register 10124 fills the DSP row, with the same format and the same
                        // 255.255 test.
                        _Imodbus.RecieveAndCheckd(id, 3, 10124, 1);
                        string value2 = "";
                        value2 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value2, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = value2;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        // Register 10125 goes to the RED row.
                        _Imodbus.RecieveAndCheckd(id, 3, 10125, 1);
                        string value3 = "";
                        value3 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value3, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = value3;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        // Register 10126 goes to the ARC row.
                        _Imodbus.RecieveAndCheckd(id, 3, 10126, 1);
                        string value4 = "";
                        value4 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value4, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = value4;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        // Register 10127, the last of the five consecutive addresses, goes to the
                        // CS row.
                        _Imodbus.RecieveAndCheckd(id, 3, 10127, 1);
                        string value5 = "";
                        value5 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value5, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = value5;
                            // Leaves the scan after the first checked box. Boxes later in the list
                            // are never read, and the rows show only this device.
                            break;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                            // The hidden branch breaks too, so the scan ends here whether or not
                            // the CS value is present.
                            break;
                        }
                    }

                    // Reached only for an unchecked box. If no box in the range is checked, the
                    // last pass leaves all five rows hidden and download disabled.
                    stack_ver1.IsVisible = false;
                    stack_ver2.IsVisible = false;
                    stack_ver3.IsVisible = false;
                    stack_ver4.IsVisible = false;
                    stack_ver5.IsVisible = false;
                    Download_invfw.IsEnabled = false;
                }
            }
            catch { Version_Read_Failed(); }
        }

        /// <summary>
        /// Same steps as checkbox2_chenged, keyed on checkbox3. Checking it makes it the only
        /// checked box in the range, and then the versions of the first checked box are read and
        /// shown.
        /// </summary>
        private void checkbox3_chenged(object sender, EventArgs e)
        {
            try
            {
                Modbus _Imodbus;

                // Clearing runs before the scan, so the scan sees the new selection. In the other
                // order, an earlier box that was still checked, such as box 1, would be read
                // instead of checkbox3.
                for (int j = 1; j < countcheck; j++)
                {
                    if (checkbox3.IsChecked)
                    {
                        var ch = StackStart.FindByName<CheckBox>(checkbox + j.ToString());

                        if (ch != checkbox3)
                        {
                            ch.IsChecked = false;
                        }
                    }
                }

                _Imodbus = new Modbus();

                for (int i = 1; i < countcheck; i++)
                {
                    CheckBox ch;

                    ch = StackStart.FindByName<CheckBox>(checkbox + i.ToString());
                    // When checkbox3 has just been unchecked, this is false for every box unless
                    // another one is still checked, and the rows end hidden.
                    if (ch.IsChecked)
                    {
                        Download_invfw.IsEnabled = true;

                        // Unchecked cast, as in checkbox2_chenged: 70000 becomes 4464. Non-numeric
                        // text throws into the catch.
                        id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);

                        _Imodbus.RecieveAndCheckd(id, 3, 10123, 1);
                        string value1 = "";
                        value1 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        // For example, values 1 and 0 give "01.00", which is shown in COMM_Val.
                        if (String.Compare(value1, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = value1;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10124, 1);
                        string value2 = "";
                        value2 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value2, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = value2;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10125, 1);
                        string value3 = "";
                        value3 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value3, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = value3;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10126, 1);
                        string value4 = "";
                        value4 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value4, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = value4;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10127, 1);
                        string value5 = "";
                        value5 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        // CS is the last row set before the break.
                        if (String.Compare(value5, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = value5;
                            break;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                            break;
                        }
                    }

                    // These lines sit after the checked branch, which breaks in both of its paths,
                    // so they never undo what the checked box has just shown.
                    stack_ver1.IsVisible = false;
                    stack_ver2.IsVisible = false;
                    stack_ver3.IsVisible = false;
                    stack_ver4.IsVisible = false;
                    stack_ver5.IsVisible = false;
                    Download_invfw.IsEnabled = false;
                }
            }
            catch { Version_Read_Failed(); }
        }

        /// <summary>
        /// Same logic as checkbox2_chenged, for checkbox4. Any change to the register list, the
        /// format or the hidden value has to be made in all seven handlers alike.
        /// </summary>
        private void checkbox4_chenged(object sender, EventArgs e)
        {
            try
            {
                Modbus _Imodbus;

                // Unchecking checkbox4 skips every step of this loop, so the other boxes keep
                // their state.
                for (int j = 1; j < countcheck; j++)
                {
                    if (checkbox4.IsChecked)
                    {
                        var ch = StackStart.FindByName<CheckBox>(checkbox + j.ToString());

                        if (ch != checkbox4)
                        {
                            ch.IsChecked = false;
                        }
                    }
                }

                _Imodbus = new Modbus();

                for (int i = 1; i < countcheck; i++)
                {
                    CheckBox ch;

                    // A missing box for this index gives null, and reading IsChecked throws. The
                    // whole handler then ends in the catch, even if a later box is checked.
                    ch = StackStart.FindByName<CheckBox>(checkbox + i.ToString());
                    if (ch.IsChecked)
                    {
                        Download_invfw.IsEnabled = true;

                        // int.Parse accepts surrounding spaces and a sign, and an empty text
                        // throws. For example, "-1" parses and then becomes 65535 after the cast
                        // to ushort.
                        id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);

                        // Addresses 10123 to 10126 map to COMM, DSP, RED and ARC, and 10127 maps
                        // to CS.
                        _Imodbus.RecieveAndCheckd(id, 3, 10123, 1);
                        string value1 = "";
                        value1 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value1, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = value1;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10124, 1);
                        string value2 = "";
                        value2 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value2, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = value2;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10125, 1);
                        string value3 = "";
                        value3 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value3, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = value3;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10126, 1);
                        string value4 = "";
                        value4 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value4, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = value4;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10127, 1);
                        string value5 = "";
                        value5 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        // A CS pair such as 3 and 12 shows as "03.12".
                        if (String.Compare(value5, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = value5;
                            break;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                            break;
                        }
                    }

                    stack_ver1.IsVisible = false;
                    stack_ver2.IsVisible = false;
                    stack_ver3.IsVisible = false;
                    stack_ver4.IsVisible = false;
                    stack_ver5.IsVisible = false;
                    Download_invfw.IsEnabled = false;
                }
            }
            catch { Version_Read_Failed(); }
        }

        /// <summary>
        /// Handler for checkbox5, with the same flow as the others. Only the box it compares
        /// against differs.
        /// </summary>
        private void checkbox5_chenged(object sender, EventArgs e)
        {
            try
            {
                Modbus _Imodbus;

                // For example, countcheck 8 visits indices 1 to 7, so a box with index 8 would be
                // neither cleared nor scanned.
                for (int j = 1; j < countcheck; j++)
                {
                    if (checkbox5.IsChecked)
                    {
                        var ch = StackStart.FindByName<CheckBox>(checkbox + j.ToString());

                        if (ch != checkbox5)
                        {
                            ch.IsChecked = false;
                        }
                    }
                }

                // Created even when no box is checked, in which case it is not used.
                _Imodbus = new Modbus();

                for (int i = 1; i < countcheck; i++)
                {
                    CheckBox ch;

                    ch = StackStart.FindByName<CheckBox>(checkbox + i.ToString());
                    if (ch.IsChecked)
                    {
                        Download_invfw.IsEnabled = true;

                        // The parsed id is passed as the first argument to each of the five reads
                        // in this pass.
                        id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);

                        _Imodbus.RecieveAndCheckd(id, 3, 10123, 1);
                        string value1 = "";
                        value1 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value1, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = value1;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10124, 1);
                        string value2 = "";
                        value2 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value2, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = value2;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10125, 1);
                        string value3 = "";
                        value3 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value3, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = value3;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10126, 1);
                        string value4 = "";
                        value4 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value4, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = value4;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10127, 1);
                        string value5 = "";
                        value5 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value5, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = value5;
                            break;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                            break;
                        }
                    }

                    // For boxes before the checked one, these writes are overwritten a moment
                    // later by the reads. They only last when no checked box follows.
                    stack_ver1.IsVisible = false;
                    stack_ver2.IsVisible = false;
                    stack_ver3.IsVisible = false;
                    stack_ver4.IsVisible = false;
                    stack_ver5.IsVisible = false;
                    Download_invfw.IsEnabled = false;
                }
            }
            catch { Version_Read_Failed(); }
        }

        /// <summary>
        /// Handler for checkbox6, with the same flow as checkbox2_chenged.
        /// </summary>
        private void checkbox6_chenged(object sender, EventArgs e)
        {
            try
            {
                Modbus _Imodbus;

                // The other boxes are set off one by one in index order.
                for (int j = 1; j < countcheck; j++)
                {
                    if (checkbox6.IsChecked)
                    {
                        var ch = StackStart.FindByName<CheckBox>(checkbox + j.ToString());

                        if (ch != checkbox6)
                        {
                            ch.IsChecked = false;
                        }
                    }
                }

                _Imodbus = new Modbus();

                for (int i = 1; i < countcheck; i++)
                {
                    CheckBox ch;

                    ch = StackStart.FindByName<CheckBox>(checkbox + i.ToString());
                    if (ch.IsChecked)
                    {
                        Download_invfw.IsEnabled = true;

                        id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);

                        // If this first read throws, the rows keep whatever the earlier passes set
                        // and the catch takes over.
                        _Imodbus.RecieveAndCheckd(id, 3, 10123, 1);
                        string value1 = "";
                        value1 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value1, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = value1;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10124, 1);
                        string value2 = "";
                        value2 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value2, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = value2;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10125, 1);
                        string value3 = "";
                        value3 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value3, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = value3;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10126, 1);
                        string value4 = "";
                        value4 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value4, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = value4;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10127, 1);
                        string value5 = "";
                        value5 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        // String.Compare with two strings returns 0 only when they match. Any
                        // other text is shown, including one with a three-digit part such as
                        // "255.07".
                        if (String.Compare(value5, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = value5;
                            break;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                            break;
                        }
                    }

                    stack_ver1.IsVisible = false;
                    stack_ver2.IsVisible = false;
                    stack_ver3.IsVisible = false;
                    stack_ver4.IsVisible = false;
                    stack_ver5.IsVisible = false;
                    Download_invfw.IsEnabled = false;
                }
            }
            catch { Version_Read_Failed(); }
        }

        /// <summary>
        /// Handler for checkbox7, with the same exclusive selection and version read.
        /// </summary>
        private void checkbox7_chenged(object sender, EventArgs e)
        {
            try
            {
                Modbus _Imodbus;

                for (int j = 1; j < countcheck; j++)
                {
                    // Only the checked state of checkbox7 matters here; the sender argument is not
                    // read.
                    if (checkbox7.IsChecked)
                    {
                        var ch = StackStart.FindByName<CheckBox>(checkbox + j.ToString());

                        if (ch != checkbox7)
                        {
                            ch.IsChecked = false;
                        }
                    }
                }

                _Imodbus = new Modbus();

                for (int i = 1; i < countcheck; i++)
                {
                    CheckBox ch;

                    // The index i also picks the matching invid label, so box i always pairs with
                    // label i.
                    ch = StackStart.FindByName<CheckBox>(checkbox + i.ToString());
                    if (ch.IsChecked)
                    {
                        Download_invfw.IsEnabled = true;

                        // For a label text of "5", id becomes 5, and every read below addresses
                        // device 5.
                        id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);

                        _Imodbus.RecieveAndCheckd(id, 3, 10123, 1);
                        string value1 = "";
                        value1 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value1, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = value1;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10124, 1);
                        string value2 = "";
                        value2 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value2, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = value2;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10125, 1);
                        string value3 = "";
                        value3 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value3, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = value3;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10126, 1);
                        string value4 = "";
                        value4 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value4, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = value4;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10127, 1);
                        string value5 = "";
                        value5 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value5, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = value5;
                            break;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                            break;
                        }
                    }

                    stack_ver1.IsVisible = false;
                    stack_ver2.IsVisible = false;
                    stack_ver3.IsVisible = false;
                    stack_ver4.IsVisible = false;
                    stack_ver5.IsVisible = false;
                    Download_invfw.IsEnabled = false;
                }
            }
            catch { Version_Read_Failed(); }
        }

        /// <summary>
        /// Handler for checkbox8, the last of the seven handlers of this shape.
        /// </summary>
        private void checkbox8_chenged(object sender, EventArgs e)
        {
            try
            {
                Modbus _Imodbus;

                // When checkbox8 is on, this loop clears boxes 1 to countcheck - 1 except
                // checkbox8 itself.
                for (int j = 1; j < countcheck; j++)
                {
                    if (checkbox8.IsChecked)
                    {
                        var ch = StackStart.FindByName<CheckBox>(checkbox + j.ToString());

                        if (ch != checkbox8)
                        {
                            ch.IsChecked = false;
                        }
                    }
                }

                _Imodbus = new Modbus();

                for (int i = 1; i < countcheck; i++)
                {
                    CheckBox ch;

                    ch = StackStart.FindByName<CheckBox>(checkbox + i.ToString());
                    if (ch.IsChecked)
                    {
                        Download_invfw.IsEnabled = true;

                        // If this parse throws, the rows keep the state from earlier passes and
                        // the catch takes over.
                        id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);

                        _Imodbus.RecieveAndCheckd(id, 3, 10123, 1);
                        string value1 = "";
                        value1 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value1, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = value1;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10124, 1);
                        string value2 = "";
                        value2 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value2, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = value2;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10125, 1);
                        string value3 = "";
                        value3 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value3, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = value3;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }

                        _Imodbus.RecieveAndCheckd(id, 3, 10126, 1);
                        string value4 = "";
                        value4 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value4, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = value4;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }

                        // Last read of the pass. After it, the break below ends the scan in both
                        // branches.
                        _Imodbus.RecieveAndCheckd(id, 3, 10127, 1);
                        string value5 = "";
                        value5 = _Imodbus.recievedata[9].ToString("00") + "." + _Imodbus.recievedata[10].ToString("00");
                        if (String.Compare(value5, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = value5;
                            break;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                            break;
                        }
                    }

                    // If checkbox8 is the box just unchecked and no other box remains checked,
                    // every pass ends here and the page shows no version rows.
                    stack_ver1.IsVisible = false;
                    stack_ver2.IsVisible = false;
                    stack_ver3.IsVisible = false;
                    stack_ver4.IsVisible = false;
                    stack_ver5.IsVisible = false;
                    Download_invfw.IsEnabled = false;
                }
            }
            catch { Version_Read_Failed(); }
        }
    }
}
