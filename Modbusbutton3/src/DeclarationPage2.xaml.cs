/*
 * Shows a localized terms-of-use declaration page and moves to the cloud web view only after the
 * user ticks a confirmation checkbox. The constructor picks the alert text for the language in
 * Global.LanguageSet once, while OnAppearing refills the title, body and checkbox label every time
 * the page appears. When the confirmation is accepted, the save handler writes several Global
 * fields, including a login URL built from the stored cloud credentials. It then replaces the
 * application's root page with a WebviewPage. The hardware back button is consumed, so this page
 * can only be left through the save handler.
 */
using System;
using System.Runtime.InteropServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using ModernHttpClient;
using Plugin.Geolocator;
using Newtonsoft.Json;

namespace  Modbusbutton3
{
    [XamlCompilation (XamlCompilationOptions.Compile)]

    public partial class DeclarationPage2 : ContentPage
    {
        /// <summary>
        /// Alert strings for the language chosen at construction; only index 0 is read, by the save
        /// handler, and the field stays null if Global.LanguageSet matched none of the
        /// constructor's cases.
        /// </summary>
        string[] Lang_Display;

        /// <summary>
        /// Each language array holds one entry, and entries at the same index are meant to carry
        /// the same message, so index 0 is the unchecked-box alert in every language.
        /// </summary>
        public string[] Lang_EN_DisplayAlert = { "Please confirm that you have read and agree to the Delta Terms of Use" };
        public string[] Lang_CH_DisplayAlert = { "請確認Delta協議" };
        public string[] Lang_DE_DisplayAlert = { "Bitte bestätigen Sie, dass Sie die Delta-Nutzungsbedingungen gelesen haben und ihnen zustimmen." };
        public string[] Lang_FR_DisplayAlert = { "Veuillez confirmer que vous avez lu et que vous acceptez les conditions d'utilisation de Delta" };
		public string[] Lang_JP_DisplayAlert = { "please confirm the delta agreement" };

        public DeclarationPage2()
        {
            InitializeComponent();

            // Language codes used throughout this page: 0 English, 1 Chinese, 2 German, 3 French,
            // 4 Japanese; any other value leaves Lang_Display unassigned.
            switch (Global.LanguageSet)
			{
				case 0: FunctionTable.CopyString(Lang_EN_DisplayAlert,ref Lang_Display); break;
				case 1: FunctionTable.CopyString(Lang_CH_DisplayAlert,ref Lang_Display); break;
				case 2: FunctionTable.CopyString(Lang_DE_DisplayAlert,ref Lang_Display); break;
				case 3: FunctionTable.CopyString(Lang_FR_DisplayAlert,ref Lang_Display); break;
				case 4: FunctionTable.CopyString(Lang_JP_DisplayAlert,ref Lang_Display); break;
            }

            Change_Language();


        }

        public void Change_Language()
        {

        }

