// Stand-in for the XLabs.Forms library: a group of radio buttons, one per item of ItemsSource, laid
// out by its StackLayout base. Each button is a Forms Button (the phone's screen shows it and `tap`
// checks it); checking one unchecks the others, sets SelectedIndex and raises CheckedChanged with
// its index.
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    /// <summary>
    /// This stub derives from Forms Button so that a click checks it. The XLabs CustomRadioButton
    /// derives from View.
    /// </summary>
    public class CustomRadioButton : Button
    {
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CustomRadioButton), false,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var button = (CustomRadioButton)bindable;
                button.CheckedChanged?.Invoke(button, new EventArgs<bool>((bool)newValue));
            });

        public CustomRadioButton()
        {
            Clicked += (sender, e) => Checked = true;
        }

        public event System.EventHandler<EventArgs<bool>> CheckedChanged;

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }
    }

    public class BindableRadioGroup : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(BindableRadioGroup), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableRadioGroup)bindable).MakeButtons((IEnumerable)newValue));

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(BindableRadioGroup), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var group = (BindableRadioGroup)bindable;
                if ((int)newValue >= 0 && (int)newValue < group.rads.Count)
                    group.rads[(int)newValue].Checked = true;
            });

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(BindableRadioGroup), -1.0,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableRadioGroup)bindable).Restyle());

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(BindableRadioGroup), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableRadioGroup)bindable).Restyle());

        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(BindableRadioGroup), -1.0,
            propertyChanged: (bindable, oldValue, newValue) => ((BindableRadioGroup)bindable).Restyle());

        /// <summary>The radio buttons, in the order of ItemsSource.</summary>
        public List<CustomRadioButton> rads = new List<CustomRadioButton>();

        public event System.EventHandler<int> CheckedChanged;

        public List<CustomRadioButton> Items => rads;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        void MakeButtons(IEnumerable items)
        {
            rads.Clear();
            Children.Clear();
            if (items == null)
                return;
            foreach (var item in items)
            {
                // The button at SelectedIndex starts checked, without a CheckedChanged of the group.
                var rad = new CustomRadioButton { Text = item?.ToString(), Checked = rads.Count == SelectedIndex };
                rad.CheckedChanged += OnCheckedChanged;
                rads.Add(rad);
                Children.Add(rad);
            }
            Restyle();
        }

        void Restyle()
        {
            foreach (var rad in rads)
            {
                if (FontSize > 0)
                    rad.FontSize = FontSize;
                rad.TextColor = TextColor;
                rad.HeightRequest = ItemHeight;
            }
        }

        void OnCheckedChanged(object sender, EventArgs<bool> e)
        {
            if (!e.Value)
                return;
            var index = rads.IndexOf((CustomRadioButton)sender);
            foreach (var rad in rads)
                if (rad != sender)
                    rad.Checked = false;
            SelectedIndex = index;
            CheckedChanged?.Invoke(sender, index);
        }
    }
}
