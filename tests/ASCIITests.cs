/*
 * Checks the static ASCII helpers that turn text into register bytes and back, and that judge an
 * e-mail address and single characters of passwords, names, plant names and phone numbers. Each
 * fact calls the helpers directly and shares no state with the others.
 */
using Modbusbutton3;
using Xunit;

namespace Modbusbutton3.Tests
{
    public class ASCIITests
    {
        [Fact]
        public void TextGoesToRegisterBytesAndBack()
        {
            // Char 0 is appended so the expected bytes show that the zero passes through as a byte
            // of its own.
            byte[] bytes = ASCII.ASC("ab" + System.Convert.ToChar(0));
            Assert.Equal(new byte[] { 97, 98, 0 }, bytes);
            Assert.Equal('a', ASCII.Chr(bytes[0]));
            // A character outside ASCII is expected to become exactly one '?' byte.
            Assert.Equal(new byte[] { (byte)'?' }, ASCII.ASC('é'));
        }

        [Fact]
        public void MailNeedsNameAtDomainInAscii()
        {
            Assert.True(ASCII.IsValidMail("installer.one+x@mail.example"));
            Assert.False(ASCII.IsValidMail("installer.mail.example"));
            // Each of these refusals has one flaw in an otherwise normal address: two @ signs, a
            // domain without a dot, or a non-ASCII letter.
            Assert.False(ASCII.IsValidMail("a@b@mail.example"));
            Assert.False(ASCII.IsValidMail("installer@mail"));
            Assert.False(ASCII.IsValidMail("instälLer@mail.example"));
            // Null is expected to give false, not an exception.
            Assert.False(ASCII.IsValidMail(null));
        }

        [Fact]
        public void PasswordCharactersArePrintableAsciiOrThePadByte()
        {
            // The zero pad byte is accepted alongside the printable symbols by both checks.
            foreach (char c in "aZ9@.:/-_!~" + System.Convert.ToChar(0))
            {
                Assert.True(ASCII.IsValidPw(c));
                Assert.True(ASCII.IsValidCharAndSymbol(c));
            }
            // The values are ints, so 127 and 200 go in as raw codes next to space and tab.
            foreach (int c in new[] { ' ', '\t', 127, 200 })
            {
                Assert.False(ASCII.IsValidPw(c));
                Assert.False(ASCII.IsValidCharAndSymbol(c));
            }
        }

        [Fact]
        public void CharIsALetterOrDigitAndPlantAddsDashAndUnderscore()
        {
            Assert.True(ASCII.IsValidChar('a') && ASCII.IsValidChar('Z') && ASCII.IsValidChar('0') && ASCII.IsValidChar(0));
            Assert.False(ASCII.IsValidChar('-') || ASCII.IsValidChar('@') || ASCII.IsValidChar(' '));
            Assert.True(ASCII.IsValidPlant('-') && ASCII.IsValidPlant('_') && ASCII.IsValidPlant('q') && ASCII.IsValidPlant(0));
            Assert.False(ASCII.IsValidPlant(' ') || ASCII.IsValidPlant('.') || ASCII.IsValidPlant('&'));
        }

        [Fact]
        public void PhoneNumberTakesDigitsPlusAndDash()
        {
            // Each byte of the converted text is checked, so the phone check takes the byte form.
            foreach (byte b in ASCII.ASC("+886-5550123"))
                Assert.True(ASCII.IsValidPhoneNumber(b));
            Assert.False(ASCII.IsValidPhoneNumber(' '));
            Assert.False(ASCII.IsValidPhoneNumber('a'));
        }
    }
}
