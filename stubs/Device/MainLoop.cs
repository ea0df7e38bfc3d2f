// Stand-in for the Android device (the host): the phone's main thread, its looper with a SynchronizationContext,
// its timers on a clock that `wait` can move forward, and the animation ticks.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xamarin.Forms.Platform.Android;

namespace Stubs.Device
{
    /// <summary>The main thread: runs posted work, due timers and animation ticks, one at a time.</summary>
    internal sealed class MainLoop : SynchronizationContext
    {
        const int TickMilliseconds = 16;

        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<LoopTimer> timers = new List<LoopTimer>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Action<Exception> onError;
        readonly Thread thread;
        long offset;
        long nextTick;
        bool working;
        bool stopping;

        /// <summary>A loop that reports exceptions from the work it runs to onError.</summary>
        public MainLoop(Action<Exception> onError)
        {
            this.onError = onError;
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
        }

        /// <summary>Whether the caller is on this loop's thread.</summary>
        public bool IsMainThread
        {
            get { return Thread.CurrentThread == thread; }
        }

        /// <summary>The timer clock in milliseconds: real time since the start plus what `wait` added.</summary>
        public long Now
        {
            get
            {
                lock (gate)
                {
                    return clock.ElapsedMilliseconds + offset;
                }
            }
        }

        /// <summary>Nothing queued or running, no timer due and no animation ticking.</summary>
        public bool IsQuiet
        {
            get
            {
                lock (gate)
                {
                    return queue.Count == 0 && !working && !AndroidTicker.Instance.Running && DueTimer(clock.ElapsedMilliseconds + offset) == null;
                }
            }
        }

        /// <summary>When the next timer is due on the timer clock, or null.</summary>
        public long? NextTimerDue
        {
            get
            {
                lock (gate)
                {
                    long? next = null;
                    foreach (var timer in timers)
                    {
                        if (next == null || timer.Due < next)
                        {
                            next = timer.Due;
                        }
                    }
                    return next;
                }
            }
        }

        /// <summary>Starts the thread.</summary>
        public void Start()
        {
            thread.Start();
        }

        /// <summary>Ends the loop; queued work and timers are dropped.</summary>
        public void Stop()
        {
            lock (gate)
            {
                stopping = true;
                queue.Clear();
                timers.Clear();
                Monitor.PulseAll(gate);
            }
            if (!IsMainThread)
            {
                thread.Join(5000);
            }
        }

        /// <summary>Queues work for the loop.</summary>
        public void Enqueue(Action action)
        {
            lock (gate)
            {
                if (stopping)
                {
                    return;
                }
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Wakes the loop to look again (an animation started).</summary>
        public void Wake()
        {
            lock (gate)
            {
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the function on the loop and waits for its result; its exception is thrown here.</summary>
        public T Invoke<T>(Func<T> function)
        {
            return Invoke(function, Timeout.Infinite);
        }

        /// <summary>As Invoke, but throws TimeoutException when the loop has not run it in time (the app is not responding).</summary>
        public T Invoke<T>(Func<T> function, int timeoutMilliseconds)
        {
            if (IsMainThread)
            {
                return function();
            }
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                lock (gate)
                {
                    if (stopping)
                    {
                        throw new InvalidOperationException("The device is stopped.");
                    }
                    queue.Enqueue(() =>
                    {
                        try
                        {
                            result = function();
                        }
                        catch (Exception e)
                        {
                            error = ExceptionDispatchInfo.Capture(e);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    Monitor.PulseAll(gate);
                }
                var watch = Stopwatch.StartNew();
                while (!done.Wait(100))
                {
                    if (!thread.IsAlive)
                    {
                        throw new InvalidOperationException("The device is stopped.");
                    }
                    if (timeoutMilliseconds != Timeout.Infinite && watch.ElapsedMilliseconds > timeoutMilliseconds)
                    {
                        throw new TimeoutException("The app is not responding: its main thread is busy.");
                    }
                }
            }
            error?.Throw();
            return result;
        }

        /// <summary>Runs the action on the loop and waits for it.</summary>
        public void Invoke(Action action)
        {
            Invoke(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>Adds a timer: the callback runs on the loop after the interval, and again an interval after each run while it returns true.</summary>
        public void AddTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (gate)
            {
                var milliseconds = Math.Max(0, (long)interval.TotalMilliseconds);
                timers.Add(new LoopTimer { Interval = milliseconds, Due = clock.ElapsedMilliseconds + offset + milliseconds, Callback = callback });
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Moves the timer clock forward to the time given, if it is not there yet.</summary>
        public void AdvanceTo(long time)
        {
            lock (gate)
            {
                var now = clock.ElapsedMilliseconds + offset;
                if (time > now)
                {
                    offset += time - now;
                }
                Monitor.PulseAll(gate);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Enqueue(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action work;
                lock (gate)
                {
                    work = null;
                    while (work == null)
                    {
                        if (stopping)
                        {
                            return;
                        }
                        work = NextWork();
                        if (work == null)
                        {
                            Monitor.Wait(gate, WaitMilliseconds());
                        }
                    }
                    working = true;
                }
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    onError(e);
                }
                finally
                {
                    lock (gate)
                    {
                        working = false;
                    }
                }
            }
        }

        /// <summary>The next thing to run: queued work first, then a due timer, then an animation tick.</summary>
        Action NextWork()
        {
            if (queue.Count > 0)
            {
                return queue.Dequeue();
            }
            var now = clock.ElapsedMilliseconds + offset;
            var timer = DueTimer(now);
            if (timer != null)
            {
                timers.Remove(timer);
                return () => Fire(timer);
            }
            if (AndroidTicker.Instance.Running && clock.ElapsedMilliseconds >= nextTick)
            {
                nextTick = clock.ElapsedMilliseconds + TickMilliseconds;
                return AndroidTicker.Instance.Tick;
            }
            return null;
        }

        int WaitMilliseconds()
        {
            long wait = 1000;
            var next = NextTimerDue;
            if (next != null)
            {
                wait = Math.Min(wait, next.Value - (clock.ElapsedMilliseconds + offset));
            }
            if (AndroidTicker.Instance.Running)
            {
                wait = Math.Min(wait, nextTick - clock.ElapsedMilliseconds);
            }
            return (int)Math.Max(1, wait);
        }

        LoopTimer DueTimer(long now)
        {
            LoopTimer due = null;
            foreach (var timer in timers)
            {
                if (timer.Due <= now && (due == null || timer.Due < due.Due))
                {
                    due = timer;
                }
            }
            return due;
        }

        void Fire(LoopTimer timer)
        {
            if (timer.Callback())
            {
                lock (gate)
                {
                    if (!stopping)
                    {
                        timer.Due = clock.ElapsedMilliseconds + offset + timer.Interval;
                        timers.Add(timer);
                    }
                }
            }
        }

        sealed class LoopTimer
        {
            public long Due;
            public long Interval;
            public Func<bool> Callback;
        }
    }
}
