/*
 * Builds the page's visual tree in code: a hidden status label, then a column holding a country
 * caption and ten identical model rows, then SET and Skip buttons, and finally a hidden loading
 * indicator with its text. CreateModelSetting makes each row and returns the row's name label,
 * failure label and picker through out parameters. After the rows are added, each row and its
 * parts are registered in a name scope set on the page. Rows start hidden and pickers start
 * disabled, so other code must reveal and enable them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    public partial class DC1_CountrySetPage : ContentPage
    {
        private Label Loading_Country_Label;
        private StackLayout StackStart;
        private Label Country_label;

        /// <summary>
        /// Each group below is one row's container, labels and picker, all assigned by
        /// CreateModelSetting.
        /// </summary>
        private StackLayout SL_Model_Setting_1;
        private Label Model_Name_1;
        private Label Failed_Info_1;
        private Picker Country_picker_1;

        private StackLayout SL_Model_Setting_2;
        private Label Model_Name_2;
        private Label Failed_Info_2;
        private Picker Country_picker_2;

        private StackLayout SL_Model_Setting_3;
        private Label Model_Name_3;
        private Label Failed_Info_3;
        private Picker Country_picker_3;

        private StackLayout SL_Model_Setting_4;
        private Label Model_Name_4;
        private Label Failed_Info_4;
        private Picker Country_picker_4;

        private StackLayout SL_Model_Setting_5;
        private Label Model_Name_5;
        private Label Failed_Info_5;
        private Picker Country_picker_5;

        private StackLayout SL_Model_Setting_6;
        private Label Model_Name_6;
        private Label Failed_Info_6;
        private Picker Country_picker_6;

        private StackLayout SL_Model_Setting_7;
        private Label Model_Name_7;
        private Label Failed_Info_7;
        private Picker Country_picker_7;

        private StackLayout SL_Model_Setting_8;
        private Label Model_Name_8;
        private Label Failed_Info_8;
        private Picker Country_picker_8;

        private StackLayout SL_Model_Setting_9;
        private Label Model_Name_9;
        private Label Failed_Info_9;
        private Picker Country_picker_9;

        private StackLayout SL_Model_Setting_10;
        private Label Model_Name_10;
        private Label Failed_Info_10;
        private Picker Country_picker_10;

        private Button IntallSettings_btn;
        private Button Btn_Skip;
        private ActivityIndicator loading;
        private Label loading_text;


        /// <summary>
        /// The rows must be added right after Country_label and in numeric order, because the
        /// naming loop reads them back by position. Child 1 is row 1 and child 10 is row 10, while
        /// child 0, the caption, is skipped.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Initial Setting";

            Color headerTextColor = Color.FromHex("#446E94");
            Color buttonBackgroundColor = Color.FromHex("#33B9FF");

            var root = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 10,
                Padding = new Thickness(20)
            };

            Loading_Country_Label = new Label
            {
                Text = "",
                TextColor = headerTextColor,
                FontSize = 12,
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };
            root.Children.Add(Loading_Country_Label);

            StackStart = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10
            };

            Country_label = new Label
            {
                Text = "*Country Name:",
                TextColor = headerTextColor,
                FontSize = 12,
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = true
            };
            StackStart.Children.Add(Country_label);

            SL_Model_Setting_1 = CreateModelSetting(out Model_Name_1, out Failed_Info_1, out Country_picker_1);
            StackStart.Children.Add(SL_Model_Setting_1);
            SL_Model_Setting_2 = CreateModelSetting(out Model_Name_2, out Failed_Info_2, out Country_picker_2);
            StackStart.Children.Add(SL_Model_Setting_2);
            SL_Model_Setting_3 = CreateModelSetting(out Model_Name_3, out Failed_Info_3, out Country_picker_3);
            StackStart.Children.Add(SL_Model_Setting_3);
            SL_Model_Setting_4 = CreateModelSetting(out Model_Name_4, out Failed_Info_4, out Country_picker_4);
            StackStart.Children.Add(SL_Model_Setting_4);
            SL_Model_Setting_5 = CreateModelSetting(out Model_Name_5, out Failed_Info_5, out Country_picker_5);
            StackStart.Children.Add(SL_Model_Setting_5);
            SL_Model_Setting_6 = CreateModelSetting(out Model_Name_6, out Failed_Info_6, out Country_picker_6);
            StackStart.Children.Add(SL_Model_Setting_6);
            SL_Model_Setting_7 = CreateModelSetting(out Model_Name_7, out Failed_Info_7, out Country_picker_7);
            StackStart.Children.Add(SL_Model_Setting_7);
            SL_Model_Setting_8 = CreateModelSetting(out Model_Name_8, out Failed_Info_8, out Country_picker_8);
            StackStart.Children.Add(SL_Model_Setting_8);
            SL_Model_Setting_9 = CreateModelSetting(out Model_Name_9, out Failed_Info_9, out Country_picker_9);
            StackStart.Children.Add(SL_Model_Setting_9);
            SL_Model_Setting_10 = CreateModelSetting(out Model_Name_10, out Failed_Info_10, out Country_picker_10);
            StackStart.Children.Add(SL_Model_Setting_10);

            root.Children.Add(StackStart);

            // Each model's row and controls are named as x:Name would name them, so that
            // StackStart.FindByName finds them.
            var names = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, names);
            for (int i = 1; i <= 10; i++)
            {
                var row = (StackLayout)StackStart.Children[i];
                var header = (StackLayout)row.Children[0];
                ((Xamarin.Forms.Internals.INameScope)names).RegisterName("SL_Model_Setting_" + i, row);
                ((Xamarin.Forms.Internals.INameScope)names).RegisterName("Model_Name_" + i, header.Children[0]);
                ((Xamarin.Forms.Internals.INameScope)names).RegisterName("Failed_Info_" + i, header.Children[1]);
                ((Xamarin.Forms.Internals.INameScope)names).RegisterName("Country_picker_" + i, row.Children[1]);
            }

            IntallSettings_btn = new Button
            {
                Text = "SET",
                TextColor = Color.White,
                BackgroundColor = buttonBackgroundColor,
                HeightRequest = 40,
                WidthRequest = 120,
                FontSize = 15
            };
            IntallSettings_btn.Clicked += IntallSettings_btn_Clicked;
            root.Children.Add(IntallSettings_btn);

            Btn_Skip = new Button
            {
                Text = "Skip",
                TextColor = Color.White,
                BackgroundColor = buttonBackgroundColor,
                HeightRequest = 40,
                WidthRequest = 120,
                FontSize = 15,
                Margin = new Thickness(0, 5, 0, 0),
                IsVisible = false
            };
            Btn_Skip.Clicked += Btn_Skip_Click;
            root.Children.Add(Btn_Skip);

            loading = new ActivityIndicator
            {
                WidthRequest = 50,
                HeightRequest = 50,
                Color = Color.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
                IsRunning = false
            };
            root.Children.Add(loading);

            loading_text = new Label
            {
                Text = "",
                TextColor = Color.Blue,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            root.Children.Add(loading_text);

            Content = root;
        }

        /// <summary>
        /// The naming loop relies on this shape: the header sits at index 0 holding the name label
        /// and then the failure label, and the picker sits at index 1.
        /// </summary>
        private StackLayout CreateModelSetting(out Label modelName, out Label failedInfo, out Picker countryPicker)
        {
            var setting = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                IsVisible = false,
                Margin = new Thickness(0, 0, 0, 10),
                HorizontalOptions = LayoutOptions.Start
            };

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };

            modelName = new Label
            {
                Text = "",
                FontSize = 14,
                TextColor = Color.Blue
            };
            header.Children.Add(modelName);

            failedInfo = new Label
            {
                Text = "",
                FontSize = 14,
                TextColor = Color.Red
            };
            header.Children.Add(failedInfo);

            setting.Children.Add(header);

            countryPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Select Country",
                IsEnabled = false,
                IsVisible = true,
                WidthRequest = 220,
                HeightRequest = 50
            };
            // All ten pickers share this one handler, so it receives every row's selection
            // changes.
            countryPicker.SelectedIndexChanged += Country_pickerSelectedIndexChanged;
            setting.Children.Add(countryPicker);

            return setting;
        }
    }
}
