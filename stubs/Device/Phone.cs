// Stand-in for the Android device (the host): the phone that runs the app, with its main thread, its
// screen and touch as text (commands), started activities and airplane mode; the launcher and tests drive it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Stubs.Device
{
    /// <summary>The phone: start an activity on it, send it commands, read its screen.</summary>
    public static class Phone
    {
        const int QuietMilliseconds = 150;
        const int GiveUpMilliseconds = 30000;

        static readonly object sync = new object();
        static readonly StringBuilder log = new StringBuilder();
        static readonly List<Intent> startedActivities = new List<Intent>();
        static MainLoop loop;
        static volatile bool airplaneMode;

        /// <summary>The activities the app started (Context.StartActivity), oldest first; cleared by Start.</summary>
        public static IList<Intent> StartedActivities
        {
            get { return startedActivities; }
        }

        /// <summary>Airplane mode: no network while on. Stop turns it off.</summary>
        public static bool AirplaneMode
        {
            get { return airplaneMode; }
            set { airplaneMode = value; }
        }

        /// <summary>Whether the caller is on the phone's main thread.</summary>
        internal static bool IsMainThread
        {
            get
            {
                var current = loop;
                return current != null && current.IsMainThread;
            }
        }

        /// <summary>Starts the main loop and the activity on it (OnCreate), as Android starts the launcher activity; returns once idle.</summary>
        public static void Start(Android.App.Activity activity)
        {
            if (loop != null)
            {
                Stop();
            }
            lock (sync)
            {
                log.Clear();
                startedActivities.Clear();
            }
            // The phone's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            var baseline = BusyWorkers();
            loop = new MainLoop(ReportError);
            loop.Start();
            Dialogs.Subscribe();
            try
            {
                loop.Invoke(() =>
                {
                    // A fresh launch on Android passes null as savedInstanceState to OnCreate;
                    // this passes an empty Bundle, so a null check on the bundle in the activity
                    // finds one here and takes the restored-state path.
                    activity.PerformCreate(new Bundle());
                    return true;
                }, GiveUpMilliseconds);
            }
            catch
            {
                Stop();
                throw;
            }
            WaitIdle(baseline);
        }

        /// <summary>Runs one command, waits until the phone is idle and returns what it printed and the screen.</summary>
        public static string Do(string command)
        {
            var current = Current();
            var baseline = BusyWorkers();
            var words = (command ?? "").Trim();
            var verb = words.Split(' ')[0].ToLowerInvariant();
            var rest = words.Length > verb.Length ? words.Substring(verb.Length).Trim() : "";
            string note = null;
            switch (verb)
            {
                case "wait":
                    double seconds;
                    if (double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0)
                    {
                        Wait(current, seconds, baseline);
                    }
                    else
                    {
                        note = "Usage: wait SECONDS";
                    }
                    break;
                case "airplane":
                    if (rest.Equals("on", StringComparison.OrdinalIgnoreCase) || rest.Equals("off", StringComparison.OrdinalIgnoreCase))
                    {
                        AirplaneMode = rest.Equals("on", StringComparison.OrdinalIgnoreCase);
                        note = "Airplane mode " + (AirplaneMode ? "on." : "off.");
                    }
                    else
                    {
                        note = "Usage: airplane on|off";
                    }
                    break;
                case "quit":
                    Stop();
                    return TakeLog() + "The app is closed.\n";
                default:
                    try
                    {
                        note = current.Invoke(() => Run(verb, rest), GiveUpMilliseconds);
                    }
                    catch (TimeoutException e)
                    {
                        note = e.Message;
                    }
                    break;
            }
            WaitIdle(baseline);
            return TakeLog() + (note != null ? note + "\n" : "") + Screen();
        }

        /// <summary>The screen now, read on the main loop.</summary>
        public static string Screen()
        {
            var current = Current();
            try
            {
                return current.Invoke(ScreenReader.Render, GiveUpMilliseconds);
            }
            catch (TimeoutException e)
            {
                return e.Message + "\n";
            }
            catch (Exception e)
            {
                ReportError(e);
                return TakeLog();
            }
        }

        /// <summary>Sends the shown pages their disappearing and the app SendSleep, ends the loop and resets the phone.</summary>
        public static void Stop()
        {
            var current = loop;
            if (current == null)
            {
                return;
            }
            try
            {
                current.Invoke(() =>
                {
                    PageTracker.Sleep();
                    AndroidTicker.Instance.Finish();
                    return true;
                }, 5000);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
            current.Stop();
            loop = null;
            Dialogs.Reset();
            PageTracker.Reset();
            if (Xamarin.Forms.Application.Current != null)
            {
                Xamarin.Forms.Application.Current = null;
            }
            AirplaneMode = false;
        }

        /// <summary>Prints the screen, then runs commands line by line until quit or the end of the input.</summary>
        public static void RunConsole(TextReader input, TextWriter output)
        {
            output.WriteLine(TakeLog() + Screen());
            output.Flush();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                output.WriteLine("> " + line);
                if (line.Equals("quit", StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                output.WriteLine(Do(line));
                output.Flush();
            }
        }

        /// <summary>Hands the loaded application to the phone (FormsApplicationActivity.LoadApplication).</summary>
        internal static void Load(Xamarin.Forms.Application application)
        {
            PageTracker.Load(application);
        }

        /// <summary>Records a started activity and prints it.</summary>
        internal static void RecordActivity(Intent intent)
        {
            lock (sync)
            {
                startedActivities.Add(intent);
            }
            Log("Started activity: " + intent);
        }

        /// <summary>Posts work to the main loop (dropped when the phone is stopped).</summary>
        internal static void Post(Action action)
        {
            loop?.Enqueue(action);
        }

        /// <summary>Runs the action now when on the main loop, else posts it.</summary>
        internal static void RunOnMain(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        /// <summary>Starts a timer on the main loop's clock.</summary>
        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            loop?.AddTimer(interval, callback);
        }

        /// <summary>Wakes the main loop (an animation started).</summary>
        internal static void Wake()
        {
            loop?.Wake();
        }

        /// <summary>A line printed before the next screen.</summary>
        internal static void Log(string line)
        {
            lock (sync)
            {
                log.Append(line).Append('\n');
            }
        }

        static void ReportError(Exception e)
        {
            var inner = e;
            while ((inner is AggregateException || inner is System.Reflection.TargetInvocationException) && inner.InnerException != null)
            {
                inner = inner.InnerException;
            }
            Log("! error: " + inner.GetType().Name + ": " + ScreenReader.Clean(inner.Message));
            Console.Error.WriteLine(e);
        }

        static string TakeLog()
        {
            lock (sync)
            {
                var text = log.ToString();
                log.Clear();
                return text;
            }
        }

        static MainLoop Current()
        {
            var current = loop;
            if (current == null)
            {
                throw new InvalidOperationException("The phone is not started.");
            }
            if (current.IsMainThread)
            {
                throw new InvalidOperationException("The phone cannot be driven from its own main thread.");
            }
            return current;
        }

        /// <summary>Moves the timer clock forward, firing the timers due on the way in order.</summary>
        static void Wait(MainLoop current, double seconds, int baseline)
        {
            // On a device, Device.StartTimer callbacks come as real time passes. Here the timer
            // clock jumps forward to each due time in turn. For example, with timers due at +2 s
            // and +5 s, wait 3 advances to +2 s, fires that timer and lets the app settle, then
            // jumps to +3 s, so the +5 s timer stays pending.
            var target = current.Now + (long)(seconds * 1000);
            WaitIdle(baseline);
            while (true)
            {
                var next = current.NextTimerDue;
                if (next == null || next.Value > target)
                {
                    break;
                }
                current.AdvanceTo(next.Value);
                WaitIdle(baseline);
            }
            current.AdvanceTo(target);
        }

        /// <summary>Waits until the main loop and the thread pool are quiet for a while (gives up after 30 s).</summary>
        static bool WaitIdle(int baseline)
        {
            var watch = Stopwatch.StartNew();
            long quietSince = -1;
            while (watch.ElapsedMilliseconds < GiveUpMilliseconds)
            {
                var current = loop;
                if (current == null)
                {
                    return true;
                }
                if (current.IsQuiet && ThreadPool.PendingWorkItemCount == 0 && BusyWorkers() <= baseline)
                {
                    if (quietSince < 0)
                    {
                        quietSince = watch.ElapsedMilliseconds;
                    }
                    else if (watch.ElapsedMilliseconds - quietSince >= QuietMilliseconds)
                    {
                        return true;
                    }
                }
                else
                {
                    quietSince = -1;
                }
                Thread.Sleep(5);
            }
            Log("(still busy after " + GiveUpMilliseconds / 1000 + " s)");
            return false;
        }

        static int BusyWorkers()
        {
            int max, available, io;
            ThreadPool.GetMaxThreads(out max, out io);
            ThreadPool.GetAvailableThreads(out available, out io);
            return max - available;
        }

        /// <summary>A touch command, on the main loop; returns a note, or null.</summary>
        static string Run(string verb, string rest)
        {
            try
            {
                switch (verb)
                {
                    case "tap":
                        return Tap(rest);
                    case "back":
                        return Back();
                    case "row":
                        return Row(rest);
                    case "hold":
                        return Hold(rest);
                    case "type":
                        return Type(rest);
                    case "slide":
                        return Slide(rest);
                    case "pull":
                        return Pull();
                    default:
                        return "Unknown command: " + verb + " (tap TEXT, row N, hold N TEXT, type TEXT, slide VALUE, pull, airplane on|off, back, wait SECONDS, quit)";
                }
            }
            catch (Exception e)
            {
                ReportError(e);
                return null;
            }
        }

        static string Tap(string text)
        {
            if (text.Length == 0)
            {
                return "Usage: tap TEXT";
            }
            if (Dialogs.Top != null)
            {
                return Dialogs.Tap(text) ? null : "The dialog has no button \"" + text + "\".";
            }
            var top = PageTracker.Top;
            if (top == null)
            {
                return "Nothing is shown.";
            }
            var buttons = ScreenReader.Visible(top).OfType<Button>().Where(b => Matches(b.Text, text)).ToList();
            var button = buttons.FirstOrDefault(b => b.IsEnabled);
            if (button != null)
            {
                ((IButtonController)button).SendClicked();
                return null;
            }
            var item = ScreenReader.ToolbarItems().FirstOrDefault(i => Matches(i.Text, text));
            if (item != null)
            {
                if (!item.IsEnabled)
                {
                    return "The toolbar item \"" + item.Text + "\" is disabled.";
                }
                ((IMenuItemController)item).Activate();
                return null;
            }
            foreach (var tabs in PageTracker.Shown.OfType<MultiPage<Page>>())
            {
                var tab = tabs.Children.FirstOrDefault(t => Matches(t.Title, text));
                if (tab != null)
                {
                    tabs.CurrentPage = tab;
                    return null;
                }
            }
            if (buttons.Count > 0)
            {
                return "The button \"" + buttons[0].Text + "\" is disabled.";
            }
            return "Nothing to tap called \"" + text + "\".";
        }

        static string Back()
        {
            if (Dialogs.Back())
            {
                return null;
            }
            var main = PageTracker.Application?.MainPage;
            if (main == null)
            {
                return "Nothing is shown.";
            }
            if (main.SendBackButtonPressed())
            {
                return null;
            }
            if (main is NavigationPage navigation && navigation.StackDepth > 1)
            {
                navigation.PopAsync();
                return null;
            }
            return "Back at the root: the app stays.";
        }

        static string Row(string rest)
        {
            int number;
            if (!int.TryParse(rest, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return "Usage: row N";
            }
            var blocked = Blocked();
            if (blocked != null)
            {
                return blocked;
            }
            var rows = ScreenReader.Rows();
            if (number < 1 || number > rows.Count)
            {
                return "No row " + number + ".";
            }
            var row = rows[number - 1];
            if (row.IsHeader)
            {
                return "Row " + number + " is a group header.";
            }
            var controller = (IListViewController)row.List;
            if (row.Group >= 0)
            {
                controller.NotifyRowTapped(row.Group, row.Index, row.Cell);
            }
            else
            {
                controller.NotifyRowTapped(row.Index, row.Cell);
            }
            return null;
        }

        static string Hold(string rest)
        {
            var space = rest.IndexOf(' ');
            int number;
            if (space < 0 || !int.TryParse(rest.Substring(0, space), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return "Usage: hold N TEXT";
            }
            var text = rest.Substring(space + 1).Trim();
            var blocked = Blocked();
            if (blocked != null)
            {
                return blocked;
            }
            var rows = ScreenReader.Rows();
            if (number < 1 || number > rows.Count)
            {
                return "No row " + number + ".";
            }
            var cell = rows[number - 1].Cell;
            var action = cell != null && cell.HasContextActions ? cell.ContextActions.FirstOrDefault(a => Matches(a.Text, text)) : null;
            if (action == null)
            {
                return "Row " + number + " has no action \"" + text + "\".";
            }
            ((IMenuItemController)action).Activate();
            return null;
        }

        static string Type(string text)
        {
            var blocked = Blocked();
            if (blocked != null)
            {
                return blocked;
            }
            var entry = ScreenReader.Visible(PageTracker.Top).OfType<Entry>().FirstOrDefault();
            if (entry == null)
            {
                return "No entry to type into.";
            }
            if (!entry.IsEnabled)
            {
                return "The entry is disabled.";
            }
            // A keyboard inserts characters at the cursor one key at a time; this replaces the
            // entry's whole Text in one assignment, raises no focus or Completed events, and fills
            // only the first visible Entry.
            entry.Text = text;
            return null;
        }

        static string Slide(string rest)
        {
            double value;
            if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return "Usage: slide VALUE";
            }
            var blocked = Blocked();
            if (blocked != null)
            {
                return blocked;
            }
            var slider = ScreenReader.Visible(PageTracker.Top).OfType<Slider>().FirstOrDefault();
            if (slider == null)
            {
                return "No slider.";
            }
            if (!slider.IsEnabled)
            {
                return "The slider is disabled.";
            }
            slider.Value = Math.Max(slider.Minimum, Math.Min(slider.Maximum, value));
            return null;
        }

        static string Pull()
        {
            var blocked = Blocked();
            if (blocked != null)
            {
                return blocked;
            }
            var list = ScreenReader.Visible(PageTracker.Top).OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled && l.RefreshAllowed);
            if (list == null)
            {
                return "No list to pull.";
            }
            if (list.IsRefreshing)
            {
                return "The list is already refreshing.";
            }
            ((IListViewController)list).SendRefreshing();
            return null;
        }

        /// <summary>A note when the screen can't be touched: nothing shown, or a dialog open (dialogs are modal).</summary>
        static string Blocked()
        {
            if (PageTracker.Top == null)
            {
                return "Nothing is shown.";
            }
            if (Dialogs.Top != null)
            {
                return "A dialog is open: tap one of its buttons or go back.";
            }
            return null;
        }

        static bool Matches(string text, string wanted)
        {
            return text != null && string.Equals(ScreenReader.Clean(text), ScreenReader.Clean(wanted), StringComparison.OrdinalIgnoreCase);
        }
    }
}
