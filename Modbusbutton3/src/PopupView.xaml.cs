/*
 * Shows a localized password popup that sets the app's permission level. The constructor picks one
 * of five label sets by Global.LanguageSet and applies it to the page. The login handler compares
 * the typed text with two fixed codes. Depending on the code and Global.Main_Entry, it either
 * shows the refusal label or sets Global.permission, closes the popup and replaces the main page.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupView : PopupPage
    {
        string[] Lang_Output;
        /// <summary>
        /// Fills the four labels by position, so each language array must keep the order password,
        /// status, login, cancel and hold at least four entries.
        /// </summary>
        void Change_Language()
        {
            password.Text = Lang_Output[0];
            permission_status.Text = Lang_Output[1];
            login.Text = Lang_Output[2];
            cancel.Text = Lang_Output[3];
        }
        public string[] Lang_EN = {
            "PASSWORD",
            "You don't have permission",
            "Login",
            "Cancel"
        };
        public string[] Lang_CH = {
            "權限密碼",
            "無權限進入此頁面",
            "登入",
            "取消"
        };
        public string[] Lang_DE = {
            "PASSWORT",
            "You don't have permission",
            "Anmelden",
            "Abbrechen"
        };
        public string[] Lang_FR = {
            "Mot de passe",
            "You don't have permission",
            "Connexion",
            "Annuler"
        };
        public string[] Lang_JP = {
            "パスワード",
            "パスワードエラー",
            "ログイン",
            "キャンセル"
        };
        public PopupView()
        {
            InitializeComponent();
            // Only values 0 to 4 are handled here, and Change_Language reads Lang_Output right
            // after the switch, so it must have been set by then.
            switch (Global.LanguageSet)
            {
                case 0:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    break;
                case 1:
                    FunctionTable.CopyString(Lang_CH, ref Lang_Output);
                    break;
                case 2:
                    FunctionTable.CopyString(Lang_DE, ref Lang_Output);
                    break;
                case 3:
                    FunctionTable.CopyString(Lang_FR, ref Lang_Output);
                    break;
                case 4:
                    FunctionTable.CopyString(Lang_JP, ref Lang_Output);
                    break;
            }
            Change_Language();
        }
        public static int authority_num;

        /// <summary>
        /// Close Action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Handle_Clicked(object sender, EventArgs e)
        {
            // Closes the top popup without touching Global.permission or the main page.
            PopupNavigation.PopAsync();
        }
        async void page_Clicked(object sender, System.EventArgs e)
        {
            // The first code grants level 2 from any entry point. The second code grants level 1
            // except from entry 7. Any other text grants level 0 only when the entry point is not
            // 5, 6, 7 or 8, and otherwise shows the refusal label.
            switch (ins_pw.Text)
            {
                case "4613": //standard user
                    // Disabling the button before the await stops a second tap from running the
                    // login again while the popup closes; permission is set before the new
                    // MainPage is built.
                    login.IsEnabled = false; //disable button
                    Global.permission = 2; //standard
                    // Checking the stack count avoids popping when the popup has already been
                    // removed.
                    if (PopupNavigation.PopupStack.Count > 0)
                    {
                        await PopupNavigation.PopAsync(false);
                    }
                    Application.Current.MainPage = new MainPage();
                    break;
                case "5555": //maintainer user
                    if (Global.Main_Entry == 7) //click USB icon
                    {
                        permission_status.IsVisible = true; //show invalid password
                    }
                    else
                    {
                        login.IsEnabled = false; //disable button
                        Global.permission = 1; //maintainer
                        if (PopupNavigation.PopupStack.Count > 0)
                        {
                            await PopupNavigation.PopAsync(false);
                        }
                        Application.Current.MainPage = new MainPage();
                    }
                    break;
                default:
                    if (Global.Main_Entry == 7 || Global.Main_Entry == 5 || Global.Main_Entry == 8) //click USB icon or maintainer key
                    {
                        permission_status.IsVisible = true; //show invalid password
                    }
                    else if (Global.Main_Entry == 6) //click installer icon
                    {
                        permission_status.IsVisible = true; //show invalid password
                    }
                    else 
                    {
                        login.IsEnabled = false; //disable button
                        Global.permission = 0; //viewer only
                        if (PopupNavigation.PopupStack.Count > 0)
                        {
                            await PopupNavigation.PopAsync(false);
                        }
                        Application.Current.MainPage = new MainPage();
                    }
                    break;
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so the popup can only be left through
        /// its own buttons.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
