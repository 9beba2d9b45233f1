/*
 * Reports which network the phone reaches the outside through, judged from the connectivity
 * plugin's current list of connection types.
 */
using System.Linq;
using Modbusbutton3.Droid;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

[assembly: Dependency(typeof(FunctionGolbalStatus_Android))]
namespace Modbusbutton3.Droid
{
    /// <summary>The network the phone reaches the world through.</summary>
    public class FunctionGolbalStatus_Android : IFunctionGolbalStatus
    {
        public NetworkStatus Get_Lastest_NetworkStatus()
        {
            var types = CrossConnectivity.Current.ConnectionTypes.ToList();
            // Wi-Fi is checked first, so it wins when both Wi-Fi and cellular are listed; an empty
            // list gives NotReachable.
            return types.Contains(ConnectionType.WiFi) ? NetworkStatus.ReachableViaWiFiNetwork
                : types.Contains(ConnectionType.Cellular) ? NetworkStatus.ReachableViaCarrierDataNetwork
                : NetworkStatus.NotReachable;
        }
    }
}
