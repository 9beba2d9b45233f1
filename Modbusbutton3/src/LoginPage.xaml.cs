using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    /// <summary>
    /// The cloud login, first page of the app. The account is kept in Settings, where the portal
    /// address, the plant pages and the inverter's cloud registration read it. Logging in opens the
    /// cloud terms (DeclarationPage2), whose OK opens the portal. The page also opens the account
    /// and installer sign-up pages and, with the account typed here, the new-plant and
    /// add-inverter pages, which come back here when their Wi-Fi search is cancelled.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            email.Text = Settings.Cloud_Email;
        }

        /// <summary>
        /// Keeps the typed account in Settings and Global. An empty field gets its message and
        /// false.
        /// </summary>
        async Task<bool> Keep_Account()
        {
            if (string.IsNullOrEmpty(email.Text))
            {
                await DisplayAlert("", "Invalid email address", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(password.Text))
            {
                await DisplayAlert("", "Invalid password", "OK");
                return false;
            }
            Settings.Cloud_Email = email.Text;
            Settings.Cloud_Pw = password.Text;
            Global.cloud_email = email.Text;
            Global.cloud_pw = password.Text;
            return true;
        }

        async void Btn_LoginClicked(object sender, EventArgs e)
        {
            if (await Keep_Account())
            {
                Global.IsLogged = 1;
                await Navigation.PushAsync(new DeclarationPage2());
            }
        }

        async void Btn_RegisterClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RegisterPage());
        }

        async void Btn_InstallerRegisterClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new InstallerRegister());
        }

        async void Btn_NewPlantClicked(object sender, EventArgs e)
        {
            if (await Keep_Account())
            {
                Global.WiFi_Control_Center_Cancel_Original_Page = "LoginPage";
                await Navigation.PushAsync(new CloudNewPlantPage());
            }
        }

        async void Btn_AddInvClicked(object sender, EventArgs e)
        {
            if (await Keep_Account())
            {
                Global.WiFi_Control_Center_Cancel_Original_Page = "LoginPage";
                await Navigation.PushAsync(new CloudAddInvPage());
            }
        }
    }
}
