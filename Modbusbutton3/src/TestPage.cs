using Xamarin.Forms;

namespace Modbusbutton3
{
    /// <summary>
    /// The page that the main menu's CERTIFICATE tap sequence opens. No file of the app holds it or
    /// says what it shows, so it is an empty page.
    /// </summary>
    public class TestPage : ContentPage
    {
        public TestPage()
        {
            Title = "TEST";
            Content = new Label { Text = Title };
        }
    }
}
