/*
 * Checks that Settings falls back to its defaults when the phone's app folder holds nothing. It
 * also checks that written values are stored as files in the folder named by PHONE_HOME and read
 * back from there.
 */
using System;
using System.IO;
using Modbusbutton3;
using Xunit;

namespace Modbusbutton3.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Points PHONE_HOME at a new temp path that is not created here, so any files in it come
        /// from Settings. The finally restores the old value and deletes the folder only if
        /// Settings created it.
        /// </summary>
        static void InFreshPhone(Action test)
        {
            var saved = Environment.GetEnvironmentVariable("PHONE_HOME");
            var home = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PHONE_HOME", home);
            try
            {
                test();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_HOME", saved);
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }

        [Fact]
        public void SettingsReadTheirDefaultsBeforeAnyWrite()
        {
            InFreshPhone(() =>
            {
                // No value has been written yet, so each of these reads must yield its default.
                Assert.Equal("EN", Settings.DisplayLanguage);
                Assert.Equal(1, Settings.WantToCloud);
                Assert.True(Settings.Remember_Password_Enable);
                Assert.Equal(10, Settings.Year20_MaxEYear);
            });
        }

        [Fact]
        public void SettingsKeepWhatIsWrittenInThePhonesAppFolder()
        {
            InFreshPhone(() =>
            {
                Settings.DisplayLanguage = "DE";
                Settings.WantToCloud = 0;
                Settings.Remember_Password_Enable = false;
                Settings.Year20_MaxEYear = 12.5;

                // Writing must have created at least one file in the folder, not kept the values
                // only in memory.
                Assert.NotEmpty(Directory.GetFiles(Environment.GetEnvironmentVariable("PHONE_HOME")));
                Assert.Equal("DE", Settings.DisplayLanguage);
                Assert.Equal(0, Settings.WantToCloud);
                Assert.False(Settings.Remember_Password_Enable);
                Assert.Equal(12.5, Settings.Year20_MaxEYear);
            });
        }
    }
}
