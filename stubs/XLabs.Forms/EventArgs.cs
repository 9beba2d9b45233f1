// Stand-in for the XLabs library: the event data its controls send (XLabs.Core).
namespace XLabs
{
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
