// Stand-in for Mono.Android's Android.OS: the phone's Android version (StandIn.Phone.SdkInt) and the
// activity's saved state.
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)StandIn.Phone.SdkInt;

            /// <summary>The version name of the API level, e.g. "10" for 29.</summary>
            public static string Release =>
                new[] { "6.0", "7.0", "7.1", "8.0", "8.1", "9", "10", "11", "12", "12", "13", "14" }[System.Math.Max(0, System.Math.Min(11, StandIn.Phone.SdkInt - 23))];
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
        Q = 29,
    }

    public class Bundle
    {
    }
}
