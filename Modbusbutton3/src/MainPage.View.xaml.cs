/*
 * Builds the side menu in code and shows it as the Master page, with a navigation page wrapping
 * WebviewPage as the Detail. The menu is a scrolling stack: a spinning loading indicator, then
 * rows of tappable icons and text labels, each followed by a thin blue separator. Fields keep the
 * rows, labels and separators so other code in this partial class can show or hide them. LANGUAGE
 * and its separator start hidden.
 */
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
	public partial class MainPage : MasterDetailPage
	{
		/// <summary>
		/// Opaque blue for most label text; WEB, CLOUD, CERTIFICATE, LANGUAGE, Declaration and
		/// MODBUS use black instead.
		/// </summary>
		private static readonly Color MenuTextBlue = new Color(0, 0.5254902243614197, 1, 1);

		private StackLayout layout;
		private ActivityIndicator main_loading;
		private Image home;
		private BoxView Home2;
		private Image energy_left;
		private Image energy;
		private Image energy_right;
		private BoxView Ener2;
		private Image info;
		private BoxView Moni2;
		private Image history;
		private BoxView Hist2;
		private StackLayout ServiceStack;
		private Image setting;
		private BoxView Serv2;
		private Label Inst1;
		private BoxView Inst2;
		private Label Sett1;
		private BoxView Sett2;
		private Label Conf1;
		private BoxView Conf2;
		private Label Upda1;
		private BoxView Upda2;
		private Label Other1;
		private BoxView Other2;
		private Label Web1;
		private BoxView Web2;
		private Label Clou1;
		private BoxView Clou2;
		private Label Plant;
		private BoxView Plant2;
		private Label Inverter;
		private BoxView Inverter2;
		private Label CA1;
		private BoxView CA2;
		private Label Lang1;
		private BoxView Lang2;
		private Label Declaration1;
		private BoxView Declaration2;
		private Label Modb1;
		private BoxView Modb2;

		/// <summary>
		/// Children are added in display order, so each separator must be added right after its
		/// entry to sit beneath it.
		/// </summary>
		private void InitializeComponent()
		{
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

			home = CreateIcon("home.png", OnbtnHome_Clicked);
			layout.Children.Add(CreateIconRow(CreateIcon("left.png", OnbtnHome_Clicked), home, CreateIcon("right.png", OnbtnHome_Clicked)));
			Home2 = CreateSeparator();
			layout.Children.Add(Home2);

			energy_left = CreateIcon("left.png", OnbtnEnergy_Clicked);
			energy = CreateIcon("energy.png", OnbtnEnergy_Clicked);
			energy_right = CreateIcon("right.png", OnbtnEnergy_Clicked);
			layout.Children.Add(CreateIconRow(energy_left, energy, energy_right));
			Ener2 = CreateSeparator();
			layout.Children.Add(Ener2);

			info = CreateIcon("info.png", OnbtnMonitor_Clicked);
			layout.Children.Add(CreateIconRow(CreateIcon("left.png", OnbtnMonitor_Clicked), info, CreateIcon("right.png", OnbtnMonitor_Clicked)));
			Moni2 = CreateSeparator();
			layout.Children.Add(Moni2);

			history = CreateIcon("history.png", OnbtnHistory_Clicked);
			layout.Children.Add(CreateIconRow(CreateIcon("left.png", OnbtnHistory_Clicked), history, CreateIcon("right.png", OnbtnHistory_Clicked)));
			Hist2 = CreateSeparator();
			layout.Children.Add(Hist2);

			setting = CreateIcon("setting.png", OnbtnService_Clicked2);
			ServiceStack = CreateIconRow(CreateIcon("left.png", OnbtnService_Clicked1), setting, CreateIcon("right.png", OnbtnService_Clicked3));
			layout.Children.Add(ServiceStack);
			Serv2 = CreateSeparator();
			layout.Children.Add(Serv2);

			Inst1 = CreateMenuLabel("Initial Setting", MenuTextBlue, OnbtnInstall_Clicked);
			layout.Children.Add(Inst1);
			Inst2 = CreateSeparator();
			layout.Children.Add(Inst2);

			Sett1 = CreateMenuLabel("Grid Setting", MenuTextBlue, OnbtnSetting_Clicked);
			layout.Children.Add(Sett1);
			Sett2 = CreateSeparator();
			layout.Children.Add(Sett2);

			Conf1 = CreateMenuLabel("Network", MenuTextBlue, OnbtnConfig_Clicked);
			layout.Children.Add(Conf1);
			Conf2 = CreateSeparator();
			layout.Children.Add(Conf2);

			Upda1 = CreateMenuLabel("Update", MenuTextBlue, OnbtnUpdate_Clicked);
			layout.Children.Add(Upda1);
			Upda2 = CreateSeparator();
			layout.Children.Add(Upda2);

			Other1 = CreateMenuLabel("Other", MenuTextBlue, OnbtnOther_Clicked);
			layout.Children.Add(Other1);
			Other2 = CreateSeparator();
			layout.Children.Add(Other2);

			Web1 = CreateMenuLabel("WEB", Color.Black, OnbtnWebview_Clicked);
			layout.Children.Add(Web1);
			Web2 = CreateSeparator();
			layout.Children.Add(Web2);

			Clou1 = CreateMenuLabel("CLOUD", Color.Black, OnbtnCloud_Clicked);
			layout.Children.Add(Clou1);
			Clou2 = CreateSeparator();
			layout.Children.Add(Clou2);

			Plant = CreateMenuLabel("New Plant", MenuTextBlue, OnbtnPlant_Clicked);
			layout.Children.Add(Plant);
			Plant2 = CreateSeparator();
			layout.Children.Add(Plant2);

			Inverter = CreateMenuLabel("Add Inverter", MenuTextBlue, OnbtnInverter_Clicked);
			layout.Children.Add(Inverter);
			Inverter2 = CreateSeparator();
			layout.Children.Add(Inverter2);

			CA1 = CreateMenuLabel("CERTIFICATE", Color.Black, OnbtnCA_Clicked);
			layout.Children.Add(CA1);
			CA2 = CreateSeparator();
			layout.Children.Add(CA2);

			Lang1 = CreateMenuLabel("LANGUAGE", Color.Black, OnbtnLang_Clicked);
			Lang1.IsVisible = false;
			layout.Children.Add(Lang1);
			Lang2 = CreateSeparator();
			Lang2.IsVisible = false;
			layout.Children.Add(Lang2);

			Declaration1 = CreateMenuLabel("Declaration", Color.Black, OnbtnDeclaration_Clicked);
			layout.Children.Add(Declaration1);
			Declaration2 = CreateSeparator();
			layout.Children.Add(Declaration2);

			Modb1 = CreateMenuLabel("MODBUS", Color.Black, OnbtnModbus_Clicked);
			layout.Children.Add(Modb1);
			Modb2 = CreateSeparator();
			layout.Children.Add(Modb2);

			Master = new ContentPage
			{
				Title = "Menu",
				Content = new ScrollView { Content = layout }
			};
			Detail = new NavigationPage(new WebviewPage());
		}

		/// <summary>
		/// One-pixel blue bar.
		/// </summary>
		private BoxView CreateSeparator()
		{
			return new BoxView { Color = Color.Blue, HeightRequest = 1 };
		}

		private Image CreateIcon(string source, System.EventHandler tapped)
		{
			Image image = new Image
			{
				Source = ImageSource.FromFile(source),
				VerticalOptions = LayoutOptions.Center
			};
			TapGestureRecognizer tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tap.Tapped += tapped;
			image.GestureRecognizers.Add(tap);
			return image;
		}

		private StackLayout CreateIconRow(Image left, Image middle, Image right)
		{
			StackLayout row = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				Spacing = 0,
				Padding = new Thickness(0)
			};
			row.Children.Add(left);
			row.Children.Add(middle);
			row.Children.Add(right);
			return row;
		}

		/// <summary>
		/// Every label gets the same fixed 300 by 40 tap area, centred.
		/// </summary>
		private Label CreateMenuLabel(string text, Color textColor, System.EventHandler tapped)
		{
			Label label = new Label
			{
				Text = text,
				TextColor = textColor,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Center,
				HeightRequest = 40,
				WidthRequest = 300
			};
			TapGestureRecognizer tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tap.Tapped += tapped;
			label.GestureRecognizers.Add(tap);
			return label;
		}

	}
}
