/*
 * Builds the Dark Current page's whole interface in code. The top holds settings controls: ID,
 * enable, status, string select, string current, power-on time, Set buttons and a power on/off
 * switch. Below are read-only sections for six MPPT string currents, input voltage, energy and
 * runtime. InitializeComponent creates each control through small static factory helpers and wires
 * picker and button events to the page's handlers. It then nests the rows into one vertical stack
 * inside a ScrollView and registers the six MPPT value labels in a name scope on the page.
 */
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
        /// <summary>
        /// AccentColor colours the Set buttons and the MPPT and voltage value text, while
        /// CaptionColor is used for captions and for every general-info label, values included.
        /// </summary>
        private static readonly Color AccentColor = Color.FromHex("#0086FF");
        private static readonly Color CaptionColor = Color.FromHex("#446E94");

        /// <summary>
        /// Controls are kept in fields so handlers and update code can read and change them after
        /// InitializeComponent runs; before that call they are all null.
        /// </summary>
        private Label Label_ID;
        private Picker Picker_ID;
        private Label Label_Enable;
        private Xamarin.Forms.Switch Switch_Enable;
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
        private Xamarin.Forms.Switch Switch_Power_On_Off;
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

        /// <summary>
        /// String Select gets 13 items, "0" through "12", because the loop bound is inclusive. The
        /// ID and power-on time pickers start with no items here. Value labels start as "---" and
        /// status as "N/A" until real data replaces them.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Dark Current";

            Label_ID = MakeFieldLabel("ID : ");
            Picker_ID = new Picker { WidthRequest = 50, VerticalOptions = LayoutOptions.EndAndExpand };
            Picker_ID.SelectedIndexChanged += Picker_ID_SelectedIndexChanged;

            Label_Enable = MakeFieldLabel("Enable : ");
            Switch_Enable = new Xamarin.Forms.Switch { WidthRequest = 60, VerticalOptions = LayoutOptions.EndAndExpand };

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
            Button_Set.Clicked += (sender, e) => Btn_Set_Async();

            Label_Power_On_Off = MakeFieldLabel("Power ON/OFF : ");
            Switch_Power_On_Off = new Xamarin.Forms.Switch { WidthRequest = 60, VerticalOptions = LayoutOptions.EndAndExpand };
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

            // Update_Current_String_Info finds the MPPT value labels by name.
            Xamarin.Forms.Internals.INameScope names = new Xamarin.Forms.Internals.NameScope();
            names.RegisterName("MPPT_Val1", MPPT_Val1);
            names.RegisterName("MPPT_Val2", MPPT_Val2);
            names.RegisterName("MPPT_Val3", MPPT_Val3);
            names.RegisterName("MPPT_Val4", MPPT_Val4);
            names.RegisterName("MPPT_Val5", MPPT_Val5);
            names.RegisterName("MPPT_Val6", MPPT_Val6);
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, names);
        }

        /// <summary>
        /// A 14pt, vertically centred label keeps each caption level with the picker, switch or
        /// entry beside it in a setting row.
        /// </summary>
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

        /// <summary>
        /// The width differs by use: 190 for the main Set button, which stands alone in the stack,
        /// and 60 for the power on/off Set button, which shares a row.
        /// </summary>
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

        /// <summary>
        /// Children are added in argument order, so the caption comes first, then the control, then
        /// any unit label or button; the 10 left and 20 top padding spaces the rows apart.
        /// </summary>
        private static StackLayout MakeSettingRow(params View[] views)
        {
            StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 20, 0, 0) };
            foreach (View view in views) { row.Children.Add(view); }
            return row;
        }

        /// <summary>
        /// The divider is a one-unit-high blue BoxView wrapped in a stack, placed above and below
        /// each section header.
        /// </summary>
        private static StackLayout MakeDivider()
        {
            StackLayout divider = new StackLayout { Orientation = StackOrientation.Vertical };
            divider.Children.Add(new BoxView { Color = Color.Blue, HeightRequest = 1, WidthRequest = 700 });
            return divider;
        }

        /// <summary>
        /// Wraps one title label with 10 units of padding on every side.
        /// </summary>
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
        /// Rows stack vertically 5 units apart inside 15 units of padding; this is used for the
        /// MPPT, input and general-info blocks.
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

        /// <summary>
        /// Zero spacing and padding keep caption, value and unit flush, so "Energy : ", the value
        /// and "Wh" read as one line.
        /// </summary>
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
    }
}
