using Xamarin.Forms;

namespace Modbusbutton3
{
    // Members of EnergyPage.View.xaml.cs (a piece of EnergyPage) that repeat EnergyPage.xaml.cs, moved here
    // unchanged; EnergyPage.xaml.cs holds the constructor and TapHomePage that are built. This file
    // stays out of the build (see the csproj and README).
    public partial class EnergyPage : ContentPage
    {
	public EnergyPage()
        {
            this.SetValue(Page.TitleProperty, "Energy");

            InitializeComponent();
	}
		/// <summary>
		/// Handler for the logo tap; async void matches the event signature. It returns to the page
		/// beneath this one on the navigation stack.
		/// </summary>
		async void TapHomePage(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
