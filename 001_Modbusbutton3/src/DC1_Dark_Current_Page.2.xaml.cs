using System;
using System.Collections.Generic;
using System.Text;

using Xamarin.Forms;
using Modbusbutton3;
using Plugin.Geolocator;
using System.Diagnostics;
using Plugin.Geolocator.Abstractions;
using System.Net.Http;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

using Plugin.Connectivity;
using ModernHttpClient;
using Plugin.Settings;
using Rg.Plugins.Popup;

namespace Modbusbutton3
{
    public partial class DC1_Dark_Current_Page : ContentPage
    {
        private static readonly Color AccentColor = Color.FromHex("#0086FF");
        private static readonly Color CaptionColor = Color.FromHex("#446E94");

        private Label Label_ID;
        private Picker Picker_ID;
        private Label Label_Enable;
        private Switch Switch_Enable;
        private Label Label_Status;
        private Label Label_Status_Val;
        private Label Label_String_Select;
        private Picker Picker_String_Select;
        private Label Label_String_Current;
        private Entry Entry_String_Current;
        private Label Label_String_Current_Unit;
        private Label Label_Time_Of_Power_On;
        private Picker Picker_Time_Of_Power_On;
        private Label Label_Time_Of_Power_On_Unit;
        private Button Button_Set;
        private Label Label_Power_On_Off;
        private Switch Switch_Power_On_Off;
        private Button Btn_Power_On_Off_Set;
        private Label Label_String_Current_Title;
        private StackLayout StackStart;
        private Label MPPT1;
        private Label MPPT_Val1;
        private Label MPPT2;
        private Label MPPT_Val2;
        private Label MPPT3;
        private Label MPPT_Val3;
        private Label MPPT4;
        private Label MPPT_Val4;
        private Label MPPT5;
        private Label MPPT_Val5;
        private Label MPPT6;
        private Label MPPT_Val6;
        private Label Input;
        private Label InputVoltage;
        private Label InputVoltage_Val;
        private Label Label_General_Info;
        private Label Label_Energy;
        private Label Label_Energy_Val;
        private Label Label_Energy_Unit;
        private Label Label_Runtime;
        private Label Label_Runtime_Val;

        public DC1_Dark_Current_Page()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole page in code; handlers are attached to pickers that are still empty, so
        /// none of them fire during construction.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Dark Current";

            Label_ID = MakeFieldLabel("ID : ");
            Picker_ID = new Picker { WidthRequest = 50, VerticalOptions = LayoutOptions.EndAndExpand };
            Picker_ID.SelectedIndexChanged += Picker_ID_SelectedIndexChanged;

            Label_Enable = MakeFieldLabel("Enable : ");
            Switch_Enable = new Switch { WidthRequest = 60, VerticalOptions = LayoutOptions.EndAndExpand };

            Label_Status = MakeFieldLabel("Status : ");
            Label_Status_Val = MakeFieldLabel("N/A");

            Label_String_Select = MakeFieldLabel("String Select : ");
            Picker_String_Select = new Picker { WidthRequest = 50, VerticalOptions = LayoutOptions.EndAndExpand };
            for (int item = 0; item <= 12; item++)
            {
                Picker_String_Select.Items.Add(item.ToString());
            }

            Label_String_Current = MakeFieldLabel("String Current : ");
            Entry_String_Current = new Entry { Text = "", HeightRequest = 40, WidthRequest = 50, FontSize = 14 };
            Label_String_Current_Unit = MakeFieldLabel("A");
            Label_String_Current_Unit.HeightRequest = 40;
            Label_String_Current_Unit.WidthRequest = 30;

            Label_Time_Of_Power_On = MakeFieldLabel("Time of Power ON : ");
            Picker_Time_Of_Power_On = new Picker { WidthRequest = 60, IsVisible = true };
            Picker_Time_Of_Power_On.SelectedIndexChanged += Picker_Time_Of_Power_On_SelectedIndexChanged;
            Label_Time_Of_Power_On_Unit = MakeFieldLabel("mins");
            Label_Time_Of_Power_On_Unit.HeightRequest = 40;
            Label_Time_Of_Power_On_Unit.WidthRequest = 50;

            Button_Set = MakeSetButton(190);
            Button_Set.Clicked += Button_Set_Clicked;

            Label_Power_On_Off = MakeFieldLabel("Power ON/OFF : ");
            Switch_Power_On_Off = new Switch { WidthRequest = 60, VerticalOptions = LayoutOptions.EndAndExpand };
            Btn_Power_On_Off_Set = MakeSetButton(60);
            Btn_Power_On_Off_Set.Clicked += Btn_Power_On_Off_Set_Clicked;

            Label_String_Current_Title = MakeSectionLabel("String current");

