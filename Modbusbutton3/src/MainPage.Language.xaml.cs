/*
 * Runs the side menu and page switching of a Xamarin.Forms MasterDetailPage. It relabels the menu
 * for the chosen language, rebuilds or swaps the detail page, and shows or hides rows of a
 * submenu. Almost every handler reads shared Global flags first. If updating or scanning is set,
 * the action is blocked with an alert whose text comes from lang.Lang_Display. Navigation is gated
 * by buttonbusy, which is set to 2 before a page is chosen. Global.LanguageSet picks labels and
 * alert text, Global.nowpage picks the page a refresh rebuilds, Global.authority picks the role
 * label, and showitem and Global.service_count track the submenu toggle.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup;
using Modbusbutton3;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;


namespace Modbusbutton3
{
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Applies Global.LanguageSet to the menu: tab icons, submenu labels, the role name on
        /// Global.Auth, and the alert text table. A value outside 0 to 4 matches no case, so only
        /// service_count is reset and every label keeps its current text.
        /// </summary>
        private void LanguageChange()
        {
            // These refusal alerts read lang.Lang_Display before the switch copies a new table in,
            // so they appear in the language that was active before this call. DisplayAlert is not
            // awaited, so the method returns while the alert is still open.
            if (Global.updating)
            {
                DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                return;
            }
            if (Global.scanning)
            {
                DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                return;
            }

            // Changing the language resets the tap count kept by OnbtnService_Clicked1.
            Global.service_count = 0;
            // The bare catch swallows every failure. Global.Auth is cast with as, so a value that
            // is not a MenuItem gives null and the Text assignment throws. The catch then skips
            // CopyString, leaving the new labels on screen while lang.Lang_Display keeps the old
            // language.
            try
            {
                switch (Global.LanguageSet)
                {
                    // In English each icon uses its base file name, e.g. home.png. The other cases
                    // add a suffix such as _ch or _jp to the same base name.
                    case 0:
                        {
                            home.Source = "home.png";
                            energy.Source = "energy.png";
                            info.Source = "info.png";
                            history.Source = "history.png";
                            setting.Source = "setting.png";
                            Conf1.Text = "Network";
                            Sett1.Text = "Grid Setting";
                            Upda1.Text = "Update";
                            Clou1.Text = "CLOUD";
                            Inst1.Text = "Initial Setting";
                            Web1.Text = "REGISTER";
                            CA1.Text = "CERTIFICATE";
                            Lang1.Text = "LANGUAGE";
                            Other1.Text = "Other";

                            // Authority values 0 to 3 map to four role names. Any other value
                            // falls back to the same label as 0.
                            if (Global.authority == 0)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "USER";
                            else if (Global.authority == 1)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "SERVICE";
                            else if (Global.authority == 2)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "ENGINEER";
                            else if (Global.authority == 3)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "DEMO";
                            else
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "USER";

                            // Copying the language's alert table into lang.Lang_Display is what
                            // makes later alerts in every handler of this page use the chosen
                            // language. It is the last step of each case.
                            FunctionTable.CopyString(lang.Lang_EN_DisplayAlert, ref lang.Lang_Display);
                            break;
                        }
                    // Chinese labels with _ch icons. Like English, this case sets every menu
                    // label, including Lang1 and Other1.
                    case 1:
                        {
                            home.Source = "home_ch.png";
                            energy.Source = "energy_ch.png";
                            info.Source = "info_ch.png";
                            history.Source = "history_ch.png";
                            setting.Source = "setting_ch.png";
                            Conf1.Text = "網路";
                            Sett1.Text = "整定值";
                            Upda1.Text = "更新";
                            Clou1.Text = "雲端";
                            Inst1.Text = "初始設定";
                            Web1.Text = "註冊";
                            CA1.Text = "憑證";
                            Lang1.Text = "語言";
                            Other1.Text = "其它";

                            if (Global.authority == 0)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "使用者";
                            else if (Global.authority == 1)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "服務模式";
                            else if (Global.authority == 2)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "工程模式";
                            else if (Global.authority == 3)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "DEMO";
                            else
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "使用者";

                            FunctionTable.CopyString(lang.Lang_CH_DisplayAlert, ref lang.Lang_Display);
                            break;
                        }
                    // German sets no energy icon and leaves Clou1, Web1, CA1 and Lang1 untouched,
                    // so those keep the text of the previously applied language. Other1 is
                    // assigned two different values, and the later one is what shows.
                    case 2:
                        {
                            home.Source = "home_de.png";
                            info.Source = "info_de.png";
                            history.Source = "history_de.png";
                            setting.Source = "setting_de.png";
                            Conf1.Text = "Netzwerk";
                            Sett1.Text = "Netzeinstellungen";
                            Upda1.Text = "Aktualisierung";
                            Other1.Text = "Sonstiges";
                            Inst1.Text = "Installationseinstellungen";
                            Other1.Text = "Andere";

                            // For German, authority 2 and 3 keep the English labels ENGINEER and
                            // DEMO. Only 0, 1 and the fallback are translated.
                            if (Global.authority == 0)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "Endnutzer";
                            else if (Global.authority == 1)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "Installateur";
                            else if (Global.authority == 2)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "ENGINEER";
                            else if (Global.authority == 3)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "DEMO";
                            else
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "Endnutzer";

                            FunctionTable.CopyString(lang.Lang_DE_DisplayAlert, ref lang.Lang_Display);
                            break;
                        }
                    // French has the same coverage as German: no energy icon, and no change to
                    // Clou1, Web1, CA1 or Lang1. Other1 again ends with the second value assigned.
                    case 3:
                        {
                            home.Source = "home_fr.png";
                            info.Source = "info_fr.png";
                            history.Source = "history_fr.png";
                            setting.Source = "setting_fr.png";
                            Conf1.Text = "RéSEAU";
                            Sett1.Text = "PARAMÈTRES RESEAU";
                            Upda1.Text = "MISE A JOURS";
                            Other1.Text = "AUTRE";
                            Inst1.Text = "PARAMETRES D'INSTALLATION";
                            Other1.Text = "Autre";

                            if (Global.authority == 0)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "Utilisateur";
                            else if (Global.authority == 1)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "EXPERT";
                            else if (Global.authority == 2)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "ENGINEER";
                            else if (Global.authority == 3)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "DEMO";
                            else
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "Utilisateur";

                            FunctionTable.CopyString(lang.Lang_FR_DisplayAlert, ref lang.Lang_Display);
                            break;
                        }
                    // Japanese sets the full label set, matching English and Chinese, with _jp
                    // icons and a translated name for all four roles.
                    case 4:
                        {
                            home.Source = "home_jp.png";
                            energy.Source = "energy_jp.png";
                            info.Source = "info_jp.png";
                            history.Source = "history_jp.png";
                            setting.Source = "setting_jp.png";
                            Conf1.Text = "ネットワーク";
                            Sett1.Text = "グリッド設定";
                            Upda1.Text = "更新";
                            Clou1.Text = "クラウド";
                            Inst1.Text = "初期設定";
                            Web1.Text = "登録";
                            CA1.Text = "証明書";
                            Lang1.Text = "言語";
                            Other1.Text = "その他";

                            if (Global.authority == 0)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "ユーザー";
                            else if (Global.authority == 1)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "サービス";
                            else if (Global.authority == 2)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "エンジニア";
                            else if (Global.authority == 3)
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "デモ";
                            else
                                (Global.Auth as Xamarin.Forms.MenuItem).Text = "ユーザー";

                            FunctionTable.CopyString(lang.Lang_JP_DisplayAlert, ref lang.Lang_Display);
                            break;
                        }
                }
            }
            catch { }

        }

        /// <summary>
        /// Rebuilds the detail page named by Global.nowpage by creating a new instance of that page
        /// class. It is public, and EN_Clicked and CH_Clicked call it after relabelling the menu.
        /// </summary>
        public void RefreshPage()
        {

            Global.service_count = 0;
            // Runs only when buttonbusy is 0. It is set to 2 before the updating and scanning
            // checks, and this method never sets it back to 0. An early return therefore leaves it
            // at 2, and every handler here that checks buttonbusy does nothing until it is cleared
            // elsewhere.
            if (Global.buttonbusy == 0)
            {
                Global.buttonbusy = 2;
                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    return;
                }
                if (Global.scanning)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }
                try
                {
                    (Global.Refresh as Xamarin.Forms.MenuItem).Text = "REFRESH";
                    // nowpage maps to page classes, e.g. 0 is HomePage, 3 is HistoryPage and 7 is
                    // UpdatePage. 1 and 8 both give EnergyPage, and 5 and 9 both give CloudPage.
                    // 11, negative values and values above 16 match no case, so the current page
                    // stays and only closeitem runs.
                    switch (Global.nowpage)
                    {
                        case 0:
                            {
                                // Each case builds a fresh page object and passes it to
                                // ChangeDetail, so the existing detail page instance is not
                                // reused.
                                ChangeDetail(new HomePage());
                                break;
                            }
                        case 1:
                            {
                                ChangeDetail(new EnergyPage());
                                break;
                            }
                        case 2:
                            {
                                // All three authority branches create the same MonitorPage.
                                if (Global.authority == 0)//for user
                                    ChangeDetail(new MonitorPage()); //MonitorPage
                                else if (Global.authority == 1)//for installer
                                    ChangeDetail(new MonitorPage()); //MonitorPage
                                else//for engineer
                                    ChangeDetail(new MonitorPage()); //MonitorPage
                                break;
                            }
                        case 3:
                            {
                                ChangeDetail(new HistoryPage());
                                break;
                            }
                        case 4:
                            {
                                ChangeDetail(new ServicePage());
                                break;
                            }
                        case 5:
                            {
                                ChangeDetail(new CloudPage());
                                break;
                            }
                        case 6:
                            {
                                ChangeDetail(new SettingPage());
                                break;
                            }
                        case 7:
                            {
                                ChangeDetail(new UpdatePage());
                                break;
                            }
                        case 8:
                            {
                                ChangeDetail(new EnergyPage());
                                break;
                            }
                        case 9:
                            {
                                ChangeDetail(new CloudPage());
                                break;
                            }
                        case 10:
                            {
                                ChangeDetail(new InstallPage());
                                break;
                            }
                        case 12:
                            {
                                ChangeDetail(new WebviewPage());
                                break;
                            }
                        // Here 13 and 14 give LanguagePage and DeclarationPage, while
                        // Refresh_Clicked maps the same numbers to InstallerRegister and
                        // OtherPage. Cases 15 and 16 exist only in this method.
                        case 13:
                            {
                                ChangeDetail(new LanguagePage());
                                break;
                            }
                        case 14:
                            {
                                ChangeDetail(new DeclarationPage());
                                break;
                            }
                        case 15:
                            {
                                ChangeDetail(new InverterPage());
                                break;
                            }
                        case 16:
                            {
                                ChangeDetail(new AllCountryPage());
                                break;
                            }

                    }

                }
                catch (Exception ex)
                {
                    // Any exception thrown while building a page is reported here, and the method
                    // still goes on to closeitem.
                    DisplayAlert(Lang_Display[11], Lang_Display[12], "OK");
                }
                // Runs after every refresh that got past the guards, including one where nowpage
                // matched no case.
                closeitem();
            }

        }
        /// <summary>
        /// Switches to English by setting LanguageSet to 0, storing "EN" in
        /// Settings.DisplayLanguage, relabelling, then rebuilding the current page. It sets fewer
        /// labels than LanguageChange: Lang1 and Other1 are not set, and the alert table is not
        /// copied, so lang.Lang_Display stays as it was.
        /// </summary>
        private void EN_Clicked(object sender, EventArgs e)
        {
            if (Global.updating)
            {
                DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                return;
            }
            if (Global.scanning)
            {
                DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                return;
            }

            // LanguageSet is written before the switch below reads it. The tap count is reset as
            // in LanguageChange.
            Global.LanguageSet = 0;
            Global.service_count = 0;
            Settings.DisplayLanguage = "EN";
            try
            {
                // LanguageSet was set to 0 just above, so only case 0 runs here and case 1 is
                // never reached from this handler.
                switch (Global.LanguageSet)
                {
                    case 0:
                        {
                            home.Source = "home.png";
                            energy.Source = "energy.png";
                            info.Source = "info.png";
                            history.Source = "history.png";
                            setting.Source = "setting.png";
                            Conf1.Text = "Network";
                            Sett1.Text = "Grid Setting";
                            Upda1.Text = "Update";
                            Clou1.Text = "CLOUD";
                            Inst1.Text = "Initial Setting";
                            Web1.Text = "REGISTER";
                            CA1.Text = "CERTIFICATE";
                            break;
                        }
                    case 1:
                        {
                            home.Source = "home_ch.png";
                            energy.Source = "energy_ch.png";
                            info.Source = "info_ch.png";
                            history.Source = "history_ch.png";
                            setting.Source = "setting_ch.png";
                            Conf1.Text = "網路";
                            Sett1.Text = "整定值";
                            Upda1.Text = "更新";
                            Clou1.Text = "雲端";
                            Inst1.Text = "初始設定";
                            Web1.Text = "註冊";
                            CA1.Text = "憑證";
                            break;
                        }
                }
                // The role label is set after the switch, outside it, so it is always the English
                // wording here.
                if (Global.authority == 0)
                    (Global.Auth as Xamarin.Forms.MenuItem).Text = "USER";
                else if (Global.authority == 1)
                    (Global.Auth as Xamarin.Forms.MenuItem).Text = "SERVICE";
                else if (Global.authority == 2)
                    (Global.Auth as Xamarin.Forms.MenuItem).Text = "ENGINEER";
                else if (Global.authority == 3)
                    (Global.Auth as Xamarin.Forms.MenuItem).Text = "DEMO";
                else
                    (Global.Auth as Xamarin.Forms.MenuItem).Text = "USER";

                // RefreshPage does nothing while buttonbusy is not 0, so the menu can be
                // relabelled without the detail page being rebuilt. An exception above is
                // swallowed and skips this call.
                RefreshPage();
            }
            catch { }
        }

        /// <summary>
        /// Chinese counterpart of EN_Clicked. It sets LanguageSet to 1, stores "CH" in
        /// Settings.DisplayLanguage, sets the same subset of labels, then calls RefreshPage. Like
        /// EN_Clicked it leaves Lang1, Other1 and lang.Lang_Display unchanged.
        /// </summary>
        private void CH_Clicked(object sender, EventArgs e)
        {
            if (Global.updating)
            {
                DisplayAlert("", lang.Lang_Display[6], lang.Lang_Display[2]);
                return;
            }
            if (Global.scanning)
            {
                DisplayAlert("", lang.Lang_Display[5], lang.Lang_Display[2]);
                return;
            }

            Global.LanguageSet = 1;
            Global.service_count = 0;
            Settings.DisplayLanguage = "CH";
            try
            {
                // Always true, because LanguageSet was set to 1 just above.
                if (Global.LanguageSet == 1)
                {
                    home.Source = "home_ch.png";
                    energy.Source = "energy_ch.png";
                    info.Source = "info_ch.png";
                    history.Source = "history_ch.png";
                    setting.Source = "setting_ch.png";
                    Conf1.Text = "網路";
                    Sett1.Text = "整定值";
                    Upda1.Text = "更新";
                    Clou1.Text = "雲端";
                    Inst1.Text = "初始設定";
                    Web1.Text = "註冊";
                    CA1.Text = "憑證";
                }
                if (Global.authority == 0)
                    (Global.Auth as Xamarin.Forms.MenuItem).Text = "使用者";
                else if (Global.authority == 1)
                    (Global.Auth as Xamarin.Forms.MenuItem).Text = "服務模式";
                else if (Global.authority == 2)
                    (Global.Auth as Xamarin.Forms.MenuItem).Text = "工程模式";
                else if (Global.authority == 3)
                    (Global.Auth as Xamarin.Forms.MenuItem).Text = "DEMO";
                else
                    (Global.Auth as Xamarin.Forms.MenuItem).Text = "使用者";
                RefreshPage();


            }
            catch { }

        }

        /// <summary>
        /// Resets the tap count and calls closeitem. It neither checks nor claims buttonbusy.
        /// </summary>
        private void PresentChange(object sender, EventArgs e)
        {
            Global.service_count = 0;
            closeitem();
        }

        /// <summary>
        /// Tapping the role item only resets the service tap count. Global.authority is not changed
        /// here.
        /// </summary>
        private void Auth_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;

        }
        /// <summary>
        /// Sets Global.grid_state_first to 1 before HomePage is constructed, so the new page is
        /// built with the flag already set. Unlike OnbtnHome_Clicked, it ignores buttonbusy,
        /// updating and scanning and navigates at once.
        /// </summary>
        async void ToHome_Clicked(object sender, EventArgs e)
        {
            Global.grid_state_first = 1;
            showitem = 0;
            closeitem();
            ChangeDetail(new HomePage());

            // Nothing follows the delay, so it only keeps this handler's task running for one
            // second after the page change.
            await Task.Delay(1000);

        }

        /// <summary>
        /// Despite its name, this shows HomePage. It matches ToHome_Clicked except that
        /// grid_state_first is left unchanged.
        /// </summary>
        async void ToCloud_Clicked(object sender, EventArgs e)
        {
            showitem = 0;
            closeitem();
            ChangeDetail(new HomePage());

            await Task.Delay(1000);

        }

        /// <summary>
        /// Menu version of RefreshPage, with the same buttonbusy gate and guards. It differs in
        /// case 6, where authority 0 first resets Global.permission to 0. Cases 13 and 14 open
        /// InstallerRegister and OtherPage, there are no cases 15 and 16, and the error alert uses
        /// fixed English text.
        /// </summary>
        void Refresh_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            if (Global.buttonbusy == 0)
            {
                Global.buttonbusy = 2;
                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    return;
                }
                if (Global.scanning)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }
                try
                {
                    (Global.Refresh as Xamarin.Forms.MenuItem).Text = "REFRESH";
                    // With no cases 15 or 16 here, a nowpage of 15 or 16 leaves the current page
                    // in place while closeitem still runs.
                    switch (Global.nowpage)
                    {
                        case 0:
                            {
                                ChangeDetail(new HomePage());
                                break;
                            }
                        case 1:
                            {
                                ChangeDetail(new EnergyPage());
                                break;
                            }
                        case 2:
                            {
                                if (Global.authority == 0)//for user
                                    ChangeDetail(new MonitorPage()); //MonitorPage
                                else if (Global.authority == 1)//for installer
                                    ChangeDetail(new MonitorPage()); //MonitorPage
                                else//for engineer
                                    ChangeDetail(new MonitorPage()); //MonitorPage
                                break;
                            }
                        case 3:
                            {
                                ChangeDetail(new HistoryPage());
                                break;
                            }
                        case 4:
                            {
                                ChangeDetail(new ServicePage());
                                break;
                            }
                        case 5:
                            {
                                ChangeDetail(new CloudPage());
                                break;
                            }
                        case 6:
                            {
                                // Only a user at authority 0 has Global.permission reset to 0
                                // before SettingPage is built. Installers and engineers keep
                                // whatever permission they had.
                                if (Global.authority == 0)
                                {
                                    Global.permission = 0;
                                    ChangeDetail(new SettingPage());
                                }
                                else if (Global.authority == 1)
                                {
                                    ChangeDetail(new SettingPage());
                                }
                                else
                                {
                                    ChangeDetail(new SettingPage());
                                }
                                break;
                            }
                        case 7:
                            {
                                ChangeDetail(new UpdatePage());
                                break;
                            }
                        case 8:
                            {
                                ChangeDetail(new EnergyPage());
                                break;
                            }
                        case 9:
                            {
                                ChangeDetail(new CloudPage());
                                break;
                            }
                        case 10:
                            {
                                ChangeDetail(new InstallPage());
                                break;
                            }
                        case 12:
                            {
                                ChangeDetail(new WebviewPage());
                                break;
                            }
                        case 13:
                            {
                                ChangeDetail(new InstallerRegister());
                                break;
                            }
                        case 14:
                            {
                                ChangeDetail(new OtherPage());
                                break;
                            }

                    }

                }
                catch (Exception ex)
                {
                    // Fixed English text, unlike the translated lang.Lang_Display table used by
                    // the guards above.
                    DisplayAlert("State Error", "Please Force Stop and Restart APP later", "OK");
                }
                closeitem();
            }
        }

        /// <summary>
        /// showitem is cleared and closeitem runs before the buttonbusy check, so the tap affects
        /// the submenu even when navigation is refused. On success closeitem runs a second time
        /// after the wait.
        /// </summary>
        async void OnbtnHome_Clicked(object sender, EventArgs e)
        {
            showitem = 0;
            closeitem();
            // buttonbusy 0 means free. This handler claims it with 2 and does not release it,
            // including on the early returns below.
            if (Global.buttonbusy == 0)
            {
                Global.buttonbusy = 2;


                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    return;
                }
                if (Global.scanning)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }

                ChangeDetail(new HomePage());
                // Home waits 1000 ms before the second closeitem, while the other tab handlers
                // wait 100 ms.
                await Task.Delay(1000);

                closeitem();
            }

        }
        /// <summary>
        /// Same flow as OnbtnHome_Clicked, opening EnergyPage with a 100 ms wait.
        /// </summary>
        async void OnbtnEnergy_Clicked(object sender, EventArgs e)
        {
            showitem = 0;
            closeitem();
            if (Global.buttonbusy == 0)
            {
                Global.buttonbusy = 2;

                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    return;
                }
                if (Global.scanning)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }

                ChangeDetail(new EnergyPage());
                await Task.Delay(100);

                closeitem();
            }

        }
        /// <summary>
        /// Opens ServicePage through the buttonbusy gate. Here updating and scanning do not return
        /// early: the alert is shown, then closeitem still runs. Unlike the tab handlers, it resets
        /// the tap count and does not touch showitem first.
        /// </summary>
        private void OnbtnSignin_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            try
            {
                if (Global.buttonbusy == 0)
                {
                    // buttonbusy is claimed before the checks, so an attempt blocked by updating
                    // or scanning still leaves it at 2.
                    Global.buttonbusy = 2;
                    if (Global.updating)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.scanning)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    }
                    else
                    {
                        ChangeDetail(new ServicePage());
                    }
                    closeitem();

                }
                // Hides the master menu whether or not the busy gate was passed. An exception
                // above is swallowed and skips this line.
                IsPresented = false;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same guarded flow as the other tab handlers, opening MonitorPage.
        /// </summary>
        async void OnbtnMonitor_Clicked(object sender, EventArgs e)
        {
            showitem = 0;
            closeitem();
            if (Global.buttonbusy == 0)
            {
                Global.buttonbusy = 2;

                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    return;
                }

                if (Global.scanning)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }

                ChangeDetail(new MonitorPage());
                await Task.Delay(100);

                closeitem();
            }

        }

        /// <summary>
        /// Same guarded flow, opening HistoryPage. The else only wraps the navigation that the
        /// return above already separates.
        /// </summary>
        async void OnbtnHistory_Clicked(object sender, EventArgs e)
        {
            showitem = 0;
            closeitem();
            if (Global.buttonbusy == 0)
            {
                Global.buttonbusy = 2;

                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    return;
                }
                if (Global.scanning)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }
                else
                {
                    ChangeDetail(new HistoryPage());
                    await Task.Delay(100);
                }

                closeitem();

            }
        }
        /// <summary>
        /// Despite the name, this opens CloudPage, the same page that nowpage 5 and 9 give in the
        /// refresh switches.
        /// </summary>
        async void OnbtnConfig_Clicked(object sender, EventArgs e)
        {
            showitem = 0;
            closeitem();
            if (Global.buttonbusy == 0)
            {
                Global.buttonbusy = 2;
                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    return;
                }
                if (Global.scanning)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }
                ChangeDetail(new CloudPage());
                await Task.Delay(100);

                closeitem();

            }

        }
        /// <summary>
        /// While updating, the alert is shown without a return, so navigation is skipped but
        /// closeitem still runs. While scanning, the method returns before closeitem.
        /// </summary>
        async void OnbtnSetting_Clicked(object sender, EventArgs e)
        {
            showitem = 0;
            closeitem();
            if (Global.buttonbusy == 0)
            {
                Global.buttonbusy = 2;
                if (Global.updating)
                {

                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.scanning)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }
                else
                {
                    // Every authority ends on SettingPage. The Inv_Model_Name test for installers
                    // and engineers picks the same page in both branches. Only authority 0 has
                    // Global.permission reset to 0 first.
                    if (Global.authority == 0)//for user
                    {
                        Global.permission = 0;//return to normal page
                        ChangeDetail(new SettingPage()); //Inv_GridSettingPage
                    }
                    else if (Global.authority == 1)//for installer
                    {
                        if (Global.Inv_Model_Name == "INVERTER_WIFI_SPI")
                            ChangeDetail(new SettingPage());
                        else
                            ChangeDetail(new SettingPage()); //Inv_ActiveFNPage
                    }
                    else//for engineer
                    {
                        if (Global.Inv_Model_Name == "INVERTER_WIFI_SPI")
                            ChangeDetail(new SettingPage());
                        else
                            ChangeDetail(new SettingPage()); //Inv_ActiveFNPage
                    }
                    await Task.Delay(100);

                }

                closeitem();

            }

        }

        /// <summary>
        /// Same guarded flow, opening UpdatePage.
        /// </summary>
        async void OnbtnUpdate_Clicked(object sender, EventArgs e)
        {
            showitem = 0;
            closeitem();
            if (Global.buttonbusy == 0)
            {
                Global.buttonbusy = 2;

                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    return;
                }
                if (Global.scanning)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    return;
                }

                ChangeDetail(new UpdatePage());
                await Task.Delay(100);

                closeitem();


            }

        }

        /// <summary>
        /// Toggles the service submenu. When showitem is 0, it sets it to 1 and chooses which rows
        /// to show; otherwise it calls closeitem. Each row is driven by a pair of views switched
        /// together, and the ...1 view carries the label text set by the language methods. There is
        /// no buttonbusy gate here.
        /// </summary>
        private void OnbtnService_Clicked1(object sender, EventArgs e)
        {
            try
            {
                if (Global.updating)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.scanning)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                }
                else
                {
                    if (showitem == 0)
                    {
                        showitem = 1;
                        // When logbypoint is set, only Sett is shown. Otherwise, for the Japan
                        // series, Iaminstaller 1 shows Sett, Upda, Inst and Other, and any other
                        // value shows only Conf. Other series show Conf, Sett, Upda, Inst and
                        // Other. Web is hidden in every branch.
                        if (!Global.logbypoint)
                        {
                            if (Global.Is_Japan_Series)
                            {
                                if (Global.Iaminstaller == 1)
                                {
                                    Conf1.IsVisible = false;
                                    Conf2.IsVisible = false;
                                    Web1.IsVisible = false;
                                    Web2.IsVisible = false;
                                    Sett1.IsVisible = true;
                                    Sett2.IsVisible = true;
                                    Upda1.IsVisible = true;
                                    Upda2.IsVisible = true;
                                    Inst1.IsVisible = true;
                                    Inst2.IsVisible = true;
                                    // For model M70A_260, Other is neither shown nor hidden here,
                                    // so it keeps the visibility it already had. The same holds in
                                    // the non-Japan branch below.
                                    if (Global.Inv_Model_Name != "M70A_260")
                                    {
                                        Other1.IsVisible = true;
                                        Other2.IsVisible = true;
                                    }
                                }
                                else
                                {
                                    Conf1.IsVisible = true;
                                    Conf2.IsVisible = true;
                                    Web1.IsVisible = false;
                                    Web2.IsVisible = false;
                                    Sett1.IsVisible = false;
                                    Sett2.IsVisible = false;
                                    Upda1.IsVisible = false;
                                    Upda2.IsVisible = false;
                                    Inst1.IsVisible = false;
                                    Inst2.IsVisible = false;
                                    Other1.IsVisible = false;
                                    Other2.IsVisible = false;
                                }
                            }
                            else
                            {
                                Conf1.IsVisible = true;
                                Conf2.IsVisible = true;
                                Web1.IsVisible = false;
                                Web2.IsVisible = false;
                                Sett1.IsVisible = true;
                                Sett2.IsVisible = true;
                                Upda1.IsVisible = true;
                                Upda2.IsVisible = true;
                                Inst1.IsVisible = true;
                                Inst2.IsVisible = true;
                                if(Global.Inv_Model_Name!="M70A_260")
                                {
                                    Other1.IsVisible = true;
                                    Other2.IsVisible = true;
                                }
                            }
                        }
                        else
                        {
                            Conf1.IsVisible = false;
                            Conf2.IsVisible = false;
                            Web1.IsVisible = false;
                            Web2.IsVisible = false;
                            Sett1.IsVisible = true;
                            Sett2.IsVisible = true;
                            Upda1.IsVisible = false;
                            Upda2.IsVisible = false;
                            Inst1.IsVisible = false;
                            Inst2.IsVisible = false;
                            Other1.IsVisible = false;
                            Other2.IsVisible = false;
                        }
                        // CA rows are hidden every time the submenu opens. Modb rows are shown for
                        // authority 2 and above but are not hidden for lower levels, so their
                        // earlier visibility stands.
                        CA1.IsVisible = false;
                        CA2.IsVisible = false;
                        if (Global.authority >= 2)
                        {
                            Modb1.IsVisible = true;
                            Modb2.IsVisible = true;
                        }
                    }
                    else
                    {
                        // A tap while showitem is not 0 calls closeitem instead of choosing rows
                        // again.
                        closeitem();
                    }
                }
            }
            catch (Exception ex)
            {

            }

            // Tap counter, run on every path, including alerts and swallowed exceptions: 0 becomes
            // 1, 3 becomes 4, and any other value, including 1, 2 and 4, goes back to 0. For
            // example, two taps in a row give 0, 1, 0. This method itself never produces 2 or 3,
            // and the other handlers on this page only set 0.
            if (Global.service_count == 0)
            {
                Global.service_count++;
            }
            else if (Global.service_count == 3)
                Global.service_count++;
            else
                Global.service_count = 0;
        }
    }
}
