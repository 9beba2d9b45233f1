using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	/// <summary>
	/// The data collector's other settings, opened from the DC1 main menu (Other): plant type,
	/// output suppression (PCS), dry contact, phase interlock, dark current and I-V curve as tabs.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_OtherSettingPage : TabbedPage
	{
		public DC1_OtherSettingPage()
		{
			InitializeComponent();
		}
	}
}
