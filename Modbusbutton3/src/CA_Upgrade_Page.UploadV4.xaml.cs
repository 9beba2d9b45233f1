/*
 * Drives a firmware upgrade of the connected device over TCP from this page. Confirm_Upgrade shows
 * a prompt in the selected language and starts Start_Upgrade. Start_Upgrade calls ProcessHex,
 * which runs five handshake steps in order (PID query, two boot requests, processor select, bank
 * select) and then UploadFirmwareTcp; CalcuHex follows only if ProcessHex returns 0. Start_Upgrade
 * then reads address 797 into Global.countrystate and, when engineer_mode is 0, repeats the
 * handshake and upload; otherwise it calls UpgradeProcedureTCP. UploadFirmwareTcp runs on a worker
 * thread, sends Global.bytesToSend in blocks of at most 512 bytes and posts its label updates to
 * the main thread, and Global.updating is cleared when ProcessHex or UploadFirmwareTcp reports a
 * failure.
 */
using Plugin.Geolocator;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ModernHttpClient;

namespace Modbusbutton3
{
    public partial class CA_Upgrade_Page : ContentPage
    {
        /// <summary>
        /// Being async void, this cannot be awaited by callers, and exceptions escaping it never
        /// reach them. It runs two phases in sequence: ProcessHex with CalcuHex, then a register
        /// read and either a second handshake and upload or UpgradeProcedureTCP.
        /// </summary>
        public async void Start_Upgrade()

        {
            try
            {
                // Clears the six status labels and shows the first progress text before any device
                // traffic.
                loading.IsRunning = true;
                Update.TextColor = Color.FromHex("33B9FF");
                Exceptshow1.Text = "";
                Exceptshow2.Text = "";
                Exceptshow3.Text = "";
                Exceptshow4.Text = "";
                Exceptshow5.Text = "";
                Exceptshow6.Text = "";
                Update.Text = "";
                Global.updating = true;
                Update.Text = Lang_Display[0];

                // ProcessHex returns 0 once all five steps pass and the upload call returns. It
                // returns 1 after it has already shown the failure alert. CalcuHex runs only after
                // a 0, and its result picks Lang_Display[1] or [31]; a ProcessHex failure ends
                // with Lang_Display[32] in Update.
                int result = await ProcessHex();
                if (result == 0)
                {
                    Update.Text = Lang_Output[14];
                    int result2 = await CalcuHex();
                    if (result2 == 0)
                    {
                        Update.Text = Lang_Display[1];
                        Global.updating = false;
                        loading.IsRunning = false;
                    }
                    else
                    {
                        Update.Text = Lang_Display[31];
                        Global.updating = false;
                        loading.IsRunning = false;
                    }
                }
                else
                {
                    Update.Text = Lang_Display[32];
                    Global.updating = false;
                    loading.IsRunning = false;
                }
            }
            catch (Exception)
            {
                Global.updating = false;
                loading.IsRunning = false;
            }
            // The indicator is stopped and restarted here because the second phase runs whatever
            // the outcome of the first phase.
            loading.IsRunning = false;
            loading.IsRunning = true;
            Update.TextColor = Color.FromHex("33B9FF");

            Global.run_test_Installer_SET();
            try
            {
                // Queries address 797 through RecieveAndCheck and converts the received data with
                // bytetovalue into Global.countrystate. If this throws, a retry alert is shown and
                // the method carries on.
                Modbus m3 = new Modbus();
                m3.RecieveAndCheck(1, 3, 797, 1);
                Global.countrystate = m3.bytetovalue(m3.recievedata, 1);
                Global.Refresh.Text = "REFRESH";
            }
            catch
            {
                await DisplayAlert("", lang.Lang_Display[UpGradeRetry], "ok");
            }

            // With engineer_mode 0, the same handshake and upload that ProcessHex performs are
            // repeated inline, preceded by a RecieveAndCheck at 1136. Any other value goes
            // straight to UpgradeProcedureTCP.
            if (Global.engineer_mode == 0)
            {
                try
                {
                    Modbus m0 = new Modbus();
                    m0.RecieveAndCheck(1, 4, 1136, 8);
                    Global.updating = true;
                    // Each step writes pass or fail text into its own label, Exceptshow1 to
                    // Exceptshow5 in order. A nonzero result throws updatefail, so the remaining
                    // steps are skipped.
                    if (await TCPGetPIDCmd(0) == 0)
                    {
                        Exceptshow1.Text = Lang_Display[33];
                    }
                    else
                    {
                        Exceptshow1.Text = Lang_Display[34];
                        throw updatefail;
                    }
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
                    // Waits 2000 ms synchronously between the second boot request and processor
                    // selection.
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

                        // The user must dismiss this alert before the upload begins.
                        await DisplayAlert("", Lang_Display[7], "ok");

                        loading.IsRunning = true;
                        Update.Text = Lang_Output[7];
                    }
                    else
                    {
                        Exceptshow5.Text = Lang_Display[42];
                        throw updatefail;
                    }
                    // UploadFirmwareTcp runs on a thread-pool thread, which is why it changes
                    // labels only through Device.BeginInvokeOnMainThread.
                    await Task.Run(() => UploadFirmwareTcp());
                }
                catch (Exception err)
                {
                    // When the caught object is the very instance held in ex, the page only stops
                    // the indicator and sets Global.JumpToService_flag. Any other exception gets
                    // one more PID query and, if that returns 0, a run of UpgradeProcedureTCP.
                    if (err == ex)
                    {
                        loading.IsRunning = false;
                        Global.JumpToService_flag = true;
                    }
                    else
                    {
                        try
                        {
                            if (await TCPGetPIDCmd(0) == 0)
                            {
                                await UpgradeProcedureTCP();
                            }
                            else
                            {
                                throw updatefail;
                            }
                        }
                        catch
                        {
                            // Reached when the retry's PID query fails or UpgradeProcedureTCP
                            // throws. It shows the failure alert and leaves the red failed status
                            // in Update.
                            Global.updating = false;
                            Global.updating = false;
                            await DisplayAlert(Lang_Display[16], Lang_Display[17], "OK");
                            Update.Text = Lang_Display[2];
                            Update.TextColor = Color.Red;
                            loading.IsRunning = false;
                        }
                    }
                }
            }
            else
            {
                Global.updating = true;
                // The loop body runs exactly once.
                for (int i = 0; i < 1; i++)
                {
                    Update.TextColor = Color.FromHex("33B9FF");
                    loading.IsRunning = true;
                    await UpgradeProcedureTCP();
                }
            }
        }

