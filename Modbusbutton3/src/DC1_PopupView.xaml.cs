/*
 * A password popup that shows its labels in the language chosen by Global.LanguageSet and turns
 * the entered text into a permission level in Global.permission. The constructor copies one
 * language array into Lang_Output, then Change_Language writes its four entries to the labels. On
 * login, the entered text is matched against fixed strings. Depending on Global.Main_Entry, it
 * either shows permission_status and leaves the popup open, or sets a level, closes open popups
 * and calls Open_Main_Page to replace the app's main page.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_PopupView : Rg.Plugins.Popup.Pages.PopupPage
	{
		/// <summary>
		/// Change_Language reads indices 0 to 3, so each language array needs at least four entries
		/// in that order.
		/// </summary>
		string[] Lang_Output;       //宣告一容器儲存切換語系後的值
		public static int authority_num;

		void Change_Language()          //更換語系用
		{
			password.Text = Lang_Output[0];
			permission_status.Text = Lang_Output[1];
			login.Text = Lang_Output[2];
			cancel.Text = Lang_Output[3];
		}

		/// <summary>
		/// Adding a language needs a new array in the same order plus a case in the constructor's
		/// switch.
		/// </summary>
		public string[] Lang_EN = new string[] //語系容器-英文
		{
			"PASSWORD",
			"You have no access authorization.",
			"Login",
			"Cancel"
		};

		public string[] Lang_CH = new string[]  //語系容器-中文
		{
			"PASSWORD",
			"You have no access authorization.",
			"Login",
			"Cancel"
		};

		public string[] Lang_DE = new string[]  //語系容器-德語
		{
			"PASSWORT",
			"Sie haben keine Zugriffsberechtigung.",
			"Anmelden",
			"Abbrechen"
		};
		public string[] Lang_FR = new string[]  //語系容器-法語
		{
			"Mot de passe",
			"Vous n'avez pas d'autorisation d'accès.",
			"Connexion",
			"Annuler"
		};
		public string[] Lang_JP = new string[]  //語系容器-日文
		{
			"パスワード",
			"パスワードエラー",
			"ログイン",
			"キャンセル"
		};

		public DC1_PopupView()      //產生Popuppage的物件
		{
			InitializeComponent();  //初始化元件使用以符合xaml檔案要求
			// Any value outside 0 to 4 falls to the default case and gets English, and
			// Change_Language runs only after the labels exist and Lang_Output is filled.
			switch (Global.LanguageSet) //依據全域變數- 語言狀態設定語系容器的值
			{
				case 0: FunctionTable.CopyString(Lang_EN, ref Lang_Output); break;
				case 1: FunctionTable.CopyString(Lang_CH, ref Lang_Output); break;
				case 2: FunctionTable.CopyString(Lang_DE, ref Lang_Output); break;
				case 3: FunctionTable.CopyString(Lang_FR, ref Lang_Output); break;
				case 4: FunctionTable.CopyString(Lang_JP, ref Lang_Output); break;
				default: FunctionTable.CopyString(Lang_EN, ref Lang_Output); break;
			}
			Change_Language(); //將所有文字帶入目前語系
		}

		private void Handle_Clicked(object sender, EventArgs e)     //按下cancel動作後執行
		{
			// The permission level is left as it was.
			PopupNavigation.PopAsync();     //隱藏popuppage
		}

		private async void page_Clicked(object sender, EventArgs e)
		{
			switch (ins_pw.Text)    //按下login動作後執行
			{
				case "<LEVEL2_PASSCODE>":
					// Disabling the button before the await stops a second tap from running this
					// handler again while the pop is pending.
					login.IsEnabled = false;
					Global.permission = 2;
					login.IsEnabled = false;
					// The check skips the pop when the stack is empty.
					if (PopupNavigation.PopupStack.Count > 0)   //如果popnavigation還有頁面則繼續關閉
						await PopupNavigation.PopAsync(false);
					Open_Main_Page();  //將主畫面換成Mainpage
					break;

				case "<LEVEL4_PASSCODE>":
					login.IsEnabled = false;
					Global.permission = 4;
					login.IsEnabled = false;
					if (PopupNavigation.PopupStack.Count > 0)
						await PopupNavigation.PopAsync(false);
					Open_Main_Page();
					break;

				// This level is granted only when Global.Is_SELRARIA_Maker is true; otherwise the
				// refusal text appears and the popup stays open.
				case "<LEVEL3_PASSCODE>":
					if (Global.Is_SELRARIA_Maker)
					{
						login.IsEnabled = false;
						Global.permission = 3;
						login.IsEnabled = false;
						if (PopupNavigation.PopupStack.Count > 0)
							await PopupNavigation.PopAsync(false);
						Open_Main_Page();
					}
					else permission_status.IsVisible = true;
					break;

				case "<LEVEL1_PASSCODE>":
					// Entry 3 refuses level 1.
					if (Global.Main_Entry == 3)
						permission_status.IsVisible = true;
					else
					{
						login.IsEnabled = false;
						Global.permission = 1;
						if (PopupNavigation.PopupStack.Count > 0)
							await PopupNavigation.PopAsync(false);
						Open_Main_Page();
					}
					break;

				// Any other text, empty included, is refused for entries 3, 4 and 6; for example,
				// entry 2 with a wrong password gets permission 0 and nowpage 4.
				default:   //如果沒有密碼符合輸入
					if (Global.Main_Entry == 3 || Global.Main_Entry == 4 || Global.Main_Entry == 6)
					{
						permission_status.IsVisible = true;
					}
					else
					{
						login.IsEnabled = false;
						Global.permission = 0;
						if (PopupNavigation.PopupStack.Count > 0)
							await PopupNavigation.PopAsync(false);
						Open_Main_Page();
					}
					break;
			}
		}

		/// <summary>
		/// Replaces the main page with a new DC1_MainPage, which reopens the page of Global.nowpage: the
		/// section of the entry that opened this popup (Global.Main_Entry 2 network, 3 maintenance, 4 DRM0,
		/// 6 grid setting).
		/// </summary>
		static void Open_Main_Page()
		{
			// An entry other than 2, 3, 4 or 6 leaves Global.nowpage unchanged.
			switch (Global.Main_Entry)
			{
				case 2: Global.nowpage = 4; break;
				case 3: Global.nowpage = 7; break;
				case 4: Global.nowpage = 12; break;
				case 6: Global.nowpage = 6; break;
			}
			App.Current.MainPage = new DC1_MainPage();
		}

		protected override bool OnBackButtonPressed()           //按下手機返回鍵動作
		{
			//需要關閉Popup需點按close按鈕。
			//如果你想要點back也要關閉popup，請return false即可。
			return true;
		}
	}
}
