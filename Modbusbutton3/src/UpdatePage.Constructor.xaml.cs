/*
 * Constructs the Xamarin.Forms page UpdatePage, whose only work here is building itself from its
 * XAML markup.
 */
using Xamarin.Forms;
using System.Net.Sockets;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using System.Runtime.CompilerServices;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Modbusbutton3
{
	public partial class UpdatePage : ContentPage
	{
		public UpdatePage()
		{
			// Loads the page's XAML; its named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
