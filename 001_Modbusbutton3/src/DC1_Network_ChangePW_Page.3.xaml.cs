using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;


namespace Modbusbutton3
{
	public partial class DC1_Network_ChangePW_Page : ContentPage
	{
   	}
}