            MPPT1 = MakeValueLabel("MPPT1 : ", CaptionColor);
            MPPT_Val1 = MakeValueLabel("---", AccentColor);
            MPPT2 = MakeValueLabel("MPPT2 : ", CaptionColor);
            MPPT_Val2 = MakeValueLabel("---", AccentColor);
            MPPT3 = MakeValueLabel("MPPT3 : ", CaptionColor);
            MPPT_Val3 = MakeValueLabel("---", AccentColor);
            MPPT4 = MakeValueLabel("MPPT4 : ", CaptionColor);
            MPPT_Val4 = MakeValueLabel("---", AccentColor);
            MPPT5 = MakeValueLabel("MPPT5 : ", CaptionColor);
            MPPT_Val5 = MakeValueLabel("---", AccentColor);
            MPPT6 = MakeValueLabel("MPPT6 : ", CaptionColor);
            MPPT_Val6 = MakeValueLabel("---", AccentColor);
            StackStart = MakeValueGroup(
                MakeValueRow(MPPT1, MPPT_Val1),
                MakeValueRow(MPPT2, MPPT_Val2),
                MakeValueRow(MPPT3, MPPT_Val3),
                MakeValueRow(MPPT4, MPPT_Val4),
                MakeValueRow(MPPT5, MPPT_Val5),
                MakeValueRow(MPPT6, MPPT_Val6));

            Input = MakeSectionLabel("Input");
            InputVoltage = MakeValueLabel("Voltage : ", CaptionColor);
            InputVoltage_Val = MakeValueLabel("---", AccentColor);

            Label_General_Info = MakeSectionLabel("General Info");
            Label_Energy = MakeValueLabel("Energy : ", CaptionColor);
            Label_Energy_Val = MakeValueLabel("---", CaptionColor);
            Label_Energy_Unit = MakeValueLabel("Wh", CaptionColor);
            Label_Runtime = MakeValueLabel("Runtime : ", CaptionColor);
            Label_Runtime_Val = MakeValueLabel("---", CaptionColor);

            StackLayout mainStack = new StackLayout();
            mainStack.Children.Add(MakeSettingRow(Label_ID, Picker_ID));
            mainStack.Children.Add(MakeSettingRow(Label_Enable, Switch_Enable));
            mainStack.Children.Add(MakeSettingRow(Label_Status, Label_Status_Val));
            mainStack.Children.Add(MakeSettingRow(Label_String_Select, Picker_String_Select));
            mainStack.Children.Add(MakeSettingRow(Label_String_Current, Entry_String_Current, Label_String_Current_Unit));
            mainStack.Children.Add(MakeSettingRow(Label_Time_Of_Power_On, Picker_Time_Of_Power_On, Label_Time_Of_Power_On_Unit));
            mainStack.Children.Add(Button_Set);
            mainStack.Children.Add(MakeSettingRow(Label_Power_On_Off, Switch_Power_On_Off, Btn_Power_On_Off_Set));
            mainStack.Children.Add(MakeDivider());
            mainStack.Children.Add(MakeSectionHeader(Label_String_Current_Title));
            mainStack.Children.Add(MakeDivider());
            mainStack.Children.Add(StackStart);
            mainStack.Children.Add(MakeDivider());
            mainStack.Children.Add(MakeSectionHeader(Input));
            mainStack.Children.Add(MakeDivider());
            mainStack.Children.Add(MakeValueGroup(MakeValueRow(InputVoltage, InputVoltage_Val)));
            mainStack.Children.Add(MakeDivider());
            mainStack.Children.Add(MakeSectionHeader(Label_General_Info));
            mainStack.Children.Add(MakeDivider());
            mainStack.Children.Add(MakeValueGroup(
                MakeValueRow(Label_Energy, Label_Energy_Val, Label_Energy_Unit),
                MakeValueRow(Label_Runtime, Label_Runtime_Val)));

            Content = new ScrollView { Content = mainStack };
        }

        private static Label MakeFieldLabel(string text)
        {
            return new Label { Text = text, FontSize = 14, VerticalTextAlignment = TextAlignment.Center };
        }

        private static Label MakeSectionLabel(string text)
        {
            return new Label { Text = text, FontSize = 15, TextColor = Color.Blue };
        }

        private static Label MakeValueLabel(string text, Color color)
        {
            return new Label { Text = text, FontSize = 12, TextColor = color };
        }

