using Xamarin.Forms;

namespace Modbusbutton3 {
    public partial class DC1_BackupRestore : ContentPage {
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            Color buttonColor = new Color(0, 0.5254902243614197, 1, 1);
            Color stepColor = new Color(0.6627451181411743, 0.6627451181411743, 0.6627451181411743, 1);

            StackLayout root = new StackLayout();

            StackLayout buttonRow = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(5) };
            Restore = new Button { StyleId = "Restore", IsVisible = true, Text = "Restore", TextColor = Color.White, BackgroundColor = buttonColor, HeightRequest = 60, FontSize = 14, WidthRequest = 190, HorizontalOptions = LayoutOptions.EndAndExpand };
            Restore.Clicked += Btn_DC1_Restore_Clicked;
            buttonRow.Children.Add(Restore);
            Backup = new Button { StyleId = "Backup", IsVisible = true, Text = "Backup", TextColor = Color.White, BackgroundColor = buttonColor, HeightRequest = 60, FontSize = 14, WidthRequest = 190, HorizontalOptions = LayoutOptions.StartAndExpand };
            Backup.Clicked += Btn_DC1_Backup_Clicked;
            buttonRow.Children.Add(Backup);
            root.Children.Add(buttonRow);

            StackLayout pickerRow = new StackLayout();
            Restore_picker = new Picker { StyleId = "Restore_picker", HeightRequest = 40, WidthRequest = 80, Title = "Select the File", IsVisible = false };
            Restore_picker.SelectedIndexChanged += Restore_pickerSelectedIndexChanged;
            pickerRow.Children.Add(Restore_picker);
            root.Children.Add(pickerRow);

            StackLayout fileRow = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(15) };
            File_string = new Label { StyleId = "File_string", Text = "File Name : ", TextColor = new Color(0.2666666805744171, 0.4313725531101227, 0.5803921818733215, 1), FontSize = 16, HeightRequest = 30 };
            fileRow.Children.Add(File_string);
            Restore_File = new Label { StyleId = "Restore_File", Text = "---", TextColor = Color.Blue, FontSize = 16, HeightRequest = 30 };
            fileRow.Children.Add(Restore_File);
            root.Children.Add(fileRow);

            StackLayout startRow = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(10) };
            Set_btn = new Button { StyleId = "Set_btn", IsVisible = true, Text = "START", TextColor = Color.White, BackgroundColor = buttonColor, HeightRequest = 60, FontSize = 14, WidthRequest = 190, HorizontalOptions = LayoutOptions.FillAndExpand };
            Set_btn.Clicked += Btn_Set_DC1_Clicked;
            startRow.Children.Add(Set_btn);
            root.Children.Add(startRow);

            restore_step = new StackLayout { StyleId = "restore_step", Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(10) };
            StackLayout statusRow = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
            restore_status = new Label { StyleId = "restore_status", Text = "LOADING ", TextColor = new Color(1, 0.3019607961177826, 0.250980406999588, 1), FontSize = 16, HeightRequest = 30, FontAttributes = FontAttributes.Bold };
            statusRow.Children.Add(restore_status);
            restore_step.Children.Add(statusRow);
            step1 = new Label { StyleId = "step1", Text = "-------STEP1-------", TextColor = stepColor, FontSize = 14, HeightRequest = 40 };
            restore_step.Children.Add(step1);
            step2 = new Label { StyleId = "step2", Text = "-------STEP2-------", TextColor = stepColor, FontSize = 14, HeightRequest = 40 };
            restore_step.Children.Add(step2);
            step3 = new Label { StyleId = "step3", Text = "-------STEP3-------", TextColor = stepColor, FontSize = 14, HeightRequest = 40 };
            restore_step.Children.Add(step3);
            step4 = new Label { StyleId = "step4", Text = "-------STEP4-------", TextColor = stepColor, FontSize = 14, HeightRequest = 40 };
            restore_step.Children.Add(step4);
            step5 = new Label { StyleId = "step5", Text = "-------STEP5-------", TextColor = stepColor, FontSize = 14, HeightRequest = 40 };
            restore_step.Children.Add(step5);
            step6 = new Label { StyleId = "step6", Text = "-------STEP6-------", TextColor = stepColor, FontSize = 14, HeightRequest = 40 };
            restore_step.Children.Add(step6);
            root.Children.Add(restore_step);

            // The step labels are named as x:Name would name them, so restore_step.FindByName finds them.
            var names = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, names);
            foreach (Label step in new[] { step1, step2, step3, step4, step5, step6 })
                ((Xamarin.Forms.Internals.INameScope)names).RegisterName(step.StyleId, step);

            Content = root;
        }
    }
}
