// Part of the Android host stand-in: the device's main (UI) thread, as Android's main Looper.
// One dedicated thread runs posted work in order; its SynchronizationContext posts back to it,
// so awaits started on the UI thread resume there.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace AndroidHost.Device
{
    public static class UiThread
    {
        static readonly object Gate = new object();
        static readonly Queue<Action> _queue = new Queue<Action>();
        static readonly Thread _thread;
        static bool _busy;

        public static SynchronizationContext Context { get; } = new UiSynchronizationContext();

        static UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public static bool IsMainThread => Thread.CurrentThread == _thread;

        public static void Post(Action action)
        {
            lock (Gate)
            {
                _queue.Enqueue(action);
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>As Handler.PostDelayed: queues the action once the delay has passed.</summary>
        public static void PostDelayed(Action action, TimeSpan delay)
        {
            Task.Delay(delay < TimeSpan.Zero ? TimeSpan.Zero : delay).ContinueWith(_ => Post(action));
        }

        /// <summary>Runs the function on the UI thread and waits for its result; its exception is rethrown here.</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public static void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>Waits until the queue is empty and no work runs; false if the timeout passed first.</summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            lock (Gate)
            {
                while (_busy || _queue.Count > 0)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(Gate, left))
                        return false;
                }
                return true;
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action action;
                lock (Gate)
                {
                    _busy = false;
                    Monitor.PulseAll(Gate);
                    while (_queue.Count == 0)
                        Monitor.Wait(Gate);
                    action = _queue.Dequeue();
                    _busy = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[main] Unhandled exception on the UI thread: " + e);
                }
            }
        }

        class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
