/*
 * Builds a page whose Battery_ONOFF control is given the choices "On" and "Off", and which
 * overrides the back button press.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DC1_Connection_OtherPage : ContentPage
    {
        public DC1_Connection_OtherPage()
        {
            InitializeComponent();
            // This must come after InitializeComponent, because that call creates Battery_ONOFF
            // from the XAML.
            Battery_ONOFF.ItemsSource = new string[] { "On", "Off" };
        }

        void Btn_battery_setClicked(object sender, EventArgs e)
        {
          
        }

        void Battery_ONOFF_CheckedChanged(object sender, int e)
        {
          
        }

        protected override bool OnBackButtonPressed()
        {
            return true; //True表示不可返回
        }

    }

}
