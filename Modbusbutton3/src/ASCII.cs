using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Modbusbutton3
{
    /// <summary>
    /// Text to and from the ASCII bytes that the inverter keeps two to a register, and the checks
    /// on the characters of each field before it is written. Callers pad a text of odd length with
    /// one NUL so that it fills whole registers, and some check the bytes after padding, so every
    /// character check accepts the NUL pad byte (0).
    /// </summary>
    class ASCII
    {
        /// <summary>The bytes of a text, one per character; a character outside ASCII gives '?'.</summary>
        public static byte[] ASC(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        public static byte[] ASC(char c)
        {
            return ASC(c.ToString());
        }

        /// <summary>The character of a byte read from a register.</summary>
        public static char Chr(int code)
        {
            return Convert.ToChar(code);
        }

        /// <summary>Letters and digits (Aa-Zz, 0-9).</summary>
        public static bool IsValidChar(int c)
        {
            return c == 0 || (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
        }

        /// <summary>Letters, digits and the printable symbols of ASCII; no space.</summary>
        public static bool IsValidCharAndSymbol(int c)
        {
            return c == 0 || (c > ' ' && c <= '~');
        }

        /// <summary>
        /// The characters of a password and of the other texts written with it (server address,
        /// e-mail, tariff): the same set as IsValidCharAndSymbol.
        /// </summary>
        public static bool IsValidPw(int c)
        {
            return IsValidCharAndSymbol(c);
        }

        /// <summary>A plant name: "only Aa-Zz or 0-9 or - _".</summary>
        public static bool IsValidPlant(int c)
        {
            return IsValidChar(c) || c == '-' || c == '_';
        }

        /// <summary>A phone number such as "+886-5550123": digits, '+' and '-'.</summary>
        public static bool IsValidPhoneNumber(int c)
        {
            return (c >= '0' && c <= '9') || c == '+' || c == '-';
        }

        /// <summary>An e-mail address in ASCII: name@domain.tld. The length is checked by the callers.</summary>
        public static bool IsValidMail(string mail)
        {
            return mail != null && Regex.IsMatch(mail, @"^[A-Za-z0-9._%+-]+@[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)*\.[A-Za-z]{2,}$");
        }
    }
}
