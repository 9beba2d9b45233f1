// Stand-in for the XLabs.Forms library: the check box. It is a Forms CheckBox (so the phone's
// screen shows it and `check` ticks it) that answers to XLabs' Checked and CheckedChanged.
namespace XLabs.Forms.Controls
{
    public class CheckBox : Xamarin.Forms.CheckBox
    {
        public CheckBox()
        {
            base.CheckedChanged += (sender, e) => CheckedChanged?.Invoke(this, new EventArgs<bool>(e.Value));
        }

        public new event System.EventHandler<EventArgs<bool>> CheckedChanged;

        public bool Checked
        {
            get => IsChecked;
            set => IsChecked = value;
        }
    }
}
