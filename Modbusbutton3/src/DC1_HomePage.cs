/*
 * Builds the page in code: energy summaries, period pickers, four stacked charts, a footer and a
 * hidden loading overlay, all inside a scroll view. Fields keep the controls so the rest of the
 * partial class can update them.
 */
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class DC1_HomePage : ContentPage
    {
        Image homeproduction, rtwoimage, rtwoimageun, rtwoimage1, rtwoimage1un, Q_symbol;
        Label production, productvalue, energytoday, energyvalue, invstatus, invstatusvalue, energytotal, energytotalvalue,
            powertotal, powertotalvalue, electotal, electotalvalue, inv_output, inv_output_val, consumption_label, consumption_val,
            sell, sell_val, buy, buy_val, Lb_Time, emonthtitle_year, emonthtitle_month, eyeartitle_year, Grid_Error_Lock,
            APP_VERSION, ContactUS, TermsofService, overlay_text;
        XLabs.Forms.Controls.BindableRadioGroup TimePicker;
        /// <summary>
        /// MonthPicker uses the same change handler as YearPicker.
        /// </summary>
        Picker TimeSelectPicker, YearPicker, MonthPicker, DayPicker, Year20Picker;
        /// <summary>
        /// All four share one position; only EDay starts visible.
        /// </summary>
        PlotView EDay, EMonth, EYear, E20Year;
        Button Btn_Download;
        /// <summary>
        /// Starts hidden; when shown, its proportional bounds cover the whole page.
        /// </summary>
        ContentView overlay;
        ActivityIndicator loading;

        /// <summary>
        /// Overlay is added last so it draws over the page; all four charts share one position.
        /// </summary>
        private void InitializeComponent()
        {
            var labelColor = new Color(0.26666668057441711, 0.43137255311012268, 0.58039218187332153, 1);
            var valueColor = new Color(0, 0.5254902243614197, 1, 1);

            Title = "DC1 Home";

            var mainStack = new StackLayout { Orientation = StackOrientation.Vertical };

            var clickButton = new Button
            {
                Text = "Click Me!",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Blue
            };
            clickButton.Clicked += ItemClicked;
            mainStack.Children.Add(clickButton);

            // Today's production header
            var headerRow = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(20, 0, 0, 0) };
            homeproduction = new Image { Source = ImageSource.FromFile("homeenergy.png"), IsVisible = true };
            headerRow.Children.Add(homeproduction);
            var headerTexts = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(20, 0, 0, 0) };
            production = new Label { Text = "TODAY ENERGY", TextColor = labelColor, WidthRequest = 180 };
            headerTexts.Children.Add(production);
            productvalue = new Label { Text = "--- ", FontSize = 15, TextColor = valueColor };
            headerTexts.Children.Add(productvalue);
            headerRow.Children.Add(headerTexts);
            mainStack.Children.Add(headerRow);

            mainStack.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 });

            // Summary values
            var summaryStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10, 0, 0, 0) };

            var energyTodayRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            energytoday = new Label { Text = "TODAY ENERGY:", TextColor = labelColor, IsVisible = false };
            energyTodayRow.Children.Add(energytoday);
            energyvalue = new Label { Text = "---", FontSize = 15, TextColor = valueColor, IsVisible = false };
            energyTodayRow.Children.Add(energyvalue);
            summaryStack.Children.Add(energyTodayRow);

            var inverterStatusRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            invstatus = new Label { Text = "INVERTER STATUS:", TextColor = labelColor, IsVisible = false };
            inverterStatusRow.Children.Add(invstatus);
            invstatusvalue = new Label { Text = "NO CONNECTION", TextColor = labelColor, IsVisible = false };
            inverterStatusRow.Children.Add(invstatusvalue);
            summaryStack.Children.Add(inverterStatusRow);

            var energyTotalRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            energytotal = new Label { Text = "TOTAL ENERGY :", TextColor = labelColor, WidthRequest = 180 };
            energyTotalRow.Children.Add(energytotal);
            energytotalvalue = new Label { Text = "---", FontSize = 15, TextColor = valueColor };
            energyTotalRow.Children.Add(energytotalvalue);
            summaryStack.Children.Add(energyTotalRow);

            var powerTotalRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            powertotal = new Label { Text = "TOTAL POWER :", TextColor = labelColor, WidthRequest = 180 };
            powerTotalRow.Children.Add(powertotal);
            powertotalvalue = new Label { Text = "---", FontSize = 15, TextColor = valueColor };
            powerTotalRow.Children.Add(powertotalvalue);
            summaryStack.Children.Add(powerTotalRow);

            var meterTotalRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            electotal = new Label { Text = "METER TOTAL POWER :", TextColor = labelColor, IsVisible = false };
            meterTotalRow.Children.Add(electotal);
            electotalvalue = new Label { Text = "--- W", FontSize = 15, TextColor = valueColor, IsVisible = false };
            meterTotalRow.Children.Add(electotalvalue);
            summaryStack.Children.Add(meterTotalRow);

            mainStack.Children.Add(summaryStack);

            mainStack.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 });

            // Production / consumption / feed-in / purchased
            var flowRow = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start };

            var leftColumn = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10, 0, 0, 0) };

            var productionRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            rtwoimage = new Image { Source = ImageSource.FromFile("lIcon_bk.png") };
            productionRow.Children.Add(rtwoimage);
            var productionTexts = new StackLayout { Orientation = StackOrientation.Vertical, WidthRequest = 90 };
            inv_output = new Label { Text = "Production", TextColor = labelColor, FontSize = 13 };
            productionTexts.Children.Add(inv_output);
            inv_output_val = new Label { Text = "---", FontSize = 13, TextColor = valueColor };
            productionTexts.Children.Add(inv_output_val);
            productionRow.Children.Add(productionTexts);
            leftColumn.Children.Add(productionRow);

            var consumptionRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            rtwoimageun = new Image { Source = ImageSource.FromFile("cIcon_bk.png") };
            consumptionRow.Children.Add(rtwoimageun);
            var consumptionTexts = new StackLayout { Orientation = StackOrientation.Vertical, WidthRequest = 90 };
            consumption_label = new Label { Text = "Consumption", TextColor = labelColor, FontSize = 13 };
            consumptionTexts.Children.Add(consumption_label);
            consumption_val = new Label { Text = "---", FontSize = 13, TextColor = valueColor };
            consumptionTexts.Children.Add(consumption_val);
            consumptionRow.Children.Add(consumptionTexts);
            leftColumn.Children.Add(consumptionRow);

            flowRow.Children.Add(leftColumn);

            flowRow.Children.Add(new BoxView { VerticalOptions = LayoutOptions.Fill, WidthRequest = 1, HeightRequest = 110, Color = Color.Blue });

            var rightColumn = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(0, 0, 0, 0) };

            var feedInRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            rtwoimage1 = new Image { Source = ImageSource.FromFile("sIcon_bk.png") };
            feedInRow.Children.Add(rtwoimage1);
            var feedInTexts = new StackLayout { Orientation = StackOrientation.Vertical, WidthRequest = 90 };
            sell = new Label { Text = "Feed-in", TextColor = labelColor, FontSize = 13 };
            feedInTexts.Children.Add(sell);
            sell_val = new Label { Text = "---", FontSize = 13, TextColor = valueColor };
            feedInTexts.Children.Add(sell_val);
            feedInRow.Children.Add(feedInTexts);
            rightColumn.Children.Add(feedInRow);

            var purchasedRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            rtwoimage1un = new Image { Source = ImageSource.FromFile("pIcon_bk.png") };
            purchasedRow.Children.Add(rtwoimage1un);
            var purchasedTexts = new StackLayout { Orientation = StackOrientation.Vertical, WidthRequest = 90 };
            buy = new Label { Text = "Purchased", TextColor = labelColor, FontSize = 13 };
            purchasedTexts.Children.Add(buy);
            buy_val = new Label { Text = "---", FontSize = 13, TextColor = valueColor };
            purchasedTexts.Children.Add(buy_val);
            purchasedRow.Children.Add(purchasedTexts);
            rightColumn.Children.Add(purchasedRow);

            flowRow.Children.Add(rightColumn);

            mainStack.Children.Add(flowRow);

            mainStack.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 });

            // Period selection
            var selectionStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10, 0, 0, 0) };

            TimePicker = new XLabs.Forms.Controls.BindableRadioGroup
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 200,
                IsVisible = false,
                IsEnabled = false
            };
            TimePicker.SetBinding(XLabs.Forms.Controls.BindableRadioGroup.SelectedIndexProperty, new Binding("ItemSelected"));
            TimePicker.SetValue(XLabs.Forms.Controls.BindableRadioGroup.FontSizeProperty, 6.0);
            selectionStack.Children.Add(TimePicker);

            var timeRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            Lb_Time = new Label { Text = "Time :", FontSize = 16, TextColor = Color.Blue, VerticalOptions = LayoutOptions.Center, IsVisible = true };
            timeRow.Children.Add(Lb_Time);
            TimeSelectPicker = new Picker { WidthRequest = 150, HeightRequest = 45, IsVisible = true };
            TimeSelectPicker.SelectedIndexChanged += TimeSelectPicker_SelectedChange;
            timeRow.Children.Add(TimeSelectPicker);
            selectionStack.Children.Add(timeRow);

            var dateRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            YearPicker = new Picker { WidthRequest = 60, HeightRequest = 45, IsVisible = true };
            YearPicker.SelectedIndexChanged += YearPicker_SelectedChange;
            dateRow.Children.Add(YearPicker);
            emonthtitle_year = new Label { Text = "/", TextColor = Color.Blue, IsVisible = true, VerticalOptions = LayoutOptions.Center };
            dateRow.Children.Add(emonthtitle_year);
            MonthPicker = new Picker { WidthRequest = 60, HeightRequest = 45, IsVisible = true };
            MonthPicker.SelectedIndexChanged += YearPicker_SelectedChange;
            dateRow.Children.Add(MonthPicker);
            emonthtitle_month = new Label { Text = " / ", TextColor = Color.Blue, IsVisible = true, VerticalOptions = LayoutOptions.Center };
            dateRow.Children.Add(emonthtitle_month);
            DayPicker = new Picker { WidthRequest = 60, HeightRequest = 45, IsVisible = true };
            DayPicker.SelectedIndexChanged += DayPicker_SelectedChange;
            dateRow.Children.Add(DayPicker);
            eyeartitle_year = new Label { Text = "Year :", TextColor = Color.Blue, IsVisible = false, VerticalOptions = LayoutOptions.Center };
            dateRow.Children.Add(eyeartitle_year);
            Year20Picker = new Picker { WidthRequest = 70, HeightRequest = 45, IsVisible = false };
            Year20Picker.SelectedIndexChanged += Year20Picker_SelectedIndexChangedAsync;
            dateRow.Children.Add(Year20Picker);
            selectionStack.Children.Add(dateRow);

            mainStack.Children.Add(selectionStack);

            // Charts
            var chartStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(0, 0, 0, 0) };
            var chartLayout = new RelativeLayout();

            EDay = new PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false };
            chartLayout.Children.Add(EDay, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));

            EMonth = new PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false, IsVisible = false };
            chartLayout.Children.Add(EMonth, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));

            EYear = new PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false, IsVisible = false };
            chartLayout.Children.Add(EYear, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));

            E20Year = new PlotView { WidthRequest = 350, HeightRequest = 250, IsEnabled = false, IsVisible = false };
            chartLayout.Children.Add(E20Year, Constraint.RelativeToParent(parent => parent.X), Constraint.RelativeToParent(parent => parent.Y));

            chartStack.Children.Add(chartLayout);
            mainStack.Children.Add(chartStack);

            // Footer
            var footerStack = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10, 0, 0, 0) };
            Grid_Error_Lock = new Label { Text = "", TextColor = labelColor, FontSize = 12 };
            footerStack.Children.Add(Grid_Error_Lock);

            var footerRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            APP_VERSION = new Label { Text = "V 01.33 | ", TextColor = labelColor, FontSize = 10 };
            footerRow.Children.Add(APP_VERSION);
            ContactUS = new Label { Text = "Contact US | ", TextColor = labelColor, FontSize = 10 };
            var contactTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            contactTap.Tapped += Btn_ContactUS;
            ContactUS.GestureRecognizers.Add(contactTap);
            footerRow.Children.Add(ContactUS);
            TermsofService = new Label { Text = "Term of Service", TextColor = labelColor, FontSize = 10 };
            var termsTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            termsTap.Tapped += Btn_TermsofService;
            TermsofService.GestureRecognizers.Add(termsTap);
            footerRow.Children.Add(TermsofService);
            footerStack.Children.Add(footerRow);

            mainStack.Children.Add(footerStack);

            Q_symbol = new Image { Source = ImageSource.FromFile("Q_symbol.png") };
            var symbolTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            symbolTap.Tapped += Open_ComponentPage;
            Q_symbol.GestureRecognizers.Add(symbolTap);
            mainStack.Children.Add(Q_symbol);

            Btn_Download = new Button
            {
                Text = "Download",
                TextColor = Color.White,
                BackgroundColor = new Color(0.20000000298023224, 0.72549021244049072, 1, 1),
                HeightRequest = 40,
                WidthRequest = 180,
                FontSize = 14,
                IsVisible = false
            };
            Btn_Download.Clicked += Btn_Download_Clicked;
            mainStack.Children.Add(Btn_Download);

            var rootLayout = new AbsoluteLayout();
            rootLayout.Children.Add(mainStack);

            // Loading overlay
            overlay = new ContentView
            {
                IsVisible = false,
                BackgroundColor = new Color(0.50196081399917603, 0.50196081399917603, 0.50196081399917603, 0.75294119119644165),
                Padding = new Thickness(10, 0)
            };
            AbsoluteLayout.SetLayoutBounds(overlay, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);

            var overlayStack = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Center };
            overlay_text = new Label
            {
                Text = "LOADING...",
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                IsVisible = true
            };
            overlayStack.Children.Add(overlay_text);
            loading = new ActivityIndicator
            {
                WidthRequest = 50,
                HeightRequest = 50,
                Color = Color.Blue,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = true,
                IsRunning = false
            };
            overlayStack.Children.Add(loading);
            overlay.Content = overlayStack;

            rootLayout.Children.Add(overlay);

            Content = new ScrollView { Content = rootLayout };
        }
    }
}
