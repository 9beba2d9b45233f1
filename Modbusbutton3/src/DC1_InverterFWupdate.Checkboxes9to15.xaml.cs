/*
 * Seven event handlers, for checkbox9 through checkbox15, make the numbered checkboxes act as a
 * single selection and then fill five version rows from the selected unit over Modbus. Each
 * handler first clears every other numbered box when its own box is checked. It then scans the
 * boxes for the first one still checked, parses that box's label into the page field id, and reads
 * holding registers 10123 to 10127 in order. Each reading either shows its row with the text or
 * hides the row when the reading is 255.255. If no box is checked, all rows are hidden and the
 * download button is disabled, and any exception ends in Version_Read_Failed.
 */
using System;

using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class DC1_InverterFWupdate : ContentPage
	{

		/// <summary>
		/// Keyed on checkbox9. When it is checked, the other numbered boxes are cleared. In every
		/// case the handler then refreshes the five rows from whichever box is checked.
		/// </summary>
		void checkbox9_chenged(object sender, EventArgs e)
		{
			try
			{
				// Boxes are named by appending 1 through countcheck - 1 to checkbox, so countcheck
				// = 12 visits 1 to 11. With countcheck of 1 or less, neither loop runs and the
				// rows and button keep their previous state.
				for (int i = 1; i < countcheck; i++)
				{
					// Only a box that has just been checked clears the others. When checkbox9 is
					// being cleared, this loop does nothing and the scan below decides what stays
					// shown.
					if (checkbox9.IsChecked == true)//체크가 입력되면
					{
						// If no CheckBox has this name, FindByName returns null and ch.IsChecked
						// throws. The catch then skips the rest of the handler, so nothing
						// is read.
						CheckBox ch = StackStart.FindByName<CheckBox>(checkbox + i);//다른 체크를 해제해준다
						// The reference comparison skips checkbox9 itself, so clearing the others
						// does not undo the box that was just checked.
						if (ch != checkbox9)
						{
							// In Xamarin.Forms, setting IsChecked to a different value raises that
							// box's CheckedChanged event, so any handler attached to it runs
							// before this loop continues.
							ch.IsChecked = false;
						}
					}
				}
				// A new Modbus object serves the five reads of this event only.
				Modbus rtu1 = new Modbus();
				// The scan stops at the lowest-numbered checked box, so if two boxes are checked
				// at once, the smaller index wins.
				for (int i = 1; i < countcheck; i++)//인버터 선택값을 찾아 아이디 값에 넣어 통신을 시작한다.
				{
					if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
					{
						// Set before any read; a read or format that throws is handled in the
						// catch below, which disables the button and hides the rows again.
						Download_invfw.IsEnabled = true;
						// The label text must be a whole number, because int.Parse throws on
						// anything else and control goes to the catch. In the default unchecked
						// context the cast to ushort keeps the low 16 bits, so 65537 becomes 1.
						// Because id is a page field, it stays set after the handler returns.
						id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i).Text);
						// Function code 0x03 is the Modbus read of holding registers, and one
						// register is requested at address 10123.
						rtu1.RecieveAndCheckd(id, 0x03, 10123, 1);
						string tmp = "";
						// The bytes at indexes 9 and 10 of recievedata are each padded to two
						// digits and joined with a dot. For example, 1 and 5 give 01.05, and 12
						// and 3 give 12.03.
						tmp = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						// When both parts format as 255, the row is hidden and COMM_Val keeps its
						// old text. Any other result, such as 01.05, is written and shown.
						if (String.Compare(tmp, "255.255") != 0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = tmp;
							
						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						// Registers 10124 to 10127 follow the same pattern. Each value is taken
						// from recievedata right after its own read, before the next call reads
						// into the same field.
						rtu1.RecieveAndCheckd(id, 0x03, 10124, 1);
						string tmp1 = "";
						tmp1 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp1, "255.255") != 0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = tmp1;

						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10125, 1);
						string tmp2 = "";
						tmp2 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp2, "255.255") != 0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = tmp2;

						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10126, 1);
						string tmp3 = "";
						tmp3 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp3, "255.255") != 0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = tmp3;
							
						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10127, 1);
						string tmp4 = "";
						tmp4 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp4, "255.255") != 0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = tmp4;
							
						}
						else
						{
							stack_ver5.IsVisible = false;
						}
						// Leaving after the first checked box keeps the else branch of later,
						// unchecked boxes from hiding the rows just filled and disabling the
						// button.
						break;
					}
					else
					{
						// This branch runs for each unchecked box passed before a checked one. If
						// no box is checked, the last pass leaves all five rows hidden and the
						// button disabled. For example, with only box 3 checked, boxes 1 and 2
						// pass through here first, and then box 3 turns everything back on.
						stack_ver1.IsVisible = false;
						stack_ver2.IsVisible = false;
						stack_ver3.IsVisible = false;
						stack_ver4.IsVisible = false;
						stack_ver5.IsVisible = false;
						Download_invfw.IsEnabled = false;
					}
					
				}

			}
			catch { Version_Read_Failed(); }
		}

		/// <summary>
		/// Ends a checkbox handler whose lookup, parse or read threw: hides the version rows, turns
		/// download off and tells the user.
		/// </summary>
		void Version_Read_Failed()
		{
			stack_ver1.IsVisible = false;
			stack_ver2.IsVisible = false;
			stack_ver3.IsVisible = false;
			stack_ver4.IsVisible = false;
			stack_ver5.IsVisible = false;
			Download_invfw.IsEnabled = false;
			DisplayAlert("", Lang_Output[5], "ok");
		}

			/// <summary>
			/// This is the same sequence as checkbox9_chenged, keyed on checkbox10. A change to the
			/// read or display steps has to be made in all seven handlers.
			/// </summary>
			void checkbox10_chenged(object sender, EventArgs e)
		{
			try
			{
				for (int i = 1; i < countcheck; i++)
				{
					// When checkbox10 has just been cleared, this loop is skipped. The scan below
					// then finds a box only if another one is still checked; otherwise the else
					// branch hides everything.
					if (checkbox10.IsChecked == true)//체크가 입력되면
					{
						CheckBox ch = StackStart.FindByName<CheckBox>(checkbox + i);//다른 체크를 해제해준다
						if (ch != checkbox10)
						{
							ch.IsChecked = false;
						}
					}
				}
				Modbus rtu1 = new Modbus();
				for (int i = 1; i < countcheck; i++)//인버터 선택값을 찾아 아이디 값에 넣어 통신을 시작한다.
				{
					if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
					{
						Download_invfw.IsEnabled = true;
						id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i).Text);
						// Addresses 10123 to 10127 map in order to COMM_Val, DSP_Val, RED_Val,
						// ARC_Val and CS_Val, shown in rows stack_ver1 to stack_ver5.
						rtu1.RecieveAndCheckd(id, 0x03, 10123, 1);
						string tmp = "";
						tmp = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp, "255.255") != 0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = tmp;

						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10124, 1);
						string tmp1 = "";
						tmp1 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp1, "255.255") != 0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = tmp1;

						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10125, 1);
						string tmp2 = "";
						tmp2 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp2, "255.255") != 0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = tmp2;

						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10126, 1);
						string tmp3 = "";
						tmp3 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp3, "255.255") != 0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = tmp3;

						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10127, 1);
						string tmp4 = "";
						tmp4 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp4, "255.255") != 0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = tmp4;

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

			}
			catch { Version_Read_Failed(); }
		}


		/// <summary>
		/// Keyed on checkbox11, this handler otherwise matches checkbox9_chenged step for step.
		/// </summary>
		void checkbox11_chenged(object sender, EventArgs e)
		{
			try
			{
				for (int i = 1; i < countcheck; i++)
				{
					if (checkbox11.IsChecked == true)//체크가 입력되면
					{
						// FindByName looks names up in the page's name scope, so the names built
						// from checkbox and i must match names declared on the page.
						CheckBox ch = StackStart.FindByName<CheckBox>(checkbox + i);//다른 체크를 해제해준다
						if (ch != checkbox11)
						{
							ch.IsChecked = false;
						}
					}
				}
				Modbus rtu1 = new Modbus();
				for (int i = 1; i < countcheck; i++)//인버터 선택값을 찾아 아이디 값에 넣어 통신을 시작한다.
				{
					if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
					{
						Download_invfw.IsEnabled = true;
						// Label text such as 7 gives id 7. Text such as 7.0 or abc throws a
						// FormatException and ends in Version_Read_Failed.
						id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i).Text);
						rtu1.RecieveAndCheckd(id, 0x03, 10123, 1);
						string tmp = "";
						// The format "00" pads single digits but never shortens a value, so 123
						// prints as 123 and 123 with 4 gives 123.04.
						tmp = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp, "255.255") != 0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = tmp;

						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10124, 1);
						string tmp1 = "";
						tmp1 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp1, "255.255") != 0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = tmp1;

						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10125, 1);
						string tmp2 = "";
						tmp2 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp2, "255.255") != 0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = tmp2;

						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10126, 1);
						string tmp3 = "";
						tmp3 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp3, "255.255") != 0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = tmp3;

						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10127, 1);
						string tmp4 = "";
						tmp4 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp4, "255.255") != 0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = tmp4;

						}
						else
						{
							stack_ver5.IsVisible = false;
						}
						// Only one unit is read per event, even when more than one box ends up
						// checked.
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
			catch { Version_Read_Failed(); }
		}


		/// <summary>
		/// Keyed on checkbox12, this handler uses the same single-selection and read steps.
		/// </summary>
		void checkbox12_chenged(object sender, EventArgs e)
		{
			try
			{
				for (int i = 1; i < countcheck; i++)
				{
					if (checkbox12.IsChecked == true)//체크가 입력되면
					{
						CheckBox ch = StackStart.FindByName<CheckBox>(checkbox + i);//다른 체크를 해제해준다
						if (ch != checkbox12)
						{
							ch.IsChecked = false;
						}
					}
				}
				Modbus rtu1 = new Modbus();
				// Scanning starts again from 1 after the clearing loop, so it sees the boxes as
				// that loop left them.
				for (int i = 1; i < countcheck; i++)//인버터 선택값을 찾아 아이디 값에 넣어 통신을 시작한다.
				{
					if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
					{
						Download_invfw.IsEnabled = true;
						id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i).Text);
						rtu1.RecieveAndCheckd(id, 0x03, 10123, 1);
						string tmp = "";
						tmp = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp, "255.255") != 0)
						{
							stack_ver1.IsVisible = true;
							// A hidden row keeps its label's previous text, so each time the row
							// is shown again, a fresh value is written here first.
							COMM_Val.Text = tmp;

						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10124, 1);
						string tmp1 = "";
						tmp1 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp1, "255.255") != 0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = tmp1;

						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10125, 1);
						string tmp2 = "";
						tmp2 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp2, "255.255") != 0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = tmp2;

						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10126, 1);
						string tmp3 = "";
						tmp3 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp3, "255.255") != 0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = tmp3;

						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10127, 1);
						string tmp4 = "";
						tmp4 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp4, "255.255") != 0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = tmp4;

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
						// Disabling here means the button stays on only once a checked box is
						// reached and its reads begin.
						Download_invfw.IsEnabled = false;
					}

				}

			}
			catch { Version_Read_Failed(); }
		}


		/// <summary>
		/// Keyed on checkbox13, this handler is otherwise identical to the other six.
		/// </summary>
		void checkbox13_chenged(object sender, EventArgs e)
		{
			try
			{
				for (int i = 1; i < countcheck; i++)
				{
					if (checkbox13.IsChecked == true)//체크가 입력되면
					{
						CheckBox ch = StackStart.FindByName<CheckBox>(checkbox + i);//다른 체크를 해제해준다
						if (ch != checkbox13)
						{
							ch.IsChecked = false;
						}
					}
				}
				Modbus rtu1 = new Modbus();
				for (int i = 1; i < countcheck; i++)//인버터 선택값을 찾아 아이디 값에 넣어 통신을 시작한다.
				{
					if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
					{
						Download_invfw.IsEnabled = true;
						id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i).Text);
						rtu1.RecieveAndCheckd(id, 0x03, 10123, 1);
						string tmp = "";
						tmp = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp, "255.255") != 0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = tmp;

						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10124, 1);
						string tmp1 = "";
						tmp1 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp1, "255.255") != 0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = tmp1;

						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						// Each register read stands alone, so a 255.255 on one row does not stop
						// the reads for the rows after it.
						rtu1.RecieveAndCheckd(id, 0x03, 10125, 1);
						string tmp2 = "";
						tmp2 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp2, "255.255") != 0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = tmp2;

						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10126, 1);
						string tmp3 = "";
						tmp3 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp3, "255.255") != 0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = tmp3;

						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10127, 1);
						string tmp4 = "";
						tmp4 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp4, "255.255") != 0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = tmp4;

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

			}
			catch { Version_Read_Failed(); }
		}


		/// <summary>
		/// Keyed on checkbox14, this handler runs the same steps as the other handlers.
		/// </summary>
		void checkbox14_chenged(object sender, EventArgs e)
		{
			try
			{
				for (int i = 1; i < countcheck; i++)
				{
					if (checkbox14.IsChecked == true)//체크가 입력되면
					{
						CheckBox ch = StackStart.FindByName<CheckBox>(checkbox + i);//다른 체크를 해제해준다
						if (ch != checkbox14)
						{
							ch.IsChecked = false;
						}
					}
				}
				Modbus rtu1 = new Modbus();
				for (int i = 1; i < countcheck; i++)//인버터 선택값을 찾아 아이디 값에 넣어 통신을 시작한다.
				{
					if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
					{
						Download_invfw.IsEnabled = true;
						// Only the checked box's own label supplies the address. Box i pairs with
						// the label named by appending i to invid, so box 4 pairs with the label
						// built from invid and 4.
						id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i).Text);
						rtu1.RecieveAndCheckd(id, 0x03, 10123, 1);
						string tmp = "";
						tmp = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp, "255.255") != 0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = tmp;

						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10124, 1);
						string tmp1 = "";
						tmp1 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp1, "255.255") != 0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = tmp1;

						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10125, 1);
						string tmp2 = "";
						tmp2 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp2, "255.255") != 0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = tmp2;

						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10126, 1);
						string tmp3 = "";
						tmp3 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp3, "255.255") != 0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = tmp3;

						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10127, 1);
						string tmp4 = "";
						tmp4 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp4, "255.255") != 0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = tmp4;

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
						// After a full pass with no checked box, this is the last state written,
						// so the page shows no version rows and offers no download.
						Download_invfw.IsEnabled = false;
					}

				}

			}
			catch { Version_Read_Failed(); }
		}

		
		/// <summary>
		/// Keyed on checkbox15, this handler follows the same single-selection and read sequence as
		/// checkbox9_chenged.
		/// </summary>
		void checkbox15_chenged(object sender, EventArgs e)
		{
			try
			{
				for (int i = 1; i < countcheck; i++)
				{
					if (checkbox15.IsChecked == true)//체크가 입력되면
					{
						CheckBox ch = StackStart.FindByName<CheckBox>(checkbox + i);//다른 체크를 해제해준다
						if (ch != checkbox15)
						{
							ch.IsChecked = false;
						}
					}
				}
				Modbus rtu1 = new Modbus();
				for (int i = 1; i < countcheck; i++)//인버터 선택값을 찾아 아이디 값에 넣어 통신을 시작한다.
				{
					if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked == true)
					{
						Download_invfw.IsEnabled = true;
						// int.Parse uses the current culture's integer rules: a leading sign and
						// surrounding spaces are accepted, and other characters throw.
						id = (ushort)int.Parse(StackStart.FindByName<Label>(invid + i).Text);
						rtu1.RecieveAndCheckd(id, 0x03, 10123, 1);
						string tmp = "";
						tmp = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp, "255.255") != 0)
						{
							stack_ver1.IsVisible = true;
							COMM_Val.Text = tmp;

						}
						else
						{
							stack_ver1.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10124, 1);
						string tmp1 = "";
						tmp1 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp1, "255.255") != 0)
						{
							stack_ver2.IsVisible = true;
							DSP_Val.Text = tmp1;

						}
						else
						{
							stack_ver2.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10125, 1);
						string tmp2 = "";
						tmp2 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp2, "255.255") != 0)
						{
							stack_ver3.IsVisible = true;
							RED_Val.Text = tmp2;

						}
						else
						{
							stack_ver3.IsVisible = false;
						}
						rtu1.RecieveAndCheckd(id, 0x03, 10126, 1);
						string tmp3 = "";
						tmp3 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp3, "255.255") != 0)
						{
							stack_ver4.IsVisible = true;
							ARC_Val.Text = tmp3;

						}
						else
						{
							stack_ver4.IsVisible = false;
						}
						// The last register read fills CS_Val and controls row stack_ver5.
						rtu1.RecieveAndCheckd(id, 0x03, 10127, 1);
						string tmp4 = "";
						tmp4 = rtu1.recievedata[9].ToString("00") + "." + rtu1.recievedata[10].ToString("00");
						if (String.Compare(tmp4, "255.255") != 0)
						{
							stack_ver5.IsVisible = true;
							CS_Val.Text = tmp4;

						}
						else
						{
							stack_ver5.IsVisible = false;
						}
						break;
					}
					else
					{
						// As in the other handlers, these five rows and the button are reset
						// together, so their visibility and the button's state always change as
						// one step.
						stack_ver1.IsVisible = false;
						stack_ver2.IsVisible = false;
						stack_ver3.IsVisible = false;
						stack_ver4.IsVisible = false;
						stack_ver5.IsVisible = false;
						Download_invfw.IsEnabled = false;
					}

				}

			}
			catch { Version_Read_Failed(); }
		}

		
	}
}
