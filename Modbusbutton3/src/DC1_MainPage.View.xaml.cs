/*
 * Builds the slide-out menu entirely in code. InitializeComponent fills one vertical StackLayout
 * with a loading spinner, icon rows and text labels, each followed by a blue separator, and wraps
 * it in a scrollable Master page. Static helpers build each piece and attach a single-tap
 * recognizer that routes to the page's click handlers. Menu views are kept in fields so other
 * members of this partial class can reach them after construction.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Runtime;
using Xamarin.Forms.Internals;

using Plugin.Settings.Abstractions;
using Plugin.Settings;

namespace Modbusbutton3
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DC1_MainPage : MasterDetailPage
	{
		bool flag_sharp;

		StackLayout layout;
		ActivityIndicator main_loading;
		Image home;
		BoxView Home2;
		Image energy;
		BoxView Ener2;
		Image info;
		BoxView Moni2;
		Image history;
		BoxView Hist2;
		StackLayout ServiceStack;
		Image setting;
		BoxView Serv2;
		Label Conf1;
		BoxView Conf2;
		Label Sett1;
		BoxView Sett2;
		Label Net1;
		BoxView Net2;
		Label Upda1;
		BoxView Upda2;
		Label Other1;
		BoxView Other2;
		Label ContactUs1;
		BoxView ContactUs2;
		Label Inst1;
		BoxView Inst2;
		Label Web1;
		BoxView Web2;
		Label Clou1;
		BoxView Clou2;
		Label CA1;
		BoxView CA2;
		Label Root1;
		BoxView Root2;
		Label Modb1;
		BoxView Modb2;


		/// <summary>
		/// Builds the whole menu in code. The order of the Children.Add calls is the on-screen
		/// order: spinner, five icon rows, then the text entries, each followed by a separator.
		/// Master gets a Title because MasterDetailPage rejects a master page without one. Detail
		/// starts on DC1_HomePage, the page the Home entry opens for a collector with a meter. The
		/// Network entry goes through the installer login popup (network_button_clicked). menuTextColor has a green of
		/// 0.525, about (0, 134, 255) on a 0–255 scale.
		/// </summary>
		void InitializeComponent()
		{
			Color menuTextColor = new Color(0, 0.5254902243614197, 1, 1);

			layout = new StackLayout();

			main_loading = new ActivityIndicator
			{
				WidthRequest = 20,
				HeightRequest = 20,
				Color = Color.Blue,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				IsVisible = true,
				IsRunning = true
			};
			layout.Children.Add(main_loading);
			layout.Children.Add(CreateSeparator());

			home = CreateMenuImage("home.png", OnbtnHome_Clicked);
			layout.Children.Add(CreateImageRow(CreateMenuImage("left.png", OnbtnHome_Clicked), home, CreateMenuImage("right.png", OnbtnHome_Clicked)));
			Home2 = CreateSeparator();
			layout.Children.Add(Home2);

			energy = CreateMenuImage("energy.png", OnbtnEnergy_Clicked);
			layout.Children.Add(CreateImageRow(CreateMenuImage("left.png", OnbtnEnergy_Clicked), energy, CreateMenuImage("right.png", OnbtnEnergy_Clicked)));
			Ener2 = CreateSeparator();
			layout.Children.Add(Ener2);

			info = CreateMenuImage("info.png", OnbtnMonitor_Clicked);
			layout.Children.Add(CreateImageRow(CreateMenuImage("left.png", OnbtnMonitor_Clicked), info, CreateMenuImage("right.png", OnbtnMonitor_Clicked)));
			Moni2 = CreateSeparator();
			layout.Children.Add(Moni2);

			history = CreateMenuImage("history.png", OnbtnHistory_Clicked);
			layout.Children.Add(CreateImageRow(CreateMenuImage("left.png", OnbtnHistory_Clicked), history, CreateMenuImage("right.png", OnbtnHistory_Clicked)));
			Hist2 = CreateSeparator();
			layout.Children.Add(Hist2);

			setting = CreateMenuImage("setting.png", OnbtnService_Clicked2);
			ServiceStack = CreateImageRow(CreateMenuImage("left.png", OnbtnService_Clicked1), setting, CreateMenuImage("right.png", OnbtnService_Clicked3));
			layout.Children.Add(ServiceStack);
			Serv2 = CreateSeparator();
			layout.Children.Add(Serv2);

			Conf1 = CreateMenuLabel("Connection", menuTextColor, OnbtnConfig_Clicked);
			layout.Children.Add(Conf1);
			Conf2 = CreateSeparator();
			layout.Children.Add(Conf2);

			Sett1 = CreateMenuLabel("Grid Setting", menuTextColor, OnbtnSetting_Clicked);
			layout.Children.Add(Sett1);
			Sett2 = CreateSeparator();
			layout.Children.Add(Sett2);

			Net1 = CreateMenuLabel("Network", menuTextColor, network_button_clicked);
			layout.Children.Add(Net1);
			Net2 = CreateSeparator();
			layout.Children.Add(Net2);

			Upda1 = CreateMenuLabel("Maintenance", menuTextColor, OnbtnUpdate_Clicked);
			layout.Children.Add(Upda1);
			Upda2 = CreateSeparator();
			layout.Children.Add(Upda2);

			Other1 = CreateMenuLabel("Other", menuTextColor, OnbtnOther_Clicked);
			layout.Children.Add(Other1);
			Other2 = CreateSeparator();
			layout.Children.Add(Other2);

			ContactUs1 = CreateMenuLabel("Contact Us", menuTextColor, OnbtnContactUs_Clicked);
			layout.Children.Add(ContactUs1);
			ContactUs2 = CreateSeparator();
			layout.Children.Add(ContactUs2);

			Inst1 = CreateMenuLabel("INSTALL", Color.Black, OnbtnInstall_Clicked);
			layout.Children.Add(Inst1);
			Inst2 = CreateSeparator();
			layout.Children.Add(Inst2);

			Web1 = CreateMenuLabel("REGISTER", Color.Black, OnbtnWebview_Clicked);
			layout.Children.Add(Web1);
			Web2 = CreateSeparator();
			layout.Children.Add(Web2);

			Clou1 = CreateMenuLabel("CLOUD", Color.Black, OnbtnCloud_Clicked);
			layout.Children.Add(Clou1);
			Clou2 = CreateSeparator();
			layout.Children.Add(Clou2);

			CA1 = CreateMenuLabel("CERTIFICATE", Color.Black, OnbtnCA_Clicked);
			layout.Children.Add(CA1);
			CA2 = CreateSeparator();
			layout.Children.Add(CA2);

			Root1 = CreateMenuLabel("ROOT MENU", Color.Black, OnbtnRoot_Clicked);
			layout.Children.Add(Root1);
			Root2 = CreateSeparator();
			layout.Children.Add(Root2);

			Modb1 = CreateMenuLabel("MODBUS", Color.Black, OnbtnModbus_Clicked);
			layout.Children.Add(Modb1);
			Modb2 = CreateSeparator();
			layout.Children.Add(Modb2);

			Master = new ContentPage
			{
				Title = "Menu",
				Content = new ScrollView { Content = layout }
			};
			Detail = new NavigationPage(new DC1_HomePage());
		}

		/// <summary>
		/// No width is requested, so the line takes whatever width the parent StackLayout gives it.
		/// </summary>
		static BoxView CreateSeparator()
		{
			return new BoxView { Color = Color.Blue, HeightRequest = 1 };
		}

		/// <summary>
		/// Each call adds another recognizer, so a view passed in twice would run its handler twice
		/// per tap.
		/// </summary>
		static void AddTap(View view, EventHandler tapped)
		{
			var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tap.Tapped += tapped;
			view.GestureRecognizers.Add(tap);
		}

		static Image CreateMenuImage(string file, EventHandler tapped)
		{
			var image = new Image
			{
				Source = ImageSource.FromFile(file),
				VerticalOptions = LayoutOptions.Center
			};
			AddTap(image, tapped);
			return image;
		}

		/// <summary>
		/// Zero spacing and padding make the three images touch. Each image carries its own tap
		/// recognizer, so the row has three tap targets, while the row itself has none.
		/// </summary>
		static StackLayout CreateImageRow(Image left, Image icon, Image right)
		{
			var row = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				Spacing = 0,
				Padding = new Thickness(0)
			};
			row.Children.Add(left);
			row.Children.Add(icon);
			row.Children.Add(right);
			return row;
		}

		/// <summary>
		/// The fixed 300 by 40 size makes the whole box tappable, not just the glyphs of a short
		/// word.
		/// </summary>
		static Label CreateMenuLabel(string text, Color textColor, EventHandler tapped)
		{
			var label = new Label
			{
				Text = text,
				TextColor = textColor,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Center,
				HeightRequest = 40,
				WidthRequest = 300
			};
			AddTap(label, tapped);
			return label;
		}


		#region ModbusPoll
		public void ModbusPollCommand(string Pollarg)
		{
		}


		#endregion
    }
}
