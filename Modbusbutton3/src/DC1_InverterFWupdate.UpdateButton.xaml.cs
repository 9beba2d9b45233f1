/*
 * Runs a firmware update for a group of inverters from one button press and shows per-inverter
 * progress in up to 32 status rows. The handler first checks the inverter link, opening the WiFi
 * device picker and waiting for it to close if the check fails. It then takes the model of the
 * first checked row and collects the ID of every row with that same model. It sends the upgrade
 * settings, the hex file and the run command in that order, then polls the upgrade status until no
 * inverter is still in progress. An exception outside the per-inverter polling marks the rows as
 * failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;

namespace Modbusbutton3
{
    public partial class DC1_InverterFWupdate : ContentPage
    {
        /// <summary>
        /// Row controls are found by a name built from a prefix field plus a 1-based index, so the
        /// checkbox, ID label, status label and stack of one row must share the same index.
        /// </summary>
        async void update_button_Clicked(object sender, EventArgs e)
        {
            // Resets all 32 rows first so rows left over from an earlier run with more inverters
            // do not stay visible.
            for (int i = 1; i <= 32; i++)
            {
                StackStart.FindByName<StackLayout>(stack_update + i).IsVisible = false;
                StackStart.FindByName<Label>(update_status + i).TextColor = Color.Brown;
                StackStart.FindByName<Label>(update_status + i).Text = Lang_Output[10];
            }
            Global.updateflag = false;
            reapeatask = true;

            List<int> list_inv_link = new List<int>();
            Set_ID_List = new List<string>();

            inv_id_burn_now = 0;
            try
            {
                update_activicy.IsVisible = true;
                loading_update.IsRunning = true;
                // A nonzero result counts as no link. The code then polls once a second until
                // Is_Selecting_Device turns false and continues without checking what was
                // selected.
                if (await Inv_Alive_Check() != 0)
                {
                    await DisplayAlert("", Lang_Display[0], "ok");
                    update_activicy.IsVisible = false;
                    loading_update.IsRunning = false;
                    WiFi_Control_Center.Scan_Target = 1;//with ID Scan
                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                    while (WiFi_Control_Center.Is_Selecting_Device)
                        await Task.Delay(TimeSpan.FromSeconds(1));
                }

                //select inverter
                for (int i = 1; i < countcheck; i++)
                {
                    // Only the first checked row decides the group, and the break ends the scan.
                    // Example: rows 1 to 3 with models A, B, A and only row 3 checked give the IDs
                    // of rows 1 and 3.
                    if (StackStart.FindByName<CheckBox>(checkbox + i).IsChecked)
                    {
                        model_temp = modelall_list[i - 1];

                        for (int j = 1; j < countcheck; j++)
                        {
                            Label readlabel;
                            readlabel = StackStart.FindByName<Label>(invid + j);
                            if (model_temp == modelall_list[j - 1])
                            {
                                // An ID text is kept once, so status rows and status array entries
                                // are addressed by position in this list.
                                if (!Set_ID_List.Contains(readlabel.Text))
                                    Set_ID_List.Add(readlabel.Text);
                            }
                        }
                        break;
                    }
                }

                string inv_data_string = await Get_Inverter_Info();
                inv_data = JsonConvert.DeserializeObject<Inverter_Info>(inv_data_string);

                // If no row was checked, Set_ID_List is empty and Set_ID_List[0] below throws into
                // the outer catch.
                string model = model_temp; //string
                // Uses the firmware version entry of the first inverter to upgrade. An ID missing
                // from the collector's list throws and lands in the outer catch.
                int fw1 = inv_data.fw1v[inv_data.id_list.IndexOf(int.Parse(Set_ID_List[0]))];
                // IDs are parsed from label text, so a non-numeric label throws into the outer
                // catch.
                List<int> inv_IDs = Enumerable.Select(Set_ID_List, int.Parse).ToList();
                // The order is required as written: settings first, then the file through
                // ModelCheck, then the run command.
                await Inv_Upgrade_Set("inv_upgrade", model, fw1, inv_IDs);

                //send and run
                await ModelCheck(ByteArrayFile, "test.hex");

                await Inv_Upgrade_Run("inv_runupgrade");

                //顯示進度
                for (int i = 1; i <= Set_ID_List.Count; i++)
                {
                    StackStart.FindByName<StackLayout>(stack_update + i).IsVisible = true;
                    Label labelremind = StackStart.FindByName<Label>(update_status + i);
                    labelremind.TextColor = Color.Brown;
                    labelremind.Text = Lang_Output[0] + " : " + Set_ID_List[i - 1] + "     " + Lang_Output[10];
                }
                await Task.Delay(TimeSpan.FromSeconds(10));//once go 1% to 8% spend more than 5 seconds.
                reapeatask = true;

                // Each pass first assumes every inverter is done and resets the position counter.
                // Any inverter still in progress sets reapeatask again, which causes another full
                // pass over the list.
                while (reapeatask)
                {
                    reapeatask = false; // 預設爲每台update完成，
                    inv_id_burn_now = 0;

                    for (int i = 1; i <= Set_ID_List.Count; i++)
                    {
                        Label readlabel;
                        readlabel = StackStart.FindByName<Label>(update_status + i);
                        readlabel.TextColor = Color.FromHex("#0086ff");
                        inv_id_burn_now += 1;

                        try
                        {
                            string get_status_message = await Get_Upgrade_Status();
                            // A raw reply of "-1" or "-2" triggers a link check and a single
                            // retry. Whatever the retry returns is parsed as it is.
                            if (string.Compare(get_status_message, "-1") == 0 || string.Compare(get_status_message, "-2") == 0)
                            {
                                if (await Inv_Alive_Check() != 0)
                                {
                                    await DisplayAlert("", Lang_Display[0], "ok");
                                    update_activicy.IsVisible = false;
                                    loading_update.IsRunning = false;
                                    WiFi_Control_Center.Scan_Target = 1;//with ID Scan
                                    await Navigation.PushPopupAsync(new WiFi_Control_Center());
                                    while (WiFi_Control_Center.Is_Selecting_Device)
                                        await Task.Delay(TimeSpan.FromSeconds(1));
                                }

                                get_status_message = await Get_Upgrade_Status();

                            }

                            update_status_data = JsonConvert.DeserializeObject<Status_Info>(get_status_message);

                            // Status 2, status 3 and percent -2 are final, and anything else
                            // counts as still running. Example: status 1 with percent 40 forces
                            // another pass, while status 2 does not.
                            if (update_status_data.status[inv_id_burn_now - 1] != 2 && update_status_data.status[inv_id_burn_now - 1] != 3 && update_status_data.percent[inv_id_burn_now - 1] != -2)
                                reapeatask = true;

                            //停下來要燒
                            if (update_status_data.status[inv_id_burn_now - 1] == 3)
                            {
                                readlabel.TextColor = Color.Red;
                                readlabel.Text = "ID:" + Set_ID_List[inv_id_burn_now - 1] + " " + Lang_Output[11];
                                continue;
                            }
                            readlabel.Text = Lang_Output[14] + Set_ID_List[inv_id_burn_now - 1] + "     " + update_status_data.percent[inv_id_burn_now - 1] + "%";

                            //燒成功
                            if (((update_status_data.progress[inv_id_burn_now - 1] == 7) && (update_status_data.status[inv_id_burn_now - 1] == 2))
                                || ((update_status_data.progress[inv_id_burn_now - 1] == 8) && (update_status_data.status[inv_id_burn_now - 1] == 2))
                                || ((update_status_data.progress[inv_id_burn_now - 1] == 11) && (update_status_data.status[inv_id_burn_now - 1] == 2)))
                            {
                                readlabel.TextColor = Color.Green;
                                readlabel.Text = "ID:" + Set_ID_List[inv_id_burn_now - 1] + " " + Lang_Output[12];
                                continue;
                            }
                            //燒失敗
                            if (update_status_data.percent[inv_id_burn_now - 1] == -2)
                            {
                                readlabel.TextColor = Color.Red;
                                readlabel.Text = "ID:" + Set_ID_List[inv_id_burn_now - 1] + " " + Lang_Output[11];
                                continue;
                            }
                        }
                        catch (Exception)
                        {
                            readlabel.TextColor = Color.Red;
                            readlabel.Text = "ID:" + Set_ID_List[inv_id_burn_now - 1] + " " + Lang_Output[11];
                            continue;
                        }

                        // This wait is reached only when no branch above ran continue, so
                        // inverters that already show a final label add no delay.
                        await Task.Delay(TimeSpan.FromSeconds(2));//每台間都要等
                        readlabel = null;
                    }
                }
                update_activicy.IsVisible = false;
                loading_update.IsRunning = false;
            }
            catch //主流程
            {
                update_activicy.IsVisible = false;
                loading_update.IsRunning = false;
                reapeatask = false;
                for (int i = 1; i < countcheck; i++)
                {
                    reapeatask = true;
                    Label readlabel = StackStart.FindByName<Label>(update_status + i);
                    readlabel.TextColor = Color.Red;
                    readlabel.Text = Lang_Output[11];
                }
            }
        }

        /// <summary>
        /// Groups values for a hex image in one value type. Copying the struct shares the Meta, HV
        /// and SV arrays rather than duplicating them.
        /// </summary>
        public struct HexInfo
        {
            public int[] Meta;
            public int ProductID;
            public int Processor;
            public string[] HV;
            public string[] SV;
            public string StartAddr;
            public string StopAddr;
            public int EraseSize;
            public int ProgSize;
            public string FillVal;
            public string CheckSum;
            public int Delay;
            public int DelayTemp;
            public int BR;
            public int TotalLength10;
            public int CRCSUM10;
            public int TotalLength20;
            public int CRCSUM20;
        }

        /// <summary>
        /// Pairs a start address with a byte array and a separately stored length count.
        /// </summary>
        public struct HexStruct
        {
            public int addr;
            public byte[] data;
            public int dataLen;
        }

        /// <summary>
        /// Pairs an address and bytes like HexStruct, but carries an EraseBlock flag instead of a
        /// length.
        /// </summary>
        public struct SortedHex
        {
            public Boolean EraseBlock;
            public int addr;
            public byte[] data;
        }

        /// <summary>
        /// Wraps a single byte in a value type.
        /// </summary>
        public struct PerSpace
        {
            public byte data;
        }
    }
}
