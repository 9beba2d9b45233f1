/*
 * Shows a consent page for a cloud account and keeps the user on it until they tick a checkbox.
 * The constructor picks the alert text for the current Global.LanguageSet. OnAppearing fills the
 * title, body and checkbox labels in that language each time the page is shown. Btn_saveClicked
 * either shows the alert or, once the checkbox is ticked, writes a login URL and page state into
 * Global and pushes the registration page. The hardware back button is consumed, so the page can
 * only be left forward.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Net.Http;


namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_DeclarationPage2 : ContentPage
    {
        private string[] Lang_Output;
        /// <summary>
        /// Holds the alert text for the chosen language; Btn_saveClicked reads only index 0, so the
        /// array must have at least one entry once the constructor has run.
        /// </summary>
        private string[] Lang_Display;
        public void Change_Language()
        { }
        /// <summary>
        /// These per-language arrays are empty, so their lengths are all zero and they pass the
        /// length comparison in Check_Language_Array.
        /// </summary>
        public string[] Lang_EN ={
                                   };
        public string[] Lang_CH ={
                                    };
        public string[] Lang_DE ={
                                    };
        public string[] Lang_FR ={
                                    };
        public string[] Lang_JP ={
                                    };

        /// <summary>
        /// Each DisplayAlert array holds exactly one entry, the message shown when the checkbox is
        /// not ticked; Check_Language_Array expects every language to keep the same count.
        /// </summary>
        public string[] Lang_EN_DisplayAlert ={
                                                "Please confirm the delta agreement"
                                            };
        public string[] Lang_CH_DisplayAlert ={
                                               "Please confirm the delta agreement"
                                    };
        public string[] Lang_DE_DisplayAlert ={
                                               "Bitte bestätigen Sie, dass Sie die Delta-Nutzungsbedingungen gelesen haben und ihnen zustimmen."
            };
        public string[] Lang_FR_DisplayAlert ={
                                               "Veuillez confirmer que vous avez lu et que vous acceptez les conditions d'utilisation de Delta"
            };
        public string[] Lang_JP_DisplayAlert ={
                                               "デルタ協議を同意してください。"
                                    };

        /// <summary>
        /// Language is resolved once, here, from Global.LanguageSet; a language change made after
        /// construction does not reach Lang_Display for this instance.
        /// </summary>
        public DC1_DeclarationPage2()
        {
            // Must run before anything touches the XAML-named controls (Label1, Delta_Title,
            // Confirm, ConfirmCheckBox), which it creates.
            InitializeComponent();

            switch (Global.LanguageSet)
            {
                case Global.Language_EN:
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;
                case Global.Language_CH:
                    FunctionTable.CopyString(Lang_CH_DisplayAlert, ref Lang_Display);
                    break;
                case Global.Language_DE:
                    FunctionTable.CopyString(Lang_DE_DisplayAlert, ref Lang_Display);
                    break;
                case Global.Language_FR:
                    FunctionTable.CopyString(Lang_FR_DisplayAlert, ref Lang_Display);
                    break;
                case Global.Language_JP:
                    FunctionTable.CopyString(Lang_JP_DisplayAlert, ref Lang_Display);
                    break;
                // An unrecognised language value falls back to English, so Lang_Display is always
                // filled and Lang_Display[0] never meets a null array.
                default:
                    FunctionTable.CopyString(Lang_EN_DisplayAlert, ref Lang_Display);
                    break;

            }
        }

        

        /// <summary>
        /// Compares the lengths of the EN, DE, FR and JP arrays pairwise in a chain, so any one
        /// mismatch triggers the alert; the catch shows the same message with a different button
        /// caption.
        /// </summary>
        private void Check_Language_Array()
        {
            try
            {
                // The chain is transitive: EN equals DE, DE equals FR and FR equals JP together
                // mean all four match, so three comparisons per group are enough.
                if (Lang_EN.Length != Lang_DE.Length || Lang_DE.Length != Lang_FR.Length || Lang_FR.Length != Lang_JP.Length ||
                    Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length ||
                    Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
                {
                    DisplayAlert("", "Language loading complete", "OK");
                }

            }
            catch
            {
                DisplayAlert("", "Language loading complete", "OK!");
            }
        }
        /// <summary>
        /// Runs on every appearance, not just the first, so returning to this page re-applies the
        /// text for the current Global.LanguageSet.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                // Unlike the constructor, this switch reads the language setting on each
                // appearance. Any exception, such as a missing named control, is swallowed, and
                // the XAML defaults stay in place.
                switch (Global.LanguageSet)
                {
                    // The English and default branches set only Label1, so Delta_Title and Confirm
                    // keep whatever text the XAML gives them.
                    case Global.Language_EN:
                        Label1.Text = "You must need a MyDeltaSolar account in order to use our cloud services. Delta may collect your personal data and protect your privacy when you use MyDeltaSolar service. By using MyDletaSolar service, you agree that Delta can use such data and  monitor your inverter’s status if necessary. In some case, Delta employees, authorized contractors or agents may need to use your account to analyze any issue and problem you have while using Delta solar inverter or service. We restrict access to personal information to Delta employees, contractors and agents who need to know that information in order to process it for us, and who are subject to strict contractual confidentiality obligations and may be disciplined or terminated if they fail to meet these obligations.\n\n";
                        break;
                    case Global.Language_CH:
                        Delta_Title.Text = "使用MyDeltaSolar服務條款和條件";
                        Label1.Text = "欲使用Delta雲端服務必須要有一組MyDeltaSolar的帳號. 再使用MyDeltaSolar時，Delta會蒐集使用者的個人資料並確保您的隱私權，同時意味著你已同意Delta使用、儲存、處理您的個人資料，不論你在EEA內或EEA外(例如:美國、英格蘭、芬蘭、日本、澳洲、台灣)，並在需要時監控您的變流器狀態。在某些情形下，Delta員工或經許可的人員可能會使用您的帳戶來分析您再使用Delta雲端服務時所遭遇的問題。再台達認為使用、保留或揭露你的資料以便滿足任何適用條文、規範、合法流程或政府強制需求；或強制執行我們的服務(包含調查可能的違規使用)；或偵測、預防可能的詐欺、侵犯安全或技術問題；或保護我們的權力、資產、資料安全性或其他使用者/公共的安全性，具有合理的需要性前提下，台達會將您的資料分享給台達以外的特定公司、機關或個人。Delta會保留您的個人資料直到您明確的提出終止Delta雲端服務。您可以發送電子郵件至privacy.contact@service.example申請終止、修改、刪除或停止處理您的個人資料\n\n";
                        Confirm.Text = "我已閱讀且同意此宣告";
                        break;
                    case Global.Language_DE:
                         Delta_Title.Text = "Ich erkenne die Nutzungsbedingungen für MyDeltaSolar an";
                         Label1.Text = "Zum Schutz Ihres Kontos ändern Sie umgehend Ihr Passwort in ein sicheres Passwort, das Sie nirgendwo anders nutzen.\nÄndern Sie Ihr Passwort nicht oder nutzen Sie ein nicht ausreichend sicheres Passwort, können Unbefugte in Ihr Konto eindringen und Informationen zu Ihrem Wechselrichter und andere Daten erlangen.\nDelta Electronics Inc.haftet in keinem Fall für den Missbrauch, unbefugten Gebrauch oder Verlust Ihres Passwortes.\nDurch Ankreuzen des untenstehenden Kästchens bestätigen Sie, dass Sie die hier enthaltenen Einschränkungen verstanden haben, dass Sie die oben genannten Geschäftsbedingungen akzeptieren und dass Sie gegenüber Delta Electronics Inc., seinen Vertretern, Mitarbeitern, Tochterunternehmen oder Lizenznehmern auf jegliche wie auch immer geartete Ansprüche bezüglich der Nutzung dieser Webseite und der bereitgestellten Informationen verzichten.Kreuzen Sie das Kästchen nicht an, wird Ihnen der Zugang zu den von Delta Electronics Inc.angebotenen Online-Dienstleistungen verweigert.";
                         Confirm.Text = "Nutzungsbedingungen für die MyDeltaSolar Cloud";
                        break;
                    case Global.Language_FR:
                         Delta_Title.Text =  "J'accepte les conditions générales d'utilisation du service MyDeltaSolar Cloud";
                         Label1.Text =  "Pour protéger votre compte, changez votre mot de passe, veillez à ce que votre nouveau mot de passe soit pertinent et ne l'utilisez pas pour d'autres applications.\nSi vous ne changez pas votre mot de passe ou si ce dernier n'est pas pertinent, des tiers pourraient accéder à votre compte et obtenir des informations sur votre onduleur et similaires.\nDelta Electronics Inc.décline toute responsabilité pour l'abus, l'utilisation illicite ou la perte de votre mot de passe.\nEn cochant la case ci - dessous, vous signalez que vous avez compris les restrictions relatives aux informations contenues, vous acceptez les conditions générales ci - dessus et vous renoncez à toute revendication de quelque nature que ce soit à l'encontre de Delta Electronics Inc., de ses cadres, de ses employés, de ses membres affiliés ou de ses licenciés, en ce qui concerne l'utilisation de ce site ou des informations qu'il contient.\nSi vous ne cochez pas cette case, vous n'aurez pas accès aux services en ligne fournis par Delta Electronics Inc..";
                         Confirm.Text =  "J'ai pris connaissance de son contenu et j'accepte cette déclaration.";
                        break;
                    case Global.Language_JP:
                        Delta_Title.Text = "MyDeltaSolarサービスの利用規約を確認してくださ";
                        Label1.Text = "　Deltaクラウドサービスを利用するには、MyDeltaSolarアカウントを持つ必要があります。MyDeltaSolarサービスを利用する場合、デルタは個人データを収集し、プライバシーを保護することがあります。MyDletaSolarサービスを使用することにより、お客様は、Deltaが、米国、英国、フィンランド、日本、オーストラリア、台湾などのEEA内外の個人データを使用、保管、処理し、必要に応じてインバータの状態を監視できることに同意します。場合によっては、デルタの従業員、正規の請負業者または代理店が、デルタのソーラーインバータまたはサービスを使用している間に、問題や問題を分析するためにアカウントを使用したり、処理したりする場合もあります。デルタが、適用される法律、規則、法的手続きまたは強制可能な政府要件を満たすために合理的に必要であるとデルタが信じている場合、または潜在的な違反の調査を含む当社のサービスを実施する場合、または不正行為の可能性、セキュリティの侵害もしくは技術的問題の検知、防止、または当社の権利、財産もしくはデータセキュリティ、またはその他のユーザー / 公共の安全に対する損害から保護する場合、デルタは、デルタ外の会社、組織または個人と個人情報を共有する。Deltaは、明示的にDeltaクラウドサービスを書面で終了するまで、個人データを保持します。";
                        Confirm.Text = "私はこの利用規約の内容について同意します";
                        break;
                    default:
                        Label1.Text = "You must need a MyDeltaSolar account in order to use our cloud services. Delta may collect your personal data and protect your privacy when you use MyDeltaSolar service. By using MyDletaSolar service, you agree that Delta can use such data and  monitor your inverter’s status if necessary. In some case, Delta employees, authorized contractors or agents may need to use your account to analyze any issue and problem you have while using Delta solar inverter or service. We restrict access to personal information to Delta employees, contractors and agents who need to know that information in order to process it for us, and who are subject to strict contractual confidentiality obligations and may be disciplined or terminated if they fail to meet these obligations.\n\n";
                        break;
                }
            }
            catch { }
        }
        /// <summary>
        /// Acts only when ConfirmCheckBox is ticked. Global.Web_URL, Global.nowpage and
        /// Global.Main_Entry are set before the navigation, so they are already in place by the
        /// time DC1_RegisterPage is built.
        /// </summary>
        public async void Btn_saveClicked(object sender, EventArgs e)
        {
            try
            {
                // IsChecked is compared with true explicitly; an unticked box takes the else
                // branch and shows the localized alert.
                if (ConfirmCheckBox.IsChecked == true)
                {
                    // The page number and entry flag go into shared Global state; other pages read
                    // them, so their values must stay in step with those readers.
                    Global.nowpage = 12;
                    // Japanese gets the ja-jp language parameter; every other language, including
                    // Chinese, German and French, gets en-us.
                    if (Global.LanguageSet == Global.Language_JP)
                        Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(Settings.Cloud_Email ?? "") + "&password=" + Uri.EscapeDataString(Settings.Cloud_Pw ?? "") + "&lang=ja-jp";
                    else
                        Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(Settings.Cloud_Email ?? "") + "&password=" + Uri.EscapeDataString(Settings.Cloud_Pw ?? "") + "&lang=en-us";

                    Global.Main_Entry = 0;
                    // PushAsync keeps this page on the navigation stack beneath the registration
                    // page, so going back from there returns here.
                    await Navigation.PushAsync(new DC1_RegisterPage());
                }
                else
                    await DisplayAlert("", Lang_Display[0], "ok");
            }
            catch { }
        }
        /// <summary>
        /// Returning true tells Xamarin.Forms the back press was handled, so the hardware back
        /// button does not pop this page off the stack.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
