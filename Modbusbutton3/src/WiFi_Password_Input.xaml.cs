/*
 * Shows a popup that asks for a password in one of three modes, chosen in the constructor. If a
 * cloud password is being changed, it asks for a new one. If the target SSID is "4G", it shows
 * mobile-data instructions without a password box. Otherwise it asks for a device Wi-Fi password.
 * The constructor first fills Lang_Output from the table for the current language and then fills
 * and hides labels by index. Next and Cancel hand their result to other code through static fields
 * on this class, Global and WiFi_Control_Center, close the popup and clear Is_Waiting_User, which
 * the constructor set.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Android.Content;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WiFi_Password_Input : PopupPage
    {
        public static bool Is_Connecting_To_Router = false;
        /// <summary>
        /// Holds the typed text after Next, or the sentinel "XXX_Try_Another_XXX" after Cancel.
        /// Because it is static, it keeps its value after the popup closes.
        /// </summary>
        public static string Input_Pwd = "";

        /// <summary>
        /// Stays null until Change_Language runs, so any read by UI index before that would fail.
        /// </summary>
        private string[] Lang_Output;

        /// <summary>
        /// Every language table must keep 18 entries, indices 0 to 17, in the same order as the UI
        /// enum. Adding or moving a line shifts every later label.
        /// </summary>
        public string[] Lang_EN = new string[]
        {
            "Please enter the password from:",
            "Please carry out the following instructions:",
            "1. Disable the 'Mobile Data(3G/4G)' option in the system settings of your mobile device. ",
            "2. Switch on Wi-Fi on your mobile device.",
            "3. Enter the password.",
            "Please carry out the following instructions:",
            "1. The 'Mobile Data(3G/4G)' option in the system settings of your mobile device is enabled.",
            "2. Wi-Fi on your mobile device is turned off.",
            "Click",
            "Here",
            "to turn off",
            "Please turn off mobile data(4G/3G) in the system page.",
            "Please enter your new password from:",
            "The password must have 8 to 16 characters (Aa-Zz or 0-9).", 
            "2. Clear the SSID record if it is already remembered by phone. Also please turn off and turn on the Wi-Fi",
            "Click",
            "Here",
            "to set wifi"
        };

        public string[] Lang_CH = new string[]
       {
            "請輸入此裝置的密碼: ",
            "請參照以下操作流程:",
            "1. 關閉行動網路(3G/4G)，這是由於Android/iOS的系統安全性需求.",
            "2. 開啟您的裝置的Wi-Fi功能.",
            "3. 輸入密碼.",
            "請參照以下操作流程:",
            "1. 開啟您的裝置的行動網路(3G/4G)功能.",
            "2. 關閉您的裝置的Wi-Fi功能，這是由於Android/iOS的系統安全性需求.",
            "點擊",
            "此處",
            "以關閉",
            "請於手機系統頁面關閉行動網路(3G/4G).",
            "請輸入此雲端帳號的新密碼:",
            "密碼長度必須為8至16個字元(Aa-Zz or 0-9).", 
            "2. 若此SSID已被系統記錄, 請清除該記錄, 另外也請關閉並再重啟Wi-Fi",
            "點擊",
            "此處",
            "以設定WiFi"
        };

        public string[] Lang_DE = new string[]
       {
            "Bitte geben Sie das Passwort ein für:",
            "Bitte führen Sie die folgenden Anweisungen aus:",
            "1. Deaktivieren Sie die Option 'Mobile Daten(3G/4G)' in den Systemeinstellungen Ihres Mobilgeräts. Dies ist aufgrund der Systemberechtigungsrichtlinien von Android & iOS.",
            "2. Schalten Sie WLAN (Wi-Fi) auf Ihrem Mobilgerät ein.",
            "3. Geben Sie das Passwort ein.",
            "Bitte führen Sie die folgenden Anweisungen aus:",
            "1. Die Option 'Mobile Daten(3G/4G)' in den Systemeinstellungen Ihres Mobilgeräts ist aktiviert..",
            "2. WLAN (Wi-Fi) auf Ihrem Mobilgerät ist ausgeschaltet. Dies ist aufgrund der Systemberechtigungsrichtlinien von Android & iOS notwendig.",
            "Zum Ausschalten",
            "hier",
            "klicken.",
            "Please turn off mobile data(4G/3G) in the system page.",
            "Please enter your new password from:",
            "Das Passwort muss 8 bis 16 Zeichen (Aa-Zz oder 0-9) lang sein.",  
            "2. Clear the SSID record if it is already remembered by phone. Also please turn off and turn on the Wi-Fi",
            "Click",
            "Here",
            "to set wifi"
        };

        public string[] Lang_FR = new string[]
       {
            "Veuillez entrer le mot de passe de :",
            "Veuillez suivre les instructions suivantes :",
            "1. Désactivez l'option 'Données mobiles(3G/4G)' dans les paramètres système de votre appareil mobile. Ceci est nécessaire en raison des politiques de permission système d'Android et d'iOS.",
            "2. Activez le Wi-Fi sur votre appareil mobile.",
            "3. Assurez vous d'utilser le bon mot de passe.",
            "Veuillez suivre les instructions suivantes :",
            "1. Activez les données mobiles(3G/4G) manuellement.",
            "2. Desactivez le Wi-Fi manuellement. (Ceci est rendu obligatoire en raison de la politique de confidentialité des systèmes Android et iOS).",
            "Cliquez",
            "ici",
            "pour éteindre.",
            "Veuillez désactiver les données mobiles (4G/3G) dans la page du système.",
            "Please enter your new password from:",
            "Le mot de passe doit contenir de 8 à 16 caractères (Aa-Zz ou 0-9).", 
            "2. Clear the SSID record if it is already remembered by phone. Also please turn off and turn on the Wi-Fi",
            "Click",
            "Here",
            "to set wifi"
        };

        public string[] Lang_JP = new string[]
       {
            "Please enter the password from:",
            "Please carry out the following instructions:",
            "1. Disable the 'Mobile Data(3G/4G)' option in the system settings of your mobile device.",
            "2. Switch on Wi-Fi on your mobile device.",
            "3. Enter the password.",
            "Please carry out the following instructions:",
            "1. The 'Mobile Data(3G/4G)' option in the system settings of your mobile device is enabled.",
            "2. Wi-Fi on your mobile device is turned off. ",
            "Click",
            "Here",
            "to turn off",
            "Please turn off mobile data(4G/3G) in the system page.",
            "Please enter your new password from:",
            "パスワードは、8字以上16字以内で設定ください。",  
            "2. Clear the SSID record if it is already remembered by phone. Also please turn off and turn on the Wi-Fi",
            "Click",
            "Here",
            "to set wifi"
        };

        /// <summary>
        /// Picks a table from Global.LanguageSet: 0 is EN, 1 is CH, 2 is DE, 3 is FR and 4 is JP.
        /// Any other value, including negative ones, falls back to English.
        /// </summary>
        public void Change_Language()
        {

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
                default:
                    FunctionTable.CopyString(Lang_EN, ref Lang_Output);
                    break;
            }
        }

        /// <summary>
        /// Each value is an index into Lang_Output. Index 14 replaces index 3 as the third device
        /// warning on Android API 29 and above.
        /// </summary>
        private enum UI
        {
            Please_Input_PW = 0,
            Warning_Message_Device_1 = 1,
            Warning_Message_Device_2 = 2,
            Warning_Message_Device_3 = 3,
            Warning_Message_Device_4 = 4,
            Warning_Message_4G_1 = 5,
            Warning_Message_4G_2 = 6,
            Warning_Message_4G_3 = 7,
            Go_To_Setting_1 = 8,
            Go_To_Setting_2 = 9,
            Go_To_Setting_3 = 10,
            Please_turn_off_4G = 11,
            Please_Enter_New_PW = 12,
            InValid_Cloud_PW = 13,
            Warning_Message_Device_3_Android10 = 14,
            Go_WiFi_Setting_1 = 15,
            Go_WiFi_Setting_2 = 16,
            Go_WiFi_Setting_3 = 17,
        }

        public static bool Is_Waiting_User = false;

        public WiFi_Password_Input()
        {
            // Raised as soon as the popup is built and cleared only at the end of the Next or
            // Cancel handlers.
            Is_Waiting_User = true;
            // The i1 to i14 markers appended to Settings.Log_Item_Scan trace how far the popup
            // got, which is useful when a later step never runs.
            Settings.Log_Item_Scan += "\nWiFi_Password_Input ---\n";
            InitializeComponent();
            // Together with OnBackButtonPressed returning true, this stops the popup from closing
            // on a background tap or the back key. The user has to use the buttons.
            CloseWhenBackgroundIsClicked = false;

            // Must run before any Lang_Output lookup below.
            Change_Language();

            Settings.Log_Item_Scan += "i1 -";

            // In cloud mode, every warning, both settings links and Cancel are hidden, so Next is
            // the only way forward. Is_Typing_New_Cloud_Password stays true until a password
            // passes the length check.
            if (Global.Is_Changing_Cloud_Password == true)
            {
                Label_Title.IsVisible = true;
                // Shows the new-password prompt followed by the cloud account e-mail from
                // Settings.Cloud_Email.
                this.Label_Title.Text = Lang_Output[(int)UI.Please_Enter_New_PW] + Settings.Cloud_Email;
                Label_Warning_1.IsVisible = false;
                Label_Warning_2.IsVisible = false; 
                Stack_Go_To_Setting.IsVisible = false;
                Stack_Go_WiFi_Setting.IsVisible = false;
                Label_Space.IsVisible = false;
                Label_Warning_3.IsVisible = false;
                Label_Warning_4.IsVisible = false;
                Button_Cancel.IsVisible = false;
                Global.Is_Typing_New_Cloud_Password = true;
            }
            else
            {
                // "4G" is a special Target_Update_SSID value, not a real network name. This branch
                // only tells the user to enable mobile data and turn Wi-Fi off, and it hides the
                // password entry and both settings links.
                if (WiFi_Control_Center.Target_Update_SSID == "4G")
                {
                    Settings.Log_Item_Scan += "i2 -";

                    Label_Title.IsVisible = false;

                    Label_Warning_1.Text = Lang_Output[(int)UI.Warning_Message_4G_1];
                    Label_Warning_2.Text = Lang_Output[(int)UI.Warning_Message_4G_2];
                    Label_Warning_3.Text = Lang_Output[(int)UI.Warning_Message_4G_3];


                    Label_Warning_2.FontSize = 14;

                    // Label 4 is blanked because the 4G instructions use only three lines.
                    Label_Warning_4.Text = "";


                    Entry_Password.IsVisible = false;
                    Stack_Go_To_Setting.IsVisible = false;
                    Stack_Go_WiFi_Setting.IsVisible = false;

                    Settings.Log_Item_Scan += "i3 -";
                }
                else
                {
                    Settings.Log_Item_Scan += "i4 -";

                    Label_Warning_1.Text = Lang_Output[(int)UI.Warning_Message_Device_1];

                    Label_Warning_2.Text = Lang_Output[(int)UI.Warning_Message_Device_2];

                    // SdkInt 29 is Android 10. There, the third line tells the user to clear the
                    // remembered SSID and toggle Wi-Fi, and it is shown in red.
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
                    {
                        Label_Warning_3.Text = Lang_Output[(int)UI.Warning_Message_Device_3_Android10];
                        Label_Warning_3.TextColor = Color.Red;

                    }
                    else
                    {
                        Label_Warning_3.Text = Lang_Output[(int)UI.Warning_Message_Device_3];

                    }

                    Label_Warning_2.FontSize = 15;
                    Label_Warning_2.FontAttributes = FontAttributes.Bold;

                    Label_Warning_4.Text = Lang_Output[(int)UI.Warning_Message_Device_4];

                    Label_Title.IsVisible = true;
                    // For SSID "ABC" in English, the title reads "Please enter the password
                    // from:ABC : ".
                    this.Label_Title.Text = Lang_Output[(int)UI.Please_Input_PW] + WiFi_Control_Center.Target_Update_SSID + " : ";

                    // Both settings links appear only in the device-password branch. The 4G and
                    // cloud branches hide them.
                    Stack_Go_To_Setting.IsVisible = true;
                    Stack_Go_WiFi_Setting.IsVisible = true;
                    Label_Stack_Go_To_Setting_1.Text = Lang_Output[(int)UI.Go_To_Setting_1];
                    Label_Stack_Go_To_Setting_2.Text = Lang_Output[(int)UI.Go_To_Setting_2];
                    Label_Stack_Go_To_Setting_3.Text = Lang_Output[(int)UI.Go_To_Setting_3];
                    Label_Stack_Go_WiFi_Setting_1.Text = Lang_Output[(int)UI.Go_WiFi_Setting_1];
                    Label_Stack_Go_WiFi_Setting_2.Text = Lang_Output[(int)UI.Go_WiFi_Setting_2];
                    Label_Stack_Go_WiFi_Setting_3.Text = Lang_Output[(int)UI.Go_WiFi_Setting_3];
                    Settings.Log_Item_Scan += "i5 -";
                }
            }

            Settings.Log_Item_Scan += "i6 -";
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the popup stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Settings.Log_Item_Scan += "i7 -";
            return true;
        }

        /// <summary>
        /// Chooses among three outcomes. A cloud password for "DC1" is checked against a
        /// 30-character limit. Any other cloud device uses 15. A device Wi-Fi password is passed to
        /// WiFi_Control_Center without any check.
        /// </summary>
        private async void Button_Next_Clicked(object sender, EventArgs e)
        {
            // Stored before branching, so Input_Pwd holds the typed text even when the cloud check
            // later rejects it.
            Input_Pwd = Entry_Password.Text;
            Error_Msg.IsVisible = false;
            if (Global.Is_Changing_Cloud_Password == true)
            {
                // String.Compare returns 0 only for an exact, case-sensitive match with "DC1".
                if (String.Compare(Global.Which_Device_Is_Changing_Cloud_Password, "DC1") == 0)
                {
                    // The limit applies to the encoded form. For example, "ab+c" becomes "ab%2Bc",
                    // which has length 6 and passes.
                    var result = await Check_Pwd_Validity(Entry_Password.Text, 30);

                    if(result.Item1)
                    {
                        Global.Cloud_New_Password = Entry_Password.Text;
                        // Global keeps both forms: Cloud_New_Password holds the raw text and
                        // Cloud_New_Password_Transferred holds the percent-encoded text.
                        Global.Cloud_New_Password_Transferred = result.Item2;
                        Global.Is_Typing_New_Cloud_Password = false;
                        // Pops only when a popup is on the Rg.Plugins.Popup stack, so the handler
                        // does not pop an empty stack.
                        if (PopupNavigation.PopupStack.Count != 0)
                        {
                            await PopupNavigation.PopAsync(false);
                        }
                    }
                    else
                    {
                        // The popup stays open to show the length message. The Is_Waiting_User
                        // reset at the end of this handler still runs on this path.
                        Error_Msg.IsVisible = true;
                        Error_Msg.Text = Lang_Output[(int)UI.InValid_Cloud_PW];
                    }
                }
                else
                {
                    var result = await Check_Pwd_Validity(Entry_Password.Text, 15);
                    if (result.Item1)
                    {
                        Global.Cloud_New_Password = Entry_Password.Text;
                        Global.Cloud_New_Password_Transferred = result.Item2;
                        Global.Is_Typing_New_Cloud_Password = false;
                        if (PopupNavigation.PopupStack.Count != 0)
                        {
                            await PopupNavigation.PopAsync(false);
                        }
                    }
                    else
                    {
                        Error_Msg.IsVisible = true;
                        Error_Msg.Text = Lang_Output[(int)UI.InValid_Cloud_PW];
                    }
                }
            }
            else
            {
                Settings.Log_Item_Scan += "i8 -";
                // The password and Check_SSID = true are set before the popup closes, so they are
                // in place by the time PopAsync runs.
                WiFi_Control_Center.Update_Password = Entry_Password.Text;
                WiFi_Control_Center.Check_SSID = true;
                Settings.Log_Item_Scan += "i9 -";
                
                if (PopupNavigation.PopupStack.Count != 0)
                    await PopupNavigation.PopAsync(false);
                Settings.Log_Item_Scan += "i10 -";
            }

            // Reached on every path of this handler, whether the popup closed or not.
            Is_Waiting_User = false;
        }

        /// <summary>
        /// Tells the Wi-Fi flow to skip this network. It writes the sentinel to both password
        /// fields and sets Check_SSID to false, which undoes any true value left from an earlier
        /// Next.
        /// </summary>
        private async void Button_Cancel_Clicked(object sender, EventArgs e)
        {

            Settings.Log_Item_Scan += "i11 -";

            // Code that reads Input_Pwd or Update_Password can match this literal to tell a cancel
            // from a real password.
            Input_Pwd = "XXX_Try_Another_XXX";
            WiFi_Control_Center.Update_Password = "XXX_Try_Another_XXX";
            WiFi_Control_Center.Check_SSID = false;

            Settings.Log_Item_Scan += "i12 -";
            
            if (PopupNavigation.PopupStack.Count != 0)
                await PopupNavigation.PopAsync(false);
            Settings.Log_Item_Scan += "i13 -";

            Is_Waiting_User = false;
        }

        /// <summary>
        /// First shows an alert asking the user to turn off mobile data, then opens the Android
        /// wireless settings screen after OK is pressed.
        /// </summary>
        private async void Label_Tapped_Go_To_Setting(object sender, EventArgs e)
        {
            Settings.Log_Item_Scan += "i14 -";
            await DisplayAlert("", Lang_Output[(int)UI.Please_turn_off_4G], "OK");
            var intent = new Intent("android.settings.WIRELESS_SETTINGS");
            // The activity is started from the application context, not an Activity, so Android
            // requires the NewTask flag.
            intent.AddFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.MultipleTask);
            Android.App.Application.Context.StartActivity(intent);
            Settings.Log_Item_Scan += "i5 -";
        }

        /// <summary>
        /// Percent-encodes '+', '&amp;' and '%' as %2B, %26 and %25 and leaves every other
        /// character as it is. It returns whether the encoded length fits the limit, together with
        /// the encoded string. Nothing is awaited, so the task completes synchronously. An empty
        /// password passes as "". If pwd is null, reading Length throws, and the catch returns null
        /// with res still true.
        /// </summary>
        private async Task<Tuple<bool, string>> Check_Pwd_Validity(string pwd, int limit_length)
        {
            bool res = true;
            string transferred_pwd = "";
            try
            {
                for (int i = 0; i < pwd.Length; i++)
                {
                    // List.Contains runs a linear scan over the three characters for each
                    // character of the password.
                    if (Cloud_Invalid_Char.Contains(pwd[i]) == true)
                    {
                        // The branch order depends on Cloud_Invalid_Char keeping '+' at index 0
                        // and '&' at index 1. Anything else that matched, which is '%', falls to
                        // the last branch.
                        if(pwd[i] == Cloud_Invalid_Char[0])
                        {
                            transferred_pwd += "%2B";
                        }
                        else if (pwd[i] == Cloud_Invalid_Char[1])
                        {
                            transferred_pwd += "%26";
                        }
                        else
                        {
                            transferred_pwd += "%25";
                        }
                    }
                    else
                    {
                        transferred_pwd += pwd[i].ToString();
                    }
                }
                // Each special character adds two to the length. With a limit of 15, a
                // 13-character password with one '+' encodes to 15 and passes, while the same
                // password with two '+' encodes to 17 and fails. Only a maximum is enforced, with
                // no minimum.
                if(transferred_pwd.Length > limit_length)
                {
                    res = false;
                }
                else
                {
                    res = true;
                }
            }
            catch
            {
                transferred_pwd = pwd;
            }
            return Tuple.Create(res, transferred_pwd);
        }

        /// <summary>
        /// The order of this list matters, because Check_Pwd_Validity picks each escape by index.
        /// </summary>
        private List<Char> Cloud_Invalid_Char = new List<Char>() { '+', '&', '%' };

        /// <summary>
        /// Unlike the mobile-data link, this one shows no alert first and creates a new Modbus
        /// instance on each tap before calling gosetting.
        /// </summary>
        private void Label_Tapped_Go_WiFi_Setting(object sender, EventArgs e)
        {
            Modbus my_modbus = new Modbus();
            my_modbus.gosetting();
        }
    }
}
