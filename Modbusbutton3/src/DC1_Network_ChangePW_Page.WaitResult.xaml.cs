/*
 * Polls the device at Global.DC1_IP every three seconds for the result of a password change and
 * deserializes the JSON reply into inv_result, which holds parallel id and result lists. A result
 * code of 0 keeps the polling going, and a code of 2 adds that id to failed_ID. The method returns
 * true once no code is 0 and no id failed. If ids failed, it shows an alert naming them and
 * returns false.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
  public partial class DC1_Network_ChangePW_Page : ContentPage
  {
		async Task<bool> Wait_Inv_Password_Revise_Result()
		{
			try
			{
				string losingslistwithcommastrailing = "";
				this.Inv_Password_Revise_Is_Done = false;
				while (this.Inv_Password_Revise_Is_Done != true)
				{
					await Task.Delay(TimeSpan.FromSeconds(3));
					// The flag is preset to true each round, and any 0 code clears it, so polling
					// continues.
					this.Inv_Password_Revise_Is_Done = true;
					// This is reset on every poll so that failures from earlier rounds are not
					// listed twice.
					this.failed_ID = "";
					losingslistwithcommastrailing = await Get_postreq("inv_change_pw_result", Global.DC1_IP);
					this.inv_result = JsonConvert.DeserializeObject<DC1_Network_ChangePW_Page.PW_Set_Result_Info>(losingslistwithcommastrailing);

					for (int i = 0; i < this.inv_result.id.Count; i++)
					{
						if (this.inv_result.result[i] == 0)
						{
							this.Inv_Password_Revise_Is_Done = false;

						}
						else if (this.inv_result.result[i] == 1)
						{


						}
						else if (this.inv_result.result[i] == 2)
						{
							this.failed_ID += this.inv_result.id[i].ToString() + ",";

						}
					}

					if (this.Inv_Password_Revise_Is_Done == true)
					{
						if (this.failed_ID.Length == 0)
						{


							return true;
						}
						else
						{
							// For example, failing ids 3 and 7 give "3,7,", which is trimmed to
							// "3,7" before it replaces xxx in Lang_Display[11].
							this.failed_ID = this.failed_ID.Substring(0, this.failed_ID.Length - 1);
							DisplayAlert("", this.Lang_Display[11].Replace("xxx", this.failed_ID), "OK");


							return false;
						}
					}



				}
				return true;
			}
			catch
			{
				// Any exception, such as an unparsable reply, gives false.
				return false;
			}
		}

  }
}
