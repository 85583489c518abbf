// Stand-in for Android.OS.Looper, MessageQueue and Handler (Mono.Android): one message loop per
// thread; the main looper is the UI thread. Its SynchronizationContext is Application.SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic] private static Looper current;

        private Looper()
        {
            Thread = Thread.CurrentThread;
            Queue = new MessageQueue();
            SynchronizationContext = new LooperSynchronizationContext(this);
        }

        public static Looper MainLooper { get; private set; }
        public Thread Thread { get; }
        public MessageQueue Queue { get; }
        internal SynchronizationContext SynchronizationContext { get; }

        public static Looper MyLooper() => current;

        public static void Prepare()
        {
            if (current != null)
                throw new InvalidOperationException("Only one Looper may be created per thread");
            current = new Looper();
        }

        public static void PrepareMainLooper()
        {
            Prepare();
            MainLooper = current;
        }

        /// <summary>
        /// Runs the queue of this thread's looper until Quit; an exception from a message ends the
        /// loop and reaches the caller, as an uncaught exception ends an Android app.
        /// </summary>
        public static void Loop()
        {
            var me = current ?? throw new InvalidOperationException("No Looper; Looper.Prepare() wasn't called on this thread.");
            SynchronizationContext.SetSynchronizationContext(me.SynchronizationContext);
            Action action;
            while ((action = me.Queue.Next()) != null)
                action();
        }

        public void Quit() => Queue.Quit();

        public bool IsCurrentThread => Thread == Thread.CurrentThread;
    }

    public sealed class MessageQueue : Java.Lang.Object
    {
        private readonly object sync = new object();
        private readonly List<(long when, long seq, Action action)> messages = new List<(long, long, Action)>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private long seq;
        private bool quitting;

        public bool IsIdle
        {
            get { lock (sync) return messages.Count == 0 || messages[0].when > clock.ElapsedMilliseconds; }
        }

        internal void Enqueue(Action action, long delayMillis)
        {
            lock (sync)
            {
                if (quitting) return;
                var msg = (clock.ElapsedMilliseconds + Math.Max(0, delayMillis), seq++, action);
                int i = messages.FindIndex(m => m.when > msg.Item1);
                messages.Insert(i < 0 ? messages.Count : i, msg);
                Monitor.PulseAll(sync);
            }
        }

        internal void Quit()
        {
            lock (sync) { quitting = true; Monitor.PulseAll(sync); }
        }

        internal Action Next()
        {
            lock (sync)
            {
                while (true)
                {
                    if (quitting) return null;
                    long now = clock.ElapsedMilliseconds;
                    if (messages.Count > 0 && messages[0].when <= now)
                    {
                        var action = messages[0].action;
                        messages.RemoveAt(0);
                        return action;
                    }
                    // Wait for the next delayed message or a new one.
                    Monitor.Wait(sync, messages.Count > 0 ? (int)Math.Max(1, messages[0].when - now) : Timeout.Infinite);
                }
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper looper;

        public Handler(Looper looper) { this.looper = looper; }

        public bool Post(Action action) => PostDelayed(action, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Queue.Enqueue(action, delayMillis);
            return true;
        }
    }

    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper looper;

        public LooperSynchronizationContext(Looper looper) { this.looper = looper; }

        public override void Post(SendOrPostCallback d, object state) => looper.Queue.Enqueue(() => d(state), 0);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (looper.IsCurrentThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                looper.Queue.Enqueue(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, 0);
                done.Wait();
                if (error != null) throw error;
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    public sealed class Bundle : Java.Lang.Object
    {
    }
}
