using Xamarin.Forms;

namespace Modbusbutton3
{
    /// <summary>
    /// The application. No user is logged in at the start (Global.IsLogged is 0), so the first
    /// page is the cloud login, as every page that finds the user not logged in opens it.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Width of the screen in device-independent units, set by the platform head before the
        /// app starts. The chart pages size themselves from it.
        /// </summary>
        public static int ScreenWidth;

        public App()
        {
            MainPage = new NavigationPage(new LoginPage());
        }
    }
}
