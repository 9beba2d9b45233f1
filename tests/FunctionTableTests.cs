/*
 * Checks that FunctionTable.EventMessage turns an event id into a coded, named message in the
 * display language held in Global.LanguageSet. Ids inside the table get an F, E or W code counted
 * from the start of their band. Ids outside it are shown with their raw number and the word for
 * reserved. A language outside 0 to 4 gives an empty string.
 */
using Modbusbutton3;
using Xunit;

namespace Modbusbutton3.Tests
{
    public class FunctionTableTests
    {
        /// <summary>
        /// Sets the static language only around the one call. The finally puts the old value back
        /// even when EventMessage throws, so later tests see the language they started with.
        /// </summary>
        static string InLanguage(int language, int eventid)
        {
            int saved = Global.LanguageSet;
            Global.LanguageSet = language;
            try
            {
                return FunctionTable.EventMessage(eventid);
            }
            finally
            {
                Global.LanguageSet = saved;
            }
        }

        [Fact]
        public void EventMessageNamesFaultsErrorsAndWarningsById()
        {
            Assert.Equal("F01 - DC Injection", InLanguage(0, 1));
            Assert.Equal("F128 - Reserved", InLanguage(0, 128));
            // Codes restart within each band: 137 gives E09 (137 - 128), and 215 gives W07 (215 -
            // 208). Both offsets follow from the cases asserted here.
            Assert.Equal("E09 - No Grid", InLanguage(0, 137));
            Assert.Equal("W07 - Derating", InLanguage(0, 215));
            Assert.Equal("W20 - SA Night Mode Shut Down", InLanguage(0, 228));
            Assert.Equal("W22 - String COMM Fault", InLanguage(0, 230));
            Assert.Equal("W32 - DC SW Fault 2", InLanguage(4, 240));
        }

        [Fact]
        public void EventMessageFollowsTheDisplayLanguage()
        {
            Assert.Equal("F21 - 風扇故障", InLanguage(1, 21));
            Assert.Equal("F01 - Phase L1: DC-Einspeisung", InLanguage(2, 1));
            Assert.Equal("F21 - Panne de ventilateur", InLanguage(3, 21));
            Assert.Equal("F21 - ファン異常", InLanguage(4, 21));
        }

        [Fact]
        public void EventMessageOutsideTheTableNamesTheRawId()
        {
            // The raw id is kept as given, minus sign included. Below the table it takes the F
            // letter, and above 240 it takes W.
            Assert.Equal("F0 - Reserved", InLanguage(0, 0));
            Assert.Equal("W241 - Reserved", InLanguage(0, 241));
            Assert.Equal("W300 - Reserved", InLanguage(2, 300));
            Assert.Equal("F-3 - 予約済み", InLanguage(4, -3));
            Assert.Equal("W241 - 予約済み", InLanguage(4, 241));
        }

        [Fact]
        public void EventMessageOfAnUnknownLanguageIsEmpty()
        {
            Assert.Equal("", InLanguage(5, 1));
        }
    }
}
