// Stand-in for the phone's UI thread (Android's main looper): one thread runs the queued work in turn;
// Forms' BeginInvokeOnMainThread, its timers and the continuations of `await` on that thread (through
// the SynchronizationContext it installs) all come here. An exception that escapes a piece of work
// crashes the app, as on Android: the screen shows it and the loop ends.
// Each start of the app in a process (tests start one per phone) gets a loop of its own, as a new
// process would: work comes back to the loop it came from (the tasks, timers and threads started from
// a loop carry it with them), and a loop that has stopped drops what it is given.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace StandIn
{
    public sealed class UiThread : SynchronizationContext
    {
        /// <summary>The loop the running code came from, carried along by its tasks, timers and threads.</summary>
        static readonly AsyncLocal<UiThread> origin = new AsyncLocal<UiThread>();
        static UiThread current = new UiThread();
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly CancellationTokenSource stopped = new CancellationTokenSource();
        Thread thread;

        /// <summary>Raised on the UI thread after each piece of work.</summary>
        public static event Action Idle;

        /// <summary>Raised on the UI thread when the app crashes.</summary>
        public static event Action<Exception> Crashed;

        /// <summary>The loop of the calling code: the one it came from, else the phone's loop now.</summary>
        static UiThread Own => origin.Value ?? current;

        public static bool IsCurrent => Thread.CurrentThread == current.thread;

        public static bool IsRunning => current.Alive;

        bool Alive => thread != null && thread.IsAlive && !stopped.IsCancellationRequested;

        public static void Post(Action action) => Own.Add(action);

        void Add(Action action)
        {
            try
            {
                queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // The loop has stopped: its app has ended.
            }
        }

        /// <summary>Runs the function on the UI thread and waits for its result.</summary>
        public static T Invoke<T>(Func<T> function) => Own.Run(function);

        T Run<T>(Func<T> function)
        {
            if (Thread.CurrentThread == thread)
                return function();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Add(() =>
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
                    if (!Alive)
                        throw new InvalidOperationException("The phone's UI thread has stopped");
            }
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        /// <summary>Runs the loop on the calling thread until Quit or a crash.</summary>
        public static void Loop() => current.Run();

        void Run()
        {
            thread = Thread.CurrentThread;
            origin.Value = this;
            SetSynchronizationContext(this);
            try
            {
                foreach (var action in queue.GetConsumingEnumerable(stopped.Token))
                {
                    try
                    {
                        action();
                        if (this == current)
                            Idle?.Invoke();
                    }
                    catch (Exception e)
                    {
                        if (this == current)
                            Crashed?.Invoke(e);
                        return;
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>Starts a new loop on a thread of its own, as a new start of the app: the loop
        /// before it stops, and the work still coming to it is dropped.</summary>
        public static void Start()
        {
            var loop = new UiThread();
            var started = new ManualResetEventSlim();
            var previous = current;
            current = loop;
            previous.Stop();
            previous.thread?.Join(TimeSpan.FromSeconds(10));   // the piece of work it was running ends
            using (ExecutionContext.SuppressFlow())
                new Thread(() =>
                {
                    loop.thread = Thread.CurrentThread;
                    started.Set();
                    loop.Run();
                }) { IsBackground = true, Name = "phone UI" }.Start();
            started.Wait();
        }

        void Stop()
        {
            stopped.Cancel();
            queue.CompleteAdding();
        }

        public static void Quit() => current.Stop();

        public override void Post(SendOrPostCallback d, object state) => Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Run(() =>
        {
            d(state);
            return true;
        });

        public override SynchronizationContext CreateCopy() => this;
    }
}
