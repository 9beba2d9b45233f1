using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	/// <summary>
	/// The data collector's power control, opened from the DC1 main menu (DRM0): DRM0, partial
	/// export and output suppression (PCS) as tabs.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_DRM0TabbedPage : TabbedPage
	{
		public DC1_DRM0TabbedPage()
		{
			InitializeComponent();
		}
	}
}
