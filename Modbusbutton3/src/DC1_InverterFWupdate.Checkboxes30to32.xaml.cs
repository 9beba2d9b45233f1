/*
 * Three checkbox handlers let the user pick one inverter and show the version values it reports.
 * Each handler first unchecks every other numbered checkbox. It then scans the checkboxes by index
 * and takes the first checked one. It parses that unit's address from the label with the same
 * index into the page field id, then reads registers 10123 to 10127 over Modbus, showing or hiding
 * one version row per register. When no box is checked, all five rows are hidden and
 * Download_invfw is disabled; the three handlers differ only in which checkbox they test and keep
 * checked.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Modbusbutton3
{
    public partial class DC1_InverterFWupdate : ContentPage
    {
        /// <summary>
        /// Returning true consumes the hardware back press, so the platform does not pop this page
        /// from the navigation stack.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Runs on every change in either direction; unticking this box also runs it, and the scan
        /// below then takes the hide-everything path.
        /// </summary>
        private void checkbox30_chenged(object sender, EventArgs e)  // Inverter #1 checkbox
        {
            // Any exception from a lookup, a parse or a Modbus read ends the handler in the
            // catch, which hides the version rows, disables Download_invfw and tells the user.
            try
            {
                // A new Modbus object is made on every change, so no response data from an earlier
                // selection is held by this instance.
                Modbus mymodbusinv = new Modbus();

                #region checkboxVisible
                // The upper bound is exclusive: with countcheck 4, boxes named prefix plus 1 to 3
                // are visited. The IsChecked test sits inside the loop, so when checkbox30 has
                // just been unticked the loop changes nothing and the other boxes keep their
                // state.
                for (int a = 1; a < countcheck; a++)
                {
                    if (checkbox30.IsChecked)
                    {
                        // The name is built from the checkbox prefix and the index; if no element
                        // has that name the result is null, and the next line's access throws into
                        // the catch.
                        CheckBox CBox = StackStart.FindByName<CheckBox>(checkbox + a.ToString());
                        if (CBox != checkbox30)
                        {
                            // Clearing the others before the scan below makes that scan find the
                            // box just ticked rather than a lower-numbered box that was still
                            // checked.
                            CBox.IsChecked = false;
                        }
                    }

                }
                // Scans in index order and stops at the first checked box; each unchecked box
                // visited before it runs the else branch, so with box 3 checked the rows are
                // hidden twice and then filled from box 3's unit.
                for (int a = 1; a < countcheck; a++)
                {
                    if (StackStart.FindByName<CheckBox>(checkbox + a.ToString()).IsChecked)
                    {
                        // Set before the reads, so the button is already on while the version rows
                        // are being filled.
                        Download_invfw.IsEnabled = true;
                        // The address comes from the label sharing the checked box's index and is
                        // stored in the page field id, so it stays set after this handler returns.
                        // Non-numeric text throws; in the default unchecked context a number above
                        // 65535 wraps in the ushort cast, e.g. 65537 becomes 1.
                        id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + a.ToString()).Text);
                        // First of five reads, one register each at 10123 through 10127, all with
                        // the same id and the value 3; each result is taken from recievedata right
                        // after its call, before the next read.
                        mymodbusinv.RecieveAndCheckd(id, 3, 10123, 1);
                        String result30 = "";
                        // Elements 9 and 10 of the response are joined with a dot, each padded to
                        // at least two digits: values 3 and 7 give "03.07", and 12 and 255 give
                        // "12.255".
                        result30 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");

                        // Only the exact text "255.255", with both elements 255, hides the row;
                        // any other pair, including one with a single 255, is shown.
                        if (string.Compare(result30, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = result30;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }
                        // Same pattern for the next register; registers and rows pair in order,
                        // 10123 with stack_ver1 up to 10127 with stack_ver5.
                        mymodbusinv.RecieveAndCheckd(id, 3, 10124, 1);
                        String result31 = "";
                        result31 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result31, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = result31;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10125, 1);
                        String result32 = "";
                        result32 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result32, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = result32;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10126, 1);
                        String result33 = "";
                        result33 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result33, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = result33;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10127, 1);
                        String result34 = "";
                        result34 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result34, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = result34;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                        }
                        // Stopping here keeps later unchecked boxes from reaching the else branch
                        // and hiding the rows just filled.
                        break;
                    }
                    else
                    {
                        // Reached for each unchecked box before a checked one is found, and for
                        // every box when none is checked, which leaves all five rows hidden and
                        // Download_invfw off.
                        stack_ver1.IsVisible = false;
                        stack_ver2.IsVisible = false;
                        stack_ver3.IsVisible = false;
                        stack_ver4.IsVisible = false;
                        stack_ver5.IsVisible = false;
                        Download_invfw.IsEnabled = false;
                    }
                }
                #endregion
            }
            catch
            {
                // Also reached when a name lookup finds nothing, since the null result is used
                // without a check.
                Version_Read_Failed();
            }
        }

        /// <summary>
        /// Same steps as the first handler, with checkbox31 as the box kept checked.
        /// </summary>
        private void checkbox31_chenged(object sender, EventArgs e)  // Inverter #2 checkbox
        {
            try
            {
                Modbus mymodbusinv = new Modbus();

                #region checkboxVisible

                // Changes nothing when checkbox31 is unchecked, so unticking it leaves the other
                // boxes as they are and only the scan below runs.
                for (int a = 1; a < countcheck; a++)
                {
                    if (checkbox31.IsChecked)
                    {
                        CheckBox CBox = StackStart.FindByName<CheckBox>(checkbox + a.ToString());
                        if (CBox != checkbox31)
                        {
                            CBox.IsChecked = false;
                        }
                    }

                }
                // With checkbox31 now the only checked box among the indexed ones, the scan reads
                // the versions of its unit; if no box is checked, all rows are hidden.
                for (int a = 1; a < countcheck; a++)
                {
                    if (StackStart.FindByName<CheckBox>(checkbox + a.ToString()).IsChecked)
                    {
                        Download_invfw.IsEnabled = true;
                        id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + a.ToString()).Text);
                        mymodbusinv.RecieveAndCheckd(id, 3, 10123, 1);
                        String result30 = "";
                        result30 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");

                        if (string.Compare(result30, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = result30;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10124, 1);
                        String result31 = "";
                        result31 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result31, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = result31;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10125, 1);
                        String result32 = "";
                        result32 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result32, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = result32;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10126, 1);
                        String result33 = "";
                        result33 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result33, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = result33;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10127, 1);
                        String result34 = "";
                        result34 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result34, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = result34;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                        }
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
                #endregion
            }
            catch
            {
                Version_Read_Failed();
            }
        }

        /// <summary>
        /// Same steps again for checkbox32; a change to the register reads or the row mapping has
        /// to be made in all three handlers to keep them alike.
        /// </summary>
        private void checkbox32_chenged(object sender, EventArgs e)  // Inverter #3 checkbox
        {
            try
            {
                Modbus mymodbusinv = new Modbus();

                #region checkboxVisible

                // When checkbox32 is ticked, every other indexed box is cleared; when it is
                // unticked, this loop changes nothing.
                for (int a = 1; a < countcheck; a++)
                {
                    if (checkbox32.IsChecked)
                    {
                        CheckBox CBox = StackStart.FindByName<CheckBox>(checkbox + a.ToString());
                        if (CBox != checkbox32)
                        {
                            CBox.IsChecked = false;
                        }
                    }

                }
                // The scan ends at the first checked box; if a read for its unit throws, rows
                // already updated in this pass keep their new state and control goes to the catch.
                for (int a = 1; a < countcheck; a++)
                {
                    if (StackStart.FindByName<CheckBox>(checkbox + a.ToString()).IsChecked)
                    {
                        Download_invfw.IsEnabled = true;
                        id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + a.ToString()).Text);
                        mymodbusinv.RecieveAndCheckd(id, 3, 10123, 1);
                        String result30 = "";
                        result30 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");

                        if (string.Compare(result30, "255.255") != 0)
                        {
                            stack_ver1.IsVisible = true;
                            COMM_Val.Text = result30;
                        }
                        else
                        {
                            stack_ver1.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10124, 1);
                        String result31 = "";
                        result31 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result31, "255.255") != 0)
                        {
                            stack_ver2.IsVisible = true;
                            DSP_Val.Text = result31;
                        }
                        else
                        {
                            stack_ver2.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10125, 1);
                        String result32 = "";
                        result32 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result32, "255.255") != 0)
                        {
                            stack_ver3.IsVisible = true;
                            RED_Val.Text = result32;
                        }
                        else
                        {
                            stack_ver3.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10126, 1);
                        String result33 = "";
                        result33 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result33, "255.255") != 0)
                        {
                            stack_ver4.IsVisible = true;
                            ARC_Val.Text = result33;
                        }
                        else
                        {
                            stack_ver4.IsVisible = false;
                        }
                        mymodbusinv.RecieveAndCheckd(id, 3, 10127, 1);
                        String result34 = "";
                        result34 = mymodbusinv.recievedata[9].ToString("00") + '.' + mymodbusinv.recievedata[10].ToString("00");
                        if (string.Compare(result34, "255.255") != 0)
                        {
                            stack_ver5.IsVisible = true;
                            CS_Val.Text = result34;
                        }
                        else
                        {
                            stack_ver5.IsVisible = false;
                        }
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
                #endregion
            }
            catch
            {
                Version_Read_Failed();
            }
        }
        /// <summary>
        /// Runs whenever the page leaves the screen, by any route, and sets the shared Global flag
        /// to true, so code reading Global.Is_Connected_To_DC1 afterwards sees it set whatever
        /// happened on this page.
        /// </summary>
        protected override void OnDisappearing()
        {
            Global.Is_Connected_To_DC1 = true;
        }
    }
}
