/*
 * Shows a localized terms-of-use declaration that the user must accept before the app moves on.
 * When the page appears, it first probes the inverter over Modbus. While the probe fails, it shows
 * a notice, opens the Wi-Fi device selection popup and waits on the shared Is_Selecting_Device
 * flag until selection ends. It then reads a short ASCII name from the device, sets
 * WifiHaveChanged from it, and fills in the declaration text for Global.LanguageSet. On save with
 * the checkbox ticked, WifiHaveChanged decides whether to replace the main page or open the cloud
 * page, and each path stores a different Settings.First_INSTALL value.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;



using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using OxyPlot;
using OxyPlot.Xamarin.Forms;
using OxyPlot.Series;
using OxyPlot.Axes;

using Plugin.Settings;
using Plugin.Settings.Abstractions;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeclarationPage : ContentPage
    {
        /// <summary>
        /// Alert texts for the current language, copied in the constructor from one of the
        /// per-language arrays. Index 0 is the notice shown before device selection, and index 1 is
        /// the reminder shown when the checkbox is not ticked.
        /// </summary>
        private string[] Lang_Display;
        /// <summary>
        /// Guard against overlapping OnAppearing runs. It is set while the async probe and popup
        /// wait are in progress, so another appearance during that time returns at once instead of
        /// starting a second loop.
        /// </summary>
        private bool IsOnAppearing;
        /// <summary>
        /// Set by OnAppearing from the device name it reads back, and read by Btn_saveClicked to
        /// choose the next page. It stays false until OnAppearing has set it.
        /// </summary>
        private bool WifiHaveChanged;

         /// <summary>
         /// Every language array must keep the same order, because Lang_Display is read by
         /// position. A text added to one array needs a matching entry at the same index in all the
         /// others.
         /// </summary>
         public string[] Lang_EN_DisplayAlert = {"Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.",
         "Please confirm that you have read and agree to the Northwind Terms of Use" };
         public string[] Lang_CH_DisplayAlert = {"點選'OK'，APP將自動導向連接逆變器的頁面.",
         "請確認您已閱讀並同意Northwind使用條款" };
         public string[] Lang_DE_DisplayAlert = {"Klicken Sie auf 'OK'. Die APP leitet Sie automatisch auf die Seite für die Verbindung zum Wechselrichter weiter.",
         "Bitte bestätigen Sie, dass Sie die Northwind-Nutzungsbedingungen gelesen haben und ihnen zustimmen." };
         public string[] Lang_FR_DisplayAlert = {"Cliquez sur 'OK'. L'APP vous dirigera automatiquement vers la page de connexion de l'onduleur.",
         "Veuillez confirmer que vous avez lu et que vous acceptez les conditions d'utilisation de Northwind" };
         public string[] Lang_JP_DisplayAlert = {"Click on 'OK'. The APP will automatically direct you to the page for Inverter connection.",
         "Please confirm that you have read and agree to the Northwind Terms of Use" };

        public DeclarationPage()
        {
            
            InitializeComponent();

            // Records this page's number in shared global state, so code elsewhere can tell which
            // page is current.
            Global.nowpage = 14;

            // Language indexes 0 to 4 pick the matching array, and any other value falls back to
            // English. Lang_Display stays null until this runs, so it must come before anything
            // that reads it.
            switch (Global.LanguageSet)
            {
                case 0: FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display); break; // English
                case 1: FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display); break; // Chinese
                case 2: FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display); break; // Germany
                case 3: FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display); break; // France
                case 4: FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display); break; // Japan
                default: FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display); break; // English
            }



            Change_Language();

        }

        /// <summary>
        /// Compares the lengths of the EN, DE, FR and JP arrays in a chain of pairs. It shows an
        /// alert only when some pair differs. An exception during the check shows an alert with a
        /// different button label.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                if ((Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length) ||
                     (Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length) ||
                     (Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length))
                    DisplayAlert("", "Language loading complete", "OK");
            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }

        protected override async void OnAppearing()
        {

            // Returns early while an earlier call is still running or while the device selection
            // popup is open. This keeps an appearance during that time from starting another probe
            // loop.
            if (IsOnAppearing)
                return;
            else if (WiFi_Control_Center.Is_Selecting_Device == true)
                return;


            // Set before any await so a later appearance hits the guard above.
            IsOnAppearing = true;

            try
            {

                Check_Language_Array();

                // test_inverter returns 0 only when its Modbus read completes without throwing.
                // Each failed probe shows the notice, opens WiFi_Control_Center with Scan_Target
                // 2, waits for selection to end and then probes again. The loop ends only once the
                // inverter answers.
                while (test_inverter() != 0)
                {
					// Set before the popup is pushed, so the wait loop below and the early return
					// at the top both see selection in progress. The loop below ends only once
					// something outside this page resets it to false.
					WiFi_Control_Center.Is_Selecting_Device = true; 
					await DisplayAlert("", Lang_Display[0], "ok");
					WiFi_Control_Center.Scan_Target = 2;
					await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

					// Polls the shared flag once a second instead of awaiting the popup. This is
					// how the page learns that selection has finished.
					while (WiFi_Control_Center.Is_Selecting_Device)
						await Task.Delay(TimeSpan.FromSeconds(1));

				}

                Modbus Inverter_Modbus = new Modbus();
                char m;
                // Sends two requests on a new Modbus object. The loop below reads recievedata as
                // it stands after the second call.
                Inverter_Modbus.RecieveAndCheck(1, 6, 60566, 3);
                Inverter_Modbus.RecieveAndCheck(1, 3, 60567, 8);
                String status = "";

                // Builds the name from at most ten bytes, indexes 3 through 12, and stops at the
                // first zero byte. For example, bytes 'A', 'B', 0 at indexes 3 to 5 give "AB".
                for (int i = 3; i < 13; i++)
                {

                    if (Inverter_Modbus.recievedata[i] == 0)
                        break;
                    m = ASCII.Chr(Inverter_Modbus.recievedata[i]);
                    status = status + m.ToString();

                }

                // An empty name, or an exact case-sensitive match with the fixed literal, leaves
                // WifiHaveChanged false. Any other name sets it true, which later sends the user
                // to MainPage instead of the cloud page.
                if (string.IsNullOrEmpty(status) || string.Compare(status, "DELTASOL") == 0)
                {
                    WifiHaveChanged = false;
                }
                else
                {
                    WifiHaveChanged = true;
                }


            }
            catch (Exception e)
            {
                _ = e;

                // An exception from the probe loop or the name read leads to one round of device
                // selection. No probe follows that round, and WifiHaveChanged keeps whatever value
                // it had before.
                await DisplayAlert("", Lang_Display[0], "OK");
                WiFi_Control_Center.Is_Selecting_Device = true;
				WiFi_Control_Center.Scan_Target = 2;
				await Navigation.PushPopupAsync(new WiFi_Control_Center(), true);

				while (WiFi_Control_Center.Is_Selecting_Device)
					await Task.Delay(TimeSpan.FromSeconds(1));
            }


            try
            {
                var objectofmodbus = new Modbus();

                // Fills the title, body and checkbox label using the same 0 to 4 language mapping
                // as the constructor. Any other value uses the English text.
                switch (Global.LanguageSet)
                {
                    case 0:
                        {
                            Delta_Title.Text = "NorthwindPV cloud service terms and conditions";
                            Label1.Text = "Use a strong password with upper/lower case letters, digits and special characters. The longer the password, the safer it is. Do not use a password which you already used somewhere else." +
                                          "This ensures that no unauthorized persons can gain access to your account and the information about your system or the inverter." +
                                          "You agree to keep this password confidential. You agree that you are wholly responsible for maintaining the confidentiality of your password." +
                                          "If you believe for any reason that the security of your username or password has been compromised, you are urged to change the username or password immediately." +
                                          "Never share your password with other persons and ensure that no other person gets access to your password. Northwind Energy Corp. Is not liable for any misuse, unauthorized use or loss of your password. " +
                                          "\n\nBy selecting the checkbox below, you indicate that you understand the limitations of the information it contains, that you agree to the terms and conditions stated above, and that you waive any and all claims of any kind and nature against Northwind Energy Corp., its officers, employees, affiliates or licensees, with respect to your use of this site or the information provided." +
                                          "By not selecting the checkbox, you will not be permitted to access the online services offered by Northwind Energy Corp..";
                            Confirm.Text = "I had read and agree this declaration";
                            break;
                        };
                    case 1:
                        {
                            Delta_Title.Text = "NorthwindPV雲端服務條款和條件";
                            Label1.Text = "將密碼修改成您不常在其他地方使用的密碼來提高帳戶安全性\n" +
                                          "若密碼強度不夠，其他人可能會有權限登入您的帳號並從中取得您及變流器相關的一切資訊\n" +
                                          "Northwind針對任何濫用、非授權使用或密碼遺失在任何情況下不負法律責任\n" +
                                          "勾選同意後，表示您已清楚明白使用的限制並同意以上的條文與使用情形，並關於您在使用此網站或所提供的資訊時，放棄對Northwind Energy Corp.及其管理階層、員工、相關企業或許可人的索賠。\n" +
                                          "若不勾選同意，您將不被允許使用Northwind雲端服務\n";
                            Confirm.Text = "我已閱讀且同意此宣告";
                            break;
                        }
                    case 2:
                        {
                            Delta_Title.Text = "Nutzungsbedingungen für die NorthwindPV Cloud";
                            Label1.Text = "Verwenden Sie ein sicheres Passwort mit Groß-/Kleinschreibung, Ziffern und Sonderzeichen. Je länger das Passwort, desto sicherer ist es. Verwenden Sie kein Passwort, das Sie bereits woanders verwendet haben." +
                                          "Dadurch wird sichergestellt, dass keine Unbefugten Zugang zu Ihrem Konto und den Informationen über Ihre Anlage oder den Wechselrichter erhalten." +
                                          "Sie verpflichten sich, dieses Passwort vertraulich zu behandeln. Sie erklären sich damit einverstanden, dass Sie die volle Verantwortung für die Geheimhaltung Ihres Passwortes tragen." +
                                          "Wenn Sie aus irgendeinem Grund glauben, dass die Sicherheit Ihres Benutzernamens oder Passworts gefährdet ist, werden Sie dringend gebeten, den Benutzernamen oder das Passwort sofort zu ändern." +
                                          "Geben Sie Ihr Passwort niemals an andere Personen weiter und stellen Sie sicher, dass keine andere Person Zugang zu Ihrem Passwort erhält. Northwind Energy Corp. Haftet nicht für Missbrauch, unbefugte Nutzung oder Verlust Ihres Passworts." +
                                          "\n\nDurch Ankreuzen des folgenden Kästchens erklären Sie, dass Sie die oben genannten Bedingungen gelesen, verstanden und akzeptiert haben und dass Sie auf alle Ansprüche jeglicher Art gegen Northwind Energy Corp. verzichten. seine leitenden Angestellten, Mitarbeiter, verbundenen Unternehmen oder Geschäftspartner, die sich auf die Nutzung dieser Website oder die Informationen, die sie durchlaufen, beziehen. Wenn Sie sich entscheiden, dieses Kontrollkästchen nicht zu aktivieren, können Sie nicht auf die von Northwind Energy Corp. angebotenen Online-Services zuzugreifen.";
                            Confirm.Text = "I habe diese Erklärung gelesen und akzeptiere diese Erklärung.";                           
                            break;
                        }
                    case 3:
                        {
                            Delta_Title.Text = "Conditions générales d'utilisation du service NorthwindPV Cloud";
                            Label1.Text = "Utilisez un mot de passe à niveau de protection, avec des lettres majuscules/minuscules, des chiffres et des caractères spéciaux. Plus le mot de passe est long, plus il est sûr. N'utilisez pas un mot de passe que vous utilisez par ailleurs ou que vous avez déjà utilisé." +
                                          "Ceci garantit qu'aucune personne non autorisée ne peut accéder à votre compte et aux informations concernant votre système ou l'onduleur." +
                                          "En acceptant les conditions d'utilisation de ce service, vous vous engagez à garder ce mot de passe confidentiel. Vous reconnaissez que vous êtes entièrement responsable du maintien de la confidentialité de votre mot de passe." +
                                          "Si vous pensez, pour une raison quelconque, que la sécurité de votre nom d'utilisateur ou de votre mot de passe a été compromise, nous vous prions de les changer sans le moindre délais." +
                                          "Ne partagez jamais votre mot de passe et assurez-vous qu'aucune autre personne n'y ait accès. Northwind Energy Corp. ne peut être tenue responsable de l'usage abusif, de l'utilisation non autorisée ou de la perte de votre mot de passe." +
                                          "\n\nEn cochant la case ci-dessous, vous déclarez avoir pris connaissance, compris et acceptez les termes et conditions stipulées ci-dessus et que vous renoncez à toutes réclamations de quelque nature que ce soit contre Northwind Energy Corp. , ses dirigeants, employés, affiliés ou partenaires commerciaux, relatives à l'utilisation du présent site ou les informations qui y transitent. Si vous décidez de ne pas cocher cette case, vous ne serez pas autorisé à accéder aux services en ligne offerts par Northwind Energy Corp.";
                            Confirm.Text = "J'ai pris connaissance de son contenu et j'accepte cette déclaration.";
                            break;
                        }
                    case 4:
                        {
                            Delta_Title.Text = "NorthwindPV利用規約";
                            Label1.Text = "使用暗号強度を増加するために他装置で使用した暗号以外の暗号を推薦します。暗号強度が弱いなら、他人から情報漏れる可能性があります。Northwind Energy Corp.は申請権限以外、暗号紛失によって起こったことについて、法律責任を負担しません。同意を選択すると、上記の規定、使用状況及び使用制限を理解すると認めます。同時に、Northwind Energy Corp.の全体及び相関企業に賠償請求権力を放棄します。不同意を選択すると、Northwindクラウドサービスを使用することができません。";
                            Confirm.Text = "私はこの利用規約の内容について同意します";
                            break;
                        }
                    default:
                        {
                            Delta_Title.Text = "NorthwindPV cloud service terms and conditions";
                            Label1.Text = "Use a strong password with upper/lower case letters, digits and special characters. The longer the password, the safer it is. Do not use a password which you already used somewhere else." +
                                          "This ensures that no unauthorized persons can gain access to your account and the information about your system or the inverter." +
                                          "You agree to keep this password confidential. You agree that you are wholly responsible for maintaining the confidentiality of your password." +
                                          "If you believe for any reason that the security of your username or password has been compromised, you are urged to change the username or password immediately." +
                                          "Never share your password with other persons and ensure that no other person gets access to your password. Northwind Energy Corp. Is not liable for any misuse, unauthorized use or loss of your password. " +
                                          "\n\nBy selecting the checkbox below, you indicate that you understand the limitations of the information it contains, that you agree to the terms and conditions stated above, and that you waive any and all claims of any kind and nature against Northwind Energy Corp., its officers, employees, affiliates or licensees, with respect to your use of this site or the information provided." +
                                          "By not selecting the checkbox, you will not be permitted to access the online services offered by Northwind Energy Corp..";
                            Confirm.Text = "I had read and agree this declaration";
                            break;
                        }
                }

				// The guard is cleared only after the texts are set, so the next appearance runs
				// the probe again.
				IsOnAppearing = false;

			}
			catch (Exception e)
			{
				_ = e;

				// If setting the texts throws, the connection notice is shown and the guard is
				// still cleared, so a later appearance can try again.
				await DisplayAlert("", Lang_Display[0], "OK");
				IsOnAppearing = false;
                return;
			}
			


		}

        public void Change_Language()
        {


        }

        /// <summary>
        /// Handles the save button. It only continues when the declaration checkbox is ticked, and
        /// it uses WifiHaveChanged, which OnAppearing set earlier, to pick the next page.
        /// </summary>
        public void Btn_saveClicked(object sender, EventArgs e)
        {
            try
            {
                // If the box is not ticked, the else branch shows Lang_Display[1] and the user
                // stays on this page.
                if (ConfirmCheckBox.IsChecked == true)
                {
                    // Both branches below start from these shared values: Main_Entry 2 and
                    // count_HomeClicked 1.
                    Global.Main_Entry = 2;
                    Global.count_HomeClicked = 1;

                    // A changed device name stores First_INSTALL 2 and replaces the whole root
                    // page with MainPage, which skips the cloud page. Otherwise First_INSTALL 1 is
                    // stored and CloudPage is pushed modally on top of this page.
                    if (WifiHaveChanged == true)
                    {

                        Settings.First_INSTALL = 2;
                        Global.Main_Entry = 2;
                        Application.Current.MainPage = new MainPage();
                    }
                    else
                    {
                        // Every value of Global.WantToCloud leads to the same step: First_INSTALL
                        // 1 and a modal CloudPage.
                        if (Global.WantToCloud == 1)
                        {
                            Settings.First_INSTALL = 1;
                            Navigation.PushModalAsync(new CloudPage());
                            
                        }
                        else if (Global.WantToCloud == 0)
                        {
                            Settings.First_INSTALL = 1;
                            Navigation.PushModalAsync(new CloudPage());
                        }
                        else
                        {
                            Settings.First_INSTALL = 1;
							Navigation.PushModalAsync(new CloudPage());
						}
					}
                }
                else
                {
                    DisplayAlert("", Lang_Display[1], "ok");
                }
            }
            catch (Exception)
            {
                // Any exception is dropped, and the page stays as it is with no message.
                return;
            }

        }

        /// <summary>
        /// Returning true consumes the hardware back button. The user can only leave this page
        /// through the save button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Returns 0 when a read on a new Modbus object and the conversion of its received data
        /// both finish without an exception. Returns 1 when either throws. The converted value is
        /// discarded, because only success matters here.
        /// </summary>
        public int test_inverter()
        {
            try
            {
                Modbus ObjectofModbus = new Modbus();
                ObjectofModbus.RecieveAndCheck(1, 4, 49152, 1);
                ObjectofModbus.bytetovalue(ObjectofModbus.recievedata, 1);
                return 0;
            }
            catch
            {
                return 1;
            }
        }
    }
}
