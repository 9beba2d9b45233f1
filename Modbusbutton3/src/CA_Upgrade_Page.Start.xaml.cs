using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using XLabs.Ioc;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using Plugin.Connectivity;
using Plugin.Settings;
using Plugin.Connectivity.Abstractions;
using System.Runtime.CompilerServices;


namespace Modbusbutton3
{
	public partial class CA_Upgrade_Page : ContentPage
	{

		/// <summary>
		/// Kept static, so every instance of the page shares one host and one port value.
		/// </summary>
		static string hostip ="192.168.50.1";
		static int port = 5001;


		/// <summary>
		/// Public and static, so these values outlive a single page instance and can be read or set
		/// by any code that names the class; they start as false, empty strings and an empty list.
		/// </summary>
		public static bool PW_Input_Done = false;
		public static string Target_SSID = "";
		public static string PW = "";
		public static List<string> WiFi_Scan_SSID_List = new List<string> ();

		// The page's text tables are UpdatePage's (the same 31 and 49 entries); no Dutch tables
		// exist, so English stands in for LanguageSet 4.
		public string[] Lang_EN = UpdatePage.Lang_EN, Lang_CH = UpdatePage.Lang_CH, Lang_DE = UpdatePage.Lang_DE,
			Lang_FR = UpdatePage.Lang_FR, Lang_NL = UpdatePage.Lang_EN;
		public string[] Lang_EN_DisplayAlert = UpdatePage.Lang_EN_DisplayAlert, Lang_CH_DisplayAlert = UpdatePage.Lang_CH_DisplayAlert,
			Lang_DE_DisplayAlert = UpdatePage.Lang_DE_DisplayAlert, Lang_FR_DisplayAlert = UpdatePage.Lang_FR_DisplayAlert,
			Lang_NL_DisplayAlert = UpdatePage.Lang_EN_DisplayAlert;
		/// <summary>
		/// Both start as null, and the UI methods below index Lang_Display directly, so it must be
		/// filled before any of them runs.
		/// </summary>
		private string[] Lang_Output = null;
		private string[] Lang_Display = null;
		const int GetHex = 256;
		const int HexByte = 512;
		/// <summary>
		/// The value 15 is also used below as the index of the status text in Lang_Display.
		/// </summary>
		const int UpGradeRetry = 15;
		byte[] ModbusData = new byte[2048];
		int[] ProductID = new int[128];
		HexInfo myHexInfo;
		SortedHex[] sortHex = new SortedHex[10000];
		int SortHexLen;
		int HexSortLen;
		int totalTxLen = 0;
		int InterProcessRate = 0;
		int InterProcessRate_final = 0;
		int Model = 0;
		int Retry = 0;
		Label Current_Inv = new Label();
		Exception updatefail = new Exception("UpdateFail");
		Exception ex = new Exception("Wrong SN");
		Dictionary<string, string> Inv_SN_Pwd_Pair = new Dictionary<string, string>();

		/// <summary>
		/// InitializeComponent must run first so the named XAML controls exist before
		/// Change_Language is called.
		/// </summary>
		public CA_Upgrade_Page()
		{
			InitializeComponent();
			Change_Language();
		}


		protected override void OnAppearing()
		{
			
			base.OnAppearing();

		}

//=================================================================================================
//UI handling
//=================================================================================================

		//==============================================
		//multiple-board upgrading procedure

		void UpgradeStart()
		{
			Update.Text=Lang_Display[UpGradeRetry];
		}

		void Compress_OK()
		{
			Update.Text = Lang_Display[UpGradeRetry];
			Exceptshow6.Text = Lang_Display[43];
		}

		/// <summary>
		/// Sets the same two texts as Compress_OK, so the two outcomes look the same on screen.
		/// </summary>
		void Compress_NG()
		{
			Update.Text = Lang_Display[UpGradeRetry];
			Exceptshow6.Text = Lang_Display[43];
		}




		void Final_Wait_For_Connect()
		{
			Update.Text = Lang_Display[45];
			Exceptshow6.Text = Lang_Display[43];
		}

		/// <summary>
		/// Posts the label changes to the UI thread, so this can be called from a background task;
		/// the methods above set labels directly and must run on the UI thread.
		/// </summary>
		void UpgradeFinish()
		{
			Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[UpGradeRetry];
					Exceptshow6.Text = Lang_Display[43];
				});
		}

		/// <summary>
		/// Shows the same status texts as UpgradeFinish; the body awaits nothing.
		/// </summary>
		public async void Gotowifi_Clicked(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[UpGradeRetry];
					Exceptshow6.Text = Lang_Display[43];
				});
		}


		//==============================================
		public async  Task<int> test_internet()
		{




			// Returns 0 without awaiting, so the task completes at once.
			return 0;
		}

		private void Language_pickerSelectedIndexChanged(object sender, EventArgs e)
		{
			// The index is stored in Global.LanguageSet before Change_Language runs; a
			// SelectedIndex of -1 (no selection) is stored as it is.
			Global.LanguageSet = Language_picker.SelectedIndex;

			Change_Language();

		}
//==========================================
//Clear UI
//==========================================

		void Clear_UI()
		{
			// Any exception, such as a null from FindByName for a missing row, is swallowed, so
			// later rows and the two labels after the loop stay unchanged.
			try{
				SL_Inv_Info.IsVisible = false;

				// Rows are found by name, Stack_1 through Stack_30 with matching Checkbox_, Lb_SN_
				// and Status_ controls; each row is hidden, rechecked and emptied, and its status
				// color is reset.
				for (int z = 1; z <= 30; z++)
				{
					StackLayout temp_layout = StackStart.FindByName<StackLayout>("Stack_" + z.ToString());
					temp_layout.IsVisible = false;
					StackStart.FindByName<CheckBox>("Checkbox_" + z.ToString()).Checked = true;
					StackStart.FindByName<Label>("Lb_SN_" + z.ToString()).Text = "";
					Label temp_label = StackStart.FindByName<Label>("Status_" + z.ToString());
					temp_label.Text = "";
					temp_label.TextColor = Color.FromHex("#0086FF");
				}

				Lb_Upgrading_SN.Text = "";
				Update.Text = "";

			}catch{
			}
		}

		//==============================================
		async void Btn_Select_Target_Clicked(object sender, EventArgs e)
		{

		}


		void Checkbox_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
		{
		}
	}
}
