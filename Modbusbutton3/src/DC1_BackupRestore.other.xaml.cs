// Members kept out of the build (listed in Modbusbutton3.csproj and README.md), moved here
// unchanged from the pieces of DC1_BackupRestore named above each group.
namespace Modbusbutton3
{
    public partial class DC1_BackupRestore
    {

        // From DC1_BackupRestore.Backup.xaml.cs: another device's replies (a robot's log message, an MQTT code and status) and copies of the requests; the DC1's are in DC1_BackupRestore.Constructor.xaml.cs
        public class response //機器人通訊以及檔案播送 status response
        {
            //0=成功,1=錯誤,2=有其他軟體正連線到機器人
            public int res
            { get; set; }
        }
        public class fileDate_response //機器人通訊 log POST response
        {
            public int message
            { get; set; }
        }
        public class pasteStatus_response //機器人通訊 Backup MQTT message
        {
            public int code
            { get; set; }
            public string status
            { get; set; }
        }
        public class paste_request //機器人通訊 Backup POST request
        {
            public string url
            {get; set; }
            public string request
            {get; set;}
            public int FileDate
            {get; set;}
        }
        public class app_connection_request //機器人通訊 POST request
        {
            public string url
            {get; set;}
            public string request
            {get; set;}
        }
    }
}