        /// <summary>
        /// Returns 0 when all five steps pass and the upload call completes. Any exception makes it
        /// return 1, after clearing Global.updating, showing the failure alert and setting the red
        /// status. Failures that UploadFirmwareTcp catches itself do not reach this catch.
        /// </summary>
        public async Task<int> ProcessHex()
        {
            Exceptshow1.Text = "";
            Exceptshow2.Text = "";
            Exceptshow3.Text = "";
            Exceptshow4.Text = "";
            Exceptshow5.Text = "";
            Exceptshow6.Text = "";
            try
            {
                if (await TCPGetPIDCmd(0) == 0)
                {
                    Exceptshow1.Text = Lang_Display[33];
                }
                else
                {
                    Exceptshow1.Text = Lang_Display[34];
                    throw updatefail;
                }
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

                    loading.IsRunning = true;

                    await DisplayAlert("", Lang_Display[7], "ok");

                    Update.Text = Lang_Output[7];
                }
                else
                {
                    Exceptshow5.Text = Lang_Display[42];
                    throw updatefail;
                }
                // Awaiting the Task.Run task means this returns only after the block loop and the
                // final urgdQueryTCP call finish.
                await Task.Run(() => UploadFirmwareTcp());
            }
            catch (Exception)
            {
                Global.updating = false;
                await DisplayAlert(Lang_Display[16], Lang_Display[17], "OK");

                Update.Text = Lang_Display[2];
                Update.TextColor = Color.Red;
                loading.IsRunning = false;
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Calls gosetting on a new Modbus instance, then waits for the user to dismiss a prompt
        /// chosen by Global.LanguageSet. Values 0 to 4 each have a prompt; any other value shows
        /// none. Start_Upgrade is then started without being awaited.
        /// </summary>
        public async void Confirm_Upgrade()
        {
            Update.Text = "";
            Modbus m = new Modbus();
            m.gosetting();

            if (Global.LanguageSet == 0)
            {
                await DisplayAlert("", "Press start to upgrade CA", "Start upgrade");

            }
            else if (Global.LanguageSet == 1)
            {
                await DisplayAlert("", "點開更新以開始更新CA", "更新");
            }
            else if (Global.LanguageSet == 2)
            {
                await DisplayAlert("", "Drücken Sie OK um das Update des CA zu starten", "OK");
            }
            else if (Global.LanguageSet == 3)
            {
                await DisplayAlert("", "Cliquez sur OK pour lancer la mise à jour", "OK");
            }
            else if (Global.LanguageSet == 4)
            {
                await DisplayAlert("", "Druk OK om CA update te starten", "OK");
            }
            Start_Upgrade();
        }

        /// <summary>
        /// Connects, sends a request frame and waits for a reply. It then hands the first
        /// Global.uploadlength bytes of Global.bytesToSend to firmware() block by block, and on
        /// completion asks urgdQueryTCP(9000) for the result. Any exception, including a failed
        /// connect, leads to a TCP reset attempt and an error message through do_thing_ex.
        /// </summary>
        private async Task UploadFirmwareTcp()
        {
            try
            {
                TcpClient TclientTest = new TcpClient();
                Modbus md = new Modbus();
                var remoteServerIp = IPAddress.Parse(Global.host);
                if (TclientTest.Connected == false)
                {
                    TclientTest = new TcpClient();
                    // BeginConnect is waited on for at most 1000 ms. If the client is still not
                    // connected, noconfGSM is thrown into the catch below.
                    var result = TclientTest.BeginConnect(remoteServerIp, Global.port, null, null);
                    result.AsyncWaitHandle.WaitOne(1000);
                }
                if (TclientTest.Connected == false)
                {
                    throw noconfGSM;
                }
                NetworkStream Read = TclientTest.GetStream();
                // NoDelay turns off Nagle's algorithm so small frames go out at once. The fixed
                // request frame passes through addcrc before it is written.
                TclientTest.NoDelay = true;
                byte[] byteBuffer = md.addcrc("10 00 0C 00 2C".ToByteArray());
                Read.Write(byteBuffer, 0, byteBuffer.Length);
                if (!Read.CanRead)
                    throw new Exception();
                while (TclientTest.Available < 1) ;
                // The loop above spins until at least one byte has arrived. Whatever is available
                // at that moment is read as the reply.
                byte[] frame = new byte[TclientTest.Available];

                Read.Read(frame, 0, frame.Length);
                byte[] download;
                md.UpGradeProgress(2, 10);
                // possize is the offset of the next block in Global.bytesToSend. Upgradeint counts
                // the bytes handed to firmware() so far.
                int readsizeall = Global.uploadlength;
                int possize = 0;
                int readsize = 512;
                Upgradeint = 0;

                // Blocks are at most 512 bytes and the last one takes the remainder. Example: 1300
                // bytes go as 512, 512 and 276. Each upload counts from zero.
                do
                {
                    if ((readsizeall - possize) > 512)
                    {
                        readsize = 512;
                        download = new byte[readsize];
                    }
                    else
                    {
                        readsize = readsizeall - possize;
                        download = new byte[readsize];
                    }
                    Array.Copy(Global.bytesToSend, possize, download, 0, readsize);
                    possize = possize + readsize;
                    if (possize == readsizeall)
                    {
                        Upgradeint = Upgradeint + download.Length;
                        // Example with uploadlength 1300: after the first block, 512 / 1300.1 ×
                        // 100 = 39.38, floored to 39. The added 0.1 keeps the divisor above zero
                        // when uploadlength is 0.
                        Upgradeprecent = (decimal)Upgradeint / (Global.uploadlength + 0.1m);
                        md.UpGradeProgress(2, 10);
                        Upgradeprecent = Upgradeprecent * 100;
                        Upgradeprecenttoint = Convert.ToInt32(Math.Floor(Upgradeprecent));
                        if (Upgradeprecenttoint > 100)
                        {
                            Upgradeprecenttoint = 100;
                        }
                        firmware(download, Upgradeint);
                    }
                    else
                    {
                        Upgradeint = Upgradeint + download.Length;
                        Upgradeprecent = (decimal)Upgradeint / (Global.uploadlength + 0.1m);
                        md.UpGradeProgress(2, 10);
                        Upgradeprecent = Upgradeprecent * 100;
                        Upgradeprecenttoint = Convert.ToInt32(Math.Floor(Upgradeprecent));
                        if (Upgradeprecenttoint > 100)
                        {
                            Upgradeprecenttoint = 100;
                        }
                        firmware(download, Upgradeint);
                    }
                    md.UpGradeProgress(2, 10);
                    // An abort resends the current block through firmware() and leaves the loop.
                    // The count, started at zero, stays below uploadlength, so the failure branch
                    // below runs.
                    if (Global.fileAbort == true)
                    {
                        firmware(download, Upgradeint);
                        break;
                    }
                    // After the last block, which the branch above has sent and counted, the
                    // percentage is shown and the loop ends.
                    if (possize >= readsizeall)
                    {
                        // With 1300 bytes the final figure is 1300 / 1300.1 × 100 = 99.99, floored
                        // to 99. The label gets 99% here and then 100% after the loop.
                        Upgradeprecent = (decimal)Upgradeint / (Global.uploadlength + 0.1m);
                        md.UpGradeProgress(2, 10);
                        Upgradeprecent = Upgradeprecent * 100;
                        Upgradeprecenttoint = Convert.ToInt32(Math.Floor(Upgradeprecent));
                        if (Upgradeprecenttoint > 100)
                        {
                            Upgradeprecenttoint = 100;
                        }
                        md.UpGradeProgress(2, 10);
                        Device.BeginInvokeOnMainThread(() => { Exceptshow6.Text = Upgradeprecenttoint.ToString() + "%"; });
                        break;
                    }
                } while (Upgradeint < (Global.uploadlength + 1));
                // 100% is posted whether the loop finished or was aborted; the check below decides
                // the outcome.
                Device.BeginInvokeOnMainThread(() => { Exceptshow6.Text = "100%"; });
                // Upgradeint reaches uploadlength only when every block was handed over.
                // urgdQueryTCP(9000) then decides the result, and a nonzero answer shows the same
                // failure alert and red status as an aborted upload.
                if (Upgradeint >= Global.uploadlength)
                {
                    Device.BeginInvokeOnMainThread(() => { Exceptshow6.Text = "100%"; });
                    md.UpGradeProgress(2, 10);
                    if (await urgdQueryTCP(9000) == 0)
                    {
                        return;
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(Lang_Display[16], Lang_Display[17], "OK");
                            Update.Text = Lang_Display[2];
                            Update.TextColor = Color.Red;
                            loading.IsRunning = false;
                            Global.updating = false;
                        });
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(Lang_Display[16], Lang_Display[17], "OK");
                        Update.Text = Lang_Display[2];
                        Update.TextColor = Color.Red;
                        loading.IsRunning = false;
                        Global.updating = false;
                    });
                }
            }
            catch (Exception ex)
            {

                // After a 50 ms pause, Modbushandle.TCPreSet is attempted, and any error from it
                // is ignored. Global.updating is then cleared, and Lang_Display[19] with the
                // exception text appended is shown through do_thing_ex.
                await System.Threading.Tasks.Task.Delay(50);
                try
                {
                    Modbushandle md = new Modbushandle();
                    await md.TCPreSet();
                }
                catch
                {

                }
                Global.updating = false;
                do_thing_ex(Lang_Display[19] + "\n" + ex.ToString(), false);
            }
        }
    }
}
