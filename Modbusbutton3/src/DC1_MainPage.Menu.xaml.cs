/*
 * Drives the side menu of a master-detail page. Each navigation handler passes a newly built page
 * to ChangeDetail, or pushes one, and then calls closeitem to collapse the expandable service
 * submenu. Most handlers share one gate: they act only while Global.buttonbusy is 0 and set it to
 * 2 before anything else. They also refuse to navigate, showing an alert, while Global.updating is
 * true or Global.countrystate is 0. RefreshPage and Refresh_Clicked rebuild whichever page
 * Global.nowpage names, and the three service handlers open or close the submenu through the
 * showitem field. Global.service_count tracks a tap sequence across OnbtnService_Clicked1 and
 * OnbtnService_Clicked3, and almost every other handler resets it to 0.
 */
using System;
using Xamarin.Forms;
using System.Threading;

namespace Modbusbutton3
{
    public partial class DC1_MainPage : MasterDetailPage
    {
        /// <summary>
        /// Rebuilds the page selected by Global.nowpage by constructing a new instance, so its
        /// content is loaded again. It uses the same gate as the menu buttons. Unlike
        /// Refresh_Clicked, it has no re-entry flag and no case 20, so a nowpage of 20 builds
        /// nothing here and only reaches closeitem.
        /// </summary>
        public void RefreshPage()
        {
            // The tap counter only climbs in OnbtnService_Clicked1 and OnbtnService_Clicked3, so
            // any call here breaks a sequence in progress.
            Global.service_count = 0;
            // Nothing beyond the counter reset happens unless buttonbusy is 0. Because this method
            // sets it to 2 straight away, repeated calls do nothing until buttonbusy is back at 0.
            if (Global.buttonbusy == 0)
            {
                // This is set before the checks below, so a refusal by alert still leaves
                // buttonbusy at 2.
                Global.buttonbusy = 2;
                if (Global.updating)
                {
                    // DisplayAlert is not awaited, so the method returns while the alert is still
                    // on screen. Title, message and button text come from lang.Lang_Display
                    // entries 3, 4 and 2.
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.countrystate == 0)
                {
                    // A countrystate of 0 blocks the rebuild in the same way, using message entry
                    // 14 instead of 4.
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                }
                else
                {
                    try
                    {
                        // The refresh control's caption is reset before the new page is built.
                        Global.Refresh.Text = "REFRESH";
                        // A value with no case, such as 11 or a negative number, matches nothing:
                        // no page is built, but closeitem still runs afterwards.
                        switch (Global.nowpage)
                        {
                            case 0: //Home
                                Global.Main_Entry = 1; // record from where the user are entering this plain
                                // Models 1 and 3 get DC1_HomePage. Every other model value,
                                // including 0 and 2, gets DC1_Home_Without_Meter.
                                if ((Global.DataCollector_Model == 3) || (Global.DataCollector_Model == 1))
                                {
                                    ChangeDetail(new DC1_HomePage());
                                }
                                else
                                {
                                    ChangeDetail(new DC1_Home_Without_Meter());
                                }
                                break;
                            case 1: //Energy
                                ChangeDetail(new DC1_ProductionPage());
                                break;
                            case 2: //Monitor
                                if(Global.authority == 0)
                                {
                                    ChangeDetail(new DC1_InverterInfoPage());
                                }
                                else if(Global.authority == 1)
                                {
                                    ChangeDetail(new DC1_InverterInfoPage());
                                }
                                else
                                {
                                    ChangeDetail(new DC1_InverterInfoPage());
                                }
                                break;
                            case 3: //History
                                ChangeDetail(new DC1_HistoryTabbedPage());
                                break;
                            case 4: //Network
                                ChangeDetail(new DC1_NetworkTabbedPage());
                                break;
                            case 5: //Connection
                                ChangeDetail(new DC1_Connection_InverterPage());
                                break;
                            case 6: //Setting
                                // Both the authority tests and the On_Sub1G tests below lead to a
                                // new DC1_CountrySetPage.
                                if(Global.authority == 0)
                                {
                                    if (Global.On_Sub1G == 0)
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                    else
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                }
                                else if(Global.authority == 1)
                                {
                                    if (Global.On_Sub1G == 0)
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                    else
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                }
                                else
                                {
                                    if (Global.On_Sub1G == 0)
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                    else
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                }
                                break;
                            case 7: //Update
                                ChangeDetail(new DC1_FWupdateTabbedPage());
                                break;
                            case 8: //Modbus TCP
                                ChangeDetail(new DC1_ModbusTCP());
                                break;
                            case 9: //Cloud
                                ChangeDetail(new CloudPage());
                                break;
                            case 10: //Installer
                                ChangeDetail(new InstallPage());
                                break;
                            case 12: //DRM0
                                // Only nowpage 12 reaches the DRM0 page. Case 11 is absent, so 11
                                // falls through with no page change.
                                ChangeDetail(new DC1_DRM0TabbedPage());
                                break;
                        }
                    }
                    catch (System.Exception)
                    {
                        // Any exception from a page constructor or ChangeDetail ends here. The
                        // alert uses this class's Lang_Display entry 0, not lang.Lang_Display, and
                        // is not awaited.
                        DisplayAlert("", Lang_Display[0], "OK");
                    }
                    // This runs only in the else branch, so when updating or countrystate blocks
                    // the rebuild, the submenu keeps whatever state it had.
                    closeitem();
                }
            }
        }

