/*
 * Runs a firmware upgrade from this page in stages. It first reads the connected device's model
 * value and stops with a localized alert if that value matches none of GetHex, 257 or 4352, or if
 * the read throws. It then prepares the image with ProcessHex and CalcuHex, reads a country value
 * into Global, and, unless engineer mode is set, runs a fixed handshake (PID, two boot requests,
 * processor and bank selection) before UpgradeProcedureTCP. Progress shows in Update and the
 * Exceptshow labels. Global.updating is set around the stages.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;

namespace Modbusbutton3
{
    public partial class CA_Upgrade_Page : ContentPage
    {
        /// <summary>
        /// Because the method is async void, callers cannot await it and get control back at its
        /// first await.
        /// </summary>
        public async void Upgrade_flash()
        {
            try
            {
                Modbus Modbus = new Modbus();
                // Any exception from this read or the decode below goes to the catch block, which
                // shows the connection alert instead of the model alert.
                Modbus.RecieveAndCheck(1, 3, 25338, 1);
                Model = Modbus.bytetovalue(Modbus.recievedata, 1);
                if (Model != GetHex && Model != 257 && Model != 4352)
                {
                    // Only language indexes 0 to 4 have text. Any other value shows no alert, but
                    // the method still returns.
                    if (Global.LanguageSet == 0)
                    {
                        await DisplayAlert("", "This APP only support for M6~10A/H3~5A/H5A222 model!", "ok");
                    }
                    else if (Global.LanguageSet == 1)
                    {
                        await DisplayAlert("", "此APP僅支援M6~10A/H3~5A/H5A222的機種做使用!", "ok");
                    }
                    else if (Global.LanguageSet == 2)
                    {
                        await DisplayAlert("", "Modell: H3~5A/H5A222/M6~10A!", "ok");
                    }
                    else if (Global.LanguageSet == 3)
                    {
                        await DisplayAlert("", "Modèle : H3~5A/H5A222/M6~10A!", "ok");
                    }
                    else if (Global.LanguageSet == 4)
                    {
                        await DisplayAlert("", "Model: H3~5A/H5A222/M6~10A!", "ok");
                    }
                    return;
                }
            }
            catch
            {
                if (Global.LanguageSet == 0)
                {
                    await DisplayAlert("", "Please check if mobile phone is well connected to the inverter.", "ok");
                }
                else if (Global.LanguageSet == 1)
                {
                    await DisplayAlert("", "請連接逆變器", "OK");
                }
                else if (Global.LanguageSet == 2)
                {
                    await DisplayAlert("", "Bitte überprüfen Sie, ob Ihr Smartphone mit dem Wechselrichter korrekt verbunden ist.", "ok");
                }
                else if (Global.LanguageSet == 3)
                {
                    await DisplayAlert("", "Veuillez vérifier que votre onduleur est bien connecté à l'onduleur selectionné", "ok");
                }
                else if (Global.LanguageSet == 4)
                {
                    await DisplayAlert("", "Check uw mobiel voor status connectie met inverter", "ok");
                }
                return;
            }

            try
            {
                // Clears the status labels so that results from an earlier run do not mix with
                // this one.
                loading.IsRunning = true;
                Update.TextColor = Color.FromHex("33B9FF");

                Exceptshow1.Text = "";
                Exceptshow2.Text = "";
                Exceptshow3.Text = ""; Exceptshow4.Text = "";
                Exceptshow5.Text = ""; Exceptshow6.Text = "";
                Update.Text = "";

                // Every branch of the preparation block, including its catch, sets Global.updating
                // back to false.
                Global.updating = true;

                Update.Text = Lang_Display[0];
                // CalcuHex runs only when ProcessHex returns 0. A nonzero result from ProcessHex
                // shows Lang_Display[32], and from CalcuHex shows Lang_Display[31]. Whatever the
                // result, execution continues into the stages below.
                if ((await ProcessHex()) == 0)
                {
                    Update.Text = Lang_Output[14];

                    if ((await CalcuHex()) == 0)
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
            loading.IsRunning = false;
            loading.IsRunning = true;
            Update.TextColor = Color.FromHex("33B9FF");
            Global.run_test_Installer_SET();
            // If this read fails, the empty catch leaves Global.countrystate with its previous
            // value and the menu text unchanged.
            try
            {
                Modbus Modbus = new Modbus();
                Modbus.RecieveAndCheck(1, 3, 0x31D, 1);
                Global.countrystate = Modbus.bytetovalue(Modbus.recievedata, 1);

                ((MenuItem)Global.Refresh).Text = "REFRESH";
            }
            catch
            {

            }
            // When engineer_mode is 0, the staged handshake runs. Any other value goes straight to
            // UpgradeProcedureTCP.
            if (Global.engineer_mode == 0)
            {
                try
                {
                    Modbus c1 = new Modbus();

                    // The read's data is not used here; only a thrown exception matters, because
                    // it sends control to the catch below.
                    c1.RecieveAndCheck(1, 4, 1136, 8);
                    Global.updating = true;
                    // Each step must return 0. On success, its text goes into the matching
                    // Exceptshow label. Otherwise the failure text is shown and updatefail is
                    // thrown, so the later steps are skipped.
                    if ((await TCPGetPIDCmd(0)) == 0)
                    {
                        Exceptshow1.Text = Lang_Display[33];
                    }
                    else
                    {
                        Exceptshow1.Text = Lang_Display[34];
                        throw updatefail;
                    }
                    if ((await ReqBoot1Tcp(0)) == 0)
                    {
                        Exceptshow2.Text = Lang_Display[35];
                    }
                    else
                    {
                        Exceptshow2.Text = Lang_Display[36];
                        throw updatefail;
                    }
                    if ((await ReqBoot2Tcp(0)) == 0)
                    {
                        Exceptshow3.Text = Lang_Display[37];
                    }
                    else
                    {
                        Exceptshow3.Text = Lang_Display[38];
                        throw updatefail;
                    }

                    // Waits two seconds synchronously, blocking the calling thread, before
                    // processor selection.
                    Task.Delay(2000).Wait();
                    if ((await ProcessorSelectTCP(0)) == 0)
                    {
                        Exceptshow4.Text = Lang_Display[39];
                    }
                    else
                    {
                        Exceptshow4.Text = Lang_Display[40];
                        throw updatefail;
                    }
                    if ((await BankSelectTCP(0)) == 0)
                    {
                        Exceptshow5.Text = Lang_Display[41];

                        // Restarts the spinner and shows Lang_Output[7] just before the long
                        // transfer.
                        loading.IsRunning = true;
                        Update.Text = Lang_Output[7];
                    }
                    else
                    {
                        Exceptshow5.Text = Lang_Display[42];
                        throw updatefail;
                    }

                    // UpgradeProcedureTCP runs on a thread-pool task. An exception it throws comes
                    // back at this await and lands in the catch below.
                    await Task.Run(async delegate
                    {
                        await UpgradeProcedureTCP();
                    });
                }
                catch (Exception m)
                {
                    // This is a reference comparison, so only the exact object held in ex takes
                    // this branch. That branch sets JumpToService_flag and makes no retry.
                    if (m == ex)
                    {
                        loading.IsRunning = false;
                        Global.JumpToService_flag = true;
                    }
                    else
                    {
                        // Any other exception, including updatefail, leads to one retry. The retry
                        // resends the PID command, then calls UpgradeProcedureTCP directly on the
                        // current context, without the boot, processor and bank steps.
                        try
                        {
                            if ((await TCPGetPIDCmd(0)) == 0)
                            {
                                await UpgradeProcedureTCP();
                            }
                            else
                                throw updatefail;
                        }
                        catch (Exception)
                        {
                            // Reached only if the retry's PID command or transfer throws. It
                            // clears the flag, shows the alert, and leaves Update with a red
                            // failure message.
                            Global.updating = false;
                            Global.updating = false;

                            // The user sees this only when the retry itself fails.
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
                // In engineer mode no handshake is sent. The loop body runs exactly once.
                Global.updating = true;
                for (int j = 0; j < 1; j++)
                {
                    Update.TextColor = Color.FromHex("33B9FF");
                    loading.IsRunning = true;
                    await UpgradeProcedureTCP();
                }
            }
        }
    }
}
