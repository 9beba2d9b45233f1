using System.Threading.Tasks;
using Android.Net.Wifi;

namespace Modbusbutton3
{
    /// <summary>
    /// The phone's network functions, taken from DependencyService. Each platform head
    /// implements it and registers the implementation with [assembly: Dependency].
    /// </summary>
    public interface InterfaceFunction
    {
        /// <summary>One Modbus TCP transaction with the inverter, which is the Wi-Fi gateway.</summary>
        byte[] ModbusTCP(ushort ID, ushort Funct, ushort Addre, ushort Len);
        int rcvlenFunc();
        bool CRCCheckFunc();
        bool FormatCheckFunc();

        /// <summary>One Modbus TCP transaction with the data collector at ip.</summary>
        byte[] ModbusTCPd(ushort ID, ushort Funct, ushort Addre, ushort Len, string ip);
        int rcvlenFuncd();
        bool CRCCheckFuncd();
        bool FormatCheckFuncd();

        /// <summary>Sends one raw TCP frame and returns the reply, or null.</summary>
        byte[] SocketConnectCommend(string ip, int port, byte[] data);
        byte[] SocketConnectCommand(string ip, int port, byte[] data);
        byte[] SocketConnect_FlashWrite(string ip, int port, byte[] cmd, int cmdLength, byte[] data);
        byte[] UDPConnectCommend(string ip, int port, byte[] data);
        byte[] SocketConnectScan(string ip, int port, byte[] data);
        Task<bool> EthernetConnectCommend(string ip, int port);

        /// <summary>Joins the access point and binds the process to it.</summary>
        bool BindToWifi_wo_timeout(string ssid, string pw);
        Task<bool> iOS_BindToWifi_wo_timeout(string ssid, string pw);
        void Clear_Network_Binding();
        bool Unbind_No_Network();
        void LaunchApp2();
        void gosetting();
        void Popup_WiFi_Setting();
    }

    public interface IWIFIService
    {
        /// <summary>Joins ssid; 0 when joined, 1 on error.</summary>
        Task<int> Connect_To_SSID(string ssid, string pw);
        WifiInfo Get_WiFI_SSID_Info();
    }

    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }

    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork
    }

    public interface IFunctionGolbalStatus
    {
        NetworkStatus Get_Lastest_NetworkStatus();
    }
}
