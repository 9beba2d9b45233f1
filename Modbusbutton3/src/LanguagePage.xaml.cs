/*
 * Lets the user choose between two display languages, index 0 for English and 1 for Chinese,
 * through a picker. The constructor shows the picker at the stored Global.LanguageSet, records
 * this page and toolbar state in shared Global fields, then loads Lang_Output and Lang_Display
 * from the matching tables and sets the title. A picker change repeats that table choice, updates
 * the title and stores a language code in Settings.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguagePage : ContentPage
    {
        public LanguagePage()
        {
            InitializeComponent ();

			// Both switches below act only on 0 and 1; any other index leaves the working tables
			// as they were.
			Language_picker.SelectedIndex = Global.LanguageSet;

			Global.nowpage = 13;

			Global.Toolbar_ToHome.Icon = "switch_cloud.png";

			Global.count_HomeClicked = 1;

			switch (Global.LanguageSet)
			{
				case 0:
					FunctionTable.CopyString(Lang_EN, ref Lang_Output);
					FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
					break;
				case 1:
					FunctionTable.CopyString(Lang_CH, ref Lang_Output);
					FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
					break;
			}
			Change_Language();
        }

		string[] Lang_Output;
		string[] Lang_Display;
		/// <summary>
		/// Entries are looked up by position, so Lang_EN and Lang_CH keep the same order and the
		/// same 20 entries; index 19 is the language label in each.
		/// </summary>
		public string[] Lang_EN = {"CLOUD SERVER :",
			"INVERTER REGISTER (*item is required)",
			"Username:",
			"Enter Mail Address",
			"Password:",
			"6-16 characters",
			"Plant Name:",
			"3-16 characters",
			"Plant Type:",
			"Inv Count:",
			"Number: 1~80",
			"Tariff:",
			"Latitude:",
			"Longitude:",
			"MAIL SERVICE",
			"Recieve Email When Error Occurs",
			"Same As Username",
			"Enter Mail Address",
			"Enter Mail Address",
			"Language"};
		public string[] Lang_CH = {"雲端伺服器",
			"逆變器註冊(*為必要)",
			"使用者名稱:",
			"輸入Email",
			"密碼 :",
			"6-16字元",
			"案場名稱:",
			"3-16字元",
			"案場類型",
			"逆變器數量",
			"數目 :1~80",
			"費率:",
			"緯度:",
			"經度:",
			"送信服務",
			"發生錯誤時接收Email",
			"與用戶名相同",
			"輸入Email",
			"輸入Email",
			"語言"
		};            

		/// <summary>
		/// The two alert tables are parallel in the same way, with 13 entries each.
		/// </summary>
		public string[] Lang_EN_DisplayAlert = {
			"Format Error",
			"Have Illegal Char",
			"Please Re-check URL",
			"Illegal Length",
			"Please Choose A Server",
			"Success",
			"Read inverter data success",
			"Unable to read inverter data, please check wifi connection to inverter",
			"Cloud Register Info Has Been Changed",
			"Get Location Success",
			"Unable to get location, open GPS and try again later",
			"Cloud Setting Has been Changed",
			"Illegal Value"
		};
		public string[] Lang_CH_DisplayAlert = {
			"格式錯誤",
			"有非法字符",
			"請重新檢查格式",
			"非法長度",
			"請選擇一個服務器",
			"成功",
			"讀取逆變器數據成功",
			"無法讀取逆變器數據，請檢查WiFi連接到逆變器",
			"雲端註冊信息已經更改",
			"獲取位置成功",
			"無法獲取位置，打開GPS，稍後再試",
			"雲端設置已經更改",
			"非法值"
		};

		public void Change_Language() //更換語言
		{
			// With English loaded this gives "Language"; with Chinese, "語言".
			Title = Lang_Output[19];
		}        

		void TapHomePage (object sender, EventArgs args)
		{
		}

		private void Language_pickerSelectedIndexChanged(object sender, EventArgs e)
		{
			// Any exception from the table switch or the settings write is discarded without
			// notice.
			try
			{
                Global.LanguageSet = Language_picker.SelectedIndex;
                switch (Global.LanguageSet)
                {
                    case 0:
                        FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                        FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                        break;
                    case 1:
                        FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                        FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                        break;
                }
                Change_Language();

                // Any index other than 0 or 1 is stored as "EN".
                switch(Language_picker.SelectedIndex)
                {
                    case 0:
                        Settings.DisplayLanguage = "EN";
                        break;
                    case 1:
                        Settings.DisplayLanguage = "CH";
                        break;
                    default:
                        Settings.DisplayLanguage = "EN";
                        break;
                }
			}
			catch
			{
				// ignored
			}
		}
        protected override Boolean OnBackButtonPressed()
        {
			// Returning true consumes the hardware back press, so this page does not go back that
			// way.
			return true;
        }
    }
}