        /// <summary>
        /// Breaks the service tap sequence and collapses the submenu, regardless of buttonbusy,
        /// updating or countrystate.
        /// </summary>
        private void PresentChange(object sender, EventArgs e)
        {
            Global.service_count = 0;
            closeitem();
        }

        /// <summary>
        /// Only breaks the service tap sequence. It builds no page and ignores buttonbusy.
        /// </summary>
        private void Auth_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
        }

        /// <summary>
        /// Performs the same page rebuild as RefreshPage, guarded by Is_Refreshing, with an extra
        /// case 20 that opens the update page.
        /// </summary>
        private void Refresh_Clicked(object sender, EventArgs e)
        {
            // If a previous call is still inside this method, the new call returns at once, before
            // service_count is even reset.
            if(Is_Refreshing)
            {
                return;
            }
            // Nothing below is awaited, so the flag is set and cleared within one synchronous run.
            // Alerts started below may still be visible after it is back to false.
            Is_Refreshing = true;
            Global.service_count = 0;
            // This is the same buttonbusy gate as in RefreshPage. While buttonbusy is not 0, the
            // call skips straight to clearing Is_Refreshing.
            if (Global.buttonbusy == 0)
            {
                // This is set before the updating and countrystate checks, so a refused refresh
                // still leaves buttonbusy at 2.
                Global.buttonbusy = 2;
                if (Global.updating)
                {
                    // The alert is not awaited, so Is_Refreshing is cleared while it is still
                    // showing.
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    
                }
                else if (Global.countrystate == 0)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                }
                else
                {
                    try
                    {
                        Global.Refresh.Text = "REFRESH";
                        // Global.nowpage chooses the page to rebuild. Unmatched values build
                        // nothing but still reach closeitem below.
                        switch (Global.nowpage)
                        {
                            case 0: //Home
                                Global.Main_Entry = 1; // record from where the user are entering this plain
                                // As in RefreshPage, only models 1 and 3 get the home page with a
                                // meter.
                                if ((Global.DataCollector_Model == 3) || (Global.DataCollector_Model == 1))
                                {
                                    ChangeDetail(new DC1_HomePage());
                                }
                                else
                                {
                                    ChangeDetail(new DC1_Home_Without_Meter());
                                }
                                break;
                            case 1: //Energy
                                ChangeDetail(new DC1_ProductionPage());
                                break;
                            case 2: //Monitor
                                if (Global.authority == 0)
                                {
                                    ChangeDetail(new DC1_InverterInfoPage());
                                }
                                else if (Global.authority == 1)
                                {
                                    ChangeDetail(new DC1_InverterInfoPage());
                                }
                                else
                                {
                                    ChangeDetail(new DC1_InverterInfoPage());
                                }
                                break;
                            case 3: //History
                                ChangeDetail(new DC1_HistoryTabbedPage());
                                break;
                            case 4: //Network
                                ChangeDetail(new DC1_NetworkTabbedPage());
                                break;
                            case 5: //Connection
                                ChangeDetail(new DC1_Connection_InverterPage());
                                break;
                            case 6: //Setting
                                // All three authority levels and both On_Sub1G values reach a new
                                // DC1_CountrySetPage.
                                if (Global.authority == 0)
                                {
                                    if (Global.On_Sub1G == 0)
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                    else
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                }
                                else if (Global.authority == 1)
                                {
                                    if (Global.On_Sub1G == 0)
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                    else
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                }
                                else
                                {
                                    if (Global.On_Sub1G == 0)
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                    else
                                    {
                                        ChangeDetail(new DC1_CountrySetPage());
                                    }
                                }
                                break;
                            case 7: //Update
                                ChangeDetail(new DC1_FWupdateTabbedPage());
                                break;
                            case 8: //Modbus TCP
                                ChangeDetail(new DC1_ModbusTCP());
                                break;
                            case 9: //Cloud
                                ChangeDetail(new CloudPage());
                                break;
                            case 10: //Installer
                                ChangeDetail(new InstallPage());
                                break;
                            case 12: //DRM0
                                ChangeDetail(new DC1_DRM0TabbedPage());
                                break;
                            // Case 20 exists only on this path and reuses the firmware update
                            // page. RefreshPage ignores this value.
                            case 20:  //Logger_Update
                                ChangeDetail(new DC1_FWupdateTabbedPage());                                
                                break;
                        }
                    }
                    catch (System.Exception)
                    {
                        // Exceptions from building the page are reported with this class's
                        // Lang_Display entry 0. Execution then carries on to closeitem and to
                        // clearing the flag.
                        DisplayAlert("", Lang_Display[0], "OK");
                    }
                    // Collapses the submenu only when the rebuild was allowed. Refusals by
                    // updating or countrystate leave it as it was.
                    closeitem();
                }
            }
            // This line is reached after the gate whether or not a page was built, so the next
            // refresh tap is accepted.
            Is_Refreshing = false;
        }

        /// <summary>
        /// Home entry. These async handlers await their alerts, so closeitem and hiding the master
        /// pane wait until the user dismisses the alert.
        /// </summary>
        private async void OnbtnHome_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            // The caption is set before the buttonbusy check, so even a tap that is ignored as
            // busy resets it.
            Global.Refresh.Text = "REFRESH";
            try
            {
                // Navigation happens only while buttonbusy is 0. Setting it to 2 at once makes
                // further menu taps no-ops until buttonbusy is back at 0.
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        Global.Main_Entry = 1; // record from where the user are entering this plain
                        // The same model rule as the refresh paths applies: 1 or 3 selects
                        // DC1_HomePage, and any other value selects the page without a meter.
                        if ((Global.DataCollector_Model == 3) || (Global.DataCollector_Model == 1))
                        {
                            ChangeDetail(new DC1_HomePage());
                        }
                        else
                        {
                            ChangeDetail(new DC1_Home_Without_Meter());
                        }
                    }
                    // This sits inside the gate but after the alert checks, so the submenu
                    // collapses after a refusal as well as after a page change.
                    closeitem();
                }
                // This sits outside the gate, so the master pane is hidden even when the tap was
                // ignored because buttonbusy was not 0.
                IsPresented = false;
            }
            catch (System.Exception)
            {
                // This alert is not awaited, unlike those above. Exceptions from the alerts, the
                // page constructors, ChangeDetail or closeitem all end here.
                DisplayAlert("",Lang_Display[0], "OK");
            }
        }

        /// <summary>
        /// Energy entry. It has the same flow as the home entry, with DC1_ProductionPage as its
        /// only target.
        /// </summary>
        private async void OnbtnEnergy_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        // A new DC1_ProductionPage is built on every allowed tap, so its data is
                        // loaded afresh each time.
                        ChangeDetail(new DC1_ProductionPage());
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
                DisplayAlert("",Lang_Display[0], "OK");
            }
        }

        /// <summary>
        /// Opens ServicePage. Unlike most entries, it leaves Global.Refresh.Text untouched, does
        /// not await its alerts and swallows any exception without a message.
        /// </summary>
        private void OnbtnSignin_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        // The alert is fire-and-forget, so closeitem and IsPresented run
                        // immediately while it is showing.
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        ChangeDetail(new ServicePage());
                    }
                    closeitem();
                }
                // The master pane is hidden even when the tap was ignored as busy.
                IsPresented = false;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Monitor entry. Every authority value leads to a new DC1_InverterInfoPage.
        /// </summary>
        private async void OnbtnMonitor_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        if(Global.authority == 0)
                        {
                            ChangeDetail(new DC1_InverterInfoPage());
                        }
                        else if(Global.authority == 1)
                        {
                            ChangeDetail(new DC1_InverterInfoPage());
                        }
                        else
                        {
                            ChangeDetail(new DC1_InverterInfoPage());
                        }
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
                // This catch awaits its alert, so the handler finishes only after the alert is
                // dismissed.
                await DisplayAlert("",Lang_Display[0], "OK");
            }
        }

        /// <summary>
        /// History entry, opening DC1_HistoryTabbedPage under the shared gate.
        /// </summary>
        private async void OnbtnHistory_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        ChangeDetail(new DC1_HistoryTabbedPage());
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
                await DisplayAlert("", Lang_Display[0],"OK");
            }
        }

        /// <summary>
        /// Despite the handler's name, this entry opens DC1_Connection_InverterPage, the same page
        /// that nowpage 5 rebuilds.
        /// </summary>
        private async void OnbtnConfig_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        ChangeDetail(new DC1_Connection_InverterPage());
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
                await DisplayAlert("", Lang_Display[0],"OK");
            }
        }

        /// <summary>
        /// Setting entry. Both On_Sub1G branches lead to a new DC1_CountrySetPage, the page that
        /// nowpage 6 rebuilds.
        /// </summary>
        private async void OnbtnSetting_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        if (Global.On_Sub1G == 0)
                        {
                            ChangeDetail(new DC1_CountrySetPage());
                        }
                        else
                        {
                            ChangeDetail(new DC1_CountrySetPage());
                        }
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
                await DisplayAlert("", Lang_Display[0], "OK");
            }
        }

        /// <summary>
        /// Network entry, opening DC1_NetworkTabbedPage under the shared gate.
        /// </summary>
        private async void OnbtnNetwork_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        ChangeDetail(new DC1_NetworkTabbedPage());
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
                await DisplayAlert("", Lang_Display[0], "OK");
            }
        }

        /// <summary>
        /// Despite its name, this entry chooses among three pages using the model and installer
        /// flags. For example, model 2 with Iaminstaller 0 and Is_SELRARIA_Maker false opens
        /// DC1_ModbusTCP, while model 1 opens CloudPage whatever the flags.
        /// </summary>
        private async void OnbtnContactUs_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        // Only models 2 and 3 look at the installer flags. Every other model,
                        // including 0 and 1, goes to CloudPage.
                        if(Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                        {
                            // Either Iaminstaller being exactly 1 or Is_SELRARIA_Maker being true
                            // is enough to reach the update page. These are the same conditions
                            // that show the full submenu set.
                            if(Global.Iaminstaller == 1 || Global.Is_SELRARIA_Maker)
                            {
                                ChangeDetail(new DC1_FWupdateTabbedPage());
                            }
                            else
                            {
                                ChangeDetail(new DC1_ModbusTCP());
                            }
                        }
                        else
                        {
                            ChangeDetail(new CloudPage());
                        }
                            
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
                await DisplayAlert("", Lang_Display[0], "OK");
            }
        }

        /// <summary>
        /// Update entry, opening DC1_FWupdateTabbedPage, the page that nowpage 7 and 20 rebuild.
        /// </summary>
        private async void OnbtnUpdate_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        ChangeDetail(new DC1_FWupdateTabbedPage());
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
                await DisplayAlert("", Lang_Display[0], "OK");
            }
        }

        /// <summary>
        /// First of three submenu toggles; it also supplies the first and last steps of the tap
        /// sequence. It skips the buttonbusy gate, so it still responds while a navigation handler
        /// holds buttonbusy at 2.
        /// </summary>
        private void OnbtnService_Clicked1(object sender, EventArgs e)
        {
            try
            {
                // Updating or an unset country blocks the toggle with an alert. The counter step
                // at the end of the method still runs.
                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);                   
                }
                else if (Global.countrystate == 0)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                }
                else
                {
                    // showitem holds the submenu state. At 0 the toggle opens the submenu and sets
                    // showitem to 1; any other value closes it through closeitem, which sets
                    // showitem back to 0.
                    if (showitem == 0)
                    {
                        showitem = 1;
                        // The visible items come from one of three fixed sets, and each item is a
                        // pair of elements switched together. Models 2 and 3 branch on the
                        // installer flags; other models branch on logbypoint.
                        if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                        {
                            // Installers and makers on models 2 and 3 see all six pairs: Conf,
                            // Net, ContactUs, Other, Sett and Upda.
                            if (Global.Iaminstaller == 1 || Global.Is_SELRARIA_Maker)
                            {
                                Conf1.IsVisible = true;
                                Conf2.IsVisible = true;
                                Net1.IsVisible = true;
                                Net2.IsVisible = true;
                                ContactUs1.IsVisible = true;
                                ContactUs2.IsVisible = true;
                                Other1.IsVisible = true;
                                Other2.IsVisible = true;
                                Sett1.IsVisible = true;
                                Sett2.IsVisible= true;
                                Upda1.IsVisible = true;
                                Upda2.IsVisible = true;
                            }
                            else
                            {
                                // Other users on models 2 and 3 see only Conf, Net and ContactUs.
                                // The Other, Sett and Upda pairs are set hidden.
                                Conf1.IsVisible = true;
                                Conf2.IsVisible = true;
                                Net1.IsVisible = true;
                                Net2.IsVisible = true;
                                ContactUs1.IsVisible = true;
                                ContactUs2.IsVisible = true;
                                Other1.IsVisible = false;
                                Other2.IsVisible = false;
                                Sett1.IsVisible = false;
                                Sett2.IsVisible = false;
                                Upda1.IsVisible = false;
                                Upda2.IsVisible = false;
                            }
                        }
                        else if(Global.logbypoint == false)
                        {
                            // On any other model, logbypoint false shows all six pairs, with no
                            // installer check.
                            Conf1.IsVisible = true;
                            Conf2.IsVisible = true;
                            Net1.IsVisible = true;
                            Net2.IsVisible = true;
                            ContactUs1.IsVisible = true;
                            ContactUs2.IsVisible = true;
                            Other1.IsVisible = true;
                            Other2.IsVisible = true;
                            Sett1.IsVisible = true;
                            Sett2.IsVisible = true;
                            Upda1.IsVisible = true;
                            Upda2.IsVisible = true;
                        }
                        else
                        {
                            // With logbypoint true, Conf, ContactUs and Sett are shown, while Net,
                            // Other and Upda are set hidden.
                            Conf1.IsVisible = true;
                            Conf2.IsVisible = true;
                            Net1.IsVisible = false;
                            Net2.IsVisible = false;
                            ContactUs1.IsVisible = true;
                            ContactUs2.IsVisible = true;
                            Other1.IsVisible = false;
                            Other2.IsVisible = false;
                            Sett1.IsVisible = true;
                            Sett2.IsVisible = true;
                            Upda1.IsVisible = false;
                            Upda2.IsVisible = false;
                        }
                        // Authority 2 or higher adds the Modb pair on top of whichever set was
                        // chosen. Lower authority leaves the Modb pair as it was.
                        if(Global.authority >= 2)
                        {
                            Modb1.IsVisible = true;
                            Modb2.IsVisible = true;
                        }
                    }
                    else closeitem();
                }
            }
            catch (System.Exception)
            {
                // This reports with this class's Lang_Display entry 1, unlike entry 0 used by the
                // navigation handlers.
                DisplayAlert("", Lang_Display[1], "OK");
            }
            // This step runs after the try, so a refused or failed toggle still counts. It moves
            // the counter from 0 to 1 and from 3 to 4, and resets any other value to 0. Combined
            // with OnbtnService_Clicked3, which moves 1 to 2 and 2 to 3, the order Clicked1,
            // Clicked3, Clicked3, Clicked1 starting from 0 gives 1, 2, 3, 4.
            if (Global.service_count == 0)
            {
                Global.service_count++;
            }
            else if (Global.service_count == 3)
            {
                Global.service_count++;
            }
            else Global.service_count = 0;
        }

        /// <summary>
        /// Second toggle, with the same visibility rules as OnbtnService_Clicked1. It resets the
        /// tap counter at the start instead of advancing it, and swallows exceptions without an
        /// alert.
        /// </summary>
        private void OnbtnService_Clicked2(object sender, EventArgs e)
        {
            Global.service_count = 0;
            try
            {
                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.countrystate == 0)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                }
                else
                {
                    // This follows the same open-or-close rule on showitem as the other two
                    // toggles, so any one of them can close a submenu another opened.
                    if (showitem == 0)
                    {
                        showitem = 1;
                        // The three-way visibility choice here matches OnbtnService_Clicked1
                        // exactly.
                        if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                        {
                            if (Global.Iaminstaller == 1 || Global.Is_SELRARIA_Maker)
                            {
                                Conf1.IsVisible = true;
                                Conf2.IsVisible = true;
                                Net1.IsVisible = true;
                                Net2.IsVisible = true;
                                ContactUs1.IsVisible = true;
                                ContactUs2.IsVisible = true;
                                Other1.IsVisible = true;
                                Other2.IsVisible = true;
                                Sett1.IsVisible = true;
                                Sett2.IsVisible = true;
                                Upda1.IsVisible = true;
                                Upda2.IsVisible = true;
                            }
                            else
                            {
                                Conf1.IsVisible = true;
                                Conf2.IsVisible = true;
                                Net1.IsVisible = true;
                                Net2.IsVisible = true;
                                ContactUs1.IsVisible = true;
                                ContactUs2.IsVisible = true;
                                Other1.IsVisible = false;
                                Other2.IsVisible = false;
                                Sett1.IsVisible = false;
                                Sett2.IsVisible = false;
                                Upda1.IsVisible = false;
                                Upda2.IsVisible = false;
                            }
                        }
                        else if (Global.logbypoint == false)
                        {
                            Conf1.IsVisible = true;
                            Conf2.IsVisible = true;
                            Net1.IsVisible = true;
                            Net2.IsVisible = true;
                            ContactUs1.IsVisible = true;
                            ContactUs2.IsVisible = true;
                            Other1.IsVisible = true;
                            Other2.IsVisible = true;
                            Sett1.IsVisible = true;
                            Sett2.IsVisible = true;
                            Upda1.IsVisible = true;
                            Upda2.IsVisible = true;
                        }
                        else
                        {
                            Conf1.IsVisible = true;
                            Conf2.IsVisible = true;
                            Net1.IsVisible = false;
                            Net2.IsVisible = false;
                            ContactUs1.IsVisible = true;
                            ContactUs2.IsVisible = true;
                            Other1.IsVisible = false;
                            Other2.IsVisible = false;
                            Sett1.IsVisible = true;
                            Sett2.IsVisible = true;
                            Upda1.IsVisible = false;
                            Upda2.IsVisible = false;
                        }
                        // Authority 2 or above again adds the Modb pair.
                        if (Global.authority >= 2)
                        {
                            Modb1.IsVisible = true;
                            Modb2.IsVisible = true;
                        }
                    }
                    else closeitem();
                }
            }
            catch (System.Exception)
            {
            }                
        }

        /// <summary>
        /// Third toggle, with the same visibility rules. It supplies the two middle steps of the
        /// tap sequence and, like the first toggle, leaves service_count alone until its final
        /// step.
        /// </summary>
        private void OnbtnService_Clicked3(object sender, EventArgs e)
        {
            try
            {    
                // The refusal alerts match the other toggles. A refused tap still reaches the
                // counter step below.
                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.countrystate == 0)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                }
                else
                {
                    if (showitem == 0)
                    {
                        showitem = 1;
                        // This is the same model, installer and logbypoint choice as in the first
                        // two toggles.
                        if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                        {
                            if (Global.Iaminstaller == 1 || Global.Is_SELRARIA_Maker)
                            {
                                Conf1.IsVisible = true;
                                Conf2.IsVisible = true;
                                Net1.IsVisible = true;
                                Net2.IsVisible = true;
                                ContactUs1.IsVisible = true;
                                ContactUs2.IsVisible = true;
                                Other1.IsVisible = true;
                                Other2.IsVisible = true;
                                Sett1.IsVisible = true;
                                Sett2.IsVisible = true;
                                Upda1.IsVisible = true;
                                Upda2.IsVisible = true;
                            }
                            else
                            {
                                Conf1.IsVisible = true;
                                Conf2.IsVisible = true;
                                Net1.IsVisible = true;
                                Net2.IsVisible = true;
                                ContactUs1.IsVisible = true;
                                ContactUs2.IsVisible = true;
                                Other1.IsVisible = false;
                                Other2.IsVisible = false;
                                Sett1.IsVisible = false;
                                Sett2.IsVisible = false;
                                Upda1.IsVisible = false;
                                Upda2.IsVisible = false;
                            }
                        }
                        else if (Global.logbypoint == false)
                        {
                            Conf1.IsVisible = true;
                            Conf2.IsVisible = true;
                            Net1.IsVisible = true;
                            Net2.IsVisible = true;
                            ContactUs1.IsVisible = true;
                            ContactUs2.IsVisible = true;
                            Other1.IsVisible = true;
                            Other2.IsVisible = true;
                            Sett1.IsVisible = true;
                            Sett2.IsVisible = true;
                            Upda1.IsVisible = true;
                            Upda2.IsVisible = true;
                        }
                        else
                        {
                            Conf1.IsVisible = true;
                            Conf2.IsVisible = true;
                            Net1.IsVisible = false;
                            Net2.IsVisible = false;
                            ContactUs1.IsVisible = true;
                            ContactUs2.IsVisible = true;
                            Other1.IsVisible = false;
                            Other2.IsVisible = false;
                            Sett1.IsVisible = true;
                            Sett2.IsVisible = true;
                            Upda1.IsVisible = false;
                            Upda2.IsVisible = false;
                        }
                        // Authority 2 or above shows the Modb pair as well.
                        if (Global.authority >= 2)
                        {
                            Modb1.IsVisible = true;
                            Modb2.IsVisible = true;
                        }
                    }
                    else closeitem();
                }
            }
            catch (System.Exception)
            {
            }
            // This step moves 1 to 2 and 2 to 3, and sends 0, 3, 4 or any other value back to 0. A
            // sequence therefore cannot begin with this button.
            if (Global.service_count == 1)
            {
                Global.service_count++;
            }
            else if (Global.service_count == 2)
            {
                Global.service_count++;
            }
            else Global.service_count = 0;
        }

        /// <summary>
        /// Opens DC1_ModbusTCP under the usual gate. Unlike most entries, it neither resets
        /// Global.Refresh.Text nor hides the master pane, and its alerts are not awaited.
        /// </summary>
        private void OnbtnModbus_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        ChangeDetail(new DC1_ModbusTCP());
                    }
                    // This sits inside the gate, so a busy tap leaves the submenu open.
                    closeitem();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Cloud entry. Any exception, including one from the awaited alerts, is swallowed without
        /// a message.
        /// </summary>
        private async void OnbtnCloud_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        // CloudPage is also where the contact entry sends models other than 2 and
                        // 3.
                        ChangeDetail(new CloudPage());
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Installer entry, opening InstallPage under the shared gate and hiding the master pane
        /// afterwards.
        /// </summary>
        private async void OnbtnInstall_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        ChangeDetail(new InstallPage());
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Picks a check-in address and pushes WebviewPage onto the navigation stack, rather than
        /// passing a page to ChangeDetail.
        /// </summary>
        public async void OnbtnWebview_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        // The default address is lang.Lang_Display entry 35.
                        String SELRARIA_CheckIn_WebURL = lang.Lang_Display[35];
                        // The default is replaced only when Is_SELRARIA_OEM is exactly 1 and
                        // SELRARIA_OEM_No is 1, 2 or 3. Any other number keeps the default
                        // address.
                        if(Global.Is_SELRARIA_OEM == 1)
                        {
                            switch(Global.SELRARIA_OEM_No)
                            {
                                case 1:
                                    SELRARIA_CheckIn_WebURL = "http://203.0.113.11:6670/idear/remote?source=app&type=login";
                                    break;
                                case 2:
                                    SELRARIA_CheckIn_WebURL = "http://203.0.113.12:5757/idear/remote?source=app&type=login";
                                    break;
                                case 3:
                                    SELRARIA_CheckIn_WebURL = "http://203.0.113.13:3737/idear/remote?source=app&type=login";
                                    break;
                            }
                        }
                        // The chosen address is stored globally before the push, so it is already
                        // set when WebviewPage is constructed.
                        Global.Web_URL = SELRARIA_CheckIn_WebURL;
                        // The push is awaited, so closeitem and hiding the master pane wait for
                        // it. If the push throws, both are skipped and the exception is swallowed.
                        await Navigation.PushAsync(new WebviewPage());
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs only the gate and the refusal alerts. When navigation would be allowed, it builds
        /// no page and just collapses the submenu; it does not touch IsPresented.
        /// </summary>
        public void OnbtnRoot_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    closeitem();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Opens a new page of type CA under the usual gate, then hides the master pane.
        /// </summary>
        public async void OnbtnCA_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        ChangeDetail(new CA());
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Other entry, opening DC1_OtherSettingPage. Only the installer, maker or logbypoint-false
        /// sets make its pair visible.
        /// </summary>
        private async void OnbtnOther_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            Global.Refresh.Text = "REFRESH";
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;
                    if(Global.updating)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.countrystate == 0)
                    {
                        await DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[14], lang.Lang_Display[2]);
                    }
                    else
                    {
                        ChangeDetail(new DC1_OtherSettingPage());
                    }
                    closeitem();
                }
                IsPresented = false;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Collapses the service submenu. It sets showitem to 0 so the next toggle opens it again,
        /// and hides all twelve item pairs.
        /// </summary>
        private void closeitem()
        {
            showitem = 0;
            Conf1.IsVisible = false;
            Conf2.IsVisible = false;
            Sett1.IsVisible = false;
            Sett2.IsVisible = false;
            Upda1.IsVisible = false;
            Upda2.IsVisible = false;
            // Modb is hidden here even though only authority 2 or more can show it, so it must be
            // shown again on each opening.
            Modb1.IsVisible = false;
            Modb2.IsVisible = false;
            // No toggle in this file ever sets Clou, Inst, CA, Web or Root visible. They are only
            // ever hidden here.
            Clou1.IsVisible = false;
            Clou2.IsVisible = false;
            Inst1.IsVisible = false;
            Inst2.IsVisible = false;
            CA1.IsVisible = false;
            CA2.IsVisible = false;
            Web1.IsVisible = false;
            Web2.IsVisible = false;
            Root1.IsVisible = false;
            Root2.IsVisible = false;
            // Net, ContactUs and Other are hidden last. Each toggle sets them afresh on opening,
            // so the order has no effect on the final state.
            Net1.IsVisible = false;
            Net2.IsVisible = false;
            ContactUs1.IsVisible = false;
            ContactUs2.IsVisible = false;
            Other1.IsVisible = false;
            Other2.IsVisible = false;
        }
    }
}
