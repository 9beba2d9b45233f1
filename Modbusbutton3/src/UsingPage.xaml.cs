/*
 * Content page whose constructor only loads its XAML-compiled layout.
 */
using Xamarin.Forms;
using XLabs.Forms.Controls;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsingPage : ContentPage
    {
        
        public UsingPage()
        {
            // Named XAML elements remain null until this call builds them.
            InitializeComponent();
        }
    }
}
