// Stand-in for the phone's UI thread (Android's main looper): one thread runs the queued work in turn;
// Forms' BeginInvokeOnMainThread, its timers and the continuations of `await` on that thread (through
// the SynchronizationContext it installs) all come here. An exception that escapes a piece of work
// crashes the app, as on Android: the screen shows it and the loop ends.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace StandIn
{
    public sealed class UiThread : SynchronizationContext
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread thread;

        /// <summary>Raised on the UI thread after each piece of work.</summary>
        public static event Action Idle;

        /// <summary>Raised on the UI thread when the app crashes.</summary>
        public static event Action<Exception> Crashed;

        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static bool IsRunning => thread != null && thread.IsAlive;

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs the function on the UI thread and waits for its result.</summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                while (!done.Wait(100))
                    if (!IsRunning)
                        throw new InvalidOperationException("The phone's UI thread has stopped");
            }
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        /// <summary>Runs the loop on the calling thread until Quit or a crash.</summary>
        public static void Loop()
        {
            thread = Thread.CurrentThread;
            SetSynchronizationContext(new UiThread());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    Idle?.Invoke();
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                    return;
                }
            }
        }

        /// <summary>Runs the loop on a thread of its own, if it is not running yet.</summary>
        public static void Start()
        {
            if (IsRunning)
                return;
            var started = new ManualResetEventSlim();
            var loop = new Thread(() =>
            {
                thread = Thread.CurrentThread;
                started.Set();
                Loop();
            }) { IsBackground = true, Name = "phone UI" };
            loop.Start();
            started.Wait();
        }

        public static void Quit() => queue.CompleteAdding();

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() =>
        {
            d(state);
            return true;
        });

        public override SynchronizationContext CreateCopy() => this;
    }
}
