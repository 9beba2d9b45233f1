using System.IO;
using Xamarin.Forms;
using Xunit;

namespace Modbusbutton3.Tests
{
    public class LanguagePageTests
    {
        [Fact]
        public void LanguageChosenOnThePhoneIsKeptInSettings()
        {
            using (var phone = new Phone())
            {
                phone.Show(() => new NavigationPage(new LanguagePage()));
                phone.WaitFor("Language_picker Picker");

                // Picking a language retitles the page and stores the code, "CH" here, both in
                // Settings and in settings.json under phone.Home.
                phone.Send("pick Language_picker 中文");
                phone.WaitFor("== LanguagePage \"語言\"");
                Assert.Equal("CH", Settings.DisplayLanguage);
                Assert.Contains("\"CH\"", File.ReadAllText(Path.Combine(phone.Home, "settings.json")));

                phone.Send("pick Language_picker English");
                phone.WaitFor("== LanguagePage \"Language\"");
                Assert.Equal("EN", Settings.DisplayLanguage);
            }
        }
    }
}
