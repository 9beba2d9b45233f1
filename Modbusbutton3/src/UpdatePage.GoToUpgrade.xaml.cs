/*
 * Runs the firmware upgrade from the update page. It locks the pickers, clears six step labels and
 * probes the device over Modbus, reconnecting through WiFi_Control_Center if the probe throws.
 * Outside engineer mode it calls the TCP steps in order (product check, two boot requests,
 * processor select, bank select, then InteralProcTCP tries before BurningDataTCPProc), and the
 * first non-zero step result ends the sequence by throwing. A failed sequence gets one retry
 * through BurnProcessTCP; only if that also fails are the pickers unlocked and an alert shown. The
 * structs and enum below are value types of the same partial class.
 */
using System;
using Xamarin.Forms;
using XLabs.Forms;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Forms.Xaml;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace Modbusbutton3
{
    public partial class UpdatePage : ContentPage
    {        
        /*** Firmware Upgrade Function ***/
        public async Task GoForToUpgrade(object sender, EventArgs e)
        {
            // The spinner and status label stay on through the steps; Status is hidden again at
            // the end on paths that reach it.
            Loading_Upgrading.IsRunning = true;
            Status.IsVisible = true;
            Status.Text = Lang_Output[18];
            updateinv.IsVisible = false;            
            // The pickers are locked so model and type cannot change during the upgrade; only the
            // final failure branch re-enables them.
            Model_picker.IsEnabled = false;
            Type_picker.IsEnabled = false;
            Status.TextColor = Color.FromHex("33B9FF");
            // Six labels, one per step, are cleared so text from an earlier run does not remain.
            Exceptshow1.Text = "";
            Exceptshow2.Text = "";
            Exceptshow3.Text = "";
            Exceptshow4.Text = "";
            Exceptshow5.Text = "";
            Exceptshow6.Text = "";

            //For test Installer mode only (testinginstaller)
            Global.run_test_Installer_SET();
            
            // Set to 1 only when the probe read throws, which means the device gave no answer;
            // that triggers a reconnect before the steps.
            int No_response_Flagtest = 0;
            try
            {
                Modbus m = new Modbus();
                
                // The probe's received bytes also refresh Global.countrystate, and the refresh
                // label is reset once the read succeeds.
                m.RecieveAndCheck(1, 3, 797, 1);
                Global.countrystate = m.bytetovalue(m.recievedata, 1);
                Global.Refresh.Text = "REFRESH";
            }
            catch(Exception ex)
            {
                No_response_Flagtest = 1;
            }
            if (No_response_Flagtest == 1)
            {
                // The flag is set before and cleared after the awaited connect call.
                Global.RequestNetwork_Is_Working = true;
                WiFi_Control_Center con_UpGR = new WiFi_Control_Center();
                await con_UpGR.Connect_To_Inv();
                Global.RequestNetwork_Is_Working = false;
            }
            
            // Outside engineer mode the steps run one by one with a label for each. Engineer mode
            // runs BurnProcessTCP directly, without the register read or the product check.
            if (Global.engineer_mode == 0)
            {
                try
                {
                    Modbus m = new Modbus();
                    // If this read throws, control jumps to the catch below before Global.updating
                    // is set.
                    m.RecieveAndCheck(1, 4, 1136, 8);

                    Global.updating = true;

                    // A zero from TCPGetPIDCmd counts as a passed product check; Upgradeing_N2
                    // being true lets the sequence go on even when the check fails.
                    if (await TCPGetPIDCmd(0) == 0 || Upgradeing_N2 == true)
                    {
                        Exceptshow1.Text = Lang_Display[33];

                        // Each step follows one pattern: 0 writes the pass text into its label,
                        // anything else writes the fail text and throws updatefail, skipping every
                        // later step.
                        if (await ReqBoot1Tcp(0) == 0)
                        {
                            Exceptshow2.Text = Lang_Display[35];
                        }
                        else
                        {
                            Exceptshow2.Text = Lang_Display[36];
                            throw updatefail;
                        }
                        if (await ReqBoot2Tcp(0) == 0)
                        {
                            Exceptshow3.Text = Lang_Display[37];
                        }
                        else
                        {
                            Exceptshow3.Text = Lang_Display[38];
                            throw updatefail;
                        }

                        // Blocks for two seconds between the second boot request and processor
                        // select.
                        Task.Delay(2000).Wait();

                        if (await ProcessorSelectTCP(0) == 0)
                        {
                            Exceptshow4.Text = Lang_Display[39];
                        }
                        else
                        {
                            Exceptshow4.Text = Lang_Display[40];
                            throw updatefail;
                        }
                        if (await BankSelectTCP(0) == 0)
                        {
                            Exceptshow5.Text = Lang_Display[41];
                            Loading_Upgrading.IsRunning = true;
                            Status.IsVisible = true;
                            Status.Text = Lang_Output[18];
                            // The second assignment replaces the first, so Status shows
                            // Lang_Output[7] when burning starts.
                            Status.Text = Lang_Output[7];
                        }
                        else
                        {
                            Exceptshow5.Text = Lang_Display[42];
                            throw updatefail;
                        }

                        // The retry loop runs off the UI thread, and the success label updates are
                        // posted back with Device.BeginInvokeOnMainThread.
                        await Task.Run(async () =>
                        {
                            int tempper = 0;
                            // Each failed InteralProcTCP try adds one to tempper and waits three
                            // seconds. The first success waits three seconds, burns the data and
                            // leaves the loop. Example: with UpGradeRetry at 10 and every try
                            // failing, tempper ends at 10 and no failure is thrown.
                            for (int j = 0; j < UpGradeRetry; j++)
                            {
                                if (await InteralProcTCP(0, 2, 33) == 0)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Status.Text = Lang_Display[45];
                                        Exceptshow6.Text = Lang_Display[43];
                                    });

                                    Task.Delay(3000).Wait();
                                    await BurningDataTCPProc(0);
                                    break;
                                }
                                tempper = tempper + 1;
                                Task.Delay(3000).Wait();
                            }
                            // tempper counts only failed tries, so this branch needs at least 13
                            // of them; a success stops the count below that.
                            if (tempper > 12)
                            {
                                Exceptshow6.Text = Lang_Display[44];
                                Loading_Upgrading.IsRunning = false;
                                Status.IsVisible = false;
                                throw updatefail;
                            }
                        });
                    }
                    else
                    {
                        // 3 is the value of Result.Fail_PID in the enum below.
                        Upgrade_Result = 3;
                        Current_Inv.Text = Lang_Display[34];
                        Exceptshow1.Text = Lang_Display[34];
                        throw updatefail_PID;
                    }
                }
                catch (Exception err)
                {
                    // When the caught exception is the same object as ex, no retry is made and the
                    // page is flagged to jump to service. Every other exception, including
                    // updatefail, starts one retry through BurnProcessTCP.
                    if (err == ex)
                    {
                        Loading_Upgrading.IsRunning = false;
                        Status.IsVisible = false;
                        Global.JumpToService_flag = true;
                    }
                    else
                    {
                        try
                        {
                            // The retry repeats the product check first; unlike the first pass,
                            // Upgradeing_N2 is not consulted.
                            if (await TCPGetPIDCmd(0) == 0)
                            {
                                await BurnProcessTCP(0);
                            }
                            else
                                throw updatefail_PID;
                        }
                        catch (Exception er)
                        {
                            // Global.updating is cleared and the pickers are re-enabled only when
                            // the retry also fails.
                            Global.updating = false;

                            Model_picker.IsEnabled = true;
                            Type_picker.IsEnabled = true;
                            // DisplayAlert is awaited, so the status reset below runs only after
                            // the alert is dismissed.
                            await DisplayAlert(Lang_Display[16], Lang_Display[17], "OK");
                            
                            Status.Text = Lang_Display[2];
                            Status.TextColor = Color.Red;
                            Loading_Upgrading.IsRunning = false;
                            Status.IsVisible = false;
                        }
                    }
                }
            }
            else
            {
                // This branch sets Global.updating and never clears it in this method.
                Global.updating = true;

                // The body runs exactly once, with i at 0.
                for (int i = 0; i < 1; i++)
                {
                    Status.TextColor = Color.FromHex("33B9FF");
                    Loading_Upgrading.IsRunning = true;
                    Status.IsVisible = true;
                    Status.Text = Lang_Output[18];

                    await BurnProcessTCP(0);
                }
            }
            // Runs after success as well as after a handled failure.
            Status.IsVisible = false;
        }

        /// <summary>
        /// As a struct, HexInfo is copied on assignment or when passed by value, but the copies
        /// share the same Meta, HV and SV arrays.
        /// </summary>
        public struct HexInfo
        {
            public int[] Meta;
            public int ProductID;
            public int Processor;
            public String[] HV;
            public String[] SV;
            public String StartAddr;
            public String StopAddr;
            public int EraseSize;
            public int ProgSize;
            public String FillVal;
            public String CheckSum;
            public int Delay;
            public int DelayTemp;
            public int BR;
            public int TotalLength10;
            public int CRCSUM10;
            public int TotalLength20;
            public int CRCSUM20;
        }
        /// <summary>
        /// dataLen is stored apart from data, so nothing here keeps it equal to data.Length.
        /// </summary>
        public struct HexStruct
        {
            public int addr;
            public byte[] data;
            public int dataLen;
        }
        public struct SortedHex
        {
            public bool EraseBlock;
            public int addr;
            public byte[] data;
        }
        /// <summary>
        /// Carries the same address, bytes and length as HexStruct plus a NextAddr value.
        /// </summary>
        public struct BurnStruct
        {
            public int addr;
            public int NextAddr;
            public byte[] data;
            public int dataLen;
        }

        public struct PerSpace
        {
            public byte data;
        }

        /// <summary>
        /// Waiting is 0, so a field of this type that was never assigned reads as Waiting.
        /// </summary>
        private enum Result
        {
            Waiting = 0,
            Pass = 1,
            Fail = 2,
            Fail_PID = 3
        }



    }
}
