/*
 * Shows or hides the page's setting controls according to the mode picker, and handles a button
 * that reads the settings and reports whether the device answered. The picker handler sets the
 * visibility of the same thirty controls in each of its five handled cases, so what is shown
 * depends only on the selected index. It then disables the mode picker and every control with a
 * _picker or _Val suffix except Fixed_Q_picker. The read button calls ReadAll, which belongs to
 * the same partial class. It shares state through Global.Refresh, whose text it sets to a status
 * word, and Global.firstopen, which it clears on the first failure.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage0 : ContentPage
    {
        /// <summary>
        /// Runs when the mode picker's selection changes. Each branch has three steps: set
        /// visibility for all thirty controls, enable the controls that belong to the chosen mode,
        /// then run a fixed disabling block. Later assignments win, so a control enabled in the
        /// second step but listed in the third ends disabled. Only controls outside that block,
        /// mostly the plain labels, keep the enabled state from the second step. Visibility is
        /// fully rewritten on each call, but enabled state is only partly rewritten. A label
        /// enabled by one mode stays enabled, though hidden, if another mode is chosen later. An
        /// index outside 0 to 4, such as -1 for no selection, matches no branch and changes
        /// nothing.
        /// </summary>
        private void RP_MODE_pickerSelectedIndexChanged(
            object sender, EventArgs e)
        {
            // Index 0 makes every one of the thirty controls visible and then disables all of
            // them, so the whole set is shown read-only.
            if (RP_MODE_picker.SelectedIndex == 0)
            {
                cos.IsVisible = true;
                cos_picker.IsVisible = true;
                cos_Val.IsVisible = true;
                Upper.IsVisible = true;
                cosP_Upper_picker.IsVisible = true;
                Upper_Val.IsVisible = true;
                Lower.IsVisible = true;
                cosP_Lower_picker.IsVisible = true;
                Lower_Val.IsVisible = true;
                Fixed_Q.IsVisible = true;
                Fixed_Q_picker.IsVisible = true;
                Fixed_Q_Val.IsVisible = true;
                Upper_per.IsVisible = true;
                QUpper_per_picker.IsVisible = true;
                Upper_per_Val.IsVisible = true;
                Lower_per.IsVisible = true;
                QLower_per_picker.IsVisible = true;
                Lower_per_Val.IsVisible = true;
                Vmax.IsVisible = true;
                Vmax_Val.IsVisible = true;
                Vmin.IsVisible = true;
                Vmin_Val.IsVisible = true;
                V_Upper.IsVisible = true;
                V_Lower_Val.IsVisible = true;
                V_Lower.IsVisible = true;
                V_Upper_Val.IsVisible = true;
                Lock_in_Power.IsVisible = true;
                Lock_in_Power_Val.IsVisible = true;
                Lock_out_Power.IsVisible = true;
                Lock_out_Power_Val.IsVisible = true;
                // Index 0 is the only branch that disables the labels cos, Upper, Lower, Fixed_Q,
                // Upper_per, Lower_per, Vmax, Vmin, V_Upper, V_Lower, Lock_in_Power and
                // Lock_out_Power. It also sets Fixed_Q_picker, which the closing block does not
                // touch.
                cos.IsEnabled = false;
                cos_picker.IsEnabled = false;
                cos_Val.IsEnabled = false;
                Upper.IsEnabled = false;
                cosP_Upper_picker.IsEnabled = false;
                Upper_Val.IsEnabled = false;
                Lower.IsEnabled = false;
                cosP_Lower_picker.IsEnabled = false;
                Lower_Val.IsEnabled = false;
                Fixed_Q.IsEnabled = false;
                Fixed_Q_picker.IsEnabled = false;
                Fixed_Q_Val.IsEnabled = false;
                Upper_per.IsEnabled = false;
                QUpper_per_picker.IsEnabled = false;
                Upper_per_Val.IsEnabled = false;
                Lower_per.IsEnabled = false;
                QLower_per_picker.IsEnabled = false;
                Lower_per_Val.IsEnabled = false;
                Vmax.IsEnabled = false;
                Vmax_Val.IsEnabled = false;
                Vmin.IsEnabled = false;
                Vmin_Val.IsEnabled = false;
                V_Upper.IsEnabled = false;
                V_Lower_Val.IsEnabled = false;
                V_Lower.IsEnabled = false;
                V_Upper_Val.IsEnabled = false;
                Lock_in_Power.IsEnabled = false;
                Lock_in_Power_Val.IsEnabled = false;
                Lock_out_Power.IsEnabled = false;
                Lock_out_Power_Val.IsEnabled = false;

                // This closing block is repeated unchanged in all five branches. It disables the
                // mode picker itself, so after any handled selection the user cannot pick again
                // through this control, and this handler never re-enables it. It also overrides
                // any true value set just above for the listed pickers and value fields.
                RP_MODE_picker.IsEnabled = false;
                cos_picker.IsEnabled = false;
                cos_Val.IsEnabled = false;
                cosP_Upper_picker.IsEnabled = false;
                Upper_Val.IsEnabled = false;
                cosP_Lower_picker.IsEnabled = false;
                Lower_Val.IsEnabled = false;

                Fixed_Q_Val.IsEnabled = false;

                QUpper_per_picker.IsEnabled = false;
                Upper_per_Val.IsEnabled = false;

                QLower_per_picker.IsEnabled = false;
                Lower_per_Val.IsEnabled = false;

                Vmax_Val.IsEnabled = false;
                Vmin_Val.IsEnabled = false;

                V_Lower_Val.IsEnabled = false;
                V_Upper_Val.IsEnabled = false;

                Lock_in_Power_Val.IsEnabled = false;
                Lock_out_Power_Val.IsEnabled = false;
            }
            else if (RP_MODE_picker.SelectedIndex == 1)
            {
                // Index 1 shows only the cos label, cos_picker and cos_Val and hides the other
                // twenty-seven controls.
                cos.IsVisible = true;
                cos_picker.IsVisible = true;
                cos_Val.IsVisible = true;
                Upper.IsVisible = false;
                cosP_Upper_picker.IsVisible = false;
                Upper_Val.IsVisible = false;
                Lower.IsVisible = false;
                cosP_Lower_picker.IsVisible = false;
                Lower_Val.IsVisible = false;
                Fixed_Q.IsVisible = false;
                Fixed_Q_picker.IsVisible = false;
                Fixed_Q_Val.IsVisible = false;
                Upper_per.IsVisible = false;
                QUpper_per_picker.IsVisible = false;
                Upper_per_Val.IsVisible = false;
                Lower_per.IsVisible = false;
                QLower_per_picker.IsVisible = false;
                Lower_per_Val.IsVisible = false;
                Vmax.IsVisible = false;
                Vmax_Val.IsVisible = false;
                Vmin.IsVisible = false;
                Vmin_Val.IsVisible = false;
                V_Upper.IsVisible = false;
                V_Lower_Val.IsVisible = false;
                V_Lower.IsVisible = false;
                V_Upper_Val.IsVisible = false;
                Lock_in_Power.IsVisible = false;
                Lock_in_Power_Val.IsVisible = false;
                Lock_out_Power.IsVisible = false;
                Lock_out_Power_Val.IsVisible = false;
                // Only cos stays enabled in the end, because cos_picker and cos_Val are set back
                // to false in the block that follows.
                cos.IsEnabled = true;
                cos_picker.IsEnabled = true;
                cos_Val.IsEnabled = true;

                // Same closing block as in the other branches. For index 1 it turns cos_picker and
                // cos_Val back to disabled.
                RP_MODE_picker.IsEnabled = false;
                cos_picker.IsEnabled = false;
                cos_Val.IsEnabled = false;
                cosP_Upper_picker.IsEnabled = false;
                Upper_Val.IsEnabled = false;
                cosP_Lower_picker.IsEnabled = false;
                Lower_Val.IsEnabled = false;

                Fixed_Q_Val.IsEnabled = false;

                QUpper_per_picker.IsEnabled = false;
                Upper_per_Val.IsEnabled = false;

                QLower_per_picker.IsEnabled = false;
                Lower_per_Val.IsEnabled = false;

                Vmax_Val.IsEnabled = false;
                Vmin_Val.IsEnabled = false;

                V_Lower_Val.IsEnabled = false;
                V_Upper_Val.IsEnabled = false;

                Lock_in_Power_Val.IsEnabled = false;
                Lock_out_Power_Val.IsEnabled = false;
            }
            else if (RP_MODE_picker.SelectedIndex == 2)
            {
                // Index 2 shows only the Upper and Lower groups, each a label, a picker and a
                // value field, six controls in all.
                cos.IsVisible = false;
                cos_picker.IsVisible = false;
                cos_Val.IsVisible = false;
                Upper.IsVisible = true;
                cosP_Upper_picker.IsVisible = true;
                Upper_Val.IsVisible = true;
                Lower.IsVisible = true;
                cosP_Lower_picker.IsVisible = true;
                Lower_Val.IsVisible = true;
                Fixed_Q.IsVisible = false;
                Fixed_Q_picker.IsVisible = false;
                Fixed_Q_Val.IsVisible = false;
                Upper_per.IsVisible = false;
                QUpper_per_picker.IsVisible = false;
                Upper_per_Val.IsVisible = false;
                Lower_per.IsVisible = false;
                QLower_per_picker.IsVisible = false;
                Lower_per_Val.IsVisible = false;
                Vmax.IsVisible = false;
                Vmax_Val.IsVisible = false;
                Vmin.IsVisible = false;
                Vmin_Val.IsVisible = false;
                V_Upper.IsVisible = false;
                V_Lower_Val.IsVisible = false;
                V_Lower.IsVisible = false;
                V_Upper_Val.IsVisible = false;
                Lock_in_Power.IsVisible = false;
                Lock_in_Power_Val.IsVisible = false;
                Lock_out_Power.IsVisible = false;
                Lock_out_Power_Val.IsVisible = false;
                // Only the Upper and Lower labels survive as enabled. Their pickers and value
                // fields are disabled again by the closing block below.
                Upper.IsEnabled = true;
                cosP_Upper_picker.IsEnabled = true;
                Upper_Val.IsEnabled = true;
                Lower.IsEnabled = true;
                cosP_Lower_picker.IsEnabled = true;
                Lower_Val.IsEnabled = true;

                // Same closing block. For index 2 it disables cosP_Upper_picker, Upper_Val,
                // cosP_Lower_picker and Lower_Val, which were just enabled.
                RP_MODE_picker.IsEnabled = false;
                cos_picker.IsEnabled = false;
                cos_Val.IsEnabled = false;
                cosP_Upper_picker.IsEnabled = false;
                Upper_Val.IsEnabled = false;
                cosP_Lower_picker.IsEnabled = false;
                Lower_Val.IsEnabled = false;

                Fixed_Q_Val.IsEnabled = false;

                QUpper_per_picker.IsEnabled = false;
                Upper_per_Val.IsEnabled = false;

                QLower_per_picker.IsEnabled = false;
                Lower_per_Val.IsEnabled = false;

                Vmax_Val.IsEnabled = false;
                Vmin_Val.IsEnabled = false;

                V_Lower_Val.IsEnabled = false;
                V_Upper_Val.IsEnabled = false;

                Lock_in_Power_Val.IsEnabled = false;
                Lock_out_Power_Val.IsEnabled = false;
            }
            else if (RP_MODE_picker.SelectedIndex == 3)
            {
                // Index 3 shows only the Fixed_Q label, Fixed_Q_picker and Fixed_Q_Val.
                cos.IsVisible = false;
                cos_picker.IsVisible = false;
                cos_Val.IsVisible = false;
                Upper.IsVisible = false;
                cosP_Upper_picker.IsVisible = false;
                Upper_Val.IsVisible = false;
                Lower.IsVisible = false;
                cosP_Lower_picker.IsVisible = false;
                Lower_Val.IsVisible = false;
                Fixed_Q.IsVisible = true;
                Fixed_Q_picker.IsVisible = true;
                Fixed_Q_Val.IsVisible = true;
                Upper_per.IsVisible = false;
                QUpper_per_picker.IsVisible = false;
                Upper_per_Val.IsVisible = false;
                Lower_per.IsVisible = false;
                QLower_per_picker.IsVisible = false;
                Lower_per_Val.IsVisible = false;
                Vmax.IsVisible = false;
                Vmax_Val.IsVisible = false;
                Vmin.IsVisible = false;
                Vmin_Val.IsVisible = false;
                V_Upper.IsVisible = false;
                V_Lower_Val.IsVisible = false;
                V_Lower.IsVisible = false;
                V_Upper_Val.IsVisible = false;
                Lock_in_Power.IsVisible = false;
                Lock_in_Power_Val.IsVisible = false;
                Lock_out_Power.IsVisible = false;
                Lock_out_Power_Val.IsVisible = false;

                // Net result for index 3: the Fixed_Q label is enabled and Fixed_Q_picker is
                // disabled. Fixed_Q_Val is set true here but false again below, so it ends
                // disabled.
                Fixed_Q.IsEnabled = true;
                Fixed_Q_picker.IsEnabled = false;
                Fixed_Q_Val.IsEnabled = true;

                // Same closing block. For index 3 it flips Fixed_Q_Val back to disabled.
                RP_MODE_picker.IsEnabled = false;
                cos_picker.IsEnabled = false;
                cos_Val.IsEnabled = false;
                cosP_Upper_picker.IsEnabled = false;
                Upper_Val.IsEnabled = false;
                cosP_Lower_picker.IsEnabled = false;
                Lower_Val.IsEnabled = false;

                Fixed_Q_Val.IsEnabled = false;

                QUpper_per_picker.IsEnabled = false;
                Upper_per_Val.IsEnabled = false;

                QLower_per_picker.IsEnabled = false;
                Lower_per_Val.IsEnabled = false;

                Vmax_Val.IsEnabled = false;
                Vmin_Val.IsEnabled = false;

                V_Lower_Val.IsEnabled = false;
                V_Upper_Val.IsEnabled = false;

                Lock_in_Power_Val.IsEnabled = false;
                Lock_out_Power_Val.IsEnabled = false;
            }
            else if (RP_MODE_picker.SelectedIndex == 4)
            {
                // Index 4 hides the cos, Upper, Lower and Fixed_Q groups and shows the remaining
                // eighteen controls, from Upper_per through Lock_out_Power_Val.
                cos.IsVisible = false;
                cos_picker.IsVisible = false;
                cos_Val.IsVisible = false;
                Upper.IsVisible = false;
                cosP_Upper_picker.IsVisible = false;
                Upper_Val.IsVisible = false;
                Lower.IsVisible = false;
                cosP_Lower_picker.IsVisible = false;
                Lower_Val.IsVisible = false;
                Fixed_Q.IsVisible = false;
                Fixed_Q_picker.IsVisible = false;
                Fixed_Q_Val.IsVisible = false;
                Upper_per.IsVisible = true;
                QUpper_per_picker.IsVisible = true;
                Upper_per_Val.IsVisible = true;
                Lower_per.IsVisible = true;
                QLower_per_picker.IsVisible = true;
                Lower_per_Val.IsVisible = true;
                Vmax.IsVisible = true;
                Vmax_Val.IsVisible = true;
                Vmin.IsVisible = true;
                Vmin_Val.IsVisible = true;
                V_Upper.IsVisible = true;
                V_Lower_Val.IsVisible = true;
                V_Lower.IsVisible = true;
                V_Upper_Val.IsVisible = true;
                Lock_in_Power.IsVisible = true;
                Lock_in_Power_Val.IsVisible = true;
                Lock_out_Power.IsVisible = true;
                Lock_out_Power_Val.IsVisible = true;
                // Of these eighteen enables, only the eight labels last. For example, Vmax ends
                // enabled while Vmax_Val is reset to false by the closing block.
                Upper_per.IsEnabled = true;
                QUpper_per_picker.IsEnabled = true;
                Upper_per_Val.IsEnabled = true;
                Lower_per.IsEnabled = true;
                QLower_per_picker.IsEnabled = true;
                Lower_per_Val.IsEnabled = true;
                Vmax.IsEnabled = true;
                Vmax_Val.IsEnabled = true;
                Vmin.IsEnabled = true;
                Vmin_Val.IsEnabled = true;
                V_Upper.IsEnabled = true;
                V_Lower_Val.IsEnabled = true;
                V_Lower.IsEnabled = true;
                V_Upper_Val.IsEnabled = true;
                Lock_in_Power.IsEnabled = true;
                Lock_in_Power_Val.IsEnabled = true;
                Lock_out_Power.IsEnabled = true;
                Lock_out_Power_Val.IsEnabled = true;

                // Same closing block. For index 4 it disables the ten pickers and value fields
                // just enabled above. Fixed_Q_picker is never touched in this branch.
                RP_MODE_picker.IsEnabled = false;
                cos_picker.IsEnabled = false;
                cos_Val.IsEnabled = false;
                cosP_Upper_picker.IsEnabled = false;
                Upper_Val.IsEnabled = false;
                cosP_Lower_picker.IsEnabled = false;
                Lower_Val.IsEnabled = false;

                Fixed_Q_Val.IsEnabled = false;

                QUpper_per_picker.IsEnabled = false;
                Upper_per_Val.IsEnabled = false;

                QLower_per_picker.IsEnabled = false;
                Lower_per_Val.IsEnabled = false;

                Vmax_Val.IsEnabled = false;
                Vmin_Val.IsEnabled = false;

                V_Lower_Val.IsEnabled = false;
                V_Upper_Val.IsEnabled = false;

                Lock_in_Power_Val.IsEnabled = false;
                Lock_out_Power_Val.IsEnabled = false;
                
            }


           
          


        }

        /// <summary>
        /// Click handler for the read button. It calls ReadAll and reports success or failure
        /// through Global.Refresh and alert dialogs. DisplayAlert returns a task that is not
        /// awaited here, so the handler finishes without waiting for the user to close a dialog.
        /// </summary>
        private void OnbtnSampleRead_Clicked(object sender, EventArgs e)
        {
            // Any exception of any type from the three statements in this block takes the offline
            // path. The catch does not inspect the exception.
            try
            {

                ReadAll();
                // Reached only if ReadAll returns without throwing, so REFRESH marks a completed
                // read.
                Global.Refresh.Text = "REFRESH";
                // The success message comes from the page's Lang_Output table, entry 71.
                DisplayAlert("", Lang_Output[71], "OK");

            }
            catch (Exception)
            {
               
                // The Lang_Display alert appears only on the first failure while Global.firstopen
                // is true. This handler clears the flag and never sets it back, so later failures
                // skip this alert.
                if(Global.firstopen == true)
                {
                    // The flag is cleared before the alert is raised, so even a second failure
                    // that arrives before the dialog is closed does not show this alert again.
                    Global.firstopen = false;
                    DisplayAlert(lang.Lang_Display[0], lang.Lang_Display[1], lang.Lang_Display[2]);
                }
                // OFFLINE is written on every failure, replacing any earlier REFRESH, so the label
                // reflects only the latest attempt.
                Global.Refresh.Text = "OFFLINE";
                // On the first failure this alert is requested right after the Lang_Display one,
                // without awaiting either. On later failures it is the only alert.
                DisplayAlert(Lang_Output[66], Lang_Output[67], "OK");
            }


        }

      

    }
}
