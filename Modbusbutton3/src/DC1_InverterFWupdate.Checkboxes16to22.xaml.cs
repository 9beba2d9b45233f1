/*
 * Seven checkbox handlers share one body. When checkbox N is checked, its handler unchecks every
 * other numbered checkbox, so only N stays checked among them. It then scans the checkboxes in
 * index order for the first one that is checked. For that row it parses the inverter address from
 * the matching label and stores it in the page field id. It then makes five single-register Modbus
 * reads, at 10123 through 10127, each filling one version label and showing or hiding that label's
 * row. The download button is enabled only while a checked row is found.
 */
using Plugin.Connectivity;
using ModernHttpClient;
using System;
using Xamarin.Forms;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Modbusbutton3
{
    public partial class DC1_InverterFWupdate : ContentPage
    {
		/// <summary>
		/// Handler for checkbox16. The sender and e arguments are never read, so the outcome
		/// depends only on which boxes are checked when it runs, not on which box raised the event.
		/// checkbox17_chenged to checkbox22_chenged below repeat this body word for word except for
		/// the checkbox they keep. Any change to the read logic must be made in all seven.
		/// </summary>
		void checkbox16_chenged(object sender, EventArgs e)
        {
			// Every exception is caught here, whether from a lookup, a parse or a Modbus read.
			// On a throw the rows are hidden, the download button is turned off and the user is told.
			try
            {
                // Both loops visit checkbox1 up to checkbox(countcheck-1), because i starts at 1
                // and stops before countcheck. With countcheck 4 they visit checkbox1, checkbox2
                // and checkbox3. If countcheck is 1 or less, neither loop runs and the rows keep
                // their previous state.
                for (int i = 1; i < countcheck; i++)
				{
					// This test does not change inside the loop. When checkbox16 has just been
					// unchecked, nothing is cleared, and the scan below picks whichever box is
					// still checked, if any.
					if (checkbox16.IsChecked)
					{
                        // The name is the text in the checkbox field followed by the index, so
                        // checkbox16 is only cleared-around when its own number lies inside the
                        // loop's range.
                        var checkid = StackStart.FindByName<CheckBox>(checkbox+i.ToString());
						// A reference comparison skips the box this handler belongs to, so it
						// stays checked while all the others are cleared.
						if(checkid!=checkbox16)
						{
							checkid.IsChecked = false;
						}
					}
				}
			
				string value = "";
                // A single Modbus instance serves all five reads. Each displayed value is built
                // from recievedata right after its own request, before the next request is sent.
                Modbus modbus = new Modbus();

                // The scan stops at the first checked box in index order. Each unchecked box
                // before it takes the else branch, hiding the rows and disabling the button. The
                // found box then turns the button back on. If no box is checked, every pass takes
                // the else branch, leaving all rows hidden and the button off.
                for (int i = 1; i < countcheck; i++)
				{
                    if (StackStart.FindByName<CheckBox>(checkbox+i.ToString()).IsChecked == true)
                    {
						// The button is enabled before any read. If a read below throws, the
						// catch turns the button off again and hides the rows.
						Download_invfw.IsEnabled = true;
						// The label named invid plus the same index holds the inverter address as
						// decimal text. int.Parse throws on empty or non-numeric text, which ends
						// in the catch. In an unchecked context a parsed value above 65535 wraps
						// in the cast, so 65537 becomes 1. The address is kept in the page field
						// id, so it outlives this handler.
						id=(UInt16)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);
						// Arguments are the address, function code 3, register 10123 and a count
						// of 1. The same pattern follows for 10124 to 10127, one register per row.
						modbus.RecieveAndCheckd(id, 3, 10123, 1);
						// Elements 9 and 10 of the reply are each padded to at least two digits
						// and joined by a dot. For example, 1 and 5 give "01.05", 12 and 3 give
						// "12.03", and 255 prints as three digits.
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						// Only the pair 255 and 255 counts as no version and hides the row. Any
						// other pair is shown, including 0 and 0 as "00.00".
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = value;
						}
						else
						{
							// COMM_Val keeps its earlier text here. The row is hidden, so the
							// stale value is not seen.
							stack_ver1.IsVisible = false;
						}
						
						// Register 10124 feeds the second row, DSP_Val.
						modbus.RecieveAndCheckd(id, 3, 10124, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = value;
						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						
						// Register 10125 feeds the third row, RED_Val.
						modbus.RecieveAndCheckd(id, 3, 10125, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = value;
						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						
					    // Register 10126 feeds the fourth row, ARC_Val.
					    modbus.RecieveAndCheckd(id, 3, 10126, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = value;
						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						
					    // Register 10127 feeds the fifth row, CS_Val.
					    modbus.RecieveAndCheckd(id, 3, 10127, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = value;
						}
						else
						{
							stack_ver5.IsVisible = false;
						}
						// Leaving here stops boxes after the selected one from reaching the else
						// branch. That branch would hide the rows just filled and disable the
						// button.
						break;
                    }
					else
					{
						// This branch runs once for every unchecked box ahead of the first checked
						// one. The repeated resets all leave the same state.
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
				Version_Read_Failed();
			}
		}
		
		/// <summary>
		/// Same steps as checkbox16_chenged, with checkbox17 as the box that is kept checked.
		/// </summary>
		void checkbox17_chenged(object sender, EventArgs e)
        {
			try
            {
                for (int i = 1; i < countcheck; i++)
				{
					// Once checkbox17 is checked and the others are cleared, the scan below can
					// find only checkbox17, or nothing if its number is outside the scanned range.
					if (checkbox17.IsChecked)
					{
                        var checkid = StackStart.FindByName<CheckBox>(checkbox+i.ToString());
						if(checkid!=checkbox17)
						{
							checkid.IsChecked = false;
						}
					}
				}
			
				string value = "";
                Modbus modbus = new Modbus();
				
                for (int i = 1; i < countcheck; i++)
				{
                    // With checkbox17 unchecked, the first box still checked in index order is
                    // shown instead. If there is none, the rows are hidden.
                    if (StackStart.FindByName<CheckBox>(checkbox+i.ToString()).IsChecked == true)
                    {
						Download_invfw.IsEnabled = true;
						id=(UInt16)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);
						// Rows updated before a read that throws keep their new state until the
						// catch runs.
						modbus.RecieveAndCheckd(id, 3, 10123, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = value;
						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10124, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = value;
						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10125, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = value;
						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10126, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = value;
						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10127, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = value;
						}
						else
						{
							stack_ver5.IsVisible = false;
						}
						// Without this exit, later unchecked boxes would undo the rows just shown.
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
				Version_Read_Failed();
			}
		}
		
		/// <summary>
		/// Same steps as checkbox16_chenged, keeping checkbox18 checked.
		/// </summary>
		void checkbox18_chenged(object sender, EventArgs e)
        {
			try
            {
                for (int i = 1; i < countcheck; i++)
				{
					// Clearing the other boxes happens before any read, so the selection changes
					// even when the reads later fail.
					if (checkbox18.IsChecked)
					{
                        var checkid = StackStart.FindByName<CheckBox>(checkbox+i.ToString());
						if(checkid!=checkbox18)
						{
							checkid.IsChecked = false;
						}
					}
				}
			
				string value = "";
                Modbus modbus = new Modbus();
				
                for (int i = 1; i < countcheck; i++)
				{
                    // The row index found here chooses both the address label and nothing else;
                    // the five version rows are shared by every checkbox.
                    if (StackStart.FindByName<CheckBox>(checkbox+i.ToString()).IsChecked == true)
                    {
						Download_invfw.IsEnabled = true;
						id=(UInt16)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);
						modbus.RecieveAndCheckd(id, 3, 10123, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = value;
						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10124, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = value;
						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10125, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = value;
						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10126, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = value;
						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10127, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = value;
						}
						else
						{
							stack_ver5.IsVisible = false;
						}
						// Only the first checked box in order is ever read.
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
				Version_Read_Failed();
			}
		}
		
		/// <summary>
		/// Same steps as checkbox16_chenged, keeping checkbox19 checked.
		/// </summary>
		void checkbox19_chenged(object sender, EventArgs e)
        {
			try
            {
                for (int i = 1; i < countcheck; i++)
				{
					// Nothing here stops at checkbox19. Every other index in the range is visited
					// and unchecked.
					if (checkbox19.IsChecked)
					{
                        var checkid = StackStart.FindByName<CheckBox>(checkbox+i.ToString());
						if(checkid!=checkbox19)
						{
							checkid.IsChecked = false;
						}
					}
				}
			
				string value = "";
                Modbus modbus = new Modbus();
				
                for (int i = 1; i < countcheck; i++)
				{
                    if (StackStart.FindByName<CheckBox>(checkbox+i.ToString()).IsChecked == true)
                    {
						Download_invfw.IsEnabled = true;
						// A fresh address is parsed on every call, so id always reflects the row
						// shown last.
						id=(UInt16)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);
						modbus.RecieveAndCheckd(id, 3, 10123, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = value;
						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10124, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = value;
						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10125, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = value;
						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10126, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = value;
						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10127, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = value;
						}
						else
						{
							stack_ver5.IsVisible = false;
						}
						// Ends the scan after the five reads for the selected row.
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
				Version_Read_Failed();
			}
		}
		
		/// <summary>
		/// Same steps as checkbox16_chenged, keeping checkbox20 checked.
		/// </summary>
		void checkbox20_chenged(object sender, EventArgs e)
        {
			try
            {
                for (int i = 1; i < countcheck; i++)
				{
					// The checked state of checkbox20 is read on every pass but never changes
					// during this loop.
					if (checkbox20.IsChecked)
					{
                        var checkid = StackStart.FindByName<CheckBox>(checkbox+i.ToString());
						if(checkid!=checkbox20)
						{
							checkid.IsChecked = false;
						}
					}
				}
			
				string value = "";
                Modbus modbus = new Modbus();
				
                for (int i = 1; i < countcheck; i++)
				{
                    // Index order decides which box wins when more than one is checked at the time
                    // of the scan.
                    if (StackStart.FindByName<CheckBox>(checkbox+i.ToString()).IsChecked == true)
                    {
						Download_invfw.IsEnabled = true;
						id=(UInt16)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);
						modbus.RecieveAndCheckd(id, 3, 10123, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = value;
						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10124, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = value;
						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10125, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = value;
						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10126, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = value;
						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10127, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = value;
						}
						else
						{
							stack_ver5.IsVisible = false;
						}
						// Exits the scan once the selected row's versions are shown.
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
				Version_Read_Failed();
			}
		}
		
		/// <summary>
		/// Same steps as checkbox16_chenged, keeping checkbox21 checked.
		/// </summary>
		void checkbox21_chenged(object sender, EventArgs e)
        {
			try
            {
                for (int i = 1; i < countcheck; i++)
				{
					// Clearing only runs when checkbox21 ended up checked. Unchecking it leaves
					// the other boxes as they are.
					if (checkbox21.IsChecked)
					{
                        var checkid = StackStart.FindByName<CheckBox>(checkbox+i.ToString());
						if(checkid!=checkbox21)
						{
							checkid.IsChecked = false;
						}
					}
				}
			
				string value = "";
                Modbus modbus = new Modbus();
				
                for (int i = 1; i < countcheck; i++)
				{
                    if (StackStart.FindByName<CheckBox>(checkbox+i.ToString()).IsChecked == true)
                    {
						Download_invfw.IsEnabled = true;
						// The label named invid plus i must hold digits only, or the parse fails
						// and no register is read.
						id=(UInt16)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);
						modbus.RecieveAndCheckd(id, 3, 10123, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = value;
						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10124, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = value;
						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10125, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = value;
						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10126, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = value;
						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10127, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = value;
						}
						else
						{
							stack_ver5.IsVisible = false;
						}
						// Stops after the selected row so its results are not reset.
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
				Version_Read_Failed();
			}
		}
		
		/// <summary>
		/// Same steps as checkbox16_chenged, keeping checkbox22 checked.
		/// </summary>
		void checkbox22_chenged(object sender, EventArgs e)
        {
			try
            {
                for (int i = 1; i < countcheck; i++)
				{
					// When checkbox22 is checked, all other boxes from 1 to countcheck-1 are
					// cleared, leaving it as the only candidate for the scan.
					if (checkbox22.IsChecked)
					{
                        var checkid = StackStart.FindByName<CheckBox>(checkbox+i.ToString());
						if(checkid!=checkbox22)
						{
							checkid.IsChecked = false;
						}
					}
				}
			
				string value = "";
                Modbus modbus = new Modbus();
				
                for (int i = 1; i < countcheck; i++)
				{
                    // Any checked box ahead of checkbox22 in index order would be read first.
                    // After the clearing above, none remains.
                    if (StackStart.FindByName<CheckBox>(checkbox+i.ToString()).IsChecked == true)
                    {
						Download_invfw.IsEnabled = true;
						id=(UInt16)int.Parse(StackStart.FindByName<Label>(invid + i.ToString()).Text);
						modbus.RecieveAndCheckd(id, 3, 10123, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = value;
						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10124, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = value;
						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						
						modbus.RecieveAndCheckd(id, 3, 10125, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = value;
						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						
					    modbus.RecieveAndCheckd(id, 3, 10126, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = value;
						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						
					    // The fifth and last read. Its row follows the same rule: hidden for
					    // "255.255", shown otherwise.
					    modbus.RecieveAndCheckd(id, 3, 10127, 1);
						value =modbus.recievedata[9].ToString("00") + "." + modbus.recievedata[10].ToString("00");
						if(string.Compare(value, "255.255")!=0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = value;
						}
						else
						{
							stack_ver5.IsVisible = false;
						}
						// Leaving the scan here keeps the five rows just set and the enabled
						// button.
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
				Version_Read_Failed();
			}
		}
    }
}
