// Members of SettingPage that stay out of the build (listed in Modbusbutton3.csproj and README.md):
// OnAppearing of another app (Global.Language as a name, Append_Language, CheckAndRunOperation);
// ReadAll, of another app (Setting_Type, Country_Select, Global_Class, BT_Check exist nowhere), whose
// job Read_Single_Phase_Model does; and repeats of Show_UI and test_inverter (SettingPage.Appearing holds the
// fuller ones; Get_Model_Name serves only this Show_UI).
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
	public partial class SettingPage : ContentPage
	{
        /// <summary>
        /// Sets the language suffix, runs the global check off the UI thread, then chooses the
        /// display table and the output table by language. Any language outside the four names
        /// leaves Append_Language, Lang_Display and Lang_Output as they were.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();


            if (Global.Language == "Japanese")
            {
                Global.Append_Language = "_JP";
            }
            else if (Global.Language == "English")
            {
                Global.Append_Language = "_EN";
            }
            else if (Global.Language == "French")
            {
                Global.Append_Language = "_FR";
            }
            else if (Global.Language == "German")
            {
                Global.Append_Language = "_DE";
            }
            // Task.Factory.StartNew runs CheckAndRunOperation on a pool thread. Awaiting it holds
            // back the table choice below until the check returns.
            await Task.Factory.StartNew(() => Global.CheckAndRunOperation());


            // Lang_Genelate takes entry 0 of each table in the order EN, FR, DE, JP. Every case
            // stores this same array in Lang_Output, so only Lang_Display differs between
            // languages.
            string[] Lang_Genelate = { Lang_EN[0], Lang_FR[0], Lang_DE[0], Lang_JP[0] };
            switch (Global.Language)
            {
                case "English":
                    Lang_Display = Lang_EN;//OK
                    Lang_Output = Lang_Genelate;
                    break;
                case "French":
                    Lang_Display = Lang_FR;//OK
                    Lang_Output = Lang_Genelate;
                    break;
                case "German":
                    Lang_Display = Lang_DE;//OK
                    Lang_Output = Lang_Genelate;
                    break;
                case "Japanese":
                    Lang_Display = Lang_JP;//OK
                    Lang_Output = Lang_Genelate;
                    break;
            }
        }
        public async void ReadAll()
        {
            try
            {
                // The EU read runs unless Setting_Type is 9 and Country_Select is neither 13 nor
                // 14. For example, Setting_Type 9 with Country_Select 5 takes the JP branch, while
                // Setting_Type 9 with 13 takes the EU one.
                if (((Setting_Type != 9) || (Country_Select == 13) || (Country_Select == 14))) //非單相JP
                {
                    Read_Single_Phase_EU_Model();
                }
                else //單相JP
                {
                    Read_Single_Phase_JP_Model();
                }
            }
            catch (Exception ex)
            {
                // Any exception clears ReportException and runs BT_Check; the exception itself is
                // dropped.
                Global_Class.ReportException = false;
                BT_Check();

            }
        }
		async Task Show_UI()
		{
			Debug.WriteLine("processing get");
			Model_Name.Text = await Get_Model_Name();
			Serial_No.Text = Global.serial_no_text.Text;
			// Substring(0,10) keeps the first ten characters. A name shorter than ten throws
			// ArgumentOutOfRangeException.
			Model_Name.Text = Model_Name.Text.Substring(0,10);

			// Each of the three model names runs the installer setup and hides US_Only.
			// Get_Model_Name returns a fixed ten-character name, which matches this first test.
			if(Model_Name.Text  == "DVSF22AU6T") SingleJP_Installman_Installer();
			if(Model_Name.Text  == "DVSF22AU6T") US_Only.IsVisible = false;
			if(Model_Name.Text  == "DVSF22AU8T") SingleJP_Installman_Installer();
			if(Model_Name.Text  == "DVSF22AU8T") US_Only.IsVisible = false;
			if(Model_Name.Text  == "DVSF22AV6T") SingleJP_Installman_Installer();
			if(Model_Name.Text  == "DVSF22AV6T") US_Only.IsVisible = false;
		}


		async Task<string> Get_Model_Name()
		{
			return "DVSF22AU6T";
		}


		public async Task<int> test_inverter()
		{
			
			// The lambda stores a new Modbus in con and reads the scale factor on a pool thread.
			// Any exception there is caught inside the lambda.
			await Task.Run(() =>

				{
				try
				{
					
						con = new Modbus();
						Read_Scale_Factor();
						return 1;
				}
				catch
				{
					
						return 0;
				}
			    }

			);

			return 0;

		}
	}
}
