/*
 * Drives the inverter connection page each time it loads. It makes sure a data collector is
 * reachable and, when entered from registration, registers it with the cloud. It then reads the
 * collector's serial number, auto-ID mode and block over Modbus and sets the WiFi, RS485 and
 * retrofit checkboxes, bars and buttons to match. Global.RequestNetwork_Is_Working and the page's
 * Is_Onappearing flag stop overlapping calls from running the sequence twice. When entered from
 * registration, WiFi_Control_Center.AutoProcess_Connection_Type picks which Running_UI popup opens
 * at the start and which branch closes it near the end.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;

using XLabs.Forms.Controls;


using System.Net.Sockets;

using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

using ModernHttpClient;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Contracts;


using System.Net.Http;
using System.Timers;

namespace Modbusbutton3
{
    public partial class DC1_Connection_InverterPage : ContentPage
    {

        /// <summary>
        /// Any exception inside the main try is caught and only logged, so callers never see a
        /// failure. Is_Onappearing is cleared again on every path that ran the sequence.
        /// </summary>
        public async Task onestepWifiLoad()
        {
            // The C-numbered markers in Log_Item_11 and the plain numbers in Log_Item_8 record
            // each step reached. A log ending in C11-, for example, shows the device-selection
            // loop was entered. Nothing here clears these strings, so they grow with every call.
            Settings.Log_Item_11 = Settings.Log_Item_11 + "\nDC1_Connection_InverterPage()\n";

            int i;
            // Both hold a byte taken from recievedata at index 10, the second byte of the first
            // register in the reply, matching how the serial number is assembled below.
            byte temp_Auto_ID, Current_Block;

            Settings.Log_Item_8 = Settings.Log_Item_8 + "OnAppearing\n";

            Settings.Log_Item_SN_List = Settings.Log_Item_SN_List + "Oappearing Connection\n";

            // A connect attempt started by this method is still in progress, so this call only
            // logs and leaves the page untouched.
            if (Global.RequestNetwork_Is_Working)
            {
                Settings.Log_Item_11 = Settings.Log_Item_11 + "C1-";
            }
            else if (this.Is_Onappearing)
            {
                // A second call that arrives while a first is still running lands here. It stops
                // the spinner and clears Is_Onappearing, so the next call runs the full sequence
                // again; the call already running is not stopped.
                this.loading.IsRunning = false;
                this.Is_Onappearing = false;
                Settings.Log_Item_8 = Settings.Log_Item_8 + "1\n";
                Settings.Log_Item_11 = Settings.Log_Item_11 + "C2-";
            }
            else
            {
                Settings.Log_Item_11 = Settings.Log_Item_11 + "C3-";
                Settings.Log_Item_8 = Settings.Log_Item_8 + "2\n";
                // Marks the sequence as running. Every return below must reset this flag, or the
                // next call would take the branch above and do nothing but reset it.
                this.Is_Onappearing = true;
                // A cloud switch or an inverter search already owns the page, so the sequence is
                // abandoned before any UI changes.
                if (Global.Switching_To_Cloud == true || this.Is_Searching_Inverter == true)
                {
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C4-";
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "3\n";
                    this.Is_Onappearing = false;
                    return;
                }

                try
                {
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C5-";
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "4\n";

                    // Each connection type coming from registration pushes its own Running_UI
                    // popup. Type 3 does so only until AutoProcess_Connection_Type_3_Notice is set
                    // near the end, and only type 3 sets Need_Exit_Button.
                    if (Global.Enter_From_Registeration && WiFi_Control_Center.AutoProcess_Connection_Type == 3 && !Global.AutoProcess_Connection_Type_3_Notice)
                    {
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C6-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "5\n";

                        Running_UI.Is_Running_Text = Lang_Output[28];
                        Global.Need_Exit_Button = true;
                        await Navigation.PushPopupAsync(new Running_UI());
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C7-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "6\n";
                    }
                    if (Global.Enter_From_Registeration && WiFi_Control_Center.AutoProcess_Connection_Type == 2)
                    {
                        Running_UI.Is_Running_Text = Lang_Output[36] + "...";
                        await Navigation.PushPopupAsync(new Running_UI());
                    }
                    if (Global.Enter_From_Registeration && WiFi_Control_Center.AutoProcess_Connection_Type == 1)
                    {
                        Running_UI.Is_Running_Text = Lang_Output[37] + "...";
                        await Navigation.PushPopupAsync(new Running_UI());
                    }
                    // Checked again after the awaited popups, because the flag may have changed
                    // while they were being pushed.
                    if (Global.Switching_To_Cloud)
                    {
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C8-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "7\n";
                        Settings.Log_Item_SN_List = Settings.Log_Item_SN_List + "Switching_To_Cloud\n";
                        this.Is_Onappearing = false;
                        return;
                    }
                    // Counts only the passes that get past the cloud-switch check.
                    this.OnAppearing_Count = this.OnAppearing_Count + 1;
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C9-";
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "8\n";
                    // test_inverter is awaited only when entering from registration, because &&
                    // short-circuits. A nonzero result leads to one automatic Connect_To_DC1
                    // attempt before the manual selection loop below.
                    if (Global.Enter_From_Registeration && await test_inverter() != 0)
                    {
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C10-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "9\n";
                        Settings.Log_Item_SN_List = Settings.Log_Item_SN_List + "Enter_From_Registeration\n";
                        this.loading.IsRunning = true;
                        this.loading.IsVisible = true;
                        // While this flag is set, any new call to this method exits at the first
                        // check. The finally block clears it and hides the spinner even if the
                        // connect attempt throws; the outer catch then absorbs the exception.
                        Global.RequestNetwork_Is_Working = true;

                        try
                        {
                            WiFi_Control_Center MyTest = new WiFi_Control_Center();
                            await MyTest.Connect_To_DC1();
                            // Runs only if Connect_To_DC1 returned without throwing. The selection
                            // loop below polls this same static flag.
                            WiFi_Control_Center.Is_Selecting_Device = false;
                            Settings.Log_Item_8 = Settings.Log_Item_8 + "10\n";
                        }
                        finally
                        {
                            Global.RequestNetwork_Is_Working = false;
                            this.loading.IsRunning = false;
                            this.loading.IsVisible = false;
                        }
                    }
                    // Keeps asking the user to pick a device while test_inverter is nonzero,
                    // Connect_CountDown is zero and no cloud switch has started. test_inverter is
                    // awaited again on every round, so with no reachable device and no countdown
                    // the loop repeats without limit.
                    while (await test_inverter() != 0 && Connect_CountDown == 0 && !Global.Switching_To_Cloud)
                    {
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C11-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "11\n";
                        Settings.Log_Item_SN_List = Settings.Log_Item_SN_List + "test_inverter\n";
                        // The four reset calls clear the 485, retrofit-password and retrofit
                        // sections and the buttons before the selection popup opens over the page.
                        Close_All_485_UI();
                        Reset_Btn_Fresh();
                        Close_All_RetroFit_Password_UI();
                        Close_All_Retro_Fit_UI();
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "12\n";
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C12-";
                        WiFi_Control_Center.Scan_Target = 1;
                        // PushPopupAsync finishes once the popup is shown, not when it closes. The
                        // inner loop therefore polls the static Is_Selecting_Device once a second
                        // until it turns false.
                        await Navigation.PushPopupAsync(new WiFi_Control_Center());

                        while (WiFi_Control_Center.Is_Selecting_Device)
                        {
                            await Task.Delay(System.TimeSpan.FromSeconds(1));
                        }
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "13\n";
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C13-";
                        Settings.Log_Item_SN_List = Settings.Log_Item_SN_List + "test_inverter2\n";
                    }

                    Settings.Log_Item_8 = Settings.Log_Item_8 + "14\n";
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C14-";

                    // One Modbus object serves every register call below. Values are taken from
                    // recievedata right after each call, before the next call.
                    Modbus MyConnection = new Modbus();
                    if (Global.Enter_From_Registeration)
                    {
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C15-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "15\n";
                        // Sends Global.Plant_Type, cast to ushort, in the call with 6 and 133
                        // before the cloud registration request. The result of RecieveAndCheckd is
                        // not checked.
                        MyConnection.RecieveAndCheckd(1, 6, 133, (ushort)Global.Plant_Type);

                        await PostRequest_register(Global.cloud_email, Global.cloud_pw, Settings.cloud_plantname, Global.cloud_country, Global.Time_Zone);
                    }
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C16-";
                    // The result stays on the page. At the end, a true value greys out all three
                    // connection checkboxes.
                    this.Is_Registered_Cloud = await check_DC1_regkey();
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C17-";
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "16\n";
                    Settings.Log_Item_SN_List = Settings.Log_Item_SN_List + "AfterPostRequest_Register\n";
                    MyConnection.RecieveAndCheckd(1, 3, 106, 2);
                    // Built from two registers, with the second register as the high word: bytes
                    // 11 and 12 form the top 16 bits and bytes 9 and 10 the bottom. For bytes
                    // 9..12 = 1,2,3,4 the value is 3·16777216 + 4·65536 + 1·256 + 2 = 50594050.
                    // The arithmetic is unchecked int, so a byte 11 of 128 or more gives a
                    // negative number.
                    int SN_Value = MyConnection.recievedata[11] * 256 * 256 * 256 + MyConnection.recievedata[12] * 256 * 256 + MyConnection.recievedata[9] * 256 + MyConnection.recievedata[10];
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "17\n";

                    // Models 2 and 3 get a reduced set of controls below.
                    Global.DataCollector_Model = DC1_MainPage.Check_EU_JP_Model(SN_Value);

                    Settings.Log_Item_8 = Settings.Log_Item_8 + "18\n";
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C18-";

                    // For models 2 and 3, a non-installer may not change WiFi or RS485, and
                    // retrofit is hidden in every case.
                    if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                    {
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "19\n";
                        if (Global.Iaminstaller == 0)
                        {
                            Settings.Log_Item_8 = Settings.Log_Item_8 + "20\n";
                            this.CheckBox_WiFi.IsEnabled = false;
                            this.CheckBox_WiFi.Color = Color.Gray;
                            this.CheckBox_rs485.IsEnabled = false;
                            this.CheckBox_rs485.Color = Color.Gray;
                        }
                        this.CheckBox_RetroFit.IsVisible = false;
                        this.Label_RetroFit.IsVisible = false;
                    }

                    // Any nonzero saved page state stops here. The register reads and checkbox
                    // reset below are skipped, and the page keeps its current layout.
                    if (Settings.Connection_Page_State != 0)
                    {
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C19-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "21\n";
                        Settings.Log_Item_SN_List = Settings.Log_Item_SN_List + "Connection_Page_State\n";
                        this.Is_Onappearing = false;
                        return;
                    }
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C20-";
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "22\n";

                    MyConnection.RecieveAndCheckd(1, 3, 101, 1);
                    // The auto-ID byte chooses the layout below: 1 checks RS485, 2 WiFi, 10
                    // retrofit, and 11 both RS485 and WiFi. Any other value keeps the neutral
                    // reset state.
                    temp_Auto_ID = MyConnection.recievedata[10];
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C21-";
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "23\n";
                    MyConnection.RecieveAndCheckd(1, 3, 132, 1);
                    Current_Block = MyConnection.recievedata[10];
                    // The device counts blocks from 1 and the picker from 0: block 3 selects index
                    // 2, and block 0 gives -1, which leaves the picker with no selection.
                    this.Block_picker.SelectedIndex = Current_Block - 1;
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "24\n";

                    // Returns every checkbox to unchecked and enabled and both set buttons to
                    // disabled, so each pass starts from one neutral layout before the auto-ID
                    // branch applies its own.
                    this.CheckBox_rs485.IsChecked = false;
                    this.CheckBox_rs485.IsEnabled = true;
                    this.CheckBox_WiFi.IsChecked = false;
                    this.CheckBox_WiFi.IsEnabled = true;

                    this.CheckBox_RetroFit.IsChecked = false;
                    this.CheckBox_RetroFit.IsEnabled = true;

                    this.Btn_AutoID_rs485.IsVisible = false;
                    this.ID_Num.IsVisible = false;
                    this.AutoID_picker.IsVisible = false;

                    this.Btn_set_rs485.IsEnabled = false;
                    this.Btn_set_WiFi.IsEnabled = false;
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C22-";
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "25\n";
                    Close_All_485_UI();
                    Reset_Btn_Fresh();
                    Close_All_RetroFit_Password_UI();
                    Close_All_Retro_Fit_UI();
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "26\n";
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C23-";
                    Settings.Log_Item_SN_List = Settings.Log_Item_SN_List + "BeforeIs_Connected_To_Any_Inverter\n";
                    // Without a connected inverter the neutral layout stays, and only the model
                    // and registration adjustments further down apply.
                    if (Is_Connected_To_Any_Inverter() && Settings.Connection_Page_State == 0)
                    {
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C24-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "27\n";

                        if (temp_Auto_ID == 1)
                        {
                            Settings.Log_Item_11 = Settings.Log_Item_11 + "C25-";
                            Settings.Log_Item_8 = Settings.Log_Item_8 + "28\n";
                            // RS485 mode: the box is checked but locked, the set button is
                            // enabled, retrofit is visible but locked, and the 485 bar is shown
                            // with its controls disabled.
                            this.CheckBox_rs485.IsChecked = true;
                            this.CheckBox_rs485.IsEnabled = false;
                            this.CheckBox_rs485.Color = Color.Gray;
                            this.Btn_set_rs485.IsVisible = true;
                            this.Btn_set_rs485.IsEnabled = true;

                            this.CheckBox_RetroFit.IsVisible = true;
                            this.CheckBox_RetroFit.IsEnabled = false;

                            this.Show_485_Bar();
                            this.Disable_All_485_UI();
                            Settings.Log_Item_8 = Settings.Log_Item_8 + "29\n";
                            // When not every inverter has come back and a countdown is still
                            // running, the WiFi checkbox, WiFi bar and retrofit section are opened
                            // as well.
                            if (this.All_Inverter_Back == false && Connect_CountDown != 0)
                            {
                                if (Settings.Connection_Page_State == 3 || Settings.Connection_Page_State == 4)
                                {
                                    this.CheckBox_WiFi.IsChecked = true;
                                    this.CheckBox_WiFi.IsEnabled = true;
                                    this.CheckBox_WiFi.IsVisible = true;
                                }
                                else if (Settings.Connection_Page_State == 5 || Settings.Connection_Page_State == 6)
                                {
                                    this.CheckBox_RetroFit.IsChecked = true;
                                    this.CheckBox_RetroFit.IsEnabled = true;
                                }

                                // These lines run for every page state, so WiFi ends up checked,
                                // enabled and visible whichever branch above was taken.
                                this.CheckBox_WiFi.IsChecked = true;
                                this.CheckBox_WiFi.IsEnabled = true;
                                this.CheckBox_WiFi.IsVisible = true;
                                this.Btn_set_WiFi.IsVisible = true;
                                this.Btn_set_WiFi.IsEnabled = true;

                                this.Show_WiFi_Bar();
                                this.Show_All_Retro_Fit_UI();
                            }
                        }
                        else if (temp_Auto_ID == 2)
                        {
                            Settings.Log_Item_11 = Settings.Log_Item_11 + "C26-";
                            // WiFi mode: the WiFi box is checked and locked, retrofit is hidden
                            // entirely, and the WiFi bar is shown with its controls disabled.
                            this.CheckBox_WiFi.IsChecked = true;
                            this.CheckBox_WiFi.IsEnabled = false;
                            this.CheckBox_WiFi.Color = Color.Gray;
                            this.CheckBox_WiFi.IsVisible = true;
                            this.Btn_set_WiFi.IsVisible = true;
                            this.Btn_set_WiFi.IsEnabled = true;

                            this.CheckBox_RetroFit.IsVisible = false;
                            this.Label_RetroFit.IsVisible = false;

                            this.Show_WiFi_Bar();
                            this.Disable_All_WiFi_UI();
                        }
                        else if (temp_Auto_ID == 10)
                        {
                            Settings.Log_Item_11 = Settings.Log_Item_11 + "C27-";

                            // Retrofit mode: WiFi and RS485 are both unchecked and locked, the
                            // retrofit radio group is disabled, and the WiFi bar is shown with its
                            // search, set and auto-ID parts hidden.
                            this.CheckBox_WiFi.IsChecked = false;
                            this.CheckBox_WiFi.IsEnabled = false;
                            this.CheckBox_WiFi.Color = Color.Gray;
                            this.CheckBox_WiFi.IsVisible = true;

                            this.CheckBox_rs485.IsChecked = false;
                            this.CheckBox_rs485.IsEnabled = false;
                            this.CheckBox_rs485.Color = Color.Gray;
                            this.CheckBox_rs485.IsVisible = true;

                            this.CheckBox_RetroFit.IsChecked = true;
                            this.CheckBox_RetroFit.IsEnabled = false;
                            this.CheckBox_RetroFit.IsVisible = true;

                            this.disableRadioGroup(this.Retro_Fit_Enable_RatioGroup);

                            this.Show_WiFi_Bar();
                            Disable_All_WiFi_UI();

                            this.Show_All_Retro_Fit_UI();

                            this.Btn_Search_WiFi.IsVisible = false;
                            this.Btn_set_WiFi.IsVisible = false;
                            this.SL_Wifi_AutoID.IsVisible = false;
                        }
                        else if (temp_Auto_ID == 11)
                        {
                            Settings.Log_Item_11 = Settings.Log_Item_11 + "C28-";
                            // Combined mode: both boxes are checked and locked, both set buttons
                            // are enabled, and both bars are shown with their controls disabled.
                            this.CheckBox_WiFi.IsChecked = true;
                            this.CheckBox_rs485.IsChecked = true;

                            this.CheckBox_rs485.IsEnabled = false;
                            this.CheckBox_rs485.Color = Color.Gray;
                            this.CheckBox_WiFi.IsVisible = true;
                            this.CheckBox_WiFi.IsEnabled = false;
                            this.CheckBox_WiFi.Color = Color.Gray;
                            this.CheckBox_RetroFit.IsEnabled = false;

                            this.Btn_set_rs485.IsEnabled = true;
                            this.Btn_set_WiFi.IsEnabled = true;
                            this.Show_485_Bar();
                            this.Show_WiFi_Bar();
                            Disable_All_485_UI();
                            Disable_All_WiFi_UI();
                        }
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C29-";
                    }
                    // Applies the model 2/3 restrictions again, because the neutral reset and the
                    // auto-ID branches above may have re-enabled these boxes.
                    if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                    {
                        if (Global.Iaminstaller == 0)
                        {
                            this.CheckBox_WiFi.IsEnabled = false;
                            this.CheckBox_WiFi.Color = Color.Gray;
                            this.CheckBox_rs485.IsEnabled = false;
                            this.CheckBox_rs485.Color = Color.Gray;
                        }
                        this.CheckBox_RetroFit.IsVisible = false;
                        this.Label_RetroFit.IsVisible = false;


                        //首次安裝
                        if (Settings.First_INSTALL > 0 && Global.Enter_From_Registeration)
                        {
                            // On a first install from registration the user cannot switch
                            // connection type, and only the Next button is offered. With no
                            // inverter connected, the app replaces its main page with a new
                            // DC1_MainPage, with Main_Entry 1 and Is_Not_Setup_Inverter set. This
                            // method keeps running after the swap.
                            this.CheckBox_rs485.IsEnabled = false;
                            this.CheckBox_rs485.Color = Color.Gray;
                            this.CheckBox_WiFi.IsEnabled = false;
                            this.CheckBox_WiFi.Color = Color.Gray;
                            this.Btn_set_WiFi.IsVisible = false;
                            this.Btn_set_rs485.IsVisible = false;
                            this.Btn_Next.IsVisible = true;
                            if (!Is_Connected_To_Any_Inverter())
                            {
                                if (Global.DataCollector_Model == 2 || Global.DataCollector_Model == 3)
                                {
                                    Global.Main_Entry = 1;
                                    Global.Is_Not_Setup_Inverter = true;
                                    Application.Current.MainPage = new DC1_MainPage();
                                }
                            }
                        }
                    }
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C30-";
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "50\n";

                    // Pauses two seconds; the WiFi inverter SN list is checked only after it.
                    await Task.Delay(System.TimeSpan.FromSeconds(2));
                    Settings.Log_Item_SN_List = Settings.Log_Item_SN_List + "BeforeIs_Auto_Fill_In_WiFi_Inverter";
                    // When inverters are already in the SN list, their data is filled in
                    // automatically and RS485 is locked. The title names a single WiFi connection
                    // for type 1; otherwise it adds a bracketed part with Lang_Output[31] and 1.
                    if (Global.Enter_From_Registeration && WiFi_Control_Center.WiFi_Inverter_SN_List.Count > 0)
                    {
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C31-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "51\n";
                        this.Title_Block.IsVisible = true;
                        this.Block_picker.IsVisible = true;
                        Settings.Log_Item_SN_List = Settings.Log_Item_SN_List + "Info Auto_Fill_In_WiFi_Inverter\n";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "52\n";
                        Auto_Fill_In_WiFi_Inverter();
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C32-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "53\n";
                        this.CheckBox_rs485.IsEnabled = false;
                        this.CheckBox_rs485.Color = Color.Gray;

                        if (WiFi_Control_Center.AutoProcess_Connection_Type == 1)//WiFi 連線
                        {
                            Settings.Log_Item_8 = Settings.Log_Item_8 + "54\n";
                            this.Title = Lang_Output[12] + " -- " + Lang_Output[32];
                        }
                        else
                        {
                            Settings.Log_Item_8 = Settings.Log_Item_8 + "55\n";
                            this.Title = Lang_Output[12] + " -- [" + Lang_Output[31] + " 1] " + Lang_Output[32];
                        }
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "56\n";
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C33-";
                    }
                    else if (Global.Enter_From_Registeration && WiFi_Control_Center.AutoProcess_Connection_Type == 2)
                    {
                        // RS485 path from registration: RS485 is checked, WiFi and retrofit are
                        // locked, and the type 2 popup pushed at the start is closed. The RS485
                        // search then starts by calling its click handler directly, as a tap
                        // would.
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C34-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "57\n";
                        this.Title_Block.IsVisible = true;
                        this.Block_picker.IsVisible = true;
                        this.CheckBox_rs485.IsChecked = true;
                        this.CheckBox_WiFi.IsEnabled = false;
                        this.CheckBox_WiFi.Color = Color.Gray;
                        this.CheckBox_RetroFit.IsEnabled = false;
                        this.CheckBox_RetroFit.Color = Color.Gray;
                        this.Title = Lang_Output[12] + " -- " + Lang_Output[33];

                        this.loading.IsRunning = false;
                        // Pops only the top popup, and only when one is open, so an empty stack is
                        // never popped.
                        if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
                        {
                            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);
                        }
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C35-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "58\n";

                        Btn_Search_485_Clicked(this, EventArgs.Empty);
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C36-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "59\n";

                    }
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "60\n";

                    if (Global.Enter_From_Registeration && WiFi_Control_Center.AutoProcess_Connection_Type == 3 && !Global.AutoProcess_Connection_Type_3_Notice)
                    {
                        // Type 3 waits ten seconds, one second at a time, with the block picker
                        // hidden. It then sets the notice flag, so the type 3 popup at the start
                        // and this wait are skipped on later passes, and closes the popup.
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C37-";
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "61\n";
                        this.Title_Block.IsVisible = false;
                        this.Block_picker.IsVisible = false;
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "62\n";
                        for (i = 0; i < 10; i++)
                        {
                            await Task.Delay(System.TimeSpan.FromSeconds(1));
                        }
                        Settings.Log_Item_8 = Settings.Log_Item_8 + "63\n";

                        Global.AutoProcess_Connection_Type_3_Notice = true;

                        if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
                        {
                            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);
                        }

                        Settings.Log_Item_8 = Settings.Log_Item_8 + "64\n";
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C38-";
                    }
                    if (Global.Enter_From_Registeration && WiFi_Control_Center.AutoProcess_Connection_Type == 1)
                    {
                        // Type 1 closes the popup it pushed at the start once the auto-fill above
                        // is done.
                        Settings.Log_Item_11 = Settings.Log_Item_11 + "C39-";
                        if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
                        {
                            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(false);
                        }
                    }
                    if (this.Is_Registered_Cloud)
                    {
                        // A collector already registered to the cloud gets all three connection
                        // boxes locked, overriding whatever the branches above enabled.
                        this.CheckBox_WiFi.IsEnabled = false;
                        this.CheckBox_WiFi.Color = Color.Gray;
                        this.CheckBox_rs485.IsEnabled = false;
                        this.CheckBox_rs485.Color = Color.Gray;
                        this.CheckBox_RetroFit.IsEnabled = false;
                        this.CheckBox_RetroFit.Color = Color.Gray;
                    }
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C40-";
                    MyConnection = null;
                }
                catch (Exception)
                {
                    // Any failure, including a Modbus read or a cloud request, ends the pass here
                    // with only a log marker. The UI keeps whatever state it had reached.
                    Settings.Log_Item_11 = Settings.Log_Item_11 + "C41-";
                    Settings.Log_Item_8 = Settings.Log_Item_8 + "65\n";
                }
                // Reached after both success and a caught exception, so the next call runs the
                // full sequence. The early returns clear this flag themselves because they skip
                // this line.
                this.Is_Onappearing = false;
                Settings.Log_Item_8 = Settings.Log_Item_8 + "66\n";
                Settings.Log_Item_11 = Settings.Log_Item_11 + "C42-";
            }
        }
    }
}
