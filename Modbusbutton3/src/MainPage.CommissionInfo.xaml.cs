/*
 * Reads an inverter's commissioning details over a Modbus link and stores them in the
 * Global.Inv_Commisssion_Info entry for the given index. Fetch_Commissoin_Info sends its reads in
 * a fixed order through one Modbus object and decodes each reply from recievedata right after its
 * request. From those replies it builds the model type, firmware version, a 33-entry country mask
 * list, two ASCII names, a hex MAC and an id. An exception before the assignments leaves the
 * stored record unchanged and shows the exception text in an alert.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// inverterIndex only selects the storage slot, because every read here uses the same
        /// arguments regardless of it.
        /// </summary>
        public async Task Fetch_Commissoin_Info(int inverterIndex)
        {
            try
            {
                string strmodelname = "";
                int intcountrymask = 1;
                string strmac = "";
                int intfw_ver = 0;
                int intmodel_type = 0;
                string strmodel_name = "";
                List<int> Country_Mask = new List<int>();
                Modbus Rs485 = new Modbus();
                Rs485.RecieveAndCheck(1, 3, 25338, 1);
                if (!Rs485.FormatCheck) throw new Exception("Bad reply format for register 25338");
                intmodel_type = Rs485.bytetovalue(Rs485.recievedata, 1); //25338
                Rs485.RecieveAndCheck(1, 4, 40963, 1);
                if (!Rs485.FormatCheck) throw new Exception("Bad reply format for register 40963");
                intfw_ver = Rs485.bytetovalue(Rs485.recievedata, 1); //40963
                // Runs 33 times (0 to 32), one register each. A malformed or failed reply adds 0
                // instead of aborting, so the list always holds 33 entries in register order.
                for (int i = 0; i <= 32; i++)
                {
                    try
                    {
                        Rs485.RecieveAndCheck(1, 4, (ushort)(41269 + i), 1);
                        if (Rs485.FormatCheck)
                        {
                            // Combines reply bytes 3 and 4 high byte first, so bytes 0x01 and 0x02
                            // give 258.
                            Country_Mask.Add(Rs485.recievedata[3] * 256 + Rs485.recievedata[4]);
                        }
                        else
                        {
                            Country_Mask.Add(0);
                        }
                    }
                    catch
                    {
                        Country_Mask.Add(0);
                    }
                }
                Rs485.RecieveAndCheck(1, 3, 44032, 8); //44032
                if (!Rs485.FormatCheck) throw new Exception("Bad reply format for register 44032");
                // The eight registers fill 16 bytes at indices 3 to 18. Zero bytes are dropped,
                // but reading continues past them.
                for (int i = 3; i <= 18; i++)
                {
                    if (Rs485.recievedata[i] != 0)
                    {
                        strmodel_name = strmodel_name + ASCII.Chr(Rs485.recievedata[i]);
                    }
                }
                strmac = "";
                Rs485.RecieveAndCheck(1, 3, 60441, 3); //60441
                if (!Rs485.FormatCheck) throw new Exception("Bad reply format for register 60441");
                // The six bytes become twelve uppercase hex digits with no separators, so bytes
                // 0x0A and 0xFF contribute "0AFF".
                strmac = strmac + Rs485.recievedata[3].ToString("X2") + Rs485.recievedata[4].ToString("X2") + Rs485.recievedata[5].ToString("X2") + Rs485.recievedata[6].ToString("X2") + Rs485.recievedata[7].ToString("X2") + Rs485.recievedata[8].ToString("X2");

                Rs485.RecieveAndCheck(1, 4, 1136, 8); //1136
                if (!Rs485.FormatCheck) throw new Exception("Bad reply format for register 1136");
                // Unlike the loop above, the first zero byte ends the name, and bytes equal to 165
                // are skipped.
                for (int i = 3; i <= 18; i++)
                {
                    if (Rs485.recievedata[i] == 0)
                    {
                        break;
                    }
                    if (Rs485.recievedata[i] != 165)
                    {
                        strmodelname = strmodelname + ASCII.Chr(Rs485.recievedata[i]);
                    }
                }

                Rs485.RecieveAndCheck(1, 3, 48163, 1); //48163
                intcountrymask = Rs485.bytetovalue(Rs485.recievedata, 1);

                // These assignments run only after every read above has finished without throwing,
                // so a fetch that fails partway never writes a partial record.
                Global.Inv_Commisssion_Info[inverterIndex].id = intcountrymask;
                Global.Inv_Commisssion_Info[inverterIndex].SSID = "Delta-" + strmodelname;
                Global.Inv_Commisssion_Info[inverterIndex].FW_Ver = intfw_ver;
                Global.Inv_Commisssion_Info[inverterIndex].Model_Type = intmodel_type;
                Global.Inv_Commisssion_Info[inverterIndex].Model_Name = strmodel_name;
                Global.Inv_Commisssion_Info[inverterIndex].Country_Mask = Country_Mask;

                // Register_Result and New_Password are reset on each completed fetch.
                Global.Inv_Commisssion_Info[inverterIndex].Register_Result = -1;
                Global.Inv_Commisssion_Info[inverterIndex].Mac = strmac;

                Global.Inv_Commisssion_Info[inverterIndex].New_Password = "";
            }
            catch (Exception ex)
            {
                DisplayAlert("Fetch_Commissoin_Info()", ex.ToString(), "OK");
            }
        }
    }
}
