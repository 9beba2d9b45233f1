/*
 * A modal popup that asks for the Wi-Fi password of the network named in
 * CA_Upgrade_Page.Target_SSID, with its texts in the language chosen by Global.LanguageSet. The
 * constructor sets CA_Upgrade_Page.PW_Input_Done to false, and pressing Next sets it back to true.
 * Next also stores the typed text in the static Input_Pwd and then pops the popup. Neither the
 * back button nor a tap on the background closes it, so the Next button is the way out.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WiFi_Password_Input_CA : PopupPage
    {
        //-------------------------------------------------------------------//
        //                  Local String and Definition                      //
        //-------------------------------------------------------------------//
        public static string Input_Pwd = "";

        /// <summary>
        /// Static flag shared at class level, not per popup instance.
        /// </summary>
        public static bool Is_Connecting_To_Router = false;

        //-------------------------------------------------------------------//
        //                       Language Selection                          //
        //-------------------------------------------------------------------//
        private string[] Lang_Output;

        /// <summary>
        /// Copies the text array for the current language into Lang_Output. Lang_Output is set only
        /// here, so this must run before any label reads from it.
        /// </summary>
        public void Change_Language()
        {
            // Values 0 to 4 pick a language, and any other value falls back to English.
            switch (Global.LanguageSet)
            {
                //English
                case 0: FunctionTable.CopyString(Lang_EN, ref Lang_Output); break;
                //Chinese
                case 1: FunctionTable.CopyString(Lang_CH, ref Lang_Output); break;
                //German
                case 2: FunctionTable.CopyString(Lang_DE, ref Lang_Output); break;
                //French
                case 3: FunctionTable.CopyString(Lang_FR, ref Lang_Output); break;
                //Dutch
                case 4: FunctionTable.CopyString(Lang_NL, ref Lang_Output); break;
                default: FunctionTable.CopyString(Lang_EN, ref Lang_Output); break;
            }
        }

        /// <summary>
        /// Each member is an index into the language arrays, so its number must match the position
        /// of that text in every array.
        /// </summary>
        private enum UI
        {
            Please_Input_PW = 0,
            Btn_Next = 1,
            Warning_Message_Device = 2,
            Warning_Message_4G = 3
        }

        /// <summary>
        /// Every language array must keep four entries in the order of the UI enum. A shorter array
        /// would throw IndexOutOfRangeException when the constructor or a caller indexes it.
        /// </summary>
        public string[] Lang_EN = { "Please enter the password from: ",
            "Next",
            "1. Switch on Wi-Fi on your mobile device.\n2. Disable the 'Mobile Data' option in the system settings of your mobile device. This is necessary due to the system permission policies of Android & iOS.\n3. Enter the password.",
            "If this message appears, please check the following points:\n1. The 'Mobile Data' option in the system settings of your mobile device is enabled.\n2. Wi-Fi on your mobile device is turned off. This is necessary due to the system permission policies of Android & iOS."};

        public string[] Lang_CH = { "請輸入此裝置的密碼 ",
            "下一步",
            "1. 開啟您的裝置的Wi-Fi功能.\n2. 關閉行動網路(3G/4G)，這是由於Android/iOS的系統安全性需求.\n3. 輸入密碼.",
            "請確認以下注意事項:\n1. 開啟您的裝置的行動網沾(3G/4G)功能.\n2. 關閉您的裝置的Wi-Fi功能，這是由於Android/iOS的系統安全性需求."};

        public string[] Lang_DE = { "Bitte geben Sie das Passwort ein für:",
            "Weiter",
            "1. Schalten Sie WLAN (Wi-Fi) auf Ihrem Mobilgerät ein.\n2. Deaktivieren Sie die Option 'Mobile Daten' in den Systemeinstellungen Ihres Mobilgeräts. Dies ist aufgrund der Systemberechtigungsrichtlinien von Android & iOS\n3. Geben Sie das Passwort ein.",
            "Wenn diese Meldung erscheint, überprüfen Sie bitte die folgenden Punkte:\n1. Die Option 'Mobile Daten' in den Systemeinstellungen Ihres Mobilgeräts ist aktiviert.\n2. WLAN (Wi-Fi) auf Ihrem Mobilgerät ist ausgeschaltet. Dies ist aufgrund der Systemberechtigungsrichtlinien von Android & iOS notwendig."};

        public string[] Lang_FR = { "Veuillez entrer le mot de passe de :",
            "Poursuivre",
            "1. Le Wi-Fi sur votre appareil mobile est activé.\n2. Désactivez l'option 'Données mobiles' dans les paramètres système de votre appareil mobile. Ceci est nécessaire en raison des politiques de permission système d'Android et d'iOS.\n3. Entrez le mot de passe.",
            "Si ce message apparaît, veuillez vérifier les points suivants :\n1. L'option 'Données mobiles' est activée dans les paramètres système de votre appareil mobile.\n2. Le Wi-Fi sur votre appareil mobile est désactivé. Ceci est nécessaire en raison des politiques de permission du système Android et iOS."};

        public string[] Lang_NL = { "Voer het wachtwoord in van:",
            "De volgende",
            "1. WLAN (Wi-Fi) op \u200B\u200Buw mobiele apparaat is ingeschakeld.\n2. de optie Mobiele gegevens in de systeeminstellingen van uw mobiele apparaat is uitgeschakeld. Dit is nodig vanwege het systeemmachtigingsbeleid van Android en iOS. \n3. het kan zijn dat u het wachtwoord verkeerd heeft ingevoerd.",
            "If this message appears, please check the following points:\n1. Turn on the mobile data.\n2. Wi-Fi has to be turned off manually.(This is due to policy of Android & iOS system premission)."};


        //-------------------------------------------------------------------//
        //                         Basic Function                            //
        //-------------------------------------------------------------------//
        public WiFi_Password_Input_CA()
        {
            InitializeComponent();
            // Cleared as soon as the popup is created, so the flag reads true only after Next is
            // pressed on this popup.
            CA_Upgrade_Page.PW_Input_Done = false;
            //-------------------------------------------------------------------//
            //                           Language                                //
            //-------------------------------------------------------------------//
            this.CloseWhenBackgroundIsClicked = false;
            // Must come before the label assignments below, because they index Lang_Output.
            Change_Language();
            //-------------------------------------------------------------------//
            //                            Initial UI                             //
            //-------------------------------------------------------------------//
            Label_Warning.Text = Lang_Output[(int)UI.Warning_Message_Device];
            // The SSID is placed between the prompt and a trailing colon. For example, English
            // with SSID "ABC" gives "Please enter the password from: ABC : ".
            Label_Title.Text = Lang_Output[(int)UI.Please_Input_PW] + CA_Upgrade_Page.Target_SSID + " : ";
            Button_Next.Text = Lang_Output[(int)UI.Btn_Next];
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the popup stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        private async void Button_Next_Clicked(Object sender, EventArgs e)
        {
            // The flag is set before the popup is removed, so it already reads true when the popup
            // closes.
            CA_Upgrade_Page.PW_Input_Done = true;
            // Kept in a static field so the entry outlives this popup instance after it is popped.
            Input_Pwd = Entry_Password.Text;
            
            // PopAsync is only called when the popup stack holds a page, so a repeated tap after
            // the stack has emptied does not try to pop.
            if (PopupNavigation.PopupStack.Count > 0)
            {
                // The false argument pops without an animation.
                await PopupNavigation.PopAsync(false);
            }
        }
    }
}
