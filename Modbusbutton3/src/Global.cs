/*
 * Static strings shared across pages: an ID, a new password and DC1_IP.
 */
namespace Modbusbutton3
{
    public static class Global
    {
        public static string ID = "";
        public static string NEW_PW = "";

        public static string DC1_IP = "http://login.service.example/dc1_cgi_2016_12";

    }
}
