/*
 * Shows and hides the page's retrofit-enable and password-setting controls, and keeps the Wi-Fi
 * device ID pickers in step with the key/value sequence that maps each device number to its ID.
 * The password area has two hide routines: one only hides the controls, and the other also clears
 * both entries, disables them and turns off masking. Show_All_RetroFit_Password_UI undoes all of
 * that.
 */
#pragma warning disable CS1591

namespace Modbusbutton3
{
	public partial class DC1_Connection_InverterPage : global::Xamarin.Forms.ContentPage
	{
		/// <summary>
		/// Hides the same controls as Close_All_RetroFit_Password_UI, and also clears both entries,
		/// disables them and turns off masking.
		/// </summary>
		void Close_All_RetroFit_PW_UI()
		{
			newpw_DC1.Text = "";
			confirmpw_DC1.Text = "";
			SL_Retrofit_PwdInfo.IsVisible = false;
			changepwtitle_DC1.IsVisible = false;
			newpw_label_DC1.IsVisible = false;
			newpw_DC1.IsVisible = false;
			reepw_DC1.IsVisible = false;
			confirmpw_DC1.IsVisible = false;
			SL_Retrofit_PwdNotice.IsVisible = false;
			urpwmust_DC1.IsVisible = false;
			characters_DC1.IsVisible = false;
			SL_Retrofit_SetPwd.IsVisible = false;
			pwreset_DC1.IsVisible = false;
			pwset_DC1.IsVisible = false;
			BoxView1_DC1.IsVisible = false;
			newpw_DC1.IsEnabled = false;
			newpw_DC1.IsPassword = false;
			confirmpw_DC1.IsEnabled = false;
		}

		void TapPwReset_DC1(object sender, global::System.EventArgs args)
		{
			// Unlike the show and close routines, which assign an empty string, this assigns null.
			newpw_DC1.Text = null;
			confirmpw_DC1.Text = null;
		}

		void Close_All_Retro_Fit_UI()
		{
			SL_Retrofit_Enable.IsVisible = false;
			Retro_Fit_Enable_RatioGroup.IsVisible = false;
			RetroFit_mode.IsVisible = false;
			BoxView1_DC1.IsVisible = false;
		}

		void Show_All_Retro_Fit_UI()
		{
			SL_Retrofit_Enable.IsVisible = true;
			Retro_Fit_Enable_RatioGroup.IsVisible = true;
			RetroFit_mode.IsVisible = true;
			BoxView1_DC1.IsVisible = true;
			// Briefly setting the index to -1 and then restoring it makes the current selection
			// register as a change again. Assigning the same index directly would not count as a
			// change.
			int selected = Retro_Fit_Enable_RatioGroup.SelectedIndex;
			Retro_Fit_Enable_RatioGroup.SelectedIndex = -1;
			Retro_Fit_Enable_RatioGroup.SelectedIndex = selected;
		}

		void Close_All_RetroFit_Password_UI()
		{
			SL_Retrofit_PwdInfo.IsVisible = false;
			changepwtitle_DC1.IsVisible = false;
			newpw_label_DC1.IsVisible = false;
			newpw_DC1.IsVisible = false;
			reepw_DC1.IsVisible = false;
			confirmpw_DC1.IsVisible = false;
			SL_Retrofit_PwdNotice.IsVisible = false;
			urpwmust_DC1.IsVisible = false;
			characters_DC1.IsVisible = false;
			SL_Retrofit_SetPwd.IsVisible = false;
			pwreset_DC1.IsVisible = false;
			pwset_DC1.IsVisible = false;
			BoxView1_DC1.IsVisible = false;
		}

		void Show_All_RetroFit_Password_UI()
		{
			newpw_DC1.Text = "";
			confirmpw_DC1.Text = "";
			SL_Retrofit_PwdInfo.IsVisible = true;
			changepwtitle_DC1.IsVisible = true;
			newpw_label_DC1.IsVisible = true;
			newpw_DC1.IsVisible = true;
			reepw_DC1.IsVisible = true;
			confirmpw_DC1.IsVisible = true;
			SL_Retrofit_PwdNotice.IsVisible = true;
			urpwmust_DC1.IsVisible = true;
			characters_DC1.IsVisible = true;
			SL_Retrofit_SetPwd.IsVisible = true;
			pwreset_DC1.IsVisible = true;
			pwset_DC1.IsVisible = true;
			BoxView1_DC1.IsVisible = true;
			newpw_DC1.IsEnabled = true;
			// Masking is switched on only for the new-password entry; the confirm entry keeps its
			// own setting.
			newpw_DC1.IsPassword = true;
			confirmpw_DC1.IsEnabled = true;
		}

		void Wifi_Refresh_ID_Sequence()
		{
			try
			{
				int key = 0;
				int index = 0;
				// Each picker's index comes from the entry's position in enumeration order, not
				// from its stored value. For example, if keys 3 and 1 are enumerated in that
				// order, picker 3 gets index 0 and picker 1 gets index 1.
				for (int i = 0; i < Wifi_Checkbox_ID_Sequence.Count; i++)
				{
					// ElementAt walks the sequence from its start on each pass.
					key = global::System.Linq.Enumerable.ElementAt<global::System.Collections.Generic.KeyValuePair<int, int>>(Wifi_Checkbox_ID_Sequence, i).Key;
					// If no picker is found for a key, the exception is swallowed and the
					// remaining entries are skipped.
					global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(StackStart, Wifi_ID_Name + key.ToString()).SelectedIndex = index;
					index++;
				}
			}
			catch
			{
			}
		}

		void Wifi_ID_Picker_SelectedIndexChanged(object sender, global::System.EventArgs e)
		{
			try
			{
				global::Xamarin.Forms.Picker picker = sender as global::Xamarin.Forms.Picker;
				if (picker != null)
				{
					// Everything after the name prefix in StyleId is parsed as the device number; a
					// non-numeric id throws and is swallowed below.
					int number = global::System.Convert.ToInt32(picker.StyleId.Substring(Wifi_ID_Name.Length));
					global::Xamarin.Forms.CheckBox checkBox = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CheckBox>(StackStart, Wifi_CheckBox_Name + number.ToString());
					global::Xamarin.Forms.Picker idPicker = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(StackStart, Wifi_ID_Name + number.ToString());
					// Stored IDs are one-based picker indexes, so index 2 is stored as ID 3.
					// Nothing is written while the device's checkbox is unchecked or the ID is
					// unchanged.
					if (checkBox.IsChecked && idPicker.SelectedIndex + 1 != Wifi_Checkbox_ID_Sequence[number])
					{
						// A manual ID choice turns automatic ID off, except when the change comes
						// from the auto-ID press itself or while a checkbox handler is running.
						if (!Press_Wifi_AutoID && !Checkbox_CheckedChanged_running && Wifi_Checkbox_AutoID.IsChecked)
						{
							Wifi_Checkbox_AutoID.IsChecked = false;
						}
						Wifi_Checkbox_ID_Sequence[number] = idPicker.SelectedIndex + 1;
					}
				}
			}
			catch
			{
			}
		}

		void CheckBox_RetroFit_CheckedChanged(object sender, global::Xamarin.Forms.CheckedChangedEventArgs e)
		{
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true consumes the hardware back button, so the page does not navigate
			// back.
			return true;
		}
	}
}
#pragma warning restore CS1591
