using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	/// <summary>
	/// The data collector's history, opened from the DC1 main menu: its event log and its
	/// connection log as tabs.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_HistoryTabbedPage : TabbedPage
	{
		public DC1_HistoryTabbedPage()
		{
			InitializeComponent();
		}
	}
}
