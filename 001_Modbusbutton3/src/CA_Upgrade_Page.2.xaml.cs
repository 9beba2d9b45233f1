using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using XLabs.Ioc;
using XLabs.Forms.Controls;
using Plugin.Connectivity;
using Plugin.Settings;
using Plugin.Connectivity.Abstractions;
using System.Runtime.CompilerServices;


namespace Modbusbutton3
{
	public partial class CA_Upgrade_Page : ContentPage
	{

		static string hostip ="192.168.50.1";
		static int port = 5001;


		public static bool PW_Input_Done = false;
		public static string Target_SSID = "";
		public static string PW = "";
		public static List<string> WiFi_Scan_SSID_List = new List<string> ();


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
			// This sets Text directly, so call it only on the main thread.
			Update.Text=Lang_Display[UpGradeRetry];
		}

		void Compress_OK()
		{
			Update.Text = Lang_Display[UpGradeRetry];
			Exceptshow6.Text = Lang_Display[43];
		}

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

		void UpgradeFinish()
		{
			Device.BeginInvokeOnMainThread(() =>
				{
					Update.Text = Lang_Display[UpGradeRetry];
					Exceptshow6.Text = Lang_Display[43];
				});
		}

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




			return 0;
		}

		private void Language_pickerSelectedIndexChanged(object sender, EventArgs e)
		{
			// The setting is stored before Change_Language runs, so the new choice is already in
			// place.
			Global.LanguageSet = Language_picker.SelectedIndex;

			Change_Language();

		}
//==========================================
//Clear UI
//==========================================

		void Clear_UI()
		{
			try{
				SL_Inv_Info.IsVisible = false;

				// Rows are numbered 1 to 30, and each needs Stack_, Checkbox_, Lb_SN_ and Status_
				// elements with that number. A missing one throws, and the catch below then leaves
				// the later rows, Lb_Upgrading_SN and Update unreset.
				for (int z = 1; z <= 30; z++)
				{
					StackLayout temp_layout = StackStart.FindByName<StackLayout>("Stack_" + z.ToString());
					temp_layout.IsVisible = false;
					// Every listed unit starts out selected after a clear.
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
