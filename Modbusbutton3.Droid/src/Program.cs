namespace Modbusbutton3.Droid
{
    /// <summary>The phone launching the app: the main activity on the stand-in phone's screen, commands from standard input.</summary>
    static class Program
    {
        static void Main() => StandIn.Screen.Run<MainActivity>();
    }
}
