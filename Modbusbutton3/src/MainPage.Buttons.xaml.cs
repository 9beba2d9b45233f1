/*
 * Event handlers for the master page's side menu, plus the navigation and connectivity helpers
 * they share. The service buttons toggle a submenu whose visible rows depend on Global flags
 * (logbypoint, Is_Japan_Series, Iaminstaller, Inv_Model_Name, authority), and closeitem hides the
 * rows again and resets showitem. The Modbus, language, web view and declaration handlers share a
 * Global.buttonbusy gate and refuse to navigate while Global.updating or Global.scanning is set;
 * navigating handlers swap the Detail page through ChangeDetail. Global.service_count is shared
 * tap-sequence state: several handlers zero it, OnbtnService_Clicked3 steps it from 1 to 3, and
 * OnbtnCA_Clicked opens TestPage once it has reached 3. The install handler reconnects
 * Global.TCPManager to read the inverter country before showing the country popup and InstallPage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Modbusbutton3;
using Xamarin.Forms;
using System.Net;
using ModernHttpClient;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Net.Http;
using Plugin.Settings;
using System.Diagnostics;
using Rg.Plugins.Popup.Extensions;
namespace Modbusbutton3
{
	public partial class MainPage : MasterDetailPage
	{
        /// <summary>
        /// Toggles the service submenu: with showitem at 0 it marks the menu open and shows the
        /// rows allowed for the current connection and user, otherwise closeitem hides them. It
        /// zeroes Global.service_count first, so tapping it breaks any CA tap sequence in progress.
        /// While an update or scan is flagged, only an alert appears and the menu is left as it is.
        /// </summary>
        void OnbtnService_Clicked2(object sender, EventArgs e)
        {
            Global.service_count = 0;

            try
            {
                if (Global.updating == true)
                {
                    // DisplayAlert is not awaited, so the handler finishes at once while the alert
                    // stays on screen.
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.scanning == true)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                }
                else
                {

                    // showitem is the open/closed state of the submenu; closeitem sets it back to
                    // 0. Row sets by case: with logbypoint set, only Sett; a Japan-series
                    // installer (Iaminstaller == 1) gets Sett, Upda and Inst; a Japan-series
                    // non-installer gets only Conf; any other machine gets Conf, Sett, Upda and
                    // Inst. Web rows are hidden in all four cases.
                    if (showitem == 0)
                    {
                        showitem = 1;

                        //Check what kind of machine is to eliminate some buttons

                        if (Global.logbypoint == false)
                        {
                            if (Global.Is_Japan_Series == true)
                            {
                                if (Global.Iaminstaller == 1) //Only installers can do anything
                                {
                                    Conf1.IsVisible = false;
                                    Conf2.IsVisible = false;
                                    Web1.IsVisible = false;
                                    Web2.IsVisible = false;
                                    Sett1.IsVisible = true;
                                    Sett2.IsVisible = true;
                                     Upda1.IsVisible = true;
                                    Upda2.IsVisible =true;
                                    Inst1.IsVisible = true;
                                    Inst2.IsVisible = true;
                                    // Other rows are shown for every model except M70A_260; for
                                    // that model they are not set here and keep their previous
                                    // visibility, which is hidden after closeitem.
                                    if (Global.Inv_Model_Name != "M70A_260")
                                    {
                                        Other1.IsVisible = true;
                                        Other2.IsVisible = true;
                                    }
                                }
                                else
                                {
                                    // Non-installers on a Japan-series unit only get the Conf
                                    // rows; every other row is hidden explicitly, including Other,
                                    // unlike the installer branch.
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
                                Upda2.IsVisible =true;
                                Inst1.IsVisible = true;
                                Inst2.IsVisible = true;
                                if(Global.Inv_Model_Name != "M70A_260")
                                {
                                    Other1.IsVisible = true;
                                    Other2.IsVisible = true;
                                    
                                }

                            }
                        }
                        else
                        {
                            // When logging by point, Sett is the only row this branch shows; Modb
                            // can still appear below if authority allows.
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
                        // CA rows are hidden whichever branch ran above.
                        CA1.IsVisible = false;
                        CA2.IsVisible = false;

                        // Modb rows are added for authority 2 or higher; below 2 they are not
                        // touched and keep their previous state.
                        if (Global.authority >= 2)
                        {
                            Modb1.IsVisible = true;
                            Modb2.IsVisible = true;

                        }

                    }
                    else
                    {
                        // A second tap closes the menu and also hides the Plant and Inverter rows
                        // opened through the cloud toggle.
                        closeitem();

                    }
                   
                }
            }
            catch (System.Exception ex)
            {

            }

        }
        /// <summary>
        /// Same menu toggle as OnbtnService_Clicked2, but instead of zeroing Global.service_count
        /// first it steps the counter afterwards: 1 becomes 2, 2 becomes 3, and any other value,
        /// including 3, goes back to 0. With OnbtnCA_Clicked this forms a tap sequence: for example
        /// CA (0→1), this button (1→2), this button (2→3), then CA with the count at 3 opens
        /// TestPage.
        /// </summary>
        void OnbtnService_Clicked3(object sender, EventArgs e)
        {
            try
            {

                if (Global.updating == true)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.scanning == true)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                }
                else
                {

                    if (showitem == 0)
                    {
                        showitem = 1;

                        //Check what kind of machine is to eliminate some buttons

                        if (Global.logbypoint == false)
                        {
                            if (Global.Is_Japan_Series == true)
                            {
                                if (Global.Iaminstaller == 1) //Only installers can do anything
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
                                if (Global.Inv_Model_Name != "M70A_260")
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
                        closeitem();

                    }
                   
                }
            }
            catch (System.Exception ex)
            {

            }
            // The counter step comes after the try block, so it happens even when the alert branch
            // ran or the menu code threw.
            if (Global.service_count == 1)
            {
                Global.service_count = 2;
                return;
            }
            else if (Global.service_count == 2)
            {
                Global.service_count = 3;
                return;
            }
            // Reached for 0, 3 or any other value, so a tap out of sequence restarts the count.
            Global.service_count = 0;

        }

        /// <summary>
        /// Opens EnergyPage. The body runs only while Global.buttonbusy is 0 and sets it to 2 at
        /// once, so as long as it stays nonzero, taps on the gated handlers (this one and the
        /// language, web view and declaration handlers) do nothing.
        /// </summary>
        void OnbtnModbus_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            try
            {

                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;

                    if (Global.updating == true)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.scanning == true)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                }
                else
                {

                    ChangeDetail(new Modbusbutton3.EnergyPage());
                    }

                    // closeitem runs inside the gate whether or not the page changed, so the menu
                    // also closes when an alert was shown instead.
                    closeitem();
                }
            }
            catch (System.Exception ex1)
            {


            }

        }

        /// <summary>
        /// Flips the four Plant and Inverter rows together. Plant's current visibility decides the
        /// direction, so if the rows ever disagree, Plant wins.
        /// </summary>
        void OnbtnCloud_Clicked(object sender, EventArgs e)
        {
            if (Plant.IsVisible == true)
            {
                Plant.IsVisible = false;//Plant Button Invisible
                Plant2.IsVisible = false;
                Inverter.IsVisible = false;//Inverter Button Invisible
                Inverter2.IsVisible = false;
            }
            else
            {
                Plant.IsVisible = true;//Plant Button Visible
                Plant2.IsVisible = true;
                Inverter.IsVisible = true;//Inverter Button Visible
                Inverter2.IsVisible = true;
            }

		}

        /// <summary>
        /// Closes the submenu and swaps in the plant page. Unlike the gated handlers, it checks
        /// neither buttonbusy nor the updating and scanning flags.
        /// </summary>
        async void OnbtnPlant_Clicked(object sender, EventArgs e)
        {
            closeitem();

            ChangeDetail(new Modbusbutton3.CloudNewPlantPage());

        }
        /// <summary>
        /// Same pattern as the plant handler, opening InverterPage.
        /// </summary>
        async void OnbtnInverter_Clicked(object sender, EventArgs e)
        {
            closeitem();

            ChangeDetail(new Modbusbutton3.InverterPage());
        }
        /// <summary>
        /// Before opening InstallPage, reads the inverter's country over a new connection and, if
        /// one is found, shows CountryPopup and waits for it. If Global.TCPManager is null, the
        /// read and the popup are skipped. Any exception in the block is swallowed, and InstallPage
        /// opens once the block finishes or throws.
        /// </summary>
        async void OnbtnInstall_Clicked(object sender, EventArgs e)
        {
            closeitem();
            //Get Country
            //Get the TCPManager Client and clear it out
            if (Global.TCPManager != null)               //Only dispose if a connection was established
            {
                try
                {
                    // SetCountry starts true and is cleared on a read failure or an empty result;
                    // it both ends the reconnect loop and decides whether the popup is shown.
                    bool SetCountry = true;

                    // The current connection is closed and disposed, and the code pauses 500 ms
                    // before the loop below creates a new Modbus object on each pass.
                    Global.TCPManager.Disconnect();
                    Global.TCPManager.Dispose();
                    await Task.Delay(500);
                    Global.inv_country = "";

                    // This loop repeats, reconnecting each time, until at least one non-NUL
                    // character has been read, or until a read fails or the country is empty.
                    while (Global.inv_country.Length == 0 && SetCountry == true)
                    {
                        //Connect
                        Global.TCPManager = new Modbus();
                        Global.TCPManager.EndPoint = Global.inverter_IP;
                        // Int32.Parse throws on a non-numeric port string; the outer catch then
                        // skips straight to InstallPage.
                        Global.TCPManager.Port = Int32.Parse(Global.inverter_port);
                        Global.TCPManager.Connect();

                        Global.inv_country = ""; //Clear it out
                        // Models other than M70A_260 read the country from four registers, 44057
                        // through 44060, with up to two characters each; M70A_260 gets it through
                        // Fetch_Commissoin_Info instead.
                        if (Global.Inv_Model_Name != "M70A_260")
                        {
                        for (int i = 44057; i <= 44060; i++)
                        {
                            bool gotdata = false;
                            // This loop makes one attempt per register either way: success sets
                            // gotdata and failure breaks. break leaves only this inner loop, so
                            // the for loop still tries the remaining registers, and each further
                            // failure shows the alert again.
                            while(gotdata == false)
                            {
                                try
                                {
                                    Global.TCPManager.RecieveAndCheck(1, 3, (ushort)i, 1);
                                    // Received bytes 3 and 4 form one 16-bit value, high byte
                                    // first, and each byte becomes a character with NUL bytes
                                    // dropped. For example, bytes 0x41 and 0x00 give value 0x4100,
                                    // which adds only 'A'; two NUL bytes add nothing.
                                    int value = Global.TCPManager.recievedata[3] << 8 | Global.TCPManager.recievedata[4];
                                    char c;
                                    string buff = "";
                                    c = Convert.ToChar(value >> 8);
                                    if (c != '\0')
                                        buff += c;
                                    c = Convert.ToChar(value & 0x00FF);
                                    if (c != '\0')
                                        buff += c;

                                    // Characters are appended in register order, so register 44057
                                    // supplies the first two.
                                    Global.inv_country += buff;
                                    gotdata = true;
                                }
                                catch
                                {
                                    await Task.Delay(100); //Wait just a small amount, this will 'break' the while loop exit
                                    await DisplayAlert("Error", "Error getting country, did you mean to set the country?", "Restart");
                                    SetCountry = false;
                                    break;

                                }
                            }
                           
                        }

                        }
                        else
                        {
                            // One Inv_Info with an empty SSID is added, and each list entry is
                            // fetched in turn. Count is re-read on every pass, so entries appended
                            // during a fetch are fetched too. The country comes from element 0
                            // before the list is cleared, so element 0 is this new entry only if
                            // the list was empty beforehand.
                            Inv_Info Country_Info = new Inv_Info();
                            Country_Info.SSID = "";
                            Global.Inv_Commisssion_Info.Add(Country_Info);
                            for (int i = 0; i < Global.Inv_Commisssion_Info.Count; i++)
                            {
                                await Fetch_Commissoin_Info(i);
                            }
                            Global.inv_country = Global.Inv_Commisssion_Info[0].country;
                            Global.Inv_Commisssion_Info.Clear(); //Clear Country_Info;
                        }
                        // An empty result after successful reads also ends the loop, after one
                        // alert. The SetCountry test keeps a read failure, which has already
                        // alerted, from alerting a second time.
                        if (Global.inv_country.Length == 0 && SetCountry == true)
                        {
                            await DisplayAlert("Error", "Error getting country, did you mean to set the country?", "Restart");
                            SetCountry = false;
                        }

                    }
                if (SetCountry == true)
                    {
                        // Both flags are set before the popup is pushed, so the popup is open
                        // while RefreshOver is 1.
                        Global.SetCountry = 1;  //Pop cound allow the message to be sent
                        Global.RefreshOver = 1; //Just something to exit with
                    await this.Navigation.PushPopupAsync(new CountryPopup());
                    // Polls every 500 ms. RefreshOver was set to 1 just above and nothing in this
                    // handler clears it, so the handler waits here until it is reset to 0 outside
                    // this method, and only then goes on to InstallPage.
                    while (Global.RefreshOver != 0)
                        await Task.Delay(500);
                    
                }
                }
                catch (Exception ex)
                {
                }
            }


            // Reached after the country step finishes, fails or is skipped.
            ChangeDetail(new Modbusbutton3.InstallPage());
        }

        /// <summary>
        /// Same busy gate and alerts as the Modbus handler, opening LanguagePage.
        /// </summary>
        void OnbtnLang_Clicked(object sender, EventArgs e)
        {
            Global.service_count = 0;
            try
            {
                if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;

                    if (Global.updating == true)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                }
                else if (Global.scanning == true)
                {
                    DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                }
                else
                {

                    ChangeDetail(new Modbusbutton3.LanguagePage());
                    }

                    closeitem();
                }

                // This is outside the gate, so the master pane closes even when buttonbusy blocked
                // the tap.
                this.IsPresented = false;
            }
            catch (System.Exception ex1)
            {

              
            }
        }

        /// <summary>
        /// Checks connectivity first, then opens WebviewPage behind the same busy gate. A nonzero
        /// test_internet result shows a six-second message popup and returns without touching
        /// buttonbusy. An exception from the check is ignored, and the handler goes on as if
        /// online.
        /// </summary>
        async public void OnbtnWebview_Clicked(object sender, EventArgs e)
        {


            Global.service_count = 0;

            try
            {

                try
                {
                    // test_internet returns -1 only when its 15-second wait ran out and the user
                    // then chose the cancel button of the follow-up alert; every other outcome
                    // continues to the page.
                    if (await test_internet() == 0)
                    {

                    }
                    else
                    {

                        var msgpopup = new CustomAlert();
                        msgpopup.Alert_end_message = "Unable to establish internet connection, please check your connection and try again";
                        msgpopup.WaitForClose = false;
                        msgpopup.Time_in_Milliseconds = 6000;
                        await Navigation.PushPopupAsync(msgpopup);
                        return;
                    }
                }
                catch
                {

                }
                    if (Global.buttonbusy == 0)
                    {
                        Global.buttonbusy = 2;

                        if (Global.updating == true)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.scanning == true)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    }
                    else
                    {

                        ChangeDetail(new WebviewPage());
                        }

                        closeitem();
                    }

                    // Closes the master pane even when the busy gate blocked the tap, as in the
                    // language handler.
                    this.IsPresented = false;
            }
            catch (System.Exception ex1)
            {


            }
        }
        /// <summary>
        /// Counts taps toward the TestPage shortcut. Below 3 the count goes up by one; at 3 or more
        /// it resets to 0, clears Global.pwrctrl and opens TestPage. Starting from 0, four CA taps
        /// in a row open it, because the fourth tap sees 3. Handlers that zero the count break the
        /// run.
        /// </summary>
        async public void OnbtnCA_Clicked(object sender, EventArgs e)
        {

            if (Global.service_count < 3)
            {
                Global.service_count++;
            }
            else if (Global.service_count >= 3)
            {
                Global.service_count = 0;
                Global.pwrctrl = false;
                this.ChangeDetail(new TestPage());


            }
            return;
        }

        /// <summary>
        /// Busy-gated like the Modbus handler, opening DeclarationPage. It does not close the
        /// master pane itself, but ChangeDetail does when the page changes.
        /// </summary>
        public void OnbtnDeclaration_Clicked(object sender, EventArgs e)
        {


            Global.service_count = 0;


            try
            {
                    if (Global.buttonbusy == 0)
                {
                    Global.buttonbusy = 2;

                    if (Global.updating == true)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[4], lang.Lang_Display[2]);
                    }
                    else if (Global.scanning == true)
                    {
                        DisplayAlert(lang.Lang_Display[3], lang.Lang_Display[5], lang.Lang_Display[2]);
                    }
                    else
                    {

                        ChangeDetail(new Modbusbutton3.DeclarationPage());



                        }

                        closeitem();
                    }
                }
                catch (System.Exception ex1)
                {


                }

            }

        /// <summary>
        /// Hides all submenu rows, including the Clou rows and the Plant and Inverter rows of the
        /// cloud toggle, and marks the menu closed by resetting showitem. The navigating handlers
        /// call it so the menu is closed when a new detail page appears.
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
            Other1.IsVisible = false;
            Other2.IsVisible = false;
            Modb1.IsVisible = false;
            Modb2.IsVisible = false;
            Clou1.IsVisible = false;
            Clou2.IsVisible = false;
            Inst1.IsVisible = false;
            Inst2.IsVisible = false;
            CA1.IsVisible = false;
            CA2.IsVisible = false;
            Web1.IsVisible = false;
            Web2.IsVisible = false;
            Plant.IsVisible = false;
            Plant2.IsVisible = false;
            Inverter.IsVisible = false;
            Inverter2.IsVisible = false;
        }
        /// <summary>
        /// Replaces the whole Detail with a new NavigationPage rooted at page, so the previous
        /// detail and its navigation stack are dropped instead of pushed onto. IsPresented is
        /// cleared both before and after the swap. Always returns 0.
        /// </summary>
        public int ChangeDetail(Page page)
        {
            IsPresented = false;
            Detail = new NavigationPage(page);
            IsPresented = false;

            return 0;
        }

        /// <summary>
        /// Returns 0 unless the connectivity check runs longer than 15 seconds and the user then
        /// picks the cancel option, which gives -1. The check's own return value is not read: a
        /// check that completes in time leads to 0 even when it reported -1 or -2.
        /// </summary>
        public async Task<int> test_internet()
        {
            int result = 0;

            // The check starts before the first test below, so on the early return it keeps
            // running and its result is discarded.
            var task = Task.Run(async () => await Check_Internet());
            var timeout = Task.Delay((int)TimeSpan.FromSeconds(15).TotalMilliseconds);

            // first is a one-shot flag: the call that finds it set clears it and returns 0 without
            // waiting for the check.
            if (first == 1)
            {
                first = 0;
                return 0;
            }


            // Task.WhenAny completes with whichever task finishes first; the delay task is not
            // cancelled when the check wins.
            if (await Task.WhenAny(task, timeout) == task)
            {
                // task completed within timeout
            }
            else
            {
                // timeout logic

                result = await Check_Internet_Timeout();
                if (result == -1)
                    return -1;

            }
            return 0;
        }


        /// <summary>
        /// Clears Global.ftp_source before opening OtherPage, so that page starts from an empty
        /// value.
        /// </summary>
        private async void OnbtnOther_Clicked(object sender, EventArgs e)
        {
          closeitem();
         Global.ftp_source = "";
         ChangeDetail(new Modbusbutton3.OtherPage());

            
        }

        /// <summary>
        /// Returning true marks the hardware back button as handled, so Xamarin.Forms skips its
        /// default back navigation from this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Asks conn for 8 registers from 44032 and builds the model name from the 16 data bytes at
        /// indices 3 through 18, stopping at the first zero byte. For example, three nonzero bytes
        /// followed by a zero give a three-character name, and 16 nonzero bytes give 16 characters.
        /// On an exception it returns the characters collected so far, which is empty if the read
        /// itself failed.
        /// </summary>
        private string Get_Model_Name()
        {
            //Return the model name in the TCP client
            string Temp_String = "";
            try
            {
                conn.RecieveAndCheck(1, 3, 44032, 8);
                for (int i = 3; i <= 18; i++)
                {
                    if (conn.recievedata[i] == 0)
                        break;
                    else
                        Temp_String += ASCII.Chr(conn.recievedata[i]).ToString();
                }
                return Temp_String;
            }
            catch
            {
                return Temp_String;
            }
        }

        /// <summary>
        /// Asks the user what to do after the 15-second wait. The two-button DisplayAlert returns
        /// true for the accept button (Lang_Display[11]), which maps to 0, and false for the cancel
        /// button (Lang_Display[10]), which maps to -1.
        /// </summary>
        public async Task<int> Check_Internet_Timeout()
        {
            var result = await DisplayAlert(Lang_Display[12], lang.Lang_Display[21], lang.Lang_Display[11], lang.Lang_Display[10]);
            if (result == true)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Sends a HEAD request and returns 0 for 200 OK, -1 for any other status, and -2 for any
        /// exception, such as having no network. It reuses Global.renrano_client_user when set;
        /// otherwise it builds a new HttpClient on ModernHttpClient's NativeMessageHandler.
        /// </summary>
        public async Task<int> Check_Internet()
        {

            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Head, "http://www.google.com"))
                {
                    request.Headers.Add("User-Agent", "Xanity");
                    var client = Global.renrano_client_user == null ? new HttpClient(new NativeMessageHandler()) : Global.renrano_client_user;
                    using (var response = await client.SendAsync(request))
                    {
                        Debug.WriteLine($"Http Status Code is: {response.StatusCode}");
                        if (response.StatusCode == HttpStatusCode.OK)
                        {

                            return 0;
                        }
                        else
                        {
                            return -1;

                        }

                    }
                }

            }
            catch (Exception)
            {
                return -2;
            }

         }


        /// <summary>
        /// Sends the same request as Check_Internet, but an exception gives 0. Only a reply with a
        /// status other than OK returns -1, so failing to connect at all counts as success here.
        /// </summary>
        public async Task<int> test_internet_2()
        {
            try
            {

                using (var request = new HttpRequestMessage(HttpMethod.Head, "http://www.google.com"))
                {
                    request.Headers.Add("User-Agent", "Xanity");
                    var client = Global.renrano_client_user == null ? new HttpClient(new NativeMessageHandler()) : Global.renrano_client_user;
                    using (var response = await client.SendAsync(request))
                    {

                        Debug.WriteLine($"Http Status Code is: {response.StatusCode}");
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            return 0;
                        }
                        else
                        {
                            return -1;
                        }

                    }

                }


            }
            catch (Exception ex)
            {
                return 0;

            }

        }

        /// <summary>
        /// Resets Global.Inv_Commisssion_Info to a single Inv_Info with an empty SSID and starts
        /// Fetch_Commissoin_Info for each entry. The fetches are not awaited, so the method returns
        /// true once they are started. RetCode is false, with an alert, only for exceptions raised
        /// while clearing, adding or starting the fetches.
        /// </summary>
        public bool Get_Inv_Info()
        {
            //For LDs, we can read discovered parameters. This is several tasks in sequence, which is done by the Fetch_Commissoin_Info function
            //When it is completed, the arrayed values will be set, and can be used elsewhere.


            bool RetCode = true; //Handle

            try
            {
                Global.Inv_Commisssion_Info.Clear();

                Inv_Info Country_Info = new Inv_Info();
                Country_Info.SSID = "";
                Global.Inv_Commisssion_Info.Add(Country_Info);
                // Count is re-read on every pass, so entries appended while a fetch starts are
                // also fetched.
                for (int i = 0; i < Global.Inv_Commisssion_Info.Count; i++)
                {
                    Fetch_Commissoin_Info(i);
                }
            }
            catch (Exception e)
            {
                RetCode = false;
                DisplayAlert("Get_Inv_Info()", e.ToString(), "OK");
            }


            return RetCode;
        }

    }
}