        private static Button MakeSetButton(double width)
        {
            return new Button
            {
                Text = "Set",
                BackgroundColor = AccentColor,
                TextColor = Color.White,
                FontSize = 16,
                WidthRequest = width,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
        }

        private static StackLayout MakeSettingRow(params View[] views)
        {
            // Top padding of 20 spaces the setting rows apart; the left padding of 10 lines them
            // up with the section headers.
            StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 20, 0, 0) };
            foreach (View view in views) { row.Children.Add(view); }
            return row;
        }

        private static StackLayout MakeDivider()
        {
            StackLayout divider = new StackLayout { Orientation = StackOrientation.Vertical };
            // The fixed 700 width is meant to span the screen; the enclosing stack clips it to the
            // page width.
            divider.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 });
            return divider;
        }

        private static StackLayout MakeSectionHeader(Label title)
        {
            StackLayout header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 10,
                Padding = new Thickness(10)
            };
            header.Children.Add(title);
            return header;
        }

        /// <summary>
        /// Groups rows of read-only values under a section header; rows are added in the order they
        /// are given.
        /// </summary>
        private static StackLayout MakeValueGroup(params View[] rows)
        {
            StackLayout group = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 5,
                Padding = new Thickness(15)
            };
            foreach (View row in rows) { group.Children.Add(row); }
            return group;
        }

        private static StackLayout MakeValueRow(params View[] views)
        {
            StackLayout row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 0,
                Padding = new Thickness(0)
            };
            foreach (View view in views) { row.Children.Add(view); }
            return row;
        }

        private void Picker_ID_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool modbuson;
            // The Modbus flag is read on every event, so turning it off takes effect without
            // reopening the page.
            modbuson = CrossSettings.Current.GetValueOrDefault("Modbus", false);
            int ID_Number;
            // If the item does not parse as an integer, ID_Number is left at 0 and 0 is stored as
            // the register ID.
            Int32.TryParse(Picker_ID.SelectedItem.ToString(), out ID_Number);
            // The ID is saved before refreshing, and every Set handler reads it back from settings
            // rather than from the picker.
            CrossSettings.Current.AddOrUpdateValue(Current_Page.Setting_Register_ID, ID_Number);
            Dot_Refresh();
        }

        private void Picker_Time_Of_Power_On_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool modbuson;
            // When Modbus is off, this handler reads and writes nothing on the device.
            modbuson = CrossSettings.Current.GetValueOrDefault("Modbus", false);

            int Reg_ID = 0;
            // Falls back to address 1 when no ID has been picked yet.
            Reg_ID = CrossSettings.Current.GetValueOrDefault(Current_Page.Setting_Register_ID, 1);

            int Value;
            byte[] addr;
            // Only addr[0] is sent as the device address; on little-endian hosts that is the low
            // byte of Reg_ID, so IDs are expected to stay within 0 to 255.
            addr = BitConverter.GetBytes(Reg_ID);
            if (modbuson == true) { Value = (Pass_Current.Read(addr[0])); } else { Value = 1; }   //ID must be correct

            // SelectedItem is typed object, so == compares references; it matches because
            // SelectedItem returns the same string instance that is held in Items.
            if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[0])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 0); } //MOV 198, 0 is set to 0 min
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[1])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 1); } //MOV 198, 1 is set to 1 mins

            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[2])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 2); } //MOV 198, 2 is set to 2 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[3])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 3); } //MOV 198, 3 is set to 3 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[4])
            {
                // The index-to-minutes mapping is not linear: indexes 0 to 3 write 0 to 3, index 4
                // writes 5, and each later index adds 5, up to 30 at index 9.
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 5); } //MOV 198, 5 is set to 5 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[5])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 10); } //MOV 198, 10 is set to 10 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[6])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 15); } //MOV 198, 15 is set to 15 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[7])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 20); } //MOV 198, 20 is set to 20 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[8])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 25); } //MOV 198, 25 is set to 25 mins
            }
            else if (Picker_Time_Of_Power_On.SelectedItem == Picker_Time_Of_Power_On.Items[9])
            {
                if (modbuson == true) { Pass_Current.Write(addr[0], 198, 30); } //MOV 198, 30 is set to 30 mins
            }

        }
        private void Button_Set_Clicked(object sender, EventArgs e)
        {
            bool modbuson;
            modbuson = CrossSettings.Current.GetValueOrDefault("Modbus", false);

            int Reg_ID = 0;
            Reg_ID = CrossSettings.Current.GetValueOrDefault(Current_Page.Setting_Register_ID, 1);

            int Value;
            byte[] addr;
            addr = BitConverter.GetBytes(Reg_ID);
            if (modbuson == true) { Value = (Pass_Current.Read(addr[0])); } else { Value = 1; }   //ID must be correct

            // Convert.ToSingle parses with the current culture and throws FormatException on
            // non-numeric text, including the initial empty entry, so nothing is written to the
            // device in that case.
            byte[] valueconvert = BitConverter.GetBytes(Convert.ToSingle(Entry_String_Current.Text));
            // Byte 1 of the single goes to register 18 and byte 0 to register 19, in that order;
            // the other two bytes are never sent.
            if (modbuson == true) { Pass_Current.Write(addr[0], 18, valueconvert[1]); }
            if (modbuson == true) { Pass_Current.Write(addr[0], 19, valueconvert[0]); }

        }
        private void Btn_Power_On_Off_Set_Clicked(object sender, EventArgs e)
        {
            bool modbuson;
            modbuson = CrossSettings.Current.GetValueOrDefault("Modbus", false);

            int Reg_ID = 0;
            Reg_ID = CrossSettings.Current.GetValueOrDefault(Current_Page.Setting_Register_ID, 1);

            int Value;
            byte[] addr;
            addr = BitConverter.GetBytes(Reg_ID);
            if (modbuson == true) { Value = (Pass_Current.Read(addr[0])); } else { Value = 1; }   //ID must be correct

            // Register 197 follows the switch only when Set is pressed; toggling the switch alone
            // writes nothing.
            if (Switch_Power_On_Off.IsToggled) { if (modbuson == true) { Pass_Current.Write(addr[0], 197, 1); } } //MOV 197,1
            else { if (modbuson == true) { Pass_Current.Write(addr[0], 197, 0); } } 

        }
    }
}
