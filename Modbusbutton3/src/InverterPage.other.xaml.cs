// Members of InverterPage that stay out of the build (listed in Modbusbutton3.csproj and README.md):
// a second constructor (the built one is in InverterPage.xaml.cs; cloudIo exists nowhere) with the
// repeated XamlCompilation attribute, and the members of another app that named its view
// InverterPage too (ScanSSID, Modbus.ConnectToWifi, BlackCircle, uploadregBtn_Clicked exist nowhere;
// its view is InverterPage.other.xaml).
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Modbusbutton3
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class InverterPage : ContentPage
	{
        public InverterPage ()
		{
			InitializeComponent ();
            cloudIo = 0;
		}
        private ScanSSID SSIDInfo = new ScanSSID();

        public async Task<bool> test_inverter()
        {
            // The result is whether joining the network named in InverterSSID succeeded.
            bool done = await connect.ConnectToWifi(InverterSSID.Text);
            if (!done)
                return false;
            return true;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The inverter read is awaited before cloud_first is checked. The flag is cleared
            // after the call, so the upload handler runs once each time the flag is set.
            await BlackCircle.ReadInverter(Global.nowAddress);
            if (Global.BlackCircleStatic.cloud_first == true)
            {
                uploadregBtn_Clicked(true, new EventArgs());
                Global.BlackCircleStatic.cloud_first = false;
            }
        }
	}
}
