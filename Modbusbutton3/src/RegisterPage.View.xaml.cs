/*
 * Builds the registration form in code as a scrolling vertical stack of label-and-input rows for
 * the user's name, email, passwords, cloud choice, plant, model, country and coordinates.
 * InitializeComponent assigns every control field, so they stay null until it has run.
 */
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace Modbusbutton3
{
    public partial class RegisterPage : ContentPage
    {
        private Label register_username;
        /// <summary>
        /// Holds two entries, so its SelectedIndex is 0 or 1 once chosen and -1 before.
        /// </summary>
        private Picker gender;
        private Entry username;
        private Entry family_name;
        private Label register_email;
        private Entry reg_email;
        private Label register_pw;
        private Entry reg_pw;
        private Label register_pw2;
        private Entry reg_pw2;
        private Label ObroLix;
        private BindableRadioGroup WantToCloudPicker;
        private Label plant_name_label;
        private Entry plant_name;
        private Label model_label;
        /// <summary>
        /// Filled with ten model strings, giving SelectedIndex values 0 to 9.
        /// </summary>
        private Picker model_picker;
        private Label country_label;
        /// <summary>
        /// No items are added to this picker here.
        /// </summary>
        private Picker country_picker;
        private Label location1;
        private BindableRadioGroup LocationRadioGroup;
        private Button Btn_Auto;
        private Button Btn_Manual;
        private Label lattext;
        private Entry latitude;
        private Label lontext;
        private Entry longitude;
        private Button Btn_RegPost;
        private Button Btn_loginPost;

        private void InitializeComponent()
        {
            Color labelColor = Color.FromHex("#446E94");
            Color buttonColor = Color.FromHex("#0086FF");

            Title = "Register";

            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 5,
                Padding = new Thickness(10, 10, 10, 10)
            };

            // Name row
            var nameRow = CreateRow();
            register_username = CreateFieldLabel("*User name:", labelColor);
            nameRow.Children.Add(register_username);

            gender = new Picker
            {
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Start
            };
            gender.SelectedIndexChanged += gender_pickerSelectedIndexChanged;
            gender.Items.Add("Mr.");
            gender.Items.Add("Mrs.");
            nameRow.Children.Add(gender);

            username = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "First Name",
                Text = "",
                WidthRequest = 85
            };
            nameRow.Children.Add(username);

            family_name = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "Last Name",
                Text = "",
                WidthRequest = 85
            };
            nameRow.Children.Add(family_name);
            mainLayout.Children.Add(nameRow);

            // Email row
            var emailRow = CreateRow();
            register_email = CreateFieldLabel("*Email:", labelColor);
            emailRow.Children.Add(register_email);

            reg_email = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "your email",
                Text = "",
                WidthRequest = 200
            };
            emailRow.Children.Add(reg_email);
            mainLayout.Children.Add(emailRow);

            // Password row
            var passwordRow = CreateRow();
            register_pw = CreateFieldLabel("*Password:", labelColor);
            passwordRow.Children.Add(register_pw);

            reg_pw = new Entry
            {
                HeightRequest = 50,
                IsPassword = true,
                FontSize = 12,
                Placeholder = "8-16char (Aa-Zz;0-9)",
                Text = "",
                WidthRequest = 200
            };
            passwordRow.Children.Add(reg_pw);
            mainLayout.Children.Add(passwordRow);

            // Confirm password row
            var confirmRow = CreateRow();
            register_pw2 = CreateFieldLabel("*Confirm password:", labelColor);
            confirmRow.Children.Add(register_pw2);

            reg_pw2 = new Entry
            {
                HeightRequest = 44,
                IsPassword = true,
                Placeholder = "8-16char (Aa-Zz;0-9)",
                FontSize = 12,
                Text = "",
                WidthRequest = 200
            };
            confirmRow.Children.Add(reg_pw2);
            mainLayout.Children.Add(confirmRow);

            // Cloud question
            ObroLix = new Label
            {
                Text = "Do you want to use ObroLix Cloud?",
                HeightRequest = 20,
                TextColor = labelColor,
                FontSize = 12
            };
            var cloudFrame = new Frame
            {
                OutlineColor = Color.Accent,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.FromHex("#D9FFFF"),
                HeightRequest = 20,
                WidthRequest = 700,
                Content = ObroLix
            };
            mainLayout.Children.Add(cloudFrame);

            WantToCloudPicker = new BindableRadioGroup();
            WantToCloudPicker.CheckedChanged += WantToCloudPicker_CheckedChanged;
            WantToCloudPicker.SetBinding(BindableRadioGroup.SelectedIndexProperty, "ItemSelected");
            WantToCloudPicker.Orientation = StackOrientation.Horizontal;
            WantToCloudPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            WantToCloudPicker.SetValue(BindableRadioGroup.FontSizeProperty, 10d);
            WantToCloudPicker.WidthRequest = 300;
            WantToCloudPicker.Spacing = 0;
            WantToCloudPicker.Padding = new Thickness(0, 10, 0, 0);
            mainLayout.Children.Add(WantToCloudPicker);

            // Plant name row
            var plantRow = CreateRow();
            plant_name_label = CreateFieldLabel("*Plant name:", labelColor);
            plantRow.Children.Add(plant_name_label);

            plant_name = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "1-16char (Aa-Zz;0-9;-_)",
                Text = "",
                WidthRequest = 200
            };
            plantRow.Children.Add(plant_name);
            mainLayout.Children.Add(plantRow);

            // Model row
            var modelRow = CreateRow();
            model_label = CreateFieldLabel("*Model:", labelColor);
            modelRow.Children.Add(model_label);

            model_picker = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            model_picker.SelectedIndexChanged += model_pickerSelectedIndexChanged;
            model_picker.Title = "Select Model";
            model_picker.WidthRequest = 200;
            model_picker.HeightRequest = 50;
            model_picker.Items.Add("H2.5_210");
            model_picker.Items.Add("H2.5_211");
            model_picker.Items.Add("H3_210");
            model_picker.Items.Add("H3_211");
            model_picker.Items.Add("H3A_220");
            model_picker.Items.Add("H3A_221");
            model_picker.Items.Add("H4A_220");
            model_picker.Items.Add("H4A_221");
            model_picker.Items.Add("H5A_220");
            model_picker.Items.Add("H5A_221");
            modelRow.Children.Add(model_picker);
            mainLayout.Children.Add(modelRow);

            // Country row
            var countryRow = CreateRow();
            country_label = CreateFieldLabel("*Country:", labelColor);
            countryRow.Children.Add(country_label);

            country_picker = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            country_picker.SelectedIndexChanged += country_pickerSelectedIndexChanged;
            country_picker.Title = "Select Country";
            country_picker.WidthRequest = 200;
            country_picker.HeightRequest = 50;
            country_picker.IsEnabled = true;
            countryRow.Children.Add(country_picker);
            mainLayout.Children.Add(countryRow);

            // Location row
            var locationRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0)
            };
            location1 = new Label
            {
                Text = "*Location:",
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 39,
                VerticalTextAlignment = TextAlignment.Center
            };
            locationRow.Children.Add(location1);

            LocationRadioGroup = new BindableRadioGroup();
            LocationRadioGroup.CheckedChanged += LocationRadioGroup_CheckedChanged;
            LocationRadioGroup.SetBinding(BindableRadioGroup.SelectedIndexProperty, "ItemSelected");
            LocationRadioGroup.Orientation = StackOrientation.Horizontal;
            LocationRadioGroup.HorizontalOptions = LayoutOptions.Start;
            LocationRadioGroup.SetValue(BindableRadioGroup.FontSizeProperty, 8d);
            LocationRadioGroup.Spacing = -15;
            locationRow.Children.Add(LocationRadioGroup);

            Btn_Auto = new Button
            {
                WidthRequest = 45,
                Text = "Auto"
            };
            Btn_Auto.Clicked += Btn_AutoClicked;
            Btn_Auto.TextColor = Color.White;
            Btn_Auto.BackgroundColor = buttonColor;
            Btn_Auto.HeightRequest = 39;
            Btn_Auto.FontSize = 8;
            locationRow.Children.Add(Btn_Auto);

            Btn_Manual = new Button
            {
                WidthRequest = 60,
                Text = "Manual"
            };
            Btn_Manual.Clicked += Btn_ManualClicked;
            Btn_Manual.TextColor = Color.White;
            Btn_Manual.BackgroundColor = buttonColor;
            Btn_Manual.HeightRequest = 39;
            Btn_Manual.FontSize = 8;
            locationRow.Children.Add(Btn_Manual);
            mainLayout.Children.Add(locationRow);

            // Latitude row
            var latitudeRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                Spacing = 72
            };
            lattext = new Label
            {
                Text = "*Latitude:",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30
            };
            latitudeRow.Children.Add(lattext);

            latitude = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "S(-90~90)N",
                Text = "",
                WidthRequest = 150
            };
            latitudeRow.Children.Add(latitude);
            mainLayout.Children.Add(latitudeRow);

            // Longitude row
            var longitudeRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                Spacing = 60
            };
            lontext = new Label
            {
                Text = "*Longitude:",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = labelColor,
                FontSize = 12,
                HeightRequest = 30
            };
            longitudeRow.Children.Add(lontext);

            longitude = new Entry
            {
                HeightRequest = 44,
                IsPassword = false,
                FontSize = 12,
                Placeholder = "W(-180~180)E",
                Text = "",
                WidthRequest = 150
            };
            longitudeRow.Children.Add(longitude);
            mainLayout.Children.Add(longitudeRow);

            // Buttons
            Btn_RegPost = new Button
            {
                Text = "REGISTER"
            };
            Btn_RegPost.Clicked += OnButtonClicked;
            Btn_RegPost.TextColor = Color.White;
            Btn_RegPost.BackgroundColor = buttonColor;
            Btn_RegPost.HeightRequest = 39;
            Btn_RegPost.FontSize = 14;
            mainLayout.Children.Add(Btn_RegPost);

            Btn_loginPost = new Button
            {
                WidthRequest = 150,
                IsVisible = false,
                Text = "TEST JSON PARSE"
            };
            Btn_loginPost.TextColor = Color.White;
            Btn_loginPost.BackgroundColor = buttonColor;
            Btn_loginPost.HeightRequest = 39;
            Btn_loginPost.FontSize = 14;
            mainLayout.Children.Add(Btn_loginPost);

            Content = new ScrollView
            {
                Content = mainLayout
            };
        }

        /// <summary>
        /// Each call returns a new layout, so every row gets its own children list.
        /// </summary>
        private static StackLayout CreateRow()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0),
                Spacing = 10
            };
        }

        /// <summary>
        /// Labels are 30 high and centred vertically so they line up beside the taller entries.
        /// </summary>
        private static Label CreateFieldLabel(string text, Color textColor)
        {
            return new Label
            {
                Text = text,
                TextColor = textColor,
                FontSize = 12,
                HeightRequest = 30,
                VerticalTextAlignment = TextAlignment.Center
            };
        }
    }


}