        /// <summary>
        /// Shows an alert only when the compared array lengths differ or the comparison throws;
        /// neither DisplayAlert call is awaited, so the method returns before the alert is
        /// dismissed.
        /// </summary>
        private void Check_Language_Array()
        {
                   
            try
            {
                      
				if (Lang_EN_DisplayAlert.Length != Lang_DE_DisplayAlert.Length || Lang_DE_DisplayAlert.Length != Lang_FR_DisplayAlert.Length || Lang_FR_DisplayAlert.Length != Lang_JP_DisplayAlert.Length)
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
        /// Runs on every appearance, so these labels follow Global.LanguageSet as it is at that
        /// moment, whereas Lang_Display keeps the language picked when the page was constructed.
        /// </summary>
        protected override void OnAppearing()
        {
            // Any exception while filling the labels is swallowed by the empty catch below,
            // leaving whatever text the controls already had.
            try
            {
                Check_Language_Array();

                switch (Global.LanguageSet)
                {
                    case 0:
                        Delta_Title.Text = "Use ObroLix service terms and conditions";
                        Label1.Text = "You must need a ObroLix account in order to use our cloud services. Delta may collect your personal data and protect your privacy when you use ObroLix service. By using ObroLix service, you agree that Delta can use such data and  monitor your inverter’s status if necessary. In some case, Delta employees, authorized contractors or agents may need to use your account to analyze any issue and problem you have while using Delta solar inverter or service. We restrict access to personal information to Delta employees, contractors and agents who need to know that information in order to process it for us, and who are subject to strict contractual confidentiality obligations and may be disciplined or terminated if they fail to meet these obligations.\n\n";
                        Confirm.Text = "I had read and agree this declaration";
                        break;
                    case 1:
                        Delta_Title.Text = "使用ObroLix服務條款和條件";
                        Label1.Text = "欲使用Delta雲端服務必須要有一組ObroLix的帳號. 再使用ObroLix時，Delta會蒐集使用者的個人資料並確保您的隱私權，同時意味著你已同意Delta使用、儲存、處理您的個人資料，不論你在EEA內或EEA外(例如:美國、英格蘭、芬蘭、日本、澳洲、台灣)，並在需要時監控您的變流器狀態。在某些情形下，Delta員工或經許可的人員可能會使用您的帳戶來分析您再使用Delta雲端服務時所遭遇的問題。再台達認為使用、保留或揭露你的資料以便滿足任何適用條文、規範、合法流程或政府強制需求；或強制執行我們的服務(包含調查可能的違規使用)；或偵測、預防可能的詐欺、侵犯安全或技術問題；或保護我們的權力、資產、資料安全性或其他使用者/公共的安全性，具有合理的需要性前提下，台達會將您的資料分享給台達以外的特定公司、機關或個人。Delta會保留您的個人資料直到您明確的提出終止Delta雲端服務。您可以發送電子郵件至privacy@company.example申請終止、修改、刪除或停止處理您的個人資料\n\n";
                        Confirm.Text = "我已閱讀且同意此宣告";
                        break;
                    case 2:
                        Delta_Title.Text = "Ich erkenne die Nutzungsbedingungen für ObroLix an";
                        Label1.Text = "Sie benötigen ein ObroLix-Konto, um unsere Cloud-Services nutzen zu können. Delta kann Ihre persönlichen Daten erfassen und Ihre Privatsphäre schützen, wenn Sie den ObroLix-Service nutzen. Wenn Sie den ObroLix-Service nutzen, erklären Sie sich damit einverstanden, dass Delta diese Daten verwenden und den Status Ihres Wechselrichters bei Bedarf überwachen kann. In einigen Fällen kann es sein, dass Delta-Mitarbeiter, autorisierte Auftragnehmer oder Vertreter Ihr Konto verwenden müssen, um Probleme und Fragen zu analysieren, die Sie während der Nutzung des Delta Solar-Wechselrichters oder Delta-Service haben. Wir beschränken den Zugriff auf personenbezogene Daten auf Delta-Mitarbeiter, Auftragnehmer und Vertreter, die diese Daten kennen müssen, um sie für uns zu verarbeiten, und die strengen vertraglichen Vertraulichkeitsverpflichtungen unterliegen und diszipliniert oder gekündigt werden können, wenn sie diesen Verpflichtungen nicht nachkommen.";
                        Confirm.Text = "I habe diese Erklärung gelesen und akzeptiere diese Erklärung.";
                        break;
                    case 3:
                        Delta_Title.Text = "J'accepte les conditions générales d'utilisation du service ObroLix Cloud";
                        Label1.Text = "Vous devez disposer d'un compte ObroLix pour pouvoir utiliser nos ressources et services de traitement de données par internet. Delta peut recueillir vos données personnelles et protège votre vie privée lorsque vous utilisez le service ObroLix. En utilisant le service ObroLix, vous acceptez que Delta puisse utiliser ces données et si nécessaire surveiller l'état de votre onduleur et de votre centrale. Dans certains cas, les collaborateurs de Delta, les entrepreneurs ou des  agents autorisés peuvent avoir besoin d'utiliser votre compte pour analyser tout problème que vous rencontrez lors de l'utilisation de l'onduleur ou du service Delta. Nous limitons l'accès aux renseignements personnels aux employés, entrepreneurs et agents de Delta qui doivent connaître ces renseignements afin de les traiter pour nous, et qui sont soumis à de strictes obligations contractuelles de confidentialité et peuvent faire l'objet de mesures disciplinaires ou de licenciement s'ils ne respectent pas ces obligations.";
                        Confirm.Text = "J'ai pris connaissance de son contenu et j'accepte cette déclaration.";
                        break;
					case 4:
						Delta_Title.Text = "ObroLix利用規約";
						Label1.Text = "　Deltaクラウドサービスを利用するには、ObroLixアカウントを持つ必要があります。ObroLixサービスを利用する場合、デルタは個人データを収集し、プライバシーを保護することがあります。ObviTecサービスを使用することにより、お客様は、Deltaが、米国、英国、フィンランド、日本、オーストラリア、台湾などのEEA内外の個人データを使用、保管、処理し、必要に応じてインバータの状態を監視できることに同意します。場合によっては、デルタの従業員、正規の請負業者または代理店が、デルタのソーラーインバータまたはサービスを使用している間に、問題や問題を分析するためにアカウントを使用したり、処理したりする場合もあります。デルタが、適用される法律、規則、法的手続きまたは強制可能な政府要件を満たすために合理的に必要であるとデルタが信じている場合、または潜在的な違反の調査を含む当社のサービスを実施する場合、または不正行為の可能性、セキュリティの侵害もしくは技術的問題の検知、防止、または当社の権利、財産もしくはデータセキュリティ、またはその他のユーザー / 公共の安全に対する損害から保護する場合、デルタは、デルタ外の会社、組織または個人と個人情報を共有する。Deltaは、明示的にDeltaクラウドサービスを書面で終了するまで、個人データを保持します。";
						Confirm.Text = "私はこの利用規約の内容について同意します";
						break;
                    // Unknown language codes fall back to the English title, body and checkbox
                    // label.
                    default:
                        Delta_Title.Text = "Use ObroLix service terms and conditions";
                        Label1.Text = "You must need a ObroLix account in order to use our cloud services. Delta may collect your personal data and protect your privacy when you use ObroLix service. By using ObviTec service, you agree that Delta can use such data and  monitor your inverter’s status if necessary. In some case, Delta employees, authorized contractors or agents may need to use your account to analyze any issue and problem you have while using Delta solar inverter or service. We restrict access to personal information to Delta employees, contractors and agents who need to know that information in order to process it for us, and who are subject to strict contractual confidentiality obligations and may be disciplined or terminated if they fail to meet these obligations.\n\n";
                        Confirm.Text = "I had read and agree this declaration";
                        break;

                }
            }
            catch (System.Exception)
            {
                
            }
        }

        /// <summary>
        /// Does nothing but alert while the checkbox is unticked; once it is ticked, it sets the
        /// navigation globals, builds the login URL and swaps the root page, all inside one try
        /// whose empty catch hides any failure.
        /// </summary>
        public void Btn_saveClicked(object sender, EventArgs e)
        {
            try
            {
                if (ConfirmCheckBox.IsChecked)
                {
                    // The Global fields here and below are written before WebviewPage is
                    // constructed, so they already hold their new values when that page is
                    // created.
                    Global.nowpage = 12;

                    // Only code 4 selects the ja-jp locale; Chinese, German and French users are
                    // sent with en-us.
                    if (Global.LanguageSet == 4) {
                        // Email and password are percent-encoded so that characters such as & or =
                        // cannot break the query string; a null setting becomes an empty value,
                        // e.g. email "a b@x" becomes "a%20b%40x".
                        Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(Settings.Cloud_Email ?? "") + "&password=" + Uri.EscapeDataString(Settings.Cloud_Pw ?? "") + "&lang=ja-jp"; 
					} else {
                        Global.Web_URL = WebURL.URL + "includes/app_login.php?email=" + Uri.EscapeDataString(Settings.Cloud_Email ?? "") + "&password=" + Uri.EscapeDataString(Settings.Cloud_Pw ?? "") + "&lang=en-us";
					}

                    Global.Main_Entry = 0;
                    Global.Enter_From_Registeration = false;
                    // Assigning a new NavigationPage as MainPage discards the current navigation
                    // stack, so this declaration page cannot be reached again with Back.
                    Application.Current.MainPage = new NavigationPage(new WebviewPage()); 
                }
                else
                {
                    // If Lang_Display was never assigned, indexing it throws here and the empty
                    // catch swallows the exception, so no alert appears.
                    DisplayAlert("", Lang_Display[0], "ok");
                }
            }
            catch (System.Exception)
            {
            }

        }



        /// <summary>
        /// Returning true tells Xamarin.Forms the back press was handled, which stops the hardware
        /// back button from leaving or closing this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }



    }
}
