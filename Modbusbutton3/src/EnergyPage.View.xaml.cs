/*
 * Builds the Energy page in code: a logo that calls TapHomePage when tapped, today and total
 * energy labels showing "--- Wh", and three OxyPlot charts, all placed in a scrollable
 * RelativeLayout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using XLabs.Forms.Controls;
using XLabs.Ioc;


namespace Modbusbutton3
{
    public partial class EnergyPage : ContentPage
    {
        private Image deltalogo;
        private Label energytitle;
        private Label etoday;
        private Label etodayvalue;
        private Label energytotal;
        private Label energytotalvalue;
        private Label edaytitle;
        private OxyPlot.Xamarin.Forms.PlotView EDay;
        private Label emonthtitle;
        private Label emonthtitle_year;
        private Picker YearPicker;
        private Label emonthtitle_month;
        private Picker MonthPicker;
        private OxyPlot.Xamarin.Forms.PlotView EMonth;
        private Label eyeartitle;
        private Label eyeartitle_year;
        private Picker Year20Picker;
        private OxyPlot.Xamarin.Forms.PlotView EYear;

	public ContentView logpg = new ContentView();

        /// <summary>
        /// Year and month pickers start hidden and call their change handlers when a selection is
        /// made. Chart positions use parent.Y * 10 plus an offset, so with Y at 0 the day chart
        /// sits at 240.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Energy";

            var layout = new RelativeLayout();

            deltalogo = new Image { Source = ImageSource.FromFile("deltalogo.png") };
            var homeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            homeTap.Tapped += TapHomePage;
            deltalogo.GestureRecognizers.Add(homeTap);
            layout.Children.Add(deltalogo,
                Constraint.RelativeToParent(parent => parent.Width * 0.5 - 62.5),
                Constraint.RelativeToParent(parent => parent.Y));

            layout.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 },
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.RelativeToParent(parent => parent.Y + 65));

            energytitle = new Label { Text = "ENERGY", TextColor = Color.Blue };
            layout.Children.Add(energytitle,
                Constraint.RelativeToParent(parent => parent.X + 20),
                Constraint.RelativeToParent(parent => parent.Y + 80));

            etoday = new Label { Text = "E-Today:" };
            layout.Children.Add(etoday,
                Constraint.RelativeToView(energytitle, (parent, view) => view.X),
                Constraint.RelativeToView(energytitle, (parent, view) => view.Y + 20));

            etodayvalue = new Label { Text = "--- Wh" };
            layout.Children.Add(etodayvalue,
                Constraint.RelativeToView(etoday, (parent, view) => view.Width + 30),
                Constraint.RelativeToView(energytitle, (parent, view) => view.Y + 20));

            energytotal = new Label { Text = "Energy Total :" };
            layout.Children.Add(energytotal,
                Constraint.RelativeToView(energytitle, (parent, view) => view.X),
                Constraint.RelativeToView(energytitle, (parent, view) => view.Y + 40));

            energytotalvalue = new Label { Text = "--- Wh" };
            layout.Children.Add(energytotalvalue,
                Constraint.RelativeToView(energytotal, (parent, view) => view.Width + 30),
                Constraint.RelativeToView(energytitle, (parent, view) => view.Y + 40));

            layout.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 },
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.RelativeToParent(parent => parent.Y + 180));

            edaytitle = new Label { Text = "E - Today", TextColor = Color.Blue };
            layout.Children.Add(edaytitle,
                Constraint.RelativeToParent(parent => parent.X + 20),
                Constraint.RelativeToParent(parent => parent.Y + 200));

            EDay = new OxyPlot.Xamarin.Forms.PlotView { WidthRequest = 350, HeightRequest = 300, IsEnabled = false };
            layout.Children.Add(EDay,
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.RelativeToParent(parent => parent.Y * 10 + 240));

            layout.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 },
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.RelativeToParent(parent => parent.Y + 580));

            emonthtitle = new Label { Text = "E - Month", TextColor = Color.Blue };
            layout.Children.Add(emonthtitle,
                Constraint.RelativeToParent(parent => parent.X + 20),
                Constraint.RelativeToParent(parent => parent.Y + 600));

            emonthtitle_year = new Label { Text = "year :", HeightRequest = 40, TextColor = Color.Blue, IsVisible = false };
            layout.Children.Add(emonthtitle_year,
                Constraint.RelativeToParent(parent => parent.X + 20),
                Constraint.RelativeToView(emonthtitle, (parent, view) => view.Y + 40));

            YearPicker = new Picker { WidthRequest = 100, HeightRequest = 40 };
            YearPicker.SelectedIndexChanged += YearPickerChanged;
            YearPicker.IsVisible = false;
            layout.Children.Add(YearPicker,
                Constraint.RelativeToParent(parent => parent.X + 80),
                Constraint.RelativeToView(emonthtitle, (parent, view) => view.Y + 30));

            emonthtitle_month = new Label { Text = "month :", TextColor = Color.Blue, IsVisible = false };
            layout.Children.Add(emonthtitle_month,
                Constraint.RelativeToParent(parent => parent.X + 20),
                Constraint.RelativeToView(emonthtitle, (parent, view) => view.Y + 80));

            MonthPicker = new Picker { WidthRequest = 100, HeightRequest = 40 };
            MonthPicker.SelectedIndexChanged += MonthPickerChanged;
            MonthPicker.IsVisible = false;
            layout.Children.Add(MonthPicker,
                Constraint.RelativeToParent(parent => parent.X + 80),
                Constraint.RelativeToView(emonthtitle, (parent, view) => view.Y + 80));

            EMonth = new OxyPlot.Xamarin.Forms.PlotView { WidthRequest = 350, HeightRequest = 300, IsEnabled = false };
            layout.Children.Add(EMonth,
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.RelativeToParent(parent => parent.Y * 10 + 720));

            layout.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 },
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.RelativeToParent(parent => parent.Y + 1040));

            eyeartitle = new Label { Text = "E - Year", TextColor = Color.Blue };
            layout.Children.Add(eyeartitle,
                Constraint.RelativeToParent(parent => parent.X + 20),
                Constraint.RelativeToParent(parent => parent.Y + 1060));

            eyeartitle_year = new Label { Text = "year :", TextColor = Color.Blue, IsVisible = false };
            layout.Children.Add(eyeartitle_year,
                Constraint.RelativeToParent(parent => parent.X + 20),
                Constraint.RelativeToParent(parent => parent.Y + 1100));

            Year20Picker = new Picker { WidthRequest = 100, HeightRequest = 40 };
            Year20Picker.SelectedIndexChanged += Year20PickerChanged;
            Year20Picker.IsVisible = false;
            layout.Children.Add(Year20Picker,
                Constraint.RelativeToParent(parent => parent.X + 80),
                Constraint.RelativeToView(eyeartitle, (parent, view) => view.Y + 30));

            EYear = new OxyPlot.Xamarin.Forms.PlotView { WidthRequest = 350, HeightRequest = 300, IsEnabled = false };
            layout.Children.Add(EYear,
                Constraint.RelativeToParent(parent => parent.X),
                Constraint.RelativeToParent(parent => parent.Y * 10 + 1140));

            Content = new ScrollView { Content = layout };
        }

    }
}
