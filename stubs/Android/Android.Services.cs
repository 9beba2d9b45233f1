// Stand-in for Mono.Android's telephony, location, system settings, text formatting and toasts, answering
// from the stand-in phone (StandIn.Phone); a toast is shown on the screen as a notice.
using System.Net;
using Android.Content;

namespace Android.Telephony
{
    public class TelephonyManager
    {
        /// <summary>The phone has one SIM slot (0).</summary>
        public SimState GetSimState(int slotIndex) =>
            slotIndex == 0 && StandIn.Phone.SimReady ? SimState.Ready : SimState.Absent;
    }

    public enum SimState
    {
        Absent = 1,
        Ready = 5,
    }
}

namespace Android.Locations
{
    public class LocationManager
    {
        public const string GpsProvider = "gps";

        public bool IsProviderEnabled(string provider) =>
            StandIn.Phone.SystemSettings.TryGetValue(Android.Provider.Settings.Secure.LocationProvidersAllowed, out var allowed) && allowed.Contains(provider);
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionWirelessSettings = "android.settings.WIRELESS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionDataRoamingSettings = "android.settings.DATA_ROAMING_SETTINGS";

        public static class Global
        {
            public static int GetInt(ContentResolver cr, string name, int def) =>
                StandIn.Phone.SystemSettings.TryGetValue(name, out var value) && int.TryParse(value, out var number) ? number : def;
        }

        public static class Secure
        {
            public const string LocationProvidersAllowed = "location_providers_allowed";

            public static int GetInt(ContentResolver cr, string name, int def) => Global.GetInt(cr, name, def);

            /// <summary>Writes the setting; "+gps" or "-gps" on the allowed location providers turns location on or off.</summary>
            public static bool PutString(ContentResolver resolver, string name, string value)
            {
                if (name == LocationProvidersAllowed && (value == "+gps" || value == "-gps"))
                    StandIn.Phone.LocationEnabled = value == "+gps";
                else
                    StandIn.Phone.SystemSettings[name] = value;
                return true;
            }
        }
    }
}

namespace Android.Text.Format
{
    public static class Formatter
    {
        /// <summary>An address kept as Android's little-endian int, as text.</summary>
        public static string FormatIpAddress(int ipv4Address) => new IPAddress((uint)ipv4Address).ToString();
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast
    {
        readonly string text;

        Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => StandIn.Phone.Show("[toast] " + text);
    }
}
